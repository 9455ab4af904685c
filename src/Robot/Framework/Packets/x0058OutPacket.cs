using System.Text;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 心跳包。Body: the account number as decimal ASCII text (e.g. "10001"), no terminator.
    /// </summary>
    internal class x0058OutPacket : OutPacket
    {
        public x0058OutPacket(QQClient client) : base(client, QQCommand.Command0058)
        {
        }

        public override byte[] PutBody()
        {
            return Encoding.ASCII.GetBytes(user.QQ.ToString());
        }
    }
}
