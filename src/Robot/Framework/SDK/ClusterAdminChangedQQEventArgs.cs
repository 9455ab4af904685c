/*
 * EventArgs carrier with only a Cluster and the ClusterMember concerned; neither is initialised
 * here.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 群管理员变更
    /// </summary>
    public class ClusterAdminChangedQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMember { get; set; }
    }
}
