/*
 * EventArgs carrier for a friend message: the sender QQ, the text, the send time and its
 * FontStyle; nothing is initialised here.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 收到好友消息
    /// </summary>
    public class ReceiveNormalIMQQEventArgs : EventArgs
    {
        public uint QQ { get; set; }
        public string Message { get; set; }
        public DateTime SendTime { get; set; }
        public FontStyle FontStyle { get; set; }
    }
}
