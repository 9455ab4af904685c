/*
 * Builds the Command73 request for a temporary-session token: the sub-command byte, ClusterId and
 * then Receive, both of which must be set before PutBody.
 */
using System.Linq;
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 发送获取QQ群内打开聊天窗口的令牌包。
    /// </summary>
    class TempSessionOutPacket : x0002OutPacket
    {
        /// <summary>
        /// 成员出据。
        /// </summary>
        public uint Receive { get; set; }
        
        /// <summary>
        /// 创建发送获取QQ群内打开聊天窗口的令牌包。
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public TempSessionOutPacket(QQClient client)
            : base(client, ClusterCommand.Command73)
        {

        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ClusterId);
            buf.Write(Receive);
            return buf.ToArray();
        }
    }
}
