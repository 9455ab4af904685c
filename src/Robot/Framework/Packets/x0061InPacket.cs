using System.Collections.Generic;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0061 reply: u16 n | n × (u32 QQ | u8 Gender | u8 0 | u8 Age | u8 0 | u8 QQStatus | u8 len | UTF-8 NickName | 12 bytes area (3 × 4 ASCII codes, zeros = none) | u16 Header | 3 bytes) (Friend.ReadSearchResult).
	/// </summary>
	class x0061InPacket : InPacket
	{
		public List<Friend> Friends { get; set; }
		public x0061InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			Friends = new List<Friend>();
			ushort count = buf.ReadUInt16();
			for (int i = 0; i < count; i++)
			{
				Friend friend = new Friend();
				friend.ReadSearchResult(buf);
				Friends.Add(friend);
			}
		}
	}
}
