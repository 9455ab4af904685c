/*
 * EventArgs carrier with a Cluster and two ClusterMember slots, one for the member and one named
 * for the admin; none is initialised here.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 入群邀请
    /// </summary>
    public class AddedToClusterInviteQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMember { get; set; }
        public ClusterMember ClusterMemberAdmin { get; set; }
    }
}
