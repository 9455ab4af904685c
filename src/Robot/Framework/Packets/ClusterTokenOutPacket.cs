/*
 * Builds a cluster 7A request whose body is only the subcommand byte and ClusterId. PacketParse
 * hands subcommand 7A replies to ClusterTokenInPacket.
 */
using System.Linq;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterTokenOutPacket : x0002OutPacket
	{
		public uint Next { get; set; }
		public ClusterTokenOutPacket(QQClient client)
			: base(client, ClusterCommand.Command7A)
		{
		}

		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)SubCommand);
			buf.Write(ClusterId);
			return buf.ToArray();
		}
	}
}
