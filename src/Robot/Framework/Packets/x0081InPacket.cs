/*
 * Parses a friend status push and puts the new status on the matching entry of the user's friend
 * list, or on a stand-alone Friend when the number is not listed.
 */
using System.Linq;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0081 friend status push: u32 QQ | u8 QQStatus.
	/// </summary>
	class x0081InPacket : InPacket
	{
		public QQStatus QQStatus { get; set; }
		public Friend Friend { get; set; }
		public x0081InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			uint qq = buf.ReadUInt32();
			QQStatus = (QQStatus)buf.ReadByte();
			// Friend is a reference type, so setting QQStatus below changes the list entry itself.
			Friend = user.Friends.FirstOrDefault(f => f.QQ == qq) ?? new Friend { QQ = qq };
			Friend.QQStatus = QQStatus;
		}
	}
}
