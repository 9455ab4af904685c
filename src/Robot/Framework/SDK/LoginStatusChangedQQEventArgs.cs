/*
 * EventArgs carrier for a LoginStatus value and a free-form Other string, which Program prints
 * after the status.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 登录状态改变
    /// </summary>
    public class LoginStatusChangedQQEventArgs : EventArgs
    {
        public LoginStatus LoginStatus { get; set; }
        public string Other { get; set; }
    }
}
