/*
 * Reads the reply code and cluster id from the body of a cluster 7E reply that has already been
 * decrypted as an x0002InPacket.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterAckInPacket : x0002InPacket
	{
		public byte ReplyCode { get; set; }

		public uint ClusterId { get; set; }

		public ClusterAckInPacket(x0002InPacket inPacket)
			: base(ClusterCommand.Command7E, inPacket)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			// The first byte is the subcommand. No ReplyCode check guards the ClusterId read here.
			buf.ReadByte();
			ReplyCode = buf.ReadByte();
			ClusterId = buf.ReadUInt32();
		}
	}
}
