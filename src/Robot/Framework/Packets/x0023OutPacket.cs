/*
 * Builds the 0023 request, which is never resent and never encrypted. Its head is FileIndex, and
 * its body is a random uint followed by a token built from either Payload or the file fields.
 */
using System;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 群文件上传完成
	/// </summary>
	internal class x0023OutPacket : OutPacket05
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
		/// 文件索引
		/// </summary>
		public uint FileIndex { get; set; }
		/// <summary>
		/// 属绝
		/// </summary>
		public byte[] SessionKey { get; set; }
		/// <summary>
		/// 原始数据
		/// </summary>
		public byte[] Payload { get; set; }

		public x0023OutPacket(QQClient client)
			: base(client, QQCommand.Command0023, false)
		{
			this.ResendCount = 0;
		}

		public override byte[] PutBody()
		{
			var buf = new ByteBuffer();
			// When Payload is set it is sent as it is, and the file fields are ignored.
			if (Payload != null)
				buf.Write(Payload);
			else
			{
				// The leading wus(0) is a placeholder that is overwritten below with the inner
				// length, and that length counts the placeholder itself. A null FileName makes
				// GetBytes throw, and OutPacket05.ToBytes does not catch it.
				buf.wus(0)
				.Write(Md5)
				.Write(SessionKey)
				.Write(FileSize)
				.WriteToken(System.Text.Encoding.UTF8.GetBytes(FileName))
				.Write((uint)0).Write((uint)0);
				uint len = buf.Length;
				buf.Position = 0;
				buf.wus((ushort)len);
			}
			return new ByteBuffer().Write((uint)Util.Random.Next()).WriteToken(buf.ToArray()).ToArray();
		}

		public override byte[] BuildHead()
		{
			return new ByteBuffer().Write(FileIndex).ToArray();
		}

		public override byte[] EncryptBody(byte[] body)
		{
			return body;
		}
	}
}
