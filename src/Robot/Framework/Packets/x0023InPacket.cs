/*
 * Parses a 0023 body that arrives unencrypted, because DecryptBody returns it unchanged. Finish is
 * true only when the byte after the two skipped fields equals 2.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 群文件上传完成通知
	/// </summary>
	internal class x0023InPacket : InPacket05
	{
		/// <summary>
		/// 上传结果
		/// </summary>
		public bool Finish { get; set; }
		public uint FileIndex { get; set; }

		public x0023InPacket(QQClient client, byte[] buffer)
			: base(client, buffer)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			this.FileIndex = buf.ReadUInt32();
			buf.ReadUInt32();
			buf.ReadUInt16();
			this.Finish = buf.ReadByte() == 2;
		}

		public override byte[] DecryptBody(byte[] data)
		{
			return data;
		}
	}
}
