/*
 * Reads the Command08 reply that pairs with ClusterUpdateOutPacket. ParseBody skips one byte,
 * reads the ReplyCode enum and then reads ClusterId whatever the reply code is.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// QQ群回复管理信息操作包。
    /// </summary>
    class ClusterUpdateInPacket : x0002InPacket
    {
        /// <summary>
        /// 初始化QQ群回复管理信息操作包。
        /// </summary>
        /// <param name="inPacket">内部数据包。</param>
        public ClusterUpdateInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command08, inPacket)
        {

        }

        /// <summary>
        /// 回复信息状态。
        /// </summary>
        public ReplyCode ReplyCode { get; set; }
        public uint ClusterId { get; set; }

        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);

            buf.ReadByte();
            ReplyCode = (ReplyCode)(buf.ReadByte());
            ClusterId = buf.ReadUInt32();
        }
    }
}
