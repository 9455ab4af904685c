namespace Robot.Framework.Entities
{
    /// <summary>
    /// 好友分组或群分组
    /// </summary>
    public class Group
    {
    }
}
