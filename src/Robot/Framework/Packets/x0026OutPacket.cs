/*
 * Builds a 0026 request whose head is only FileIndex and whose body is the single value 1100
 * written through wus.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 删除群文件
	/// </summary>
	internal class x0026OutPacket : OutPacket05
	{
		public uint FileIndex { get; set; }
		public x0026OutPacket(QQClient client)
			: base(client, QQCommand.Command0026, false)
		{
		}

		public override byte[] PutBody()
		{
			return new ByteBuffer().wus(1100).ToArray();
		}
		public override byte[] BuildHead()
		{
			return new ByteBuffer().Write(FileIndex).ToArray();
		}
	}
}
