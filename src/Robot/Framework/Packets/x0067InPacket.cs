using System.Collections.Generic;
using System.Linq;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0067 reply: u8 SubCommand | GET only: n × (u32 QQ | u32 ModifiedTime (Unix seconds) | token of records (u8 0 | u8 len | UTF-8 text)) to the end (Signature.Read after each QQ).
	/// </summary>
	class x0067InPacket : InPacket
	{
		public SignatureSubCmd SubCommand { get; set; }
		public List<Friend> Friends { get; set; }
		public x0067InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			SubCommand = (SignatureSubCmd)buf.ReadByte();
			Friends = new List<Friend>();
			if (SubCommand != SignatureSubCmd.GET) return;
			while (buf.HasRemaining)
			{
				uint qq = buf.ReadUInt32();
				Friend friend = user.Friends.FirstOrDefault(f => f.QQ == qq) ?? new Friend { QQ = qq };
				friend.Signature.Read(buf);
				Friends.Add(friend);
			}
		}
	}
}
