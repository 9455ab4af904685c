/*
 * EventArgs carrier for a heartbeat reply: a 16-bit AliveCount, a QQStatus value and the server's
 * time.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 心跳回复
    /// </summary>
    public class KeepAliveQQEventArgs : EventArgs
    {
        public ushort AliveCount { get; set; }
        public QQStatus QQStatus { get; set; }
        public DateTime ServerTime { get; set; }
    }
}
