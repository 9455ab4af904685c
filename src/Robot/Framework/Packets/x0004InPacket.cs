/*
 * Reads only the first byte of the 0x0004 reply body, as a ReplyCode; any later bytes are ignored.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0004 reply: u8 ReplyCode (0 = OK).
	/// </summary>
	class x0004InPacket : InPacket
	{
		public ReplyCode ReplyCode { get; set; }
		public x0004InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ReplyCode = (ReplyCode)new ByteBuffer(Data).ReadByte();
		}
	}
}
