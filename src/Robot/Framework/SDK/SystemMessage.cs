using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 系统消息
    /// </summary>
    public enum SystemMessage : Byte
    {
        /// <summary>
        /// 好友昵称
        /// </summary>
        FriendNick,


        /// <summary>
        /// 好友签名
        /// </summary>
        FriendSignature,

        /// <summary>
        /// 好友状态
        /// </summary>
        FirendStatus,

        /// <summary>
        /// 群资料
        /// </summary>
        ClusterInfo,

        /// <summary>
        /// 群成员资料
        /// </summary>
        ClusterMember,

        /// <summary>
        /// 群成员名片
        /// </summary>
        ClusterMemberCard,


        /// <summary>
        /// 需要验证
        /// </summary>
        NeedVerify
    }
}
