using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 好友图片文件：01取上传令牌，02取下载密钥。Body: u8 SubCommand | u32 QQ | token(UTF-8 FileName) | u32 FileSize | token(md5) (empty when not set).
	/// </summary>
	internal class x0129OutPacket : OutPacket
	{
		public x0129SubCommand SubCommand { get; set; }
		/// <summary>
		/// 对方QQ
		/// </summary>
		public uint QQ { get; set; }
		public string FileName { get; set; }
		public uint FileSize { get; set; }
		public byte[] md5 { get; set; }

		public x0129OutPacket(QQClient client)
			: base(client, QQCommand.Command0129)
		{
		}

		public override byte[] PutBody()
		{
			return new ByteBuffer()
				.Write((byte)SubCommand)
				.Write(QQ)
				.WriteToken(Encoding.UTF8.GetBytes(FileName))
				.Write(FileSize)
				// The download request (02) sets no md5.
				.WriteToken(md5 ?? new byte[0])
				.ToArray();
		}
	}
}
