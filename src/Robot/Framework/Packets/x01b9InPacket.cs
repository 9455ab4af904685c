using System.Net;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 好友语音下载地址。Body: 4-byte ip (network order) | u16 port | token(token).
	/// </summary>
	internal class x01b9InPacket : InPacket
	{
		public string ip { get; set; }
		public ushort port { get; set; }
		/// <summary>
		/// 下载rkey
		/// </summary>
		public byte[] token { get; set; }

		public x01b9InPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			ip = new IPAddress(buf.ReadBytes(4)).ToString();
			port = buf.ReadUInt16();
			token = buf.ReadToken();
		}
	}
}
