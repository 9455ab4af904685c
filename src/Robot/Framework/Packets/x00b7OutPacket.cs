using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00B7 add-me questions request: u8 Type | u8 n | n × token Text (UTF-8).
	/// </summary>
	class x00b7OutPacket : OutPacket
	{
		public byte Type { get; set; }
		public string[] Text { get; set; }
		public x00b7OutPacket(QQClient client) : base(client, QQCommand.Command00B7) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write(Type).Write((byte)Text.Length);
			foreach (string text in Text)
				buf.WriteToken(Encoding.UTF8.GetBytes(text ?? ""));
			return buf.ToArray();
		}
	}
}
