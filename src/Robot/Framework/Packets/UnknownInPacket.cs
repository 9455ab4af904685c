namespace Robot.Framework.Packets
{
	/// <summary>
	/// Reply or push of a command without its own class: body kept as Data, not parsed.
	/// </summary>
	class UnknownInPacket : InPacket
	{
		public UnknownInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
	}
}
