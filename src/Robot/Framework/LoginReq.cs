using System;

namespace Robot.Framework
{
    /// <summary>
    /// 发给登录授权服务的请求：cmd 0 登录，1 验证码，其它为收到的登录回包命令
    /// </summary>
    internal class LoginReq
    {
        public int cmd { get; set; }
        public Guid UserId { get; set; }
        public uint QQ { get; set; }
        public string Password { get; set; }
    }
}
