/*
 * EventArgs carrier that exposes one Friend entity through a lower-case friend property.
 */
using System;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 好友个性签名已变更
    /// </summary>
    public class SignatureChangedQQEventArgs : EventArgs
    {
        public Friend friend { get; set; }
    }
}
