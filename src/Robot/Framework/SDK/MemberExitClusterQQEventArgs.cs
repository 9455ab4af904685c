/*
 * EventArgs carrier with the Cluster, the leaving ClusterMember and a second ClusterMember slot
 * for an admin, which may stay null.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 成员退出群
    /// </summary>
    public class MemberExitClusterQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMember { get; set; }
        public ClusterMember ClusterMemberAdmin { get; set; }
    }
}
