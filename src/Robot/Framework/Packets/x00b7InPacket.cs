namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00B7 reply: body ignored.
	/// </summary>
	class x00b7InPacket : InPacket
	{
		public x00b7InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
	}
}
