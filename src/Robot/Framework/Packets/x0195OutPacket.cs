namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0195 request: body empty.
	/// </summary>
	class x0195OutPacket : OutPacket
	{
		public x0195OutPacket(QQClient client) : base(client, QQCommand.Command0195) { }
	}
}
