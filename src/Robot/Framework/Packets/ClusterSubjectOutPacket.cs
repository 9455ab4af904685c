/*
 * Builds the Command33 request for a discussion group with the shared header: the sub-command
 * byte, a byte 1, a zero uint and then ClusterId.
 */
namespace Robot.Framework.Packets
{
    using Robot.Framework.Entities;
    using Robot.Framework.Net;
    using Robot.Framework.Utils;
    using System.Linq;

    /// <summary>
    /// 响应关于讨论组的请求外部包
    /// </summary>
    internal class ClusterSubjectOutPacket : x0002OutPacket
    {
        public ClusterSubjectOutPacket(QQClient client) : base(client, ClusterCommand.Command33)
        { }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write((byte)1);
            buf.Write(0u);
            buf.Write(ClusterId);
            return buf.ToArray();
        }
    }
}
