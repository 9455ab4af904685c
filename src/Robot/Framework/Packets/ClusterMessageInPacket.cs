/*
 * Parses the Command3B reply in the constructor. Unlike the create reply, it stops right after a
 * non-zero reply code, leaving ExternalId and ClusterId at 0.
 */
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应关于讨论组的请求外部包返回
    /// </summary>
    internal class ClusterMessageInPacket : x0002InPacket
    {
        public byte ReplyCode { get; set; }
        public uint ClusterId { get; set; }
        public uint ExternalId { get; set; }

        public ClusterMessageInPacket(x0002InPacket inPacket) : base(ClusterCommand.Command3B, inPacket)
        {
            ByteBuffer buf = new ByteBuffer(inPacket.Data);
            buf.ReadByte();
            ReplyCode = buf.ReadByte();
            if (ReplyCode != 0) return;
            buf.ReadByte();
            ExternalId = buf.ReadUInt32();
            ClusterId = buf.ReadUInt32();
        }
    }
}
