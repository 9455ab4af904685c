using System.Linq;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0126 reply: n × (u32 QQ | u16 Header | u8 Age | u8 Gender | u8 len | UTF-8 NickName | 32 bytes) to the end (Friend.ReadInfo after each QQ).
	/// </summary>
	class x0126InPacket : InPacket
	{
		public x0126InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			while (buf.HasRemaining)
			{
				uint qq = buf.ReadUInt32();
				// Only friends in the list are updated; other numbers are read and dropped.
				Friend friend = user.Friends.FirstOrDefault(f => f.QQ == qq) ?? new Friend { QQ = qq };
				friend.ReadInfo(buf);
			}
		}
	}
}
