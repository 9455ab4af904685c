using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00AE token request: u16 Type | u32 QQ | token Code (UTF-8) | token QQSession (UTF-8).
	/// </summary>
	class x00aeOutPacket : OutPacket
	{
		public ushort Type { get; set; }
		public uint QQ { get; set; }
		public string Code { get; set; }
		public string QQSession { get; set; }
		public x00aeOutPacket(QQClient client) : base(client, QQCommand.Command00AE) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write(Type).Write(QQ);
			buf.WriteToken(Encoding.UTF8.GetBytes(Code ?? ""));
			buf.WriteToken(Encoding.UTF8.GetBytes(QQSession ?? ""));
			return buf.ToArray();
		}
	}
}
