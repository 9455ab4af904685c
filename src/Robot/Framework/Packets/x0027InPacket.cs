/*
 * Parses a page of friends' online info: a finish flag, then entries that each start with a 4-byte
 * number and are read by the Friend itself while more than 16 bytes remain.
 */
using System;
using System.Linq;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	class x0027InPacket : InPacket
	{
		public bool Finished { get; set; }
		public uint Position { get; set; }
		public x0027InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer bodyBuffer = new ByteBuffer(Data);
			this.Finished = bodyBuffer.ReadByte() == 0xff;
			while (bodyBuffer.Remaining > 16)
			{
				uint qq = bodyBuffer.ReadUInt32();
				// An unknown number gets a stand-alone Friend that is not added to user.Friends.
				Friend friend = user.Friends.FirstOrDefault(f => f.QQ == qq);
				if (friend == null)
				{
					friend = new Friend { QQ = qq };
				}
				friend.ReadOnlineInfo(bodyBuffer);
				if (!Finished)
					Position = Math.Max(Position, friend.QQ);
			}
			// When the page is not finished, Position ends one past the highest number seen, so
			// 10005 gives 10006. A finished page leaves it at 1.
			Position++;
		}
	}
}
