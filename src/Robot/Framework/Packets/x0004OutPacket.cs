using System.Collections.Generic;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x0004 request: token Token | u8 1 | u8 AddMe when AddMe was set, else token Token | u8 2 | u16 n | n × (u16 code | token value (UTF-8)) for each non-null field (codes as Friend.ReadDetail: 0x4E22 NickName, 0x4E25 Zipcode, 0x4E26 Address, 0x4E27 Phone, 0x4E2A Name, 0x4E2B Email, 0x4E2D HomePage, 0x4E30 Mobile, 0x4E33 Intro, 0x4E35 School, 0x4E54 EnName, 0x5DC2 Guxiang).
	/// </summary>
	class x0004OutPacket : OutPacket
	{
		private byte addMe;
		// The add-me mode is written only when it was set, so a profile change leaves it alone.
		private bool addMeSet;
		public byte[] Token { get; set; }
		public byte AddMe { get { return addMe; } set { addMe = value; addMeSet = true; } }
		public string NickName { get; set; }
		public string Zipcode { get; set; }
		public string Address { get; set; }
		public string Phone { get; set; }
		public string Name { get; set; }
		public string Email { get; set; }
		public string HomePage { get; set; }
		public string Mobile { get; set; }
		public string Intro { get; set; }
		public string School { get; set; }
		public string EnName { get; set; }
		public string Guxiang { get; set; }
		public x0004OutPacket(QQClient client) : base(client, QQCommand.Command0004) { }
		public override byte[] PutBody()
		{
			ByteBuffer buf = new ByteBuffer();
			buf.WriteToken(Token);
			if (addMeSet)
				return buf.Write((byte)1).Write(AddMe).ToArray();
			var fields = new List<KeyValuePair<ushort, string>>();
			if (NickName != null) fields.Add(new KeyValuePair<ushort, string>(0x4e22, NickName));
			if (Zipcode != null) fields.Add(new KeyValuePair<ushort, string>(0x4e25, Zipcode));
			if (Address != null) fields.Add(new KeyValuePair<ushort, string>(0x4e26, Address));
			if (Phone != null) fields.Add(new KeyValuePair<ushort, string>(0x4e27, Phone));
			if (Name != null) fields.Add(new KeyValuePair<ushort, string>(0x4e2a, Name));
			if (Email != null) fields.Add(new KeyValuePair<ushort, string>(0x4e2b, Email));
			if (HomePage != null) fields.Add(new KeyValuePair<ushort, string>(0x4e2d, HomePage));
			if (Mobile != null) fields.Add(new KeyValuePair<ushort, string>(0x4e30, Mobile));
			if (Intro != null) fields.Add(new KeyValuePair<ushort, string>(0x4e33, Intro));
			if (School != null) fields.Add(new KeyValuePair<ushort, string>(0x4e35, School));
			if (EnName != null) fields.Add(new KeyValuePair<ushort, string>(0x4e54, EnName));
			if (Guxiang != null) fields.Add(new KeyValuePair<ushort, string>(0x5dc2, Guxiang));
			buf.Write((byte)2).Write((ushort)fields.Count);
			foreach (var field in fields)
				buf.Write(field.Key).WriteToken(Encoding.UTF8.GetBytes(field.Value));
			return buf.ToArray();
		}
	}
}
