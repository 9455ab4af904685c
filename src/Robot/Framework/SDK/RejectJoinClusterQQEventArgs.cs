/*
 * EventArgs carrier with the Cluster, an admin ClusterMember and the message text; no property
 * names the applicant.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 拒绝入群通知
    /// </summary>
    public class RejectJoinClusterQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMemberAdmin { get; set; }
        public string Message { get; set; }
    }
}
