using System.Net;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 好友图片文件令牌。Body: u8 SubCommand | 4-byte ServerIP (network order) | token(FileToken) | token(UploadKey) | token(DownloadKey).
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
		public byte[] FileToken { get; set; }
		/// <summary>
		/// 上传ukey（01）
		/// </summary>
		public byte[] UploadKey { get; set; }
		/// <summary>
		/// 下载rkey（02）
		/// </summary>
		public byte[] DownloadKey { get; set; }

		public x0129InPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			SubCommand = (x0129SubCommand)buf.ReadByte();
			ServerIP = new IPAddress(buf.ReadBytes(4));
			FileToken = buf.ReadToken();
			UploadKey = buf.ReadToken();
			DownloadKey = buf.ReadToken();
		}
	}
}
