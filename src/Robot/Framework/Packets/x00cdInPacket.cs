namespace Robot.Framework.Packets
{
	/// <summary>
	/// 发送好友消息的回复。Body: not read (any bytes; only its arrival counts).
	/// </summary>
	internal class x00cdInPacket : InPacket
	{
		public x00cdInPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}
	}
}
