namespace Robot.Framework.Packets
{
	/// <summary>
	/// Request for any command: the frame's command is Cmd; body = body (raw bytes). The reply is parsed by that command's class.
	/// </summary>
	class UnknownOutPacket : OutPacket
	{
		/// <summary>
		/// Setting Cmd sets Command, so the header carries it and the reply is matched to this packet.
		/// </summary>
		public ushort Cmd { get { return (ushort)Command; } set { Command = (QQCommand)value; } }
		public byte[] body { get; set; }
		public UnknownOutPacket(QQClient client, QQCommand command) : base(client, command) { }
		public override byte[] PutBody()
		{
			return body;
		}
	}
}
