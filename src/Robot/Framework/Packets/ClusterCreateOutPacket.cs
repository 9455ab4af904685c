/*
 * Builds the Command30 request that creates a discussion group: a header of the sub-command byte,
 * a byte 1 and a zero uint, then the UTF-8 title after a one-byte length, then each member number.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Robot.Framework.Entities;
using Robot.Framework.Utils;
using Robot.Framework.Net;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 建立讨论组
    /// </summary>
    class ClusterCreateOutPacket : x0002OutPacket
    {
        public List<uint> members { get; set; }

        public ClusterCreateOutPacket(QQClient client) : base(client, ClusterCommand.Command30)
        {

        }
        public string Title { get; set; }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write((byte)1);
            buf.Write(0u);

            // Title and members must both be set before PutBody, because a null Title makes
            // Encoding.UTF8.GetBytes throw. The byte cast below keeps only the low 8 bits of the
            // length, so a 300-byte title is announced as 44.
            var title= Encoding.UTF8.GetBytes(Title);
            buf.wb((byte)title.Length);
            buf.Write(title);
           members.ForEach(t=> buf.Write(t));
            return buf.ToArray();
        }
    }
}
