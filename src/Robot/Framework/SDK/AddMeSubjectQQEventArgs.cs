/*
 * EventArgs carrier for a discussion group id, its creation time, a list of member numbers and a
 * QQ number; Members is null, not an empty list, until assigned.
 */
using System;
using System.Collections.Generic;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 被邀请加入讨论组
    /// </summary>
    public class AddMeSubjectQQEventArgs : EventArgs
    {
        public uint ClusterId { get; set; }
        public DateTime CreateTime { get; set; }
        public List<uint> Members { get; set; }
        public uint QQ { get; set; }
    }
}
