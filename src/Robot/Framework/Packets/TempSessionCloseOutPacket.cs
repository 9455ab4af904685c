/*
 * Builds the Command78 request. The body is only the sub-command byte; neither ClusterId nor the
 * Receive property is written.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 发送获取QQ群内打开聊天窗口的令牌包。
    /// </summary>
    internal class TempSessionCloseOutPacket : x0002OutPacket
    {
        /// <summary>
        /// 成员出据。
        /// </summary>
        public uint Receive { get; set; }

        /// <summary>
        /// 创建发送获取QQ群内打开聊天窗口的令牌包。
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public TempSessionCloseOutPacket(QQClient client)
            : base(client, ClusterCommand.Command78)
        {
        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);

            return buf.ToArray();
        }
    }
}
