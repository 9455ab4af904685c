namespace Robot.Framework.Packets
{
    /// <summary>
    /// 0x006D发送包
    /// </summary>
    class x006DOutPacket : OutPacket
    {
        /// <summary>
        /// 创建0x006D数据包
        /// </summary>
        public x006DOutPacket(QQClient client)
            : base(client, QQCommand.Command006D)
        {
        }

        /// <summary>
        /// 返回包体（解密）
        /// </summary>
        public override byte[] PutBody()
        {
            // The body is always the single byte 0x01.
            return new byte[] { 0x01 };
        }
    }
}
