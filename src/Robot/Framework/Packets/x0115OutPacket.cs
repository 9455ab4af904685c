using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0115 exact lookup request: token Key (UTF-8).
	/// </summary>
	class x0115OutPacket : OutPacket
	{
		public string Key { get; set; }
		public x0115OutPacket(QQClient client) : base(client, QQCommand.Command0115) { }
		public override byte[] PutBody()
		{
			return new ByteBuffer().WriteToken(Encoding.UTF8.GetBytes(Key ?? "")).ToArray();
		}
	}
}
