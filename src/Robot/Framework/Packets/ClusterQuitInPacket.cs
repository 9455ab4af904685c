/*
 * Reads the Command09 reply to leaving a group. ParseBody skips one byte, converts the next one to
 * the ReplyCode enum and then reads ClusterId.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应退出群包。
    /// </summary>
    class ClusterQuitInPacket : x0002InPacket
    {
        /// <summary>
        /// 创建响应退出群包。
        /// </summary>
        /// <param name="inPacket">内部数据包。</param>
        public ClusterQuitInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command09, inPacket)
        {
            
        }
        /// <summary>
        /// 退出群操作的回复信息。
        /// </summary>
        public ReplyCode ReplyCode { get; set; }
        public uint ClusterId { get; set; }
        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);
            buf.ReadByte();
            ReplyCode = (ReplyCode)buf.ReadByte();
            // ClusterId is read whatever the reply code is, so it is filled on failure too.
            ClusterId = buf.ReadUInt32();
        }
    }
}
