/*
 * Builds a cluster 7D request that writes one of two four-byte values after the cluster id and a
 * fixed byte, chosen by DisableAllMessage.
 */
using System.Linq;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterMessageSwitchOutPacket : x0002OutPacket
	{
		public bool DisableAllMessage { get; set; }

		public ClusterMessageSwitchOutPacket(QQClient client)
			: base(client, ClusterCommand.Command7D)
		{

		}

		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)SubCommand);
			buf.Write(ClusterId);
			buf.Write((byte)0x20);
			// Both branches write four bytes, so the body length is the same either way.
			if (DisableAllMessage)
				buf.Write(new byte[] { 0xff, 0xff, 0xff, 0xff });
			else
				buf.Write(0x00000000u);
			return buf.ToArray();
		}
	}
}
