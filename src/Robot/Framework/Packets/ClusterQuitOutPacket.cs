/*
 * Builds the Command09 request to leave a group. The body is only the sub-command byte followed by
 * ClusterId, so ClusterId must be set before PutBody.
 */
using System.Linq;

using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 退出群包。
    /// </summary>
    class ClusterQuitOutPacket : x0002OutPacket
    {
        /// <summary>
        /// 创建退出群包。
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public ClusterQuitOutPacket(QQClient client)
            : base(client, ClusterCommand.Command09)
        {

        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ClusterId);
            return buf.ToArray();
        }
    }
}
