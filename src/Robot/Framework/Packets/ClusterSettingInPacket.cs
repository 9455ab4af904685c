/*
 * Reads the Command02 reply to a group-settings change. ParseBody skips one byte, reads the reply
 * code as the ReplyCode enum and branches on it.
 */
using System.Text;

using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应修改群资料包。
    /// </summary>
    class ClusterSettingInPacket : x0002InPacket
    {
        /// <summary>
        /// 创建响应修改群资料包。
        /// </summary>
        /// <param name="inPacket">内部数据包。</param>
        public ClusterSettingInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command02, inPacket)
        {

        }

        public uint ClusterId { get; set; }
        /// <summary>
        /// 修改群资料操作的回复信息。
        /// </summary>
        public ReplyCode ReplyCode { get; set; }
        /// <summary>
        /// 失败时的提示信息。
        /// </summary>
        public string Message { get; set; }

        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);
            buf.ReadByte();
            ReplyCode = (ReplyCode)(buf.ReadByte());
            // Exactly one output is filled. On OK, ClusterId is read and Message stays null;
            // otherwise every remaining byte is decoded as UTF-8 into Message and ClusterId stays
            // 0.
            if (ReplyCode == ReplyCode.OK)
            {
                ClusterId = buf.ReadUInt32();
            }
            else
            {
                Message = Encoding.UTF8.GetString(buf.ReadRemaining());
            }
        }
    }
}
