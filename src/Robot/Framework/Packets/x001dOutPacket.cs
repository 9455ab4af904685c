/*
 * Sends a 0x001D command whose body is exactly the SendData array, read when PutBody is called.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Robot.Framework.Utils;
using Robot.Framework.Entities;
namespace Robot.Framework.Packets
{
	class x001dOutPacket : OutPacket
	{
		public byte[] SendData { get; set; }
		public x001dOutPacket(QQClient client) : base(client, QQCommand.Command001D){ }
		public override byte[] PutBody() { return this.SendData; }
	}
}
