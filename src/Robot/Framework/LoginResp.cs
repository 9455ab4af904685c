namespace Robot.Framework
{
    /// <summary>
    /// 登录授权服务的回复：retcode为0时buf是要原样发给服务器的数据包
    /// </summary>
    internal class LoginResp
    {
        public int retcode { get; set; }
        public byte[] buf { get; set; }
        public string retmsg { get; set; }
    }
}
