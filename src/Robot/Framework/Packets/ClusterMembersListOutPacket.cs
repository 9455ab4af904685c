/*
 * Builds the Command72 request for a group's information and members: the sub-command byte,
 * ClusterId and Next.
 */
using System.Linq;
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 发送获取QQ群信息包。
    /// </summary>
    class ClusterMembersListOutPacket : x0002OutPacket
    {
        /// <summary>
        /// 是否继续
        /// </summary>
        public uint Next { get; set; }
        
        /// <summary>
        /// 创建获取QQ群信息包。
        /// </summary>
        public ClusterMembersListOutPacket(QQClient client)
            : base(client, ClusterCommand.Command72)
        {

        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ClusterId);
            // ClusterMembersListInPacket reads a value of the same name from each reply, which a
            // caller can copy here for the following request.
            buf.Write(Next);
            return buf.ToArray();
        }
    }
}
