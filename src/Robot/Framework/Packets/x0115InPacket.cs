using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0115 reply: u8 len | len bytes (u32 QQ | u8 0 | u8 QQStatus | 4 bytes | u8 n | UTF-8 NickName | u16 Header | u8 0 | 12 bytes area (3 × 4 ASCII codes, zeros = none) | token AddFriendToken | u16 0 | u8 Gender | u8 Age) (Friend.ReadSearchResult1).
	/// </summary>
	class x0115InPacket : InPacket
	{
		public Friend Friend { get; set; }
		public x0115InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			Friend = new Friend();
			Friend.ReadSearchResult1(new ByteBuffer(Data));
		}
	}
}
