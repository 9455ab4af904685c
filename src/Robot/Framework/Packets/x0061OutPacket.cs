namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0061 search request: body empty.
	/// </summary>
	class x0061OutPacket : OutPacket
	{
		public x0061OutPacket(QQClient client) : base(client, QQCommand.Command0061) { }
	}
}
