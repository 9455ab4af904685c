/*
 * Builds the Command0C request for a group's members. After the sub-command byte and ClusterId, it
 * appends member numbers from up to three sources, in order, each as a uint.
 */
using System.Collections.Generic;
using System.Linq;

using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 获取群成员列表。
    /// </summary>
    class ClusterMembersOutPacket : x0002OutPacket
    {
        public uint QQ { get; set; }
        /// <summary>
        /// QQ号码。
        /// </summary>
        public List<uint> QQs { get; set; }
        /// <summary>
        /// 群成员。
        /// </summary>
        public List<ClusterMember> Members { get; set; }

        /// <summary>
        /// 创建获取群成员列表包。
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public ClusterMembersOutPacket(QQClient client)
            : base(client, ClusterCommand.Command0C)
        {

        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ClusterId);
            // Null lists are skipped, so any mix of Members, QQs and QQ works. With two Members,
            // QQs null and QQ 0, just those two numbers follow ClusterId.
            if (Members != null) Members.ForEach(m => buf.Write(m.QQ));
            if (QQs != null) QQs.ForEach(t => buf.Write(t));
            // QQ is written only when it is above 10000, so its default of 0 adds nothing.
            if (QQ > 10000) buf.Write(QQ);
            return buf.ToArray();
        }
    }
}
