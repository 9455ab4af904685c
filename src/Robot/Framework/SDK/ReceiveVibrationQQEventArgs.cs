/*
 * EventArgs carrier with a sender QQ and a First flag, false by default.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 收到窗口抖动
    /// </summary>
    public class ReceiveVibrationQQEventArgs : EventArgs
    {
        public bool First { get; set; }
        public uint QQ { get; set; }
    }
}
