namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0001 request: body empty.
	/// </summary>
	class x0001OutPacket : OutPacket
	{
		public x0001OutPacket(QQClient client) : base(client, QQCommand.Command0001) { }
	}
}
