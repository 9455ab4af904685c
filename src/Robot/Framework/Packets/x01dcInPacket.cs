using System;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 群公告（请求的回复，或公告修改后的推送）。Body: u32 ExternalId | u32 QQ | time ModifyTime | token(UTF-8 Title) | token(UTF-8 Notice).
	/// </summary>
	internal class x01dcInPacket : InPacket
	{
		/// <summary>
		/// 群号
		/// </summary>
		public uint ExternalId { get; set; }
		/// <summary>
		/// 修改公告的成员
		/// </summary>
		public uint QQ { get; set; }
		public DateTime ModifyTime { get; set; }
		public string Title { get; set; }
		public string Notice { get; set; }

		public x01dcInPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			ExternalId = buf.ReadUInt32();
			QQ = buf.ReadUInt32();
			ModifyTime = buf.ReadDateTime();
			Title = Encoding.UTF8.GetString(buf.ReadToken());
			Notice = Encoding.UTF8.GetString(buf.ReadToken());
		}
	}
}
