/*
 * EventArgs carrier for a mute: Cluster, the target and admin ClusterMember slots, a separate QQ
 * number and an unsigned Time, so one type covers both muting and lifting.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 禁言
    /// </summary>
    public class SilencedQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMember { get; set; }
        public ClusterMember ClusterMemberAdmin { get; set; }
        public uint QQ { get; set; }
        /// <summary>
        /// 禁言秒数，0 为解除
        /// </summary>
        public uint Time { get; set; }
    }
}
