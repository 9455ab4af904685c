/*
 * Builds a Command36 request whose body is a fixed six-byte sequence written as is, without
 * SubCommand or ClusterId, so every instance sends the same bytes.
 */
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Utils;
using System.Linq;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 关于讨论组的请求外部包
    /// </summary>
    internal class ClusterPingOutPacket : x0002OutPacket
    {
        public ClusterPingOutPacket(QQClient client) : base(client, ClusterCommand.Command36)
        {
        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write(new byte[] { 0x36, 0x01, 0x00, 0x00, 0x00, 0x00 });
            return buf.ToArray();
        }
    }
}
