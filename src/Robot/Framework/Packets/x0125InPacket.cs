namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0125 packet: body ignored.
	/// </summary>
	class x0125InPacket : InPacket
	{
		public x0125InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
	}
}
