/*
 * EventArgs carrier holding a Cluster, a timestamp, a QQ number and raw XML text; DateTime is
 * DateTime.MinValue until set.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 群信息发生变更（XML）
    /// </summary>
    public class ClusterEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public DateTime DateTime { get; set; }
        public uint QQ { get; set; }
        public string XML { get; set; }
    }
}
