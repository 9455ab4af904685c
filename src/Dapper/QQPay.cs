/*
 * Row model for the QQPay table: one money balance per QQ, with CashTime set whenever UpdateQQPay
 * subtracts.
 */
using Dapper;
using System;

namespace Dapper
{
    public class QQPay
    {
        [Key]
        public long Id { get; set; }

        public long QQ { get; set; }

        public decimal Money { get; set; }
        public DateTime CashTime { get; set; }
    }
}
