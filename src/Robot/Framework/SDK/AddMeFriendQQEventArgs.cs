/*
 * EventArgs carrier holding a single QQ number, which is 0 until set.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 有人已加我为好友
    /// </summary>
    public class AddMeFriendQQEventArgs : EventArgs
    {
        public uint QQ { get; set; }
    }
}
