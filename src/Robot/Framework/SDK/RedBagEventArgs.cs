/*
 * EventArgs carrier for a red packet: ExternalId, sender QQ, Id, Memo, Type and three key strings.
 * An unset RedBagType stays 0, which is neither of its listed kinds.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 收到红包
    /// </summary>
    public class RedBagEventArgs : EventArgs
    {
        public uint ExternalId { get; set; }
        public uint QQ { get; set; }
        public string Id { get; set; }
        public string Memo { get; set; }
        public string Type { get; set; }
        public string key1 { get; set; }
        public string key2 { get; set; }
        public string pc_authkey { get; set; }
        /// <summary>
        /// 1 群红包，2 讨论组红包
        /// </summary>
        public int RedBagType { get; set; }
    }
}
