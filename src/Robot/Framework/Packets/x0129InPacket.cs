using System.Net;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 好友图片文件令牌。Body: u8 SubCommand | 4-byte ServerIP (network order) | token(len25Token) | token(len0130Token) | token(len40Token).
	/// </summary>
	internal class x0129InPacket : InPacket
	{
		public x0129SubCommand SubCommand { get; set; }
		/// <summary>
		/// 文件服务器
		/// </summary>
		public IPAddress ServerIP { get; set; }
		/// <summary>
		/// 图片消息中的文件令牌（01）
		/// </summary>
		public byte[] len25Token { get; set; }
		/// <summary>
		/// 上传ukey（01）
		/// </summary>
		public byte[] len0130Token { get; set; }
		/// <summary>
		/// 下载rkey（02）
		/// </summary>
		public byte[] len40Token { get; set; }

		public x0129InPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			SubCommand = (x0129SubCommand)buf.ReadByte();
			ServerIP = new IPAddress(buf.ReadBytes(4));
			len25Token = buf.ReadToken();
			len0130Token = buf.ReadToken();
			len40Token = buf.ReadToken();
		}
	}
}
