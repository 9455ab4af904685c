/*
 * Parses the Command06 group-information reply into a new Cluster, the reply code and this
 * response's member count. Fields are read at fixed offsets with skipped gaps between them, and
 * the name and the description each follow a one-byte length. The Cluster built here is only
 * stored on the packet and is not added to the user's cluster list.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;
using Robot.Framework.Net;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应获取群资料包。
    /// </summary>
    class ClusterInfoInPacket : x0002InPacket
    {
        /// <summary>
        /// 创建响应获取群资料包。
        /// </summary>
        /// <param name="inPacket">内部数据包。</param>
        public ClusterInfoInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command06, inPacket)
        {

        }

        /// <summary>
        /// 群资料。
        /// </summary>
        public Cluster Cluster { get; set; }
        /// <summary>
        /// 获取群资料操作是否成功。
        /// </summary>
        public ReplyCode ReplyCode { get; set; }
        /// <summary>
        /// 本次返回的群成员的数量。
        /// </summary>
        public ushort MemberCount { get; set; }

        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);

            buf.ReadByte();
            // No early return follows the reply code, so every later field is read whatever its
            // value.
            ReplyCode = (ReplyCode)(buf.ReadByte());

            buf.ReadByte();
            Cluster = new Cluster();
            Cluster.ClusterId = buf.ReadUInt32();

            Cluster.ExternalId = buf.ReadUInt32();
            buf.ReadBytes(11);
            Cluster.Creator = buf.ReadUInt32();

            buf.ReadBytes(10);
            // The name length is one byte, so a name holds at most 255 bytes; a length of 6 makes
            // the next six bytes be decoded as UTF-8.
            byte length = buf.ReadByte();
            Cluster.Name = buf.ReadUTF8String(length);

            //群描述。
            buf.ReadBytes(3);
            length = buf.ReadByte();
            Cluster.Description = buf.ReadUTF8String(length);
            // The token after the description is read and dropped so that the position lands on
            // the two-byte member count.
            buf.ReadToken();

            MemberCount = buf.ReadUInt16();
        }
    }
}
