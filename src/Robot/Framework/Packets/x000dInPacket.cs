/*
 * Parses the 0x000D status-change reply by reading its first body byte as the reply code.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x000D reply: u8 ReplyCode (0x30 = CHANGE_STATUS_OK).
	/// </summary>
	class x000dInPacket : InPacket
	{
		public ReplyCode ReplyCode { get; set; }
		public x000dInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			// Bytes after the first are left unread.
			ReplyCode = (ReplyCode)new ByteBuffer(Data).ReadByte();
		}
	}
}
