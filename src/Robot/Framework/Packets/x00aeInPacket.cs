using System.Text;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x00AE reply: u16 Type | u8 ReplyCode | ReplyCode 0: token Token | otherwise: token captcha Url (UTF-8, empty = no captcha).
	/// </summary>
	class x00aeInPacket : InPacket
	{
		public ushort Type { get; set; }
		public byte ReplyCode { get; set; }
		public byte[] Token { get; set; }
		public VerifyCode VerifyCode { get; set; }
		public x00aeInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			Type = buf.ReadUInt16();
			ReplyCode = buf.ReadByte();
			if (ReplyCode == 0)
			{
				Token = buf.ReadToken();
				return;
			}
			string url = Encoding.UTF8.GetString(buf.ReadToken());
			if (url.Length > 0)
			{
				// The captcha is registered so that SendVerifyCode can find it by its session.
				VerifyCode = new VerifyCode(url, Type, (OutPacket as x00aeOutPacket)?.QQ ?? 0);
				user.VerifyCodes.Add(VerifyCode);
			}
		}
	}
}
