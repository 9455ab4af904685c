using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x003C profile request: u32 QQ.
	/// </summary>
	class x003cOutPacket : OutPacket
	{
		public uint QQ { get; set; }
		public x003cOutPacket(QQClient client) : base(client, QQCommand.Command003C) { }
		public override byte[] PutBody()
		{
			return new ByteBuffer().Write(QQ).ToArray();
		}
	}
}
