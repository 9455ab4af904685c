namespace Robot.Framework
{
    /// <summary>
    /// 登录状态
    /// </summary>
    public enum LoginStatus
    {
        /// <summary>
        /// 已退出
        /// </summary>
        Logout,
        /// <summary>
        /// 正在登录
        /// </summary>
        Logining,
        /// <summary>
        /// 已登录
        /// </summary>
        Login,
        /// <summary>
        /// 登录失败
        /// </summary>
        Failed
    }
}
