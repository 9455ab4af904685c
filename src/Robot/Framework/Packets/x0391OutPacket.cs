/*
 * Builds the 0x0391 request for a group's info and web key. Its body is the group number alone,
 * and the reply, x0391InPacket, is not read.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 取群资料与网页密钥（随群成员请求发出）。Body: u32 ExternalId.
	/// </summary>
	internal class x0391OutPacket : OutPacket
	{
		/// <summary>
		/// 群号
		/// </summary>
		public uint ExternalId { get; set; }

		public x0391OutPacket(QQClient client)
			: base(client, QQCommand.Command0391)
		{
		}

		public override byte[] PutBody()
		{
			// ExternalId is the only field written, so the body is one unsigned 32-bit value.
			return new ByteBuffer().Write(ExternalId).ToArray();
		}
	}
}
