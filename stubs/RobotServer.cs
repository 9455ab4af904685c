// Stand-in for the maker's remote login and licence service (RobotServer.LoginSvnHost), which
// can't be had. It always refuses: no login or licence check passes through it.
namespace Robot.Framework
{
    internal static class RobotServer
    {
        /// <summary>
        /// Refuses every request with a non-zero retcode and no bytes to send.
        /// </summary>
        public static LoginResp LoginSvnHost(LoginReq req)
        {
            return new LoginResp() { retcode = -1, retmsg = "授权服务不可用", buf = null };
        }
    }
}
