/*
 * Builds the 05-format 0030 request. The head is only the user.x00d1token1 token, without the zero
 * uint that x0021OutPacket and x0031OutPacket put first. The body is ClusterId, FileSize, Md5 and
 * SessionKey, then four fixed bytes.
 */
using System.Security.Cryptography;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 群文件上传准备
	/// </summary>
	internal class x0030OutPacket : OutPacket05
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

		public x0030OutPacket(QQClient client)
			: base(client, QQCommand.Command0030, false)
		{
		}
		public override byte[] PutBody()
		{
			return new ByteBuffer()
				.Write(ClusterId)
				.Write(FileSize)
				.Write(Md5)
				.Write(SessionKey)
				.Write(new byte[] { 4, 76, 0, 0 })//状态 4C
				.ToArray();
		}
		public override byte[] BuildHead()
		{
			return new ByteBuffer().WriteToken(user.x00d1token1).ToArray();
		}
	}
}
