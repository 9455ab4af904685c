/*
 * Builds the Command32 request for a discussion group: the sub-command byte, a byte 1, a zero uint
 * and the ClusterId declared in this class, which must be set before PutBody.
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
    internal class ClusterQueryOutPacket : x0002OutPacket
    {
        public uint ClusterId { get; set; }

        public ClusterQueryOutPacket(QQClient client) : base(client, ClusterCommand.Command32)
        {

        }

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
