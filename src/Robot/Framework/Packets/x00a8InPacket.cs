/*
 * Turns the server's answer to an 0x00A8 add or answer request into Reply and Message, reading the
 * fields in body order.
 */
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00A8 reply: u8 Reply (0 = ok) | token Message (UTF-8).
	/// </summary>
	class x00a8InPacket : InPacket
	{
		public byte Reply { get; set; }
		public string Message { get; set; }
		public x00a8InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			Reply = buf.ReadByte();
			// UTF-8 here matches how x00a8OutPacket encodes its own message.
			Message = Encoding.UTF8.GetString(buf.ReadToken());
		}
	}
}
