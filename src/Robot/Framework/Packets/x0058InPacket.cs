using System;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0058 keep-alive reply: u16 AliveCount | u8 QQStatus | u32 ServerTime (Unix seconds).
	/// </summary>
	class x0058InPacket : InPacket
	{
		public ushort AliveCount { get; set; }
		public QQStatus QQStatus { get; set; }
		public DateTime ServerTime { get; set; }
		public x0058InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			AliveCount = buf.ReadUInt16();
			QQStatus = (QQStatus)buf.ReadByte();
			ServerTime = buf.ReadDateTime();
		}
	}
}
