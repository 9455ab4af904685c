/*
 * Builds the 0x039B request for a discussion group's code. Its body is ClusterId alone, and
 * x039bInPacket reads the answer.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 取讨论组请求暗码。Body: u32 ClusterId.
	/// </summary>
	internal class x039bOutPacket : OutPacket
	{
		/// <summary>
		/// 讨论组标识
		/// </summary>
		public uint ClusterId { get; set; }

		public x039bOutPacket(QQClient client)
			: base(client, QQCommand.Command039B)
		{
		}

		public override byte[] PutBody()
		{
			// ClusterId is the only field written, so the body is one unsigned 32-bit value.
			return new ByteBuffer().Write(ClusterId).ToArray();
		}
	}
}
