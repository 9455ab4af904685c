/*
 * Parses a cluster 7A reply. When the cluster is in the user's list, it stores the token read near
 * the end of the body on that Cluster's x7aToken.
 */
using System.Linq;
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterTokenInPacket : x0002InPacket
	{
		public byte ReplyCode { get; set; }

		public uint ClusterId { get; set; }
		public uint ExternalId { get; set; }
		public byte[] ClusterToken { get; set; }

		public ClusterTokenInPacket(x0002InPacket inPacket)
			: base(ClusterCommand.Command7A, inPacket)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			buf.ReadByte();
			ReplyCode = buf.ReadByte();
			if (ReplyCode != 0x00)
				return;
			ClusterId = buf.ReadUInt32();

			Cluster cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == ClusterId);
			// If no cluster matches the id, the token is not read and nothing is stored.
			if (cluster != null)
			{
				// The token is found by counting 66 bytes back from the end, so whatever lies
				// between ClusterId and that point is skipped.
				buf.Position = buf.Length - 66;

				cluster.x7aToken = buf.ReadToken();
			}

		}
	}
}
