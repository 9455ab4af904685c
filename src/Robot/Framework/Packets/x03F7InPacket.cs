/*
 * Reads the reply to a group-message recall. Its single token is decoded as UTF-8 into ret, the
 * server's result text.
 */
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 撤回群消息的回复。Body: token(UTF-8 ret).
	/// </summary>
	internal class x03F7InPacket : InPacket
	{
		/// <summary>
		/// 服务器返回的结果文本
		/// </summary>
		public string ret { get; set; }

		public x03F7InPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			// Only the first token is read, and its text is kept as is rather than checked or
			// turned into a code.
			ret = Encoding.UTF8.GetString(buf.ReadToken());
		}
	}
}
