using System.Linq;
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 发送群管理指令。
    /// </summary>
    class ClusterDisbandOutPacket : x0002OutPacket
    {
        /// <summary>
        /// 创建发送群管理指令包。
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public ClusterDisbandOutPacket(QQClient client)
            : base(client, ClusterCommand.Command0D)
        {

        }

        /// <summary>
        /// The body is the sub-command byte and the cluster id of the group being disbanded.
        /// </summary>
        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ClusterId);
            return buf.ToArray();
        }
    }
}
