using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0134 group list request: u16 Offset.
	/// </summary>
	class x0134OutPacket : OutPacket
	{
		public ushort Offset { get; set; }
		public x0134OutPacket(QQClient client) : base(client, QQCommand.Command0134) { }
		public override byte[] PutBody()
		{
			return new ByteBuffer().Write(Offset).ToArray();
		}
	}
}
