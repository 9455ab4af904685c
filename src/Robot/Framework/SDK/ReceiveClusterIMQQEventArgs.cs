/*
 * EventArgs carrier for a group message's Cluster, its sender ClusterMember and its MessageId; the
 * raw ClusterIM is internal and hidden from other assemblies.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 收到群消息
    /// </summary>
    public class ReceiveClusterIMQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMember { get; set; }
        public uint MessageId { get; set; }
        internal ClusterIM ClusterIM { get; set; }
    }
}
