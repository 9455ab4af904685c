/*
 * Wraps the Command78 server packet. ParseBody places the data in a ByteBuffer but reads nothing,
 * so ReplyCode, ClusterId, ExternalId and TempSession keep their defaults.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 获取QQ群内打开聊天窗口的令牌。
    /// </summary>
    internal class TempSessionCloseInPacket : x0002InPacket
    {
        /// <summary>
        /// 获取聊天窗口令牌状态信息。
        /// </summary>
        public byte ReplyCode { get; set; }

        public uint ClusterId { get; set; }
        public uint ExternalId { get; set; }
        public TempSession TempSession { get; set; }

        /// <summary>
        /// 创建获取QQ群内打开聊天窗口的令牌包。
        /// </summary>
        /// <param name="inPacket">服务器数据包。</param>
        public TempSessionCloseInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command78, inPacket)
        {
        }

        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);
        }
    }
}
