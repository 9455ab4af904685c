/*
 * Builds the Command31 request that changes a discussion group's members. The body is the shared
 * header of sub-command byte, byte 1 and zero uint, then ClusterId, the cmd byte, and each member
 * number as a uint.
 */
namespace Robot.Framework.Packets
{
    using Robot.Framework.Entities;
    using Robot.Framework.Net;
    using Robot.Framework.Utils;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 响应关于讨论组的请求外部包
    /// </summary>
    internal class ClusterMemberChangeOutPacket : x0002OutPacket
    {
        public byte cmd { get; set; }
        public List<uint> members { get; set; }
        public ClusterMemberChangeOutPacket(QQClient client) : base(client, ClusterCommand.Command31)
        { }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write((byte)1);
            buf.Write(0u);
            buf.Write(ClusterId);
            buf.Write(cmd);
            // members must be non-null. An empty list produces a body that ends at the cmd byte.
            members.ForEach(t => buf.Write(t));
            return buf.ToArray();
        }
    }
}
