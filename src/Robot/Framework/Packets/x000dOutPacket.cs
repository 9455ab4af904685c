using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x000D status change request: u8 QQStatus | token StatusInfo (UTF-8).
	/// </summary>
	class x000dOutPacket : OutPacket
	{
		public QQStatus QQStatus { get; set; }
		public string StatusInfo { get; set; }
		public x000dOutPacket(QQClient client) : base(client, QQCommand.Command000D) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.Write((byte)QQStatus);
			buf.WriteToken(Encoding.UTF8.GetBytes(StatusInfo ?? ""));
			return buf.ToArray();
		}
	}
}
