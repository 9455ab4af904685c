/*
 * Plain record of one group system message: sequence, type, the user and group involved, added
 * text, inviter and operator numbers, and a nullable Black flag that stays null until set.
 */
using System;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// 群系统消息
    /// </summary>
    public class QunSysMsg
    {
        public String seq { get; set; }

        public Int32 type { get; set; }

        public UInt32 QQ { get; set; }

        public String QQNick { get; set; }

        public String QQHead { get; set; }

        public UInt32 ExternalId { get; set; }

        public String QunName { get; set; }

        public String AddMsg { get; set; }

        public UInt32 InviterQQ { get; set; }

        public UInt32 OpQQ { get; set; }

        public String InviterNick { get; set; }

        public bool? Black { get; set; }
    }
}
