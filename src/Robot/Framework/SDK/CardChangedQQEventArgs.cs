/*
 * EventArgs carrier for a Cluster, the affected ClusterMember and an IsRobot flag that is false
 * unless set.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 群名片已变更
    /// </summary>
    public class CardChangedQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMember { get; set; }
        public bool IsRobot { get; set; }
    }
}
