using System.Text;
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 创建临时会话的回复。Body: u8 ReplyCode | token(UTF-8 Message) | [ReplyCode 0 only: TempSession = token(Token) | token(u16 | u16 TokenType (0x1C9) | u16 | time | u32 LiveTime | u32 Sender | u32 Receive | u32 | time | TokenType 0x200: u32 ClusterId | u32 ExternalId; TokenType 0x1C9: u32 | time)].
	/// </summary>
	internal class x00e0InPacket : InPacket
	{
		public byte ReplyCode { get; set; }
		/// <summary>
		/// 服务器返回的提示
		/// </summary>
		public string Message { get; set; }
		public TempSession TempSession { get; set; }

		public x00e0InPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			ReplyCode = buf.ReadByte();
			Message = Encoding.UTF8.GetString(buf.ReadToken());

			if (ReplyCode != 0) return;
			TempSession = new TempSession();
			TempSession.Read(buf);
			// Kept like TempSessionInPacket keeps its sessions, so that SendTempMessage reuses it
			// for the same receiver instead of opening a new session for every message.
			user.TempSessions.RemoveAll(t => t.TokenType == TempSession.TokenType && t.Receive == TempSession.Receive);
			user.TempSessions.Add(TempSession);
		}
	}
}
