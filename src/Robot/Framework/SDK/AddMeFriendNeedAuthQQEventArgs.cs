/*
 * Plain EventArgs carrier for a QQ number, a message and a nickname; the strings stay null until
 * set.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 有人请求加我为好友，需要验证
    /// </summary>
    public class AddMeFriendNeedAuthQQEventArgs : EventArgs
    {
        public uint QQ { get; set; }
        public string Message { get; set; }
        public string Nick { get; set; }
    }
}
