/*
 * Parses the Command33 discussion-group reply in the constructor. It then finds or adds the
 * Subject with the same ClusterId in user.Subjects and lets that Subject read the rest of the
 * buffer.
 */
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Utils;
using System.Linq;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应关于讨论组的请求外部包返回
    /// </summary>
    internal class ClusterSubjectInPacket : x0002InPacket
    {
        public Subject subject { get; set; }
        public byte ReplyCode { get; set; }
        public uint ClusterId { get; set; }
        public uint ExternalId { get; set; }

        public ClusterSubjectInPacket(x0002InPacket inPacket) : base(ClusterCommand.Command33, inPacket)
        {
            ByteBuffer buf = new ByteBuffer(inPacket.Data);
            buf.ReadByte();
            ReplyCode = buf.ReadByte();
            buf.ReadByte();
            ExternalId = buf.ReadUInt32();
            ClusterId = buf.ReadUInt32();
            // Only the lookup and insert run under the lock on user.Subjects; ReadInfo runs after
            // it. Repeated replies for one ClusterId update the same Subject instead of adding
            // duplicates.
            lock (user.Subjects)
            {
                subject = user.Subjects.FirstOrDefault(t => t.ClusterId == ClusterId);
                if (subject == null)
                {
                    subject = new Subject { ClusterId = ClusterId };
                    user.Subjects.Add(subject);
                }
            }
            subject.ReadInfo(buf);
        }
    }
}
