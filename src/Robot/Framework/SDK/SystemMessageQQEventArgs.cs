/*
 * EventArgs carrier that pairs a SystemMessage value with a numeric Id.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 系统消息
    /// </summary>
    public class SystemMessageQQEventArgs : EventArgs
    {
        public SystemMessage Message { get; set; }
        public uint Id { get; set; }
    }
}
