using System.Linq;
using System.Text;

using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// QQ群信息操作包。
    /// </summary>
    class ClusterUpdateOutPacket : x0002OutPacket
    {
        /// <summary>
        /// QQ群信息操作类型。
        /// </summary>
        public x0002x08SubCommand x08SubCommand { get; set; }
        /// <summary>
        /// Passed to WriteToken for every option, so it must be set for all of them.
        /// </summary>
        public byte[] token { get; set; }

        public uint QQ { get; set; }
        /// <summary>
        /// 附加信息。
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 初始化QQ群信息操作包。
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public ClusterUpdateOutPacket(QQClient client)
            : base(client, ClusterCommand.Command08)
        {

        }

        public override byte[] PutBody()
        {
            // A null Message becomes empty so the UTF-8 encoding below never fails.
            if (Message == null) Message = string.Empty;

            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ClusterId);
            buf.Write((byte)x08SubCommand);
            // Any other option writes nothing after the option byte.
            switch (x08SubCommand)
            {
                // RequestJoin sends the token, 3 zero bytes, the message as a token and then a fixed
                // 9-byte tail.
                case x0002x08SubCommand.RequestJoin:
                    buf.WriteToken(token);
                    buf.Write(new byte[] { 0x00, 0x00, 0x00 });
                    byte[] b = Encoding.UTF8.GetBytes(Message);
                    buf.WriteToken(b);
                    buf.Write(new byte[] { 0x01, 0x00, 0x01, 0x00, 0x04, 0x00, 0x6B, 0x00, 0x00 });
                    break;
                // ApproveJoin and AcceptInvite share one layout: the QQ, a zero byte and then the token,
                // with no message text.
                case x0002x08SubCommand.ApproveJoin:
                case x0002x08SubCommand.AcceptInvite:
                    buf.Write(QQ);
                    buf.Write((byte)0);
                    buf.WriteToken(token);
                    break;
                // RejectJoin and DeclineInvite send the message after a single length byte, so text over
                // 255 UTF-8 bytes gets a truncated length.
                case x0002x08SubCommand.RejectJoin:
                case x0002x08SubCommand.DeclineInvite:
                    buf.Write(QQ);
                    b = Encoding.UTF8.GetBytes(Message);
                    buf.Write((byte)b.Length);
                    buf.Write(b);
                    buf.WriteToken(token);
                    break;
            }

            return buf.ToArray();
        }
    }
}
