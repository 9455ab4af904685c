/*
 * Row model for QQPayLog, holding each PayId recorded by CheckAndSavePayId.
 */
using Dapper;

namespace Dapper
{
    public class QQPayLog
    {
        [Key]
        public long Id { get; set; }

        public string PayId { get; set; }
    }
}
