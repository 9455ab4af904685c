using System;
using Robot.Framework.Utils;

namespace Robot.Framework
{
    #region Enum
    /// <summary>
    /// 添加好友方式
    /// </summary>
    enum AddFriendAuthSubCmd : byte
    {
        Add = 0,
        /// <summary>
        /// 无验证添加
        /// </summary>
        NoAuth = 1,
        /// <summary>
        /// 需要验证
        /// </summary>
        NeedAuthor = 2,
        /// <summary>
        /// 同意并添加
        /// </summary>
        ApproveAndAdd = 3,
        Approve = 4,
        /// <summary>
        /// 拒绝对方加我为好友
        /// </summary>
        Reject = 5,
        /// <summary>
        /// 回答问题并添加
        /// </summary>
        AnswerAdd = 16 //0x10
    }

    /// <summary>
    /// 验证方式 当对方请求加自己为好友时
    /// </summary>
    enum AuthType : byte
    {
        /// <summary>
        /// 禁止任何人申请加自己为好友
        /// </summary>
        No = 0,
        /// <summary>
        /// 允许任何人申请加自己为好友
        /// </summary>
        Anyone = 1,
        /// <summary>
        /// 需要验证身份
        /// </summary>
        NeedAuth = 2,
        /// <summary>
        /// 拒绝任何人何请加自己为好友
        /// </summary>
        Reject = 3,
        /// <summary>
        /// 回答正确即可加自己为好友
        /// </summary>
        NeedAnswerOK = 4,
        /// <summary>
        /// 回答正确并需要自己确认
        /// </summary>
        NeedAnswerAndAdmin = 5,
    }

    enum ClusterCommand : byte
    {
        Command02 = 0x02,
        Command06 = 0x06,
        Command08 = 0x08,
        Command09 = 0x09,
        Command0C = 0x0c,
        Command30 = 0x30,
        Command31 = 0x31,
        Command32 = 0x32,
        Command33 = 0x33,
        Command3B = 0x3b,
        Command3D = 0x3d,
        Command72 = 0x72,
        Command73 = 0x73,
        Command7A = 0x7a,
        Command7D = 0x7d,
        Command7E = 0x7e,
        Command2A = 0x2a,
        Command8E = 0x8e,
        Command8F = 0x8f,

        Command78 = 0x78,
        Command36 = 0x36,
        Command0D = 0x0d,
        Command1B = 0x1b,
    }

    enum ClusterSubCmd : byte
    {
        SubCommand02 = 0x02,
        InviteMember = 0x1,
        /// <summary>
        /// Same value as InviteMember, so converting 0x1 to a name can yield either.
        /// </summary>
        SubCommandAlt01 = 0x1,
        RemoveMember = 0x5,
    }

    /// <summary>
    /// 性别
    /// </summary>
    public enum Gender : byte
    {
        /// <summary>
        /// Byte values 0 to 2 as sent on the wire.
        /// </summary>
        保密 = 0,
        男 = 1,
        女 = 2
    }

    /// <summary>
    /// 消息类型
    /// </summary>
    enum NormalIMType : ushort
    {
        /// <summary>
        /// IP配置消息
        /// </summary>
        IP = 0x1,
        /// <summary>
        /// 聊天消息
        /// </summary>
        TEXT = 0x0B,
        /// <summary>
        /// 聊天消息
        /// </summary>
        LONGMSG = 0x08,
        /// <summary>
        /// Value 0x49 is declared without a description.
        /// </summary>
        Reserved73 = 0x0049,
        /// <summary>
        /// 离线文件
        /// </summary>
        OfflineFile = 0xA9,
        /// <summary>
        /// 窗口抖动
        /// </summary>
        Vibration = 0xAF,
    }
    #endregion
}
