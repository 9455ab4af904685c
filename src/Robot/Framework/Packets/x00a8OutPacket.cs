using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00A8 add / answer request: u8 Agree | u32 QQ | token x18token | token x20token | token Message (UTF-8).
	/// </summary>
	class x00a8OutPacket : OutPacket
	{
		public AddFriendAuthSubCmd Agree { get; set; }
		public uint QQ { get; set; }
		public byte[] x18token { get; set; }
		public byte[] x20token { get; set; }
		public string Message { get; set; }
		public x00a8OutPacket(QQClient client) : base(client, QQCommand.Command00A8) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)Agree).Write(QQ);
			buf.WriteToken(x18token ?? new byte[0]);
			buf.WriteToken(x20token ?? new byte[0]);
			buf.WriteToken(Encoding.UTF8.GetBytes(Message ?? ""));
			return buf.ToArray();
		}
	}
}
