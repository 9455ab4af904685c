namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00EC reply (login completion): body ignored; its arrival completes the login.
	/// </summary>
	class x00ecInPacket : InPacket
	{
		public x00ecInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
	}
}
