/*
 * Parses the Command30 reply in the constructor: a skipped byte, the reply code and another
 * skipped byte come first, then ExternalId and ClusterId, which are read whatever the reply code
 * is.
 */
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应关于讨论组的请求外部包返回
    /// </summary>
    internal class ClusterCreateInPacket : x0002InPacket
    {
        public byte ReplyCode { get; set; }
        public uint ClusterId { get; set; }
        public uint ExternalId { get; set; }

        public ClusterCreateInPacket(x0002InPacket inPacket) : base(ClusterCommand.Command30, inPacket)
        {
            ByteBuffer buf = new ByteBuffer(inPacket.Data);
            buf.ReadByte();
            ReplyCode = buf.ReadByte();
            buf.ReadByte();
            // ExternalId comes before ClusterId on the wire, the same order the other
            // discussion-group replies use.
            ExternalId = buf.ReadUInt32();
            ClusterId = buf.ReadUInt32();
        }
    }
}
