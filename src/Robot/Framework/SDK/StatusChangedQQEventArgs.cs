/*
 * Holds only the Friend entity whose status changed, through the lower-case friend property.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 好友状态改变
    /// </summary>
    public class StatusChangedQQEventArgs : EventArgs
    {
        public Friend friend { get; set; }
    }
}
