using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x003E remark request: u8 SubCommand | GET: u32 NextQQ | MODIFY: u32 QQ | token Remark (UTF-8).
	/// </summary>
	class x003eOutPacket : OutPacket
	{
		public x003eSubCommand SubCommand { get; set; }
		public uint NextQQ { get; set; }
		public uint QQ { get; set; }
		public string Remark { get; set; }
		public x003eOutPacket(QQClient client) : base(client, QQCommand.Command003E) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)SubCommand);
			if (SubCommand == x003eSubCommand.MODIFY)
				buf.Write(QQ).WriteToken(Encoding.UTF8.GetBytes(Remark ?? ""));
			else
				buf.Write(NextQQ);
			return buf.ToArray();
		}
	}
}
