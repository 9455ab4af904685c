namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00D1 request: body = Payload (raw bytes).
	/// </summary>
	class x00d1OutPacket : OutPacket
	{
		public byte[] Payload { get; set; }
		public x00d1OutPacket(QQClient client) : base(client, QQCommand.Command00D1) { }
		public override byte[] PutBody()
		{
			return Payload;
		}
	}
}
