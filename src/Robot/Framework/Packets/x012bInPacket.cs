using System.Net;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 离线文件的回复。Body: u8 ReplyCode | token(Key) | token(UTF-8 Guid) | 4-byte IP (network order) | u16 Port | token(Token) | token(UTF-8 Message).
	/// </summary>
	internal class x012bInPacket : InPacket
	{
		public byte ReplyCode { get; set; }
		/// <summary>
		/// 密钥（06）
		/// </summary>
		public byte[] Key { get; set; }
		/// <summary>
		/// 文件Guid（01）
		/// </summary>
		public string Guid { get; set; }
		/// <summary>
		/// 上传服务器（01）
		/// </summary>
		public string IP { get; set; }
		public ushort Port { get; set; }
		/// <summary>
		/// 上传令牌（01）
		/// </summary>
		public byte[] Token { get; set; }
		/// <summary>
		/// 结果提示（02）
		/// </summary>
		public string Message { get; set; }

		public x012bInPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			ReplyCode = buf.ReadByte();
			Key = buf.ReadToken();
			Guid = Encoding.UTF8.GetString(buf.ReadToken());
			IP = new IPAddress(buf.ReadBytes(4)).ToString();
			Port = buf.ReadUInt16();
			Token = buf.ReadToken();
			Message = Encoding.UTF8.GetString(buf.ReadToken());
		}
	}
}
