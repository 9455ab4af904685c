using System.Collections.Generic;
using System.Linq;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x005C reply: u8 VIP | u16 ActiveDays | u16 Level | u16 UpgradeDays | n × (u32 QQ | u16 Level) to the end.
	/// </summary>
	class x005cInPacket : InPacket
	{
		public byte VIP { get; set; }
		public ushort ActiveDays { get; set; }
		public ushort Level { get; set; }
		public ushort UpgradeDays { get; set; }
		public List<Friend> Friends { get; set; }
		public x005cInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			VIP = buf.ReadByte();
			ActiveDays = buf.ReadUInt16();
			Level = buf.ReadUInt16();
			UpgradeDays = buf.ReadUInt16();
			Friends = new List<Friend>();
			while (buf.HasRemaining)
			{
				uint qq = buf.ReadUInt32();
				// A number not in the friend list gets a stand-alone instance, as in x0027InPacket.
				Friend friend = user.Friends.FirstOrDefault(f => f.QQ == qq) ?? new Friend { QQ = qq };
				friend.Level = buf.ReadUInt16();
				Friends.Add(friend);
			}
		}
	}
}
