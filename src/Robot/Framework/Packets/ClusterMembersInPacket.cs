/*
 * Handles the Command0C member-list reply. It finds or creates the matching Cluster in the user's
 * cluster list and lets that Cluster read member data from the rest of the buffer. Two locks are
 * used: a static one shared by every instance, so member reading runs one packet at a time, and
 * one on user.Clusters around the lookup and insert.
 */
using System.Linq;

using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应获取群成员列表。
    /// </summary>
    class ClusterMembersInPacket : x0002InPacket
    {
        public byte ReplyCode { get; set; }
        public uint ClusterId { get; set; }
        public uint Next { get; set; }
        public ClusterMembersInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command0C, inPacket)
        {

        }

        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);
            buf.ReadByte();
            ReplyCode = buf.ReadByte();

            if (ReplyCode != 0) return;
            ClusterId = buf.ReadUInt32();
            // Only cluster ids above 10000 are processed; a smaller id is kept in ClusterId but no
            // cluster is touched.
            if (ClusterId > 10000)
            {
                lock (lockObj)
                {
                    Entities.Cluster cluster = null;
                    lock (user.Clusters)
                    {
                        cluster = user.Clusters.FirstOrDefault(p => p.ClusterId == ClusterId);
                        if (cluster == null)
                        {
                            // A cluster first created here has ExternalId 0 until a member-list
                            // reply sets it.
                            cluster = new Entities.Cluster { ClusterId = ClusterId, ExternalId = 0 };
                            user.Clusters.Add(cluster);
                        }
                    }
                    cluster.ReadMemberInfo(buf);
                }
            }
        }
        private static readonly object lockObj = new object();
    }
}
