namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0195 reply: body ignored.
	/// </summary>
	class x0195InPacket : InPacket
	{
		public x0195InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
	}
}
