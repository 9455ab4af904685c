/*
 * Same fields as the friend message arguments plus ExternalId, the number of the group the
 * temporary chat was started through.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 收到临时对话消息；ExternalId为0表示不经过群的临时对话
    /// </summary>
    public class ReceiveTempIMQQEventArgs : EventArgs
    {
        public uint ExternalId { get; set; }
        public uint QQ { get; set; }
        public string Message { get; set; }
        public DateTime SendTime { get; set; }
        public FontStyle FontStyle { get; set; }
    }
}
