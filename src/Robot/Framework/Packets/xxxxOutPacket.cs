using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    class xxxxOutPacket : OutPacket
    {
        public byte[] bytes { get; set; }
        public xxxxOutPacket(QQClient client,QQCommand Command) : base(client, Command)
        {

        }
        public override byte[] PutBody()
        {
                return bytes;
        }
    }
}
