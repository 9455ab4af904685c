using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 收到的好友消息或临时会话消息。Body: u32 Sender | u16 Type (0x00A6 NormalIM, 0x00A7 DengLuIM, 0x008D temp session) | [Type 0x008D only: TempSession = token(Token) | token(u16 | u16 TokenType | u16 | time | u32 LiveTime | u32 Sender | u32 Receive | u32 | time | TokenType 0x200: u32 ClusterId | u32 ExternalId; TokenType 0x1C9: u32 | time)] | NormalIM as NormalIM.Read reads it for 0x00CE: u16 L | L bytes | u16 variant (any but 0x0C17) | u32 Sender | u32 Receiver | 16 bytes | u16 MsgType | then MsgType 0x0001: u16 | time SendTime | 23 bytes | 4-byte IP; MsgType 0x0049: nothing; else u16 | time | u16 | MsgType 0x000B: u32 | u8 TotalFragments | u8 FragmentSequence | u16 | u8 AutoReply (0x02 = auto) | 8 bytes | time SendTime | u32 MessageId | FontStyle (FontStyle.Write layout) | elements (u8 type | token) to the end; MsgType 0x00AF: 4 bytes on the first shake, none after.
	/// </summary>
	internal class x00ceInPacket : InPacket
	{
		public uint Sender { get; set; }
		public x00ceSubCommand Type { get; set; }
		public NormalIM Message { get; set; }
		/// <summary>
		/// 临时会话（仅Type为0x008D时）
		/// </summary>
		public TempSession Session { get; set; }

		public x00ceInPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			Sender = buf.ReadUInt32();
			Type = (x00ceSubCommand)buf.ReadUInt16();
			if (Type == x00ceSubCommand.TempIM)
			{
				Session = new TempSession();
				Session.Read(buf);
			}
			Message = new NormalIM(client);
			Message.Read(client, buf, Command);
		}
	}
}
