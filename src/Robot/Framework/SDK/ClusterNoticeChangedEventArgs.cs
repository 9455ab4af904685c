/*
 * EventArgs carrier for a Cluster, the previous notice text, a QQ number and a time; only
 * OldNotice has a property of its own.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 群公告已变更
    /// </summary>
    public class ClusterNoticeChangedEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public string OldNotice { get; set; }
        public uint QQ { get; set; }
        public DateTime Time { get; set; }
    }
}
