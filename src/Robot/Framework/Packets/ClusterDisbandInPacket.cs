/*
 * Reads the Command0C response to a group management request. ParseBody skips the first byte,
 * keeps only the reply code and leaves the rest of the data unread.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应发送群管理指令。
    /// </summary>
    class ClusterDisbandInPacket : x0002InPacket
    {
        /// <summary>
        /// 创建发送群管理指令响应包。
        /// </summary>
        /// <param name="inPacket">服务器数据包。</param>
        public ClusterDisbandInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command0C, inPacket)
        {

        }
        /// <summary>
        /// 发送群管理指令答复。
        /// </summary>
        public byte ReplyCode { get; set; }
        private static readonly object lockObj = new object();
        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);

            buf.ReadByte();
            // ReplyCode stays a raw byte here, unlike the ReplyCode enum used by the quit and
            // update replies.
            ReplyCode = buf.ReadByte();
        }
    }
}
