namespace Robot.Framework.Packets
{
	/// <summary>
	/// 发送临时会话消息的回复。Body: not read (any bytes).
	/// </summary>
	internal class x00e2InPacket : InPacket
	{
		public x00e2InPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}
	}
}
