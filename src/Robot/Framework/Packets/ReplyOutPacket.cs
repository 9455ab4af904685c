namespace Robot.Framework.Packets
{
	/// <summary>
	/// Acknowledgement of a 0x0017/0x00CE push, sent with the push's command and sequence: body = Reply (the first 16 bytes of the push's decrypted body, or all of it if shorter).
	/// </summary>
	class ReplyOutPacket : OutPacket
	{
		public byte[] Reply { get; set; }
		public ReplyOutPacket(QQClient client, QQCommand command) : base(client, command) { }
		public override byte[] PutBody()
		{
			return Reply;
		}
	}
}
