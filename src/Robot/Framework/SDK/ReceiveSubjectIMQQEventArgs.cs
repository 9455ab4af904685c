/*
 * Same fields as the friend message arguments plus ClusterId, which identifies the discussion
 * group the text came from.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 收到讨论组消息
    /// </summary>
    public class ReceiveSubjectIMQQEventArgs : EventArgs
    {
        public uint ClusterId { get; set; }
        public uint QQ { get; set; }
        public string Message { get; set; }
        public DateTime SendTime { get; set; }
        public FontStyle FontStyle { get; set; }
    }
}
