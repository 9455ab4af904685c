using System.Linq;
using System.Text;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0134 reply: u16 Offset | u16 MemberCount | u8 Finished (0 = more pages follow) | MemberCount × (u32 ClusterId | u32 ExternalId | token Name (UTF-8)).
	/// </summary>
	class x0134InPacket : InPacket
	{
		public ushort Offset { get; set; }
		public ushort MemberCount { get; set; }
		public bool Finished { get; set; }
		public x0134InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			Offset = buf.ReadUInt16();
			MemberCount = buf.ReadUInt16();
			Finished = buf.ReadBool();
			for (int i = 0; i < MemberCount; i++)
			{
				uint clusterId = buf.ReadUInt32();
				uint externalId = buf.ReadUInt32();
				string name = Encoding.UTF8.GetString(buf.ReadToken());
				// A group already in the list keeps its object (and its members); only its ids and name
				// are refreshed.
				lock (user.Clusters)
				{
					Cluster cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == clusterId);
					if (cluster == null)
					{
						cluster = new Cluster() { ClusterId = clusterId };
						user.Clusters.Add(cluster);
					}
					cluster.ExternalId = externalId;
					cluster.Name = name;
				}
			}
		}
	}
}
