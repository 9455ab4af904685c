/*
 * Frames packets in the 05 layout, with no caching and no TCP prefix: a fixed header, an
 * eight-byte block, BuildHead, the body encrypted with x00d1key1, and the tail.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal abstract class OutPacket05 : OutPacket
	{
		public ushort Seq
		{
			get;
			set;
		}

		public OutPacket05(QQClient client, QQCommand command, bool ack)
			: base(client, command)
		{
			// The header value matters for Packet.Equals. ToBytes writes the 5 directly.
			this.Header = 5;
		}
		public override byte[] ToBytes()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)5);
			buf.Write(QQGlobal.QQ_CLIENT_VERSION);
			buf.Write((ushort)0x0000);
			buf.Write((ushort)Command);
			buf.Write(Sequence);
			buf.Write(user.QQ);
			buf.Write(new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
			buf.Write(BuildHead());
			byte[] body = PutBody();
			byte[] enc = EncryptBody(body);
			buf.Write(enc);
			buf.Write(Tail);
			// The length of the whole frame goes into the zero placeholder at byte offset 3, right
			// after the header byte and the two-byte version.
			ushort len = (ushort)buf.Length;
			buf.Position = 0x03;
			buf.Write(len);
			return buf.ToArray();
		}

		public override byte[] EncryptBody(byte[] body)
		{
			return crypter.Encrypt(body, user.x00d1key1);
		}
	}
}
