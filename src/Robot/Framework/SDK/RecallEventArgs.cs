/*
 * Wraps the whole ReceiveClusterIMQQEventArgs of the recalled group message instead of copying its
 * fields.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 群消息撤回
    /// </summary>
    public class RecallEventArgs : EventArgs
    {
        public ReceiveClusterIMQQEventArgs ClusterIM { get; set; }
    }
}
