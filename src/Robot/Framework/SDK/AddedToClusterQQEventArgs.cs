/*
 * EventArgs carrier with a Cluster, the member and admin ClusterMember slots, and an IsInvite flag
 * that stays false unless the raiser sets it.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 成员加入群
    /// </summary>
    public class AddedToClusterQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMember { get; set; }
        public ClusterMember ClusterMemberAdmin { get; set; }
        public bool IsInvite { get; set; }
    }
}
