using System.IO;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 离线文件：06取密钥，01登记文件，02确认上传。Body: u8 SubCommand | u32 QQ | token(Key) | token(UTF-8 file name of File, without folder) | token(md5) | token(UTF-8 Guid) (fields not set are 0 / empty).
	/// </summary>
	internal class x012bOutPacket : OutPacket
	{
		public x012bSubCommand SubCommand { get; set; }
		/// <summary>
		/// 对方QQ
		/// </summary>
		public uint QQ { get; set; }
		public byte[] Key { get; set; }
		/// <summary>
		/// 文件路径
		/// </summary>
		public string File { get; set; }
		public byte[] md5 { get; set; }
		public string Guid { get; set; }

		public x012bOutPacket(QQClient client)
			: base(client, QQCommand.Command012B)
		{
		}

		public override byte[] PutBody()
		{
			// Each step sets only its own fields; the others go out as 0 or empty tokens.
			return new ByteBuffer()
				.Write((byte)SubCommand)
				.Write(QQ)
				.WriteToken(Key ?? new byte[0])
				.WriteToken(Encoding.UTF8.GetBytes(File == null ? "" : Path.GetFileName(File)))
				.WriteToken(md5 ?? new byte[0])
				.WriteToken(Encoding.UTF8.GetBytes(Guid ?? ""))
				.ToArray();
		}
	}
}
