using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00D1 reply: 16 bytes x00d1key1 | token x00d1token1 (the key and token of the 0x05 channel).
	/// </summary>
	class x00d1InPacket : InPacket
	{
		public x00d1InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			user.x00d1key1 = buf.ReadBytes(16);
			user.x00d1token1 = buf.ReadToken();
		}
	}
}
