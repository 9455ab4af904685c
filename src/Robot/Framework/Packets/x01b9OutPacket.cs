/*
 * Builds the request for a friend voice message's download address, sending the token found in
 * that voice message.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 取好友语音下载地址。Body: u8 SubCmd | token(token).
	/// </summary>
	internal class x01b9OutPacket : OutPacket
	{
		public byte SubCmd { get; set; }
		/// <summary>
		/// 语音消息中的令牌
		/// </summary>
		public byte[] token { get; set; }

		public x01b9OutPacket(QQClient client)
			: base(client, QQCommand.Command01B9)
		{
		}

		public override byte[] PutBody()
		{
			// Write returns the buffer, so the fields chain in body order.
			return new ByteBuffer().Write(SubCmd).WriteToken(token).ToArray();
		}
	}
}
