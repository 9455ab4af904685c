/*
 * Writes a cluster 8F request: subcommand byte, ClusterId, then Offset and Next. These are the
 * fields ClusterMemberCardsInPacket reads back, in the same order.
 */
using System.Linq;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterMemberCardsOutPacket : x0002OutPacket
	{
		public uint Offset { get; set; }
		public uint Next { get; set; }
		public ClusterMemberCardsOutPacket(QQClient client)
			: base(client, ClusterCommand.Command8F)
		{
		}

		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)SubCommand);
			buf.Write(ClusterId);
			buf.Write(Offset);
			buf.Write(Next);

			return buf.ToArray();
		}

	}
}
