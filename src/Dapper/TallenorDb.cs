/*
 * Stores per-group credit balances, per-QQ money balances and seen payment ids in one SQLite file
 * per robot QQ under ./QQ/{QQ}/DataBase/Data.db. Each query runs inside lock(this) on its own
 * DbBase, which is disposed before the call returns, so no connection outlives a call. When the
 * config enables GlobalExtcredits, the group id is forced to 0, giving each QQ one balance row
 * shared by all groups. Credit types are spliced into column names as ExtcreditsN. GetExtcredits
 * and GetQQPay insert a zeroed row when none exists, so callers always receive an object.
 */
using Robot.Framework;
using Robot.Framework.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dapper
{
    public class TallenorDb
    {
        RobotConfig config;
        string conn = "";

        public TallenorDb(long QQ, RobotConfig config)
        {
            // FailIfMissing=false lets SQLite create the database file on first use instead of
            // failing to open it.
            conn = string.Format("Data Source={0};Pooling=true;FailIfMissing=false", Robot.Framework.Utils.Util.MapFile(string.Format("./QQ/{0}/DataBase/Data.db", QQ), true));
            this.config = config;
            try
            {
                lock (this)
                using (DbBase db = new DbBase(conn))
                {
                    // The schema is created only when _history is missing; an existing database
                    // that has _history keeps its tables as they are, so new columns are not added
                    // here.
                    if (!db.Conn.TableExists("_history"))
                    {
                        db.Conn.Execute(@"
CREATE TABLE [_history] (
[Id] INTEGER  PRIMARY KEY NOT NULL,
[Ver] NVARCHAR(50)  NULL,
[Config] TEXT  NULL,
[AddTime] timestamp default (datetime('now', 'localtime'))
);
INSERT INTO [_history] (ver) values('1.0.0.0');

CREATE TABLE [Extcredits] (
[Id] INTEGER PRIMARY KEY NOT NULL,
[ExternalId] INTEGER NOT NULL,
[QQ] INTEGER NOT NULL,
[Extcredits0] INTEGER NOT NULL,
[Extcredits1] INTEGER NOT NULL,
[Extcredits2] INTEGER NOT NULL,
[Extcredits3] INTEGER NOT NULL,
[Extcredits4] INTEGER NOT NULL,
[Extcredits5] INTEGER NOT NULL,
[Extcredits6] INTEGER NOT NULL,
[Extcredits7] INTEGER NOT NULL,
[Extcredits8] INTEGER NOT NULL,
[Extcredits9] INTEGER NOT NULL
);

CREATE TABLE [QQPay] (
[Id] INTEGER PRIMARY KEY NOT NULL,
[QQ] INTEGER NOT NULL,
[Money] decimal NOT NULL,
[CashTime] timestamp default ('2000-01-01')
);

CREATE TABLE [QQPayLog] (
[Id] INTEGER PRIMARY KEY NOT NULL,
[PayId] TEXT NOT NULL
);
");
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the object is still constructed and later
                // calls fail on their own queries if the schema is absent.
                QQLog.Error("数据库升级异常", e);
            }
        }

        /// <summary>
        /// 获取用户积分数
        /// </summary>
        /// <returns></returns>
        public long GetExtcreditsCount()
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                return db.Conn.Query<long>("SELECT ifnull(COUNT(*),0) FROM Extcredits").FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取用户积分数
        /// </summary>
        /// <param name="ExternalIds"></param>
        /// <returns></returns>
        public long GetExtcreditsCount(List<long> ExternalIds)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                // Counts exactly the rows DeleteExtcredits(List) would remove: group ids above
                // 10000 that are not in the list. Rows with ExternalId 0 from global mode are
                // never counted. Dapper expands @eids into one parameter per list element.
                return db.Conn.Query<long>("SELECT ifnull(COUNT(*),0) FROM Extcredits WHERE ExternalId > 10000 and ExternalId not in @eids", new { eids = ExternalIds }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 删除已经不在的群聊的积分信息
        /// </summary>
        /// <param name="ExternalIds"></param>
        /// <returns></returns>
        public long DeleteExtcredits(List<long> ExternalIds)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                // Returns the number of deleted rows; the > 10000 filter keeps global rows
                // (ExternalId 0) out of reach.
                return db.Conn.Execute("DELETE FROM Extcredits WHERE ExternalId > 10000 and ExternalId not in @eids", new { eids = ExternalIds });
            }
        }

        /// <summary>
        /// 按Id删除积分信息
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public long DeleteExtcreditsById(List<long> Ids)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                return db.Conn.Execute("DELETE FROM Extcredits WHERE Id in @Ids", new { Ids = Ids });
            }
        }

        /// <summary>
        /// 获取所有用户积分列表
        /// </summary>
        /// <returns></returns>
        public List<Extcredits> GetAllExtcredits()
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                return db.Conn.Query<Extcredits>("SELECT * FROM Extcredits").ToList();
            }
        }

        /// <summary>
        /// 获取积分数
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="QQ"></param>
        /// <returns></returns>
        public Extcredits GetExtcredits(long ExternalId, long QQ)
        {
            // Global mode maps every group to ExternalId 0, so lookups and inserts share one row
            // per QQ.
            if (config != null && config.GlobalExtcredits)
                ExternalId = 0;
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                var extcredits = db.Conn.Query<Extcredits>("SELECT * FROM Extcredits WHERE ExternalId=@ExternalId AND QQ=@QQ LIMIT 1", new { ExternalId = ExternalId, QQ = QQ }).FirstOrDefault();
                if (extcredits == null)
                {
                    // A missing row is inserted with all ten balances at 0, so the caller gets a
                    // usable object; its Id is taken from the Insert result.
                    extcredits = new Extcredits
                    {
                        ExternalId = ExternalId,
                        QQ = QQ
                    };
                    extcredits.Id = db.Conn.Insert(extcredits);
                }
                return extcredits;

            }
        }


        /// <summary>
        /// 获取积分数列表
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="Type"></param>
        /// <param name="Top"></param>
        /// <returns></returns>
        public List<Extcredits> GetExtcredits(long ExternalId, long Type, long Top)
        {
            if (config != null && config.GlobalExtcredits)
                ExternalId = 0;
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                // Type is a long spliced into the column name, so Type 3 sorts by Extcredits3; Top
                // caps the number of rows, highest balances first.
                return db.Conn.Query<Extcredits>($"SELECT * FROM Extcredits WHERE ExternalId=@ExternalId ORDER BY Extcredits{Type} DESC LIMIT @Top", new { ExternalId = ExternalId, Top = Top }).ToList();

            }
        }

        /// <summary>
        /// 清空积分
        /// </summary>
        /// <param name="Type"></param>
        public int ClearExtcredits(long Type)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                // Resets column ExtcreditsType to 0 in every row of every group and returns the
                // affected row count.
                return db.Conn.Execute($"UPDATE Extcredits SET Extcredits{Type}=0");
            }
        }

        /// <summary>
        /// 积分转移
        /// </summary>
        /// <param name="Type1"></param>
        /// <param name="Type2"></param>
        public int CopyExtcredits(long Type1, long Type2)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                // Overwrites ExtcreditsType2 with ExtcreditsType1 in every row and leaves Type1
                // unchanged; for example, Type1 0 and Type2 1 copy balance 0 into balance 1.
                return db.Conn.Execute($"UPDATE Extcredits SET Extcredits{Type2}=Extcredits{Type1}");
            }
        }

        /// <summary>
        /// 更新积分
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="QQ"></param>
        public long UpdateExtcredits(long ExternalId, long QQ, long Type, long Value)
        {
            if (config != null && config.GlobalExtcredits)
                ExternalId = 0;
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                // GetExtcredits takes lock(this) again on the same thread, which Monitor allows,
                // and uses its own connection; it ensures the row exists before the UPDATE so the
                // increment has a target.
                var e = GetExtcredits(ExternalId, QQ);

                // A zero Value skips the write but still returns the current balance.
                if (Value != 0)
                {
                    db.Conn.Execute($"UPDATE Extcredits SET Extcredits{Type}=Extcredits{Type}+(@Value) WHERE ExternalId=@ExternalId AND QQ=@QQ;", new { Value = Value, ExternalId = ExternalId, QQ = QQ });
                }

                // The result adds Value to the balance read before the update rather than
                // re-reading it; for example, a stored 50 and a Value of -20 return 30.
                return e.Get(Type) + Value;

            }
        }
        /// <summary>
        /// 更新积分
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="QQ"></param>
        public long UpdateExtcredits(long ExternalId, long QQ, long Type, long Value, long Type1, long Value1)
        {
            if (config != null && config.GlobalExtcredits)
                ExternalId = 0;
            // Equal types would name the same column twice in one SET, so the call returns -1
            // without reading or writing.
            if (Type == Type1)
                return -1;
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                var e = GetExtcredits(ExternalId, QQ);

                // Both columns change in one statement, so both adjustments apply together; only
                // the first type's new balance is returned, computed as in the single-type
                // overload.
                db.Conn.Execute($"UPDATE Extcredits SET Extcredits{Type}=Extcredits{Type}+(@Value),Extcredits{Type1}=Extcredits{Type1}+(@Value1) WHERE ExternalId=@ExternalId AND QQ=@QQ;", new { Value = Value, Value1 = Value1, ExternalId = ExternalId, QQ = QQ });

                return e.Get(Type) + Value;

            }
        }


        /// <summary>
        /// 删除积分
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="QQ"></param>
        public int DeleteExtcredits(long ExternalId, long QQ)
        {
            return DeleteExtcredits(ExternalId, new List<long> { QQ });
        }

        /// <summary>
        /// 删除积分
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="QQ"></param>
        public int DeleteExtcredits(long ExternalId, List<long> QQ)
        {
            if (config != null && config.GlobalExtcredits)
                ExternalId = 0;
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                return db.Conn.Execute("DELETE FROM Extcredits WHERE ExternalId=@ExternalId AND QQ in @QQ", new { ExternalId = ExternalId, QQ = QQ });
            }
        }

        /// <summary>
        /// 删除积分
        /// </summary>
        /// <param name="ExternalIds"></param>
        public int DeleteExtcredit(List<long> ExternalIds)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                // Removes every row of the given groups, with no global remap and no 10000
                // threshold, unlike DeleteExtcredits(List).
                return db.Conn.Execute("DELETE FROM Extcredits WHERE ExternalId in @ExternalIds", new { ExternalIds = ExternalIds });
            }
        }




        /// <summary>
        /// 获取用户余额
        /// </summary>
        /// <param name="QQ"></param>
        /// <returns></returns>
        public QQPay GetQQPay(long QQ)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                var pay = db.Conn.Query<QQPay>("SELECT * FROM QQPay WHERE QQ=@QQ LIMIT 1", new { QQ = QQ }).FirstOrDefault();
                if (pay == null)
                {
                    pay = new QQPay()
                    {
                        QQ = QQ
                    };
                    // A first lookup creates a zero-balance row for the QQ, as GetExtcredits does
                    // for credits.
                    pay.Id = db.Conn.Insert(pay);
                }
                return pay;
            }
        }

        /// <summary>
        /// Returns true the first time a PayId is seen and records it, and returns false for any
        /// repeat; the lookup and the insert run under the same lock, so two calls on this instance
        /// cannot both return true for one id.
        /// </summary>
        public bool CheckAndSavePayId(string PayId)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                var pay = db.Conn.Query<QQPayLog>("SELECT * FROM QQPayLog WHERE PayId=@PayId LIMIT 1", new { PayId = PayId }).FirstOrDefault();
                if (pay == null)
                {
                    pay = new QQPayLog()
                    {
                        PayId = PayId
                    };
                    pay.Id = db.Conn.Insert(pay);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 更新余额
        /// </summary>
        /// <param name="QQ"></param>
        /// <param name="Money"></param>
        public decimal UpdateQQPay(long QQ, decimal Money)
        {
            lock (this)
            using (DbBase db = new DbBase(conn))
            {
                var e = GetQQPay(QQ);

                // Only a negative amount stamps CashTime with the local time; zero or positive
                // amounts leave it unchanged.
                if (Money < 0)
                    db.Conn.Execute("UPDATE QQPay SET Money=Money+@Money,CashTime=datetime('now', 'localtime') WHERE QQ=@QQ;", new { Money = Money, QQ = QQ });
                else
                    db.Conn.Execute("UPDATE QQPay SET Money=Money+@Money WHERE QQ=@QQ;", new { Money = Money, QQ = QQ });

                // Returns the pre-update balance plus Money without re-reading the row; for
                // example, 10.5 and -3 give 7.5.
                return e.Money + Money;

            }
        }
    }
}
