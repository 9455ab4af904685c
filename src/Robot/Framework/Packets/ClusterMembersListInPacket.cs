/*
 * Parses a Command72 reply that carries group information and a page of members. After a zero
 * reply code, it finds or adds the Cluster by ClusterId under a lock on user.Clusters and
 * refreshes its ExternalId. It then branches on a tag: tag 3 also reads group info and searches
 * for the paging value, while tag 2 reads that value directly. The cluster then reads members from
 * wherever the position ends up, and Next and Finished go back to the caller.
 */
using System.Linq;
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应获取QQ群信息包。
    /// </summary>
    class ClusterMembersListInPacket : x0002InPacket
    {
        /// <summary>
        /// 响应状态。
        /// </summary>
        public byte ReplyCode { get; set; }
        public Cluster cluster { get; set; }
        public uint tag { get; set; }
        public uint Next { get; set; }
        public bool Finished { get; set; }
        private object lock_cluster = new object();
        /// <summary>
        /// 创建响应获取QQ群信息包。
        /// </summary>
        /// <param name="inPacket">服务器数据包。</param>
        public ClusterMembersListInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command72, inPacket)
        {

        }
        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);
            buf.ReadByte();
            ReplyCode = buf.ReadByte();

            if (ReplyCode != 0) return;
            uint ClusterId = buf.ReadUInt32();
            uint ExternalId = buf.ReadUInt32();
            lock (user.Clusters)
            {
                cluster = user.Clusters.FirstOrDefault(p => p.ClusterId == ClusterId);
                if (cluster == null)
                {
                    cluster = new Cluster() { ClusterId = ClusterId, ExternalId = ExternalId };
                    user.Clusters.Add(cluster);
                }
                else
                    cluster.ExternalId = ExternalId;
                
            }

            tag = buf.ReadUInt32();
            if (tag == 3)
            {
                cluster.ReadInfo(buf);
                uint pos = buf.Position;
                // Next is the uint that starts six bytes before the end; for a 100-byte body it is
                // read from offsets 94 to 97.
                buf.Position = buf.Length - 6;
                Next = buf.ReadUInt32();
                buf.Position = pos;
                // Scans forward one byte at a time for the first occurrence of Next. Each failed
                // 4-byte read is followed by a step back of 3, a net advance of 1. The loop stops
                // when Next is found or four or fewer bytes remain, and the following byte decides
                // Finished.
                while (buf.Remaining > 4 && buf.ReadUInt32() != Next)
                {
                    buf.Position -= 3;
                }
                Finished = buf.ReadByte() == 0;
            }
            else if (tag == 2)
            {
                Next = buf.ReadUInt32();
                Finished = buf.ReadByte() == 0;
            }
            cluster.ReadMember(buf);
        }
    }
}
