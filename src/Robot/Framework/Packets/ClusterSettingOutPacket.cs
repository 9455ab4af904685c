using System.Linq;

using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 修改群资料包。
    /// </summary>
    class ClusterSettingOutPacket : x0002OutPacket
    {
        /// <summary>
        /// 是否禁言。
        /// </summary>
        public bool Black { get; set; }
        /// <summary>
        /// 修改群资料类型。
        /// </summary>
        public ClusterSubCmd ClusterSubCmd { get; set; }
        /// <summary>
        /// QQ号码。
        /// </summary>
        public uint QQ { get; set; }

        /// <summary>
        /// 创建修改群资料包。
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public ClusterSettingOutPacket(QQClient client)
            : base(client, ClusterCommand.Command02)
        {

        }

        /// <summary>
        /// The body is the sub-command byte, the cluster id, the settings type and the member QQ,
        /// with extra bytes for one settings type only.
        /// </summary>
        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ClusterId);
            buf.Write((byte)ClusterSubCmd);
            buf.Write(QQ);

            // Only RemoveMember appends the flag, as 3 zero bytes, the Black byte and 3 more zero
            // bytes, so that body is 7 bytes longer than the others.
            if (ClusterSubCmd == ClusterSubCmd.RemoveMember)
            {
                buf.Write(new byte[3]);
                buf.Write(Black);
                buf.Write(new byte[3]);
            }

            return buf.ToArray();
        }
    }
}
