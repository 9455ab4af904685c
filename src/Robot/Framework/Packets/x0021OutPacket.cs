/*
 * Builds the 05-format 0021 request. The head is a zero uint followed by user.x00d1token1 as a
 * token, and the body carries ClusterId, FileSize, Md5 and SessionKey between two wus values.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 取群文件
	/// </summary>
	internal class x0021OutPacket : OutPacket05
	{
		public uint ClusterId { get; set; }
		public uint FileSize { get; set; }
		public byte[] Md5 { get; set; }
		public byte[] SessionKey { get; set; }
		public x0021OutPacket(QQClient client)
			: base(client, QQCommand.Command0021, false)
		{
		}

		public override byte[] PutBody()
		{
			return new ByteBuffer().wus(1100).Write(ClusterId).Write(FileSize).Write(Md5).Write(SessionKey).wus(0).ToArray();
		}
		public override byte[] BuildHead()
		{
			return new ByteBuffer().Write(0u).WriteToken(user.x00d1token1).ToArray();
		}
	}
}
