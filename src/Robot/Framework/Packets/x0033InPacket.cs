namespace Robot.Framework.Packets
{
	/// <summary>
	/// 0x05文件通道的0x0033回复。Body: not read (any bytes).
	/// </summary>
	internal class x0033InPacket : InPacket05
	{
		public x0033InPacket(QQClient client, byte[] buffer)
			: base(client, buffer)
		{
		}
	}
}
