using System.Linq;
using System.Text;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x003E reply: u8 SubCommand | u8 ReplyCode (0 = OK) | GET only: u32 NextQQ (0 = last page) | n × (u32 QQ | token Remark (UTF-8)) to the end.
	/// </summary>
	class x003eInPacket : InPacket
	{
		public uint NextQQ { get; set; }
		public ReplyCode ReplyCode { get; set; }
		public x003eInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			x003eSubCommand subCommand = (x003eSubCommand)buf.ReadByte();
			ReplyCode = (ReplyCode)buf.ReadByte();
			if (subCommand != x003eSubCommand.GET) return;
			NextQQ = buf.ReadUInt32();
			while (buf.HasRemaining)
			{
				uint qq = buf.ReadUInt32();
				string remark = Encoding.UTF8.GetString(buf.ReadToken());
				// The remark list holds every friend, so a number not yet in the friend list is added.
				Friend friend = user.Friends.FirstOrDefault(f => f.QQ == qq);
				if (friend == null)
				{
					friend = new Friend { QQ = qq };
					user.Friends.Add(friend);
				}
				friend.Remark = remark;
			}
		}
	}
}
