using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0027 online list request: u32 StartPosition (the reply is x0027InPacket).
	/// </summary>
	class x0027OutPacket : OutPacket
	{
		public uint StartPosition { get; set; }
		public x0027OutPacket(QQClient client) : base(client, QQCommand.Command0027) { }
		public override byte[] PutBody()
		{
			return new ByteBuffer().Write(StartPosition).ToArray();
		}
	}
}
