using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 发送临时会话消息（一个分片）。Body: u32 Receive | u32 ExternalId | u16 MsgType | token(Token) | token(TokenAE) | u8 TotalFragments | u8 FragmentSequence | token(FontStyle as FontStyle.Write writes it) | token(MessageBytes).
	/// </summary>
	internal class x00e2OutPacket : OutPacket
	{
		/// <summary>
		/// 接收方QQ
		/// </summary>
		public uint Receive { get; set; }
		/// <summary>
		/// 群号（群临时会话），直接临时会话为0
		/// </summary>
		public uint ExternalId { get; set; }
		public NormalIMType MsgType { get; set; }
		/// <summary>
		/// 临时会话令牌
		/// </summary>
		public byte[] Token { get; set; }
		/// <summary>
		/// 0x00AE令牌
		/// </summary>
		public byte[] TokenAE { get; set; }
		public FontStyle FontStyle { get; set; }
		/// <summary>
		/// 消息分片：TotalFragments、FragmentSequence、MessageBytes
		/// </summary>
		public NormalIM Message { get; set; }

		public x00e2OutPacket(QQClient client)
			: base(client, QQCommand.Command00E2)
		{
		}

		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write(Receive);
			buf.Write(ExternalId);
			buf.Write((ushort)MsgType);
			buf.WriteToken(Token);
			buf.WriteToken(TokenAE);
			buf.Write(Message.TotalFragments);
			buf.Write(Message.FragmentSequence);
			// As in ClusterMessageOutPacket, a missing style falls back to the configured font.
			if (FontStyle == null) FontStyle = new FontStyle(client.Config);
			ByteBuffer style = new ByteBuffer();
			FontStyle.Write(style);
			buf.WriteToken(style.ToArray());
			buf.WriteToken(Message.MessageBytes);
			return buf.ToArray();
		}
	}
}
