/*
 * Parses the server's answer to a Command1B admin request in the constructor, reading straight
 * from the wrapped packet's data rather than in a ParseBody override.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;
using Robot.Framework.Net;
namespace Robot.Framework.Packets
{
    class ClusterAdminInPacket : x0002InPacket
    {
        public byte ReplyCode { get; set; }
        public uint ExternalId { get; set; }
        public uint QQ { get; set; }
        public byte Admin { get; set; }

        public ClusterAdminInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command1B, inPacket)
        {
            ByteBuffer buf = new ByteBuffer(inPacket.Data);

            buf.ReadByte();
            ReplyCode = buf.ReadByte();
            // When the reply code is non-zero, the early return leaves ExternalId, QQ and Admin at
            // 0, so check ReplyCode before using them.
            if (ReplyCode != 0) return;
            ExternalId = buf.ReadUInt32();
            buf.ReadUInt32();
            QQ = buf.ReadUInt32();
            Admin = buf.ReadByte();
            
        }
    }
}
