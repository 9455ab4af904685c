using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 登录成功
    /// </summary>
    public class LoginSuccessedQQEventArgs : EventArgs
    {
    }
}
