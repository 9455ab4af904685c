/*
 * EventArgs carrier with a single Message string, null unless set.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 网络掉线、重复登录
    /// </summary>
    public class LostConnectionQQEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
