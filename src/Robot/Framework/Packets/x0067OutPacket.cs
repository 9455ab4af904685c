using System.Collections.Generic;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0067 signature request: u8 SubCommand | GET: n × u32 QQ | MODIFY: token Signature (UTF-8) | DELETE: nothing more.
	/// </summary>
	class x0067OutPacket : OutPacket
	{
		public SignatureSubCmd SubCommand { get; set; }
		public List<uint> QQ { get; set; }
		public string Signature { get; set; }
		public x0067OutPacket(QQClient client) : base(client, QQCommand.Command0067) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)SubCommand);
			switch (SubCommand)
			{
				case SignatureSubCmd.GET:
					QQ.ForEach(qq => buf.Write(qq));
					break;
				case SignatureSubCmd.MODIFY:
					buf.WriteToken(Encoding.UTF8.GetBytes(Signature ?? ""));
					break;
			}
			return buf.ToArray();
		}
	}
}
