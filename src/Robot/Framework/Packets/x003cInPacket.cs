using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x003C reply: u32 QQ | u16 n | n × (u16 code | token data) (Friend.ReadDetail codes, e.g. 0x4E22 NickName).
	/// </summary>
	class x003cInPacket : InPacket
	{
		public Friend Friend { get; set; }
		public x003cInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			Friend = new Friend { QQ = buf.ReadUInt32() };
			Friend.ReadDetail(buf);
		}
	}
}
