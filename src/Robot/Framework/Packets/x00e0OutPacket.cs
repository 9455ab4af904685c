/*
 * Builds the request that opens a temporary session, whose body is only the sigT as one UTF-8
 * token.
 */
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 用sigT创建临时会话。Body: token(UTF-8 SignatureText).
	/// </summary>
	internal class x00e0OutPacket : OutPacket
	{
		/// <summary>
		/// sigT
		/// </summary>
		public string SignatureText { get; set; }

		public x00e0OutPacket(QQClient client)
			: base(client, QQCommand.Command00E0)
		{
		}

		public override byte[] PutBody()
		{
			// SignatureText must be set before sending, because GetBytes throws on null.
			return new ByteBuffer().WriteToken(Encoding.UTF8.GetBytes(SignatureText)).ToArray();
		}
	}
}
