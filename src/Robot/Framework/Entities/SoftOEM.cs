namespace Robot.Framework.Entities
{
    /// <summary>
    /// 软件信息（单例）
    /// </summary>
    public class SoftOEM
    {
        public static SoftOEM Instance { get; } = new SoftOEM();

        /// <summary>
        /// 软件名称
        /// </summary>
        public string SoftName { get; set; } = "QQ机器人";
    }
}
