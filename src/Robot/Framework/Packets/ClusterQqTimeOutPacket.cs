/*
 * Builds a cluster 7E request: subcommand, ClusterId and three fixed bytes, followed by a member
 * QQ number and a Time value written as a raw uint.
 */
using System.Linq;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterQqTimeOutPacket : x0002OutPacket
	{
		public uint QQ { get; set; }
		public uint Time { get; set; }

		public ClusterQqTimeOutPacket(QQClient client)
			: base(client, ClusterCommand.Command7E)
		{
		}

		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)SubCommand);
			buf.Write(ClusterId);
			buf.Write(new byte[] { 0x20, 0x00, 0x01 });
			buf.Write(QQ);
			buf.Write(Time);
			return buf.ToArray();
		}
	}
}
