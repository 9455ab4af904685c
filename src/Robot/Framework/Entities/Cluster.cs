using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// 群。Read 方法读取大端 ByteBuffer 数据，token = u16 长度 + 字节
    /// </summary>
    public class Cluster
    {
        public Cluster()
        {
            members = new List<ClusterMember>();
        }

        /// <summary>
        /// 内部群号
        /// </summary>
        public uint ClusterId { get; set; }

        /// <summary>
        /// 群号
        /// </summary>
        public uint ExternalId { get; set; }

        /// <summary>
        /// 群主
        /// </summary>
        public uint Creator { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Notice { get; set; }

        public DateTime LastMembersTime { get; set; }

        public uint Offset { get; set; }

        /// <summary>
        /// 全体禁言时长（秒），0 为未禁言
        /// </summary>
        public uint Silenced { get; set; }

        /// <summary>
        /// 等级名称，键为等级数字
        /// </summary>
        public Dictionary<string, string> levelname { get; set; }

        public List<ClusterMember> members { get; set; }

        public byte[] x7aToken { get; set; }

        /// <summary>
        /// u32 Creator | token(UTF-8 Name); in the 0x72 tag-3 reply it is followed by u32 Next | u8 finished (0 = done) | u8 0, without members.
        /// </summary>
        internal void ReadInfo(ByteBuffer buf)
        {
            Creator = buf.ReadUInt32();
            Name = Encoding.UTF8.GetString(buf.ReadToken());
        }

        /// <summary>
        /// (u32 QQ | u8 Organization | u8 Role) repeated while 6 bytes remain (0x72 tag-2 reply, after u32 Next | u8 finished); known members are updated, others added.
        /// </summary>
        internal void ReadMember(ByteBuffer buf)
        {
            while (buf.Remaining >= 6)
            {
                ClusterMember member = new ClusterMember();
                member.Read(buf);
                ClusterMember old = members.FirstOrDefault(m => m.QQ == member.QQ);
                if (old == null)
                    members.Add(member);
                else
                {
                    old.Organization = member.Organization;
                    old.Role = member.Role;
                }
            }
        }

        /// <summary>
        /// (u32 QQ | u8 Gender | token(UTF-8 Nick)) repeated to the end (0x0C reply, after u32 ClusterId).
        /// </summary>
        internal void ReadMemberInfo(ByteBuffer buf)
        {
            while (buf.HasRemaining)
            {
                ClusterMember member = GetMember(buf.ReadUInt32());
                member.Gender = (Gender)buf.ReadByte();
                member.Nick = Encoding.UTF8.GetString(buf.ReadToken());
            }
        }

        /// <summary>
        /// (u32 QQ | token(UTF-8 Card)) repeated to the end (0x8F reply, after u32 Next); returns the members read.
        /// </summary>
        internal List<ClusterMember> ReadCard(ByteBuffer buf)
        {
            List<ClusterMember> list = new List<ClusterMember>();
            while (buf.HasRemaining)
            {
                ClusterMember member = GetMember(buf.ReadUInt32());
                member.Card = Encoding.UTF8.GetString(buf.ReadToken());
                list.Add(member);
            }
            return list;
        }

        /// <summary>
        /// The member with this QQ, added to members when not yet known.
        /// </summary>
        private ClusterMember GetMember(uint QQ)
        {
            ClusterMember member = members.FirstOrDefault(m => m.QQ == QQ);
            if (member == null)
            {
                member = new ClusterMember { QQ = QQ };
                members.Add(member);
            }
            return member;
        }
    }
}
