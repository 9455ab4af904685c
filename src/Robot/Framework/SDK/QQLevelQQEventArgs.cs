/*
 * EventArgs carrier for a VIP byte and 16-bit counters for active days, level and days to upgrade.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// QQ等级
    /// </summary>
    public class QQLevelQQEventArgs : EventArgs
    {
        public byte VIP { get; set; }
        public ushort ActiveDays { get; set; }
        public ushort Level { get; set; }
        public ushort UpgradeDays { get; set; }
    }
}
