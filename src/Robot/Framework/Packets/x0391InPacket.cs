namespace Robot.Framework.Packets
{
	/// <summary>
	/// 取群资料与网页密钥的回复。Body: not read (any bytes).
	/// </summary>
	internal class x0391InPacket : InPacket
	{
		public x0391InPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}
	}
}
