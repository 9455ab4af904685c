/*
 * Builds the 0031 request. Its head matches x0021OutPacket: a zero uint, then the user.x00d1token1
 * token. The body adds FileName as a UTF-8 token after the same ClusterId, FileSize, Md5 and
 * SessionKey fields.
 */
using System.Text;
using System.Security.Cryptography;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 群文件上传开始
	/// </summary>
	internal class x0031OutPacket : OutPacket05
	{
		public uint ClusterId { get; set; }
		/// <summary>
		/// 文件名
		/// </summary>
		public string FileName { get; set; }
		/// <summary>
		/// 文件大小
		/// </summary>
		public uint FileSize { get; set; }
		/// <summary>
		/// 文件MD5值
		/// </summary>
		public byte[] Md5 { get; set; }
		/// <summary>
		/// 属绝
		/// </summary>
		public byte[] SessionKey { get; set; }
		public x0031OutPacket(QQClient client, ByteBuffer buf)
			: base(client, QQCommand.Command0031, false)
		{
		}
		public override byte[] PutBody()
		{
			// Here 1000 is written as an explicit ushort, while x0021OutPacket starts its body
			// with wus(1100).
			return new ByteBuffer()
				.Write((ushort)1000)
				.Write(ClusterId)
				.Write(FileSize)
				.Write(Md5).Write(SessionKey)
				.WriteToken(System.Text.Encoding.UTF8.GetBytes(FileName))
				.Write((ushort)0)
				.ToArray();
		}
		public override byte[] BuildHead()
		{
			return new ByteBuffer()
				.Write(0u)
				.WriteToken(user.x00d1token1)
				.ToArray();
		}
	}
}
