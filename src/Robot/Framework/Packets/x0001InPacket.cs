namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0001 reply: body ignored.
	/// </summary>
	class x0001InPacket : InPacket
	{
		public x0001InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
	}
}
