/*
 * Reads only the first body byte of the 0x000A reply and keeps it as a raw byte, not a ReplyCode
 * enum.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x000A reply: u8 ReplyCode (0 = ok).
	/// </summary>
	class x000aInPacket : InPacket
	{
		public byte ReplyCode { get; set; }
		public x000aInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ReplyCode = new ByteBuffer(Data).ReadByte();
		}
	}
}
