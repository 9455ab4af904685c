using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x000A delete friend request: token Token | token QQ (UTF-8 decimal text).
	/// </summary>
	class x000aOutPacket : OutPacket
	{
		public byte[] Token { get; set; }
		public string QQ { get; set; }
		public x000aOutPacket(QQClient client) : base(client, QQCommand.Command000A) { }
		public override byte[] PutBody()
		{
			return new ByteBuffer().WriteToken(Token).WriteToken(Encoding.UTF8.GetBytes(QQ)).ToArray();
		}
	}
}
