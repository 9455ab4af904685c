namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x01BB packet: body ignored.
	/// </summary>
	class x01bbInPacket : InPacket
	{
		public x01bbInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
	}
}
