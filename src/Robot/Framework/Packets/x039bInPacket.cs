/*
 * Reads the reply to x039bOutPacket. The body holds one token, and its bytes are decoded as UTF-8
 * into Code.
 */
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 讨论组请求暗码。Body: token(UTF-8 Code).
	/// </summary>
	internal class x039bInPacket : InPacket
	{
		/// <summary>
		/// 暗码
		/// </summary>
		public string Code { get; set; }

		public x039bInPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			// Only the first token of Data is read, and any bytes after it are left unread.
			Code = Encoding.UTF8.GetString(buf.ReadToken());
		}
	}
}
