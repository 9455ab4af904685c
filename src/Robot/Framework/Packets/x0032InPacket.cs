/*
 * Reads FileIndex from the start of a 0032 reply body decrypted with x00d1key1, then consumes a
 * size value after it.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 群文件传输结果
	/// </summary>
	internal class x0032InPacket : InPacket05
	{
		public uint FileIndex { get; set; }
		public bool Finished { get; set; }

		public x0032InPacket(QQClient client, byte[] buffer)
			: base(client, buffer)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			this.FileIndex = buf.ReadUInt32();
			uint size = buf.ReadUInt32();
		}
	}
}
