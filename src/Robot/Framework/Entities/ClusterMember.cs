/*
 * Holds one group member's profile, filled partly from a binary record by Read and partly by
 * setters that store blank names as empty strings and pass other names through EncodeUBB. Role is
 * a bit mask that IsAdmin and IsStockHolder test. ClusterMemberCmp orders members by a named
 * column, with an optional reversal.
 */
using Robot.Framework.Utils;
using System;
using System.Collections.Generic;

namespace Robot.Framework.Entities
{
    public class ClusterMember
    {
        public uint QQ { get; internal set; }
        private string _Nick;
        /// <summary>
        /// Null or whitespace-only input is stored as string.Empty, so after any assignment the
        /// getter returns a non-null string; Card and OldCard follow the same rule. Before any
        /// assignment the getter returns null.
        /// </summary>
        public string Nick { get { return _Nick; } set { _Nick = string.IsNullOrWhiteSpace(value) ? string.Empty : value.EncodeUBB(); } }
        public Gender Gender { get; set; }
        private string _Card;
        public string Card { get { return _Card; } set { _Card = string.IsNullOrWhiteSpace(value) ? string.Empty : value.EncodeUBB(); } }
        private string _OldCard;
        public string OldCard { get { return _OldCard; } set { _OldCard = string.IsNullOrWhiteSpace(value) ? string.Empty : value.EncodeUBB(); } }
        public uint SilencedTimeStamp { get; set; }
        public DateTime? LastTime { get; set; }
        public DateTime? JoinTime { get; set; }
        public bool? Black { get; set; }
        public int? Points { get; set; }
        public int? Level { get; set; }
        public int QAge { get; set; }
        public override string ToString()
        {
            // Card is used whenever it holds non-blank text; e.g. Card empty, Nick "Tom" and QQ
            // 10001 give "Tom(10001)".
            if (!string.IsNullOrWhiteSpace(Card)) return string.Format("{0}({1})", Card, QQ);
            else return string.Format("{0}({1})", Nick, QQ);
        }
        public string CardOrName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Card)) return Card;
                else return Nick;
            }
        }
        [Obsolete("使用CardOrName代替")]
        public string GetName()
        {
            return CardOrName;
        }
        public bool IsAdmin()
        {
            // The result is true when the admin bit is set, whatever other bits Role holds.
            return ((Role & QQGlobal.QQ_ROLE_ADMIN) != 0);
        }
        internal byte Organization { get; set; }
        internal byte Role { get; set; }
        internal void Read(ByteBuffer buf)
        {
            // The record layout fixes the order: a 4-byte number, then the organization byte, then
            // the role byte. Reading out of order would put the wrong value in all three.
            QQ = buf.ReadUInt32();
            Organization = buf.ReadByte();
            Role = buf.ReadByte();
        }
        internal bool IsStockHolder()
        {
            return ((Role & QQGlobal.QQ_ROLE_STOCKHOLDER) != 0);
        }
    }

    public class ClusterMemberCmp : IComparer<ClusterMember>
    {
        public string Key { get; set; }
        public bool Sort { get; set; }

        public ClusterMemberCmp(string Key, bool Sort)
        {
            this.Key = Key;
            this.Sort = Sort;
        }

        public int Compare(ClusterMember m1, ClusterMember m2)
        {
            // Swapping the arguments negates the result for every key, so one flag reverses the
            // order of any column.
            if (Sort)
            {
                //倒序
                ClusterMember tmp = m1;
                m1 = m2;
                m2 = tmp;
            }

            // ToUpper only affects the Latin key, so "qq" also matches it. An unknown key falls
            // through to the account-number comparison at the end.
            switch (this.Key.ToUpper())
            {
                case "QQ":
                    return m1.QQ.CompareTo(m2.QQ);
                case "昵称":
                    return string.Compare(m1.Nick, m2.Nick);
                case "性别":
                    return string.Compare(m1.Gender.ToString(), m2.Gender.ToString());
                case "名片":
                    return string.Compare(m1.Card, m2.Card);
                case "Q龄":
                    return m1.QAge.CompareTo(m2.QAge);
                case "最后发言":
                    // A null value compares as its default (DateTime.MinValue, false or 0), so
                    // members with no data sort together with the lowest values.
                    return m1.LastTime.GetValueOrDefault().CompareTo(m2.LastTime.GetValueOrDefault());
                case "入群时间":
                    return m1.JoinTime.GetValueOrDefault().CompareTo(m2.JoinTime.GetValueOrDefault());
                case "不良成员":
                    return m1.Black.GetValueOrDefault().CompareTo(m2.Black.GetValueOrDefault());
                case "积分":
                    return m1.Points.GetValueOrDefault().CompareTo(m2.Points.GetValueOrDefault());
                case "等级":
                    return m1.Level.GetValueOrDefault().CompareTo(m2.Level.GetValueOrDefault());
                case "管理员":
                    return m1.IsAdmin().CompareTo(m2.IsAdmin());
            }
            return m1.QQ.CompareTo(m2.QQ);
        }
    }
}
