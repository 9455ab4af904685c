namespace Robot.Framework
{
    /// <summary>
    /// 已发送、等待服务器回显的群消息记录（按 Sequence 保存）
    /// </summary>
    internal class MessageInfo
    {
    }
}
