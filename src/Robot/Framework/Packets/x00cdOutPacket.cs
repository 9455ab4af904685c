using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 发送好友消息（一个分片）。Body: u32 Receive | u16 MsgType | u8 TotalFragments | u8 FragmentSequence | u32 MessageId | token(FontStyle as FontStyle.Write writes it) | token(MessageBytes).
	/// </summary>
	internal class x00cdOutPacket : OutPacket
	{
		/// <summary>
		/// 接收方QQ
		/// </summary>
		public uint Receive { get; set; }
		public NormalIMType MsgType { get; set; }
		/// <summary>
		/// 消息分片：TotalFragments、FragmentSequence、MessageBytes
		/// </summary>
		public NormalIM Message { get; set; }
		public uint MessageId { get; set; }
		/// <summary>
		/// 字体样式，为空时使用配置的字体
		/// </summary>
		public FontStyle FontStyle { get; set; }

		public x00cdOutPacket(QQClient client)
			: base(client, QQCommand.Command00CD)
		{
		}

		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write(Receive);
			buf.Write((ushort)MsgType);
			buf.Write(Message.TotalFragments);
			buf.Write(Message.FragmentSequence);
			buf.Write(MessageId);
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
