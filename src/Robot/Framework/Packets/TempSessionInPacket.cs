/*
 * Handles the Command73 reply that returns a temporary-session token. When the reply code is 0, it
 * reads a new TempSession from the rest of the buffer and stores it in user.TempSessions.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 获取QQ群内打开聊天窗口的令牌。
    /// </summary>
    class TempSessionInPacket : x0002InPacket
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
        public TempSessionInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command73, inPacket)
        {

        }

        public override void ParseBody()
        {
            ByteBuffer buf = new ByteBuffer(Data);
            buf.ReadByte();
            ReplyCode = buf.ReadByte();

            if (ReplyCode != 0) return;
            TempSession = new TempSession();
            TempSession.Read(buf);
            // Before the add, any stored session with TokenType 512 and the same ClusterId and
            // Receive is removed, so a repeated request for one member replaces the old entry. The
            // new session is added whatever its own TokenType.
            user.TempSessions.RemoveAll(t => t.TokenType == 512 && t.ClusterId == TempSession.ClusterId && t.Receive == TempSession.Receive);
            user.TempSessions.Add(TempSession);
        }
    }
}
