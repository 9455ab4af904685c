/*
 * Builds the Command06 request for group information, keyed by ExternalId rather than ClusterId.
 */
using System.Linq;

using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 获取群资料包。
    /// </summary>
    class ClusterInfoOutPacket : x0002OutPacket
    {
        public uint ExternalId { get; set; }

        /// <summary>
        /// 创建获取群资料包。
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public ClusterInfoOutPacket(QQClient client)
            : base(client, ClusterCommand.Command06)
        {

        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            // A fixed two-byte value takes the place of the sub-command byte that most sibling
            // out-packets write first.
            buf.Write((ushort)0x0601);
            buf.Write(ExternalId);
            return buf.ToArray();
        }
    }
}
