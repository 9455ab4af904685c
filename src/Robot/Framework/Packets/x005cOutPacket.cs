using System.Collections.Generic;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x005C level request: u8 Cmd | n × u32 QQ (none when QQ is null).
	/// </summary>
	class x005cOutPacket : OutPacket
	{
		public byte Cmd { get; set; }
		public List<uint> QQ { get; set; }
		public x005cOutPacket(QQClient client) : base(client, QQCommand.Command005C) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write(Cmd);
			if (QQ != null)
				QQ.ForEach(qq => buf.Write(qq));
			return buf.ToArray();
		}
	}
}
