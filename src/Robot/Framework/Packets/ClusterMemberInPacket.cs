/*
 * Parses a cluster 8E reply into a reply code, a cluster id and a QQ number. The Cluster property
 * is not filled here.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterMemberInPacket : x0002InPacket
	{
		public byte ReplyCode { get; set; }

		public Cluster Cluster { get; set; }

		public uint ClusterId { get; set; }
		public uint QQ { get; set; }

		public ClusterMemberInPacket(x0002InPacket inPacket)
			: base(ClusterCommand.Command8E, inPacket)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			buf.ReadByte();
			ReplyCode = buf.ReadByte();
			// A nonzero code returns before ClusterId and QQ are read, so both stay 0.
			if (ReplyCode != 0x00)
				return;
			ClusterId = buf.ReadUInt32();
			QQ = buf.ReadUInt32();
		}
	}
}
