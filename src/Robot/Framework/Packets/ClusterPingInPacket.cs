/*
 * Wraps a server packet under ClusterCommand.Command32. The constructor places the data in a
 * ByteBuffer and assigns no field.
 */
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应关于讨论组的请求外部包返回
    /// </summary>
    internal class ClusterPingInPacket : x0002InPacket
    {
        public byte ReplyCode { get; set; }

        public ClusterPingInPacket(x0002InPacket inPacket) : base(ClusterCommand.Command32, inPacket)
        {
            ByteBuffer buf = new ByteBuffer(inPacket.Data);
        }
    }
}
