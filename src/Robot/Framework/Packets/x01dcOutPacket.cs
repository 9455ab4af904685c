using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 取群公告。Body: u32 ExternalId | token(ClusterToken).
	/// </summary>
	internal class x01dcOutPacket : OutPacket
	{
		/// <summary>
		/// 群号
		/// </summary>
		public uint ExternalId { get; set; }
		/// <summary>
		/// 0x7A群令牌
		/// </summary>
		public byte[] ClusterToken { get; set; }

		public x01dcOutPacket(QQClient client)
			: base(client, QQCommand.Command01DC)
		{
		}

		public override byte[] PutBody()
		{
			return new ByteBuffer().Write(ExternalId).WriteToken(ClusterToken).ToArray();
		}
	}
}
