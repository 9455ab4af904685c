/*
 * A plain settable data holder for a login-service request; it has no logic of its own.
 */
using System;

namespace Robot.Framework
{
    /// <summary>
    /// 登录服务请求（SendCaptcha 提交验证码时使用）
    /// </summary>
    internal class LoginReq
    {
        public int cmd { get; set; }
        public Guid UserId { get; set; }
        public uint QQ { get; set; }
        public string Password { get; set; }
    }
}
