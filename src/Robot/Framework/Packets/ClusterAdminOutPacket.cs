/*
 * Builds the Command1B request body: the sub-command byte, the inherited ExternalId, then QQ and
 * Admin.
 */
using System.Linq;

using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    class ClusterAdminOutPacket : x0002OutPacket
    {
        public byte Admin { get; set; }
        public uint QQ { get; set; }
        /// <param name="client">QQ客户端。</param>
        public ClusterAdminOutPacket(QQClient client)
            : base(client, ClusterCommand.Command1B)
        {

        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ExternalId);
            buf.Write(QQ);
            // QQ is written before Admin, the reverse of their declaration order; swapping these
            // writes changes the wire layout.
            buf.Write(Admin);
            return buf.ToArray();
        }
    }
}
