/*
 * Builds the body of a cluster 8E request. The body carries a member's QQ number and a card string
 * encoded as UTF-8.
 */
using System.Linq;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal class ClusterCardOutPacket : x0002OutPacket
	{
		public uint QQ { get; set; }
		public string Card { get; set; }

		public ClusterCardOutPacket(QQClient client)
			: base(client, ClusterCommand.Command8E)
		{
		}

		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)SubCommand);
			buf.Write(ClusterId);
			buf.Write(QQ);
			buf.Write(new byte[3]);
			// A null Card makes GetBytes throw here. OutPacket.ToBytes catches this, logs it,
			// signals reset and returns null.
			byte[] token = Encoding.UTF8.GetBytes(Card);
			buf.WriteToken(token);

			buf.Write(new byte[] { 0x02, 0x00, 0x00, 0x00 });

			return buf.ToArray();
		}
	}
}
