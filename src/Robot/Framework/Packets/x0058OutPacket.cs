namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0058 keep-alive request: body empty.
	/// </summary>
	class x0058OutPacket : OutPacket
	{
		public x0058OutPacket(QQClient client) : base(client, QQCommand.Command0058) { }
	}
}
