namespace Robot.Framework
{
    /// <summary>
    /// 登录服务回复：retcode 0 时 buf 原样发往QQ服务器，否则 retmsg 为失败原因
    /// </summary>
    internal class LoginResp
    {
        public int retcode { get; set; }
        public byte[] buf { get; set; }
        public string retmsg { get; set; }
    }
}
