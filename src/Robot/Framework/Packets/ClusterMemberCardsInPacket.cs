/*
 * Parses a cluster 8F reply. It finds the matching Cluster in the user's list, stores the reply's
 * offset on that Cluster, and lets Cluster.ReadCard turn the remaining bytes into members.
 */
using System.Collections.Generic;
using System.Linq;
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterMemberCardsInPacket : x0002InPacket
	{
		public byte ReplyCode { get; set; }

		public Cluster Cluster { get; set; }

		public uint ClusterId { get; set; }
		public uint Offset { get; set; }
		public uint Next { get; set; }

		public List<ClusterMember> ClusterMembers { get; set; }

		public ClusterMemberCardsInPacket(x0002InPacket inPacket)
			: base(ClusterCommand.Command8F, inPacket)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			buf.ReadByte();
			ReplyCode = buf.ReadByte();
			// Any nonzero reply code leaves ClusterId, Cluster and ClusterMembers at their
			// defaults.
			if (ReplyCode != 0x00)
				return;
			ClusterId = buf.ReadUInt32();
			// The lock is held only for the lookup, not while the found Cluster is updated below.
			lock (user.Clusters) Cluster = user.Clusters.FirstOrDefault(p => p.ClusterId == ClusterId);
			// An unknown cluster id stops parsing before Offset and Next are consumed.
			if (Cluster == null)
				return;
			Cluster.Offset = buf.ReadUInt32();
			Next = buf.ReadUInt32();
			ClusterMembers = Cluster.ReadCard(buf);
		}
	}
}
