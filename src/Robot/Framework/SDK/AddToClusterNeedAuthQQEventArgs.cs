/*
 * EventArgs carrier that pairs a Cluster entity and a QQ number with the request message and a
 * QunSysMsg; none of them is initialised here.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 有人申请入群，需要审核
    /// </summary>
    public class AddToClusterNeedAuthQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public string Message { get; set; }
        public uint QQ { get; set; }
        public QunSysMsg SysMsg { get; set; }
    }
}
