/*
 * Reads FileIndex and BlockSize from a 0031 reply body and skips two trailing bytes. Decryption
 * uses InPacket05's x00d1key1.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 群文件上传开始
	/// </summary>
	internal class x0031InPacket : InPacket05
	{
		public uint FileIndex { get; set; }
		public uint BlockSize { get; set; }
		public x0031InPacket(QQClient client, byte[] buffer)
			: base(client, buffer)
		{

		}
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			FileIndex = buf.ReadUInt32();
			BlockSize = buf.ReadUInt32();
			buf.ReadBytes(2);
		}
	}
}
