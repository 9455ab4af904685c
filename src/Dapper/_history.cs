/*
 * Row model for the _history table, which the TallenorDb constructor seeds with one row whose Ver
 * is 1.0.0.0.
 */
using Dapper;
using System;

namespace Dapper
{
    /// <summary>
    /// 数据结构变更历史表
    /// </summary>
    public class _history
    {
        [Key]
        public long Id
        {
            get;set;
        }

        public string Ver
        {
            get;set;
        }

        public string Config
        {
            get;set;
        }

        public DateTime AddTime
        {
            get;
            set;
        }
    }
}
