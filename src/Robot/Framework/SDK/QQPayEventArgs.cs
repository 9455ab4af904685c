/*
 * EventArgs carrier for a transfer: an int Result, a decimal Fee, Id and Intro text, and a QQ
 * number.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 收到转账
    /// </summary>
    public class QQPayEventArgs : EventArgs
    {
        public int Result { get; set; }
        public decimal Fee { get; set; }
        public string Id { get; set; }
        public string Intro { get; set; }
        public uint QQ { get; set; }
    }
}
