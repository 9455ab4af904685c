/*
 * Parses the Command31 reply in the constructor using the create reply's layout: a skipped byte,
 * the reply code, a skipped byte, then ExternalId and ClusterId, read regardless of the reply
 * code.
 */
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应关于讨论组的请求外部包返回
    /// </summary>
    internal class ClusterMemberChangeInPacket : x0002InPacket
    {
        public byte ReplyCode { get; set; }
        public uint ClusterId { get; set; }
        public uint ExternalId { get; set; }
        public ClusterMemberChangeInPacket(x0002InPacket inPacket) : base(ClusterCommand.Command31, inPacket)
        {
            ByteBuffer buf = new ByteBuffer(inPacket.Data);
            buf.ReadByte();
            ReplyCode = buf.ReadByte();
            buf.ReadByte();
            ExternalId = buf.ReadUInt32();
            ClusterId = buf.ReadUInt32();
        }
    }
}
