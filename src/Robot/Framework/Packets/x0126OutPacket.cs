using System.Collections.Generic;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0126 friend info request: n × u32 QQ (one per friend in friends).
	/// </summary>
	class x0126OutPacket : OutPacket
	{
		public List<Friend> friends { get; set; }
		public x0126OutPacket(QQClient client) : base(client, QQCommand.Command0126) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			friends.ForEach(f => buf.Write(f.QQ));
			return buf.ToArray();
		}
	}
}
