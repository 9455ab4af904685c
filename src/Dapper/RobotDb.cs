/*
 * Keeps per-account credit balances and payment records in a SQLite file under
 * ./QQ/{QQ}/DataBase/Data.db, and creates the schema on first use. The constructor builds the
 * connection string and creates the tables only when _history is absent. Each data method then
 * opens its own DbBase for one call under lock(this), so calls on one instance run one at a time.
 * When config.GlobalExtcredits is set, methods taking a single ExternalId replace it with 0, so
 * one row per QQ is shared across groups. Balances change through in-SQL increments, and the
 * returned value is computed from the row read just before the update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Robot.Framework.Utils;

namespace Dapper
{
    /// <summary>
    /// 数据库常用操作类
    /// </summary>
    public class RobotDb
    {
        /// <summary>
        /// May be null. When it is non-null and GlobalExtcredits is set, the single-group credit
        /// methods rewrite ExternalId to 0.
        /// </summary>
        private Robot.Framework.RobotConfig config;
        /// <summary>
        /// SQLite connection string, built once in the constructor and used by every DbBase this
        /// class opens.
        /// </summary>
        private string conn;

        /// <summary>
        /// 初始化数据库
        /// </summary>
        /// <param name="QQ"></param>
        /// <param name="config"></param>
        public RobotDb(long QQ, Robot.Framework.RobotConfig config)
        {
            // FailIfMissing=false lets SQLite create Data.db when it is absent, so the schema
            // check below can run on a fresh file. Pooling=true lets the many short-lived DbBase
            // instances reuse connections.
            conn = String.Format("Data Source={0};Pooling=true;FailIfMissing=false", Util.MapFile($"./QQ/{QQ}/DataBase/Data.db", true));

            this.config = config;
            try
            {
                lock (this)
                {
                    //数据库升级操作
                    using (DbBase db = new DbBase(conn))
                    {
                        // _history marks an initialized database. If it exists, nothing is created
                        // or altered, so existing files keep their schema as is.
                        if (!db.Conn.TableExists("_history"))
                        {
                            // One batch creates all four tables and seeds _history with its first
                            // version row. Extcredits has ten columns, Extcredits0 through
                            // Extcredits9, which the Type arguments of later methods select.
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
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so construction succeeds even when the schema
                // could not be created.
                QQLog.Error("数据库升级异常", ex);
            }
        }

        /// <summary>
        /// 还原数据库
        /// </summary>
        /// <param name="QQ"></param>
        /// <returns></returns>
        public static bool RestoreDb(long QQ)
        {
            try
            {
                string c = Util.MapFile($"./QQ/{QQ}/DataBase/Data.db", true);
                string d = Util.MapPath("./QQ/默认配置", false);
                // A copy happens only when the default folder exists and the account has no
                // Data.db yet. True is returned only after that copy; otherwise, or on a logged
                // exception, the result is false.
                if (System.IO.Directory.Exists(d) && !System.IO.File.Exists(c))
                {
                    Util.CopyFile(d, Util.MapPath($"./QQ/{QQ}", false));
                    return true;
                }
            }
            catch (Exception e) { QQLog.Error("还原数据库异常", e); }
            return false;
        }

        /// <summary>
        /// 返回Extcredits表总数
        /// </summary>
        /// <returns></returns>
        public long GetExtcreditsCount()
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // COUNT always yields one row, so the result is the row count, which is 0 for
                    // an empty table.
                    return db.Conn.Query<long>("SELECT ifnull(COUNT(*),0) FROM Extcredits").FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// 返回Extcredits表总数(排除传入的ExternalIds)
        /// </summary>
        /// <returns></returns>
        public long GetExtcreditsCount(List<long> ExternalIds)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Counts only rows whose ExternalId is above 10000 and not in the list, which
                    // Dapper expands into an IN clause. Rows stored under ExternalId 0 in global
                    // mode never match. Example: with the list {20001} and rows under 20001, 30002
                    // and 0, the result is 1.
                    return db.Conn.Query<long>("SELECT ifnull(COUNT(*),0) FROM Extcredits WHERE ExternalId > 10000 and ExternalId not in @eids", new { eids = ExternalIds }).FirstOrDefault();
                }
            }
        }


        /// <summary>
        /// 删除Extcredits表(排除传入的ExternalIds)
        /// </summary>
        /// <returns></returns>
        public long DeleteExtcredits(List<long> ExternalIds)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Uses the same filter as the count overload, so that count predicts how many
                    // rows this removes. Returns the number of rows deleted.
                    return db.Conn.Execute("DELETE FROM Extcredits WHERE ExternalId > 10000 and ExternalId not in @eids", new { eids = ExternalIds });
                }
            }
        }


        /// <summary>
        ///  通过Id删除
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public long DeleteExtcreditsById(List<long> Ids)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Deletes by primary key Id, whatever the group or QQ, and returns the
                    // affected row count.
                    return db.Conn.Execute("DELETE FROM Extcredits WHERE Id in @Ids", new { Ids });
                }
            }
        }

        /// <summary>
        /// 获取所有通用货币列表
        /// </summary>
        /// <returns></returns>
        public List<Extcredits> GetAllExtcredits()
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Reads every row of every group into memory.
                    return db.Conn.Query<Extcredits>("SELECT * FROM Extcredits").ToList();
                }
            }
        }

        /// <summary>
        /// 通过内部群，获取指定QQ的通用货币信息（不存在时创建）
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="QQ"></param>
        /// <returns></returns>
        public Extcredits GetExtcredits(long ExternalId, long QQ)
        {
            // Global mode collapses all groups to ExternalId 0 before the lookup.
            if (config != null && config.GlobalExtcredits) ExternalId = 0;
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    var o = db.Conn.Query<Extcredits>("SELECT * FROM Extcredits WHERE ExternalId=@ExternalId AND QQ=@QQ LIMIT 1", new { ExternalId, QQ }).FirstOrDefault();
                    // Get-or-create: when no row matches, a new Extcredits for this pair is
                    // inserted and given the Id returned by Insert. The caller gets a stored row
                    // unless the insert throws.
                    if (o == null)
                    {
                        o = new Extcredits() { ExternalId = ExternalId, QQ = QQ };
                        o.Id = db.Conn.Insert(o);
                    }

                    return o;
                }
            }
        }

        /// <summary>
        /// 获取积分排行
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="Type"></param>
        /// <param name="Top"></param>
        /// <returns></returns>
        public List<Extcredits> GetExtcredits(long ExternalId, long Type, long Top)
        {
            if (config != null && config.GlobalExtcredits) ExternalId = 0;
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Type is formatted into the column name, so it must be 0 to 9 to name one of
                    // the ten credit columns. Top is bound as the LIMIT parameter. Returns that
                    // group's Top rows with the highest value in the column.
                    var o = db.Conn.Query<Extcredits>($"SELECT * FROM Extcredits WHERE ExternalId=@ExternalId ORDER BY Extcredits{Type} DESC LIMIT @Top", new { ExternalId, Top });
                    return o.ToList();
                }
            }
        }

        /// <summary>
        /// 清除指定类型的通用货币数值
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>
        public int ClearExtcredits(long Type)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Zeroes the chosen column on every row of all groups, ignoring ExternalId and
                    // global mode. Returns the number of rows updated.
                    return db.Conn.Execute($"UPDATE Extcredits SET Extcredits{Type}=0");
                }
            }

        }

        /// <summary>
        /// 拷贝指定通用货币数值到另一种通用货币类型
        /// </summary>
        /// <param name="Type1"></param>
        /// <param name="Type2"></param>
        /// <returns></returns>
        public int CopyExtcredits(long Type1, long Type2)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Overwrites column Type2 with the value of Type1 on each row; Type1 keeps its
                    // value. Example: with Type1=1 and Type2=3, a row holding 50 and 7 ends with
                    // 50 and 50.
                    return db.Conn.Execute($"UPDATE Extcredits SET Extcredits{Type2}=Extcredits{Type1}");
                }
            }
        }

        /// <summary>
        /// 更新通用货币数值
        /// </summary>
        /// <param name="QQ"></param>
        /// <param name="Type"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public long UpdateExtcredits(long ExternalId, long QQ, long Type, long Value)
        {
            if (config != null && config.GlobalExtcredits) ExternalId = 0;
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // GetExtcredits re-enters lock(this), which Monitor allows on the same thread,
                    // and opens its own connection. It makes sure the row exists, so the UPDATE
                    // has a row to change.
                    var o = GetExtcredits(ExternalId, QQ);
                    // A Value of 0 skips the write and only reports the current balance.
                    if (Value != 0)
                    {
                        // 兼容多进程 Sqlite 锁行
                        db.Conn.Execute($"UPDATE Extcredits SET Extcredits{Type}=Extcredits{Type}+(@Value) WHERE ExternalId=@ExternalId AND QQ=@QQ;", new { Value, ExternalId, QQ });
                    }
                    // The result is the balance read before the UPDATE plus Value, not a re-read.
                    // Example: a balance of 100 with Value -30 returns 70.
                    return o.Get(Type) + Value;
                }
            }
        }

        /// <summary>
        /// 更新通用货币数值
        /// </summary>
        /// <param name="QQ"></param>
        /// <param name="Type"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public long UpdateExtcredits(long ExternalId, long QQ, long Type, long Value, long Type1, long Value1)
        {
            if (config != null && config.GlobalExtcredits) ExternalId = 0;
            // Rejects using the same column twice by returning -1 before any database work.
            if (Type == Type1) return -1;
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Makes sure the row exists; both columns then change in one UPDATE statement,
                    // so they are applied together.
                    var o = GetExtcredits(ExternalId, QQ);
                    // 兼容多进程 Sqlite 锁行
                    db.Conn.Execute($"UPDATE Extcredits SET Extcredits{Type}=Extcredits{Type}+(@Value),Extcredits{Type1}=Extcredits{Type1}+(@Value1) WHERE ExternalId=@ExternalId AND QQ=@QQ;", new { Value, Value1, ExternalId, QQ });
                    // Only the new value of Type is returned; the change to Type1 is not
                    // reflected. Example: Type at 10 with Value 5 and Value1 -2 returns 15.
                    return o.Get(Type) + Value;
                }
            }
        }

        /// <summary>
        /// 删除Extcredits表(指定群和QQ)
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="QQ"></param>
        /// <returns></returns>
        public int DeleteExtcredits(long ExternalId, long QQ)
        {
            // Wraps the single QQ in a list, so the delete and its global-mode rewrite stay in one
            // overload.
            return DeleteExtcredits(ExternalId, new List<long>() { QQ });
        }

        /// <summary>
        /// 删除Extcredits表(指定群和QQ。传入QQ号)
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <param name="QQ"></param>
        /// <returns></returns>
        public int DeleteExtcredits(long ExternalId, List<long> QQ)
        {
            if (config != null && config.GlobalExtcredits) ExternalId = 0;
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Removes only the listed QQ rows of that group and returns the number of rows
                    // deleted.
                    return db.Conn.Execute("DELETE FROM Extcredits WHERE ExternalId=@ExternalId AND QQ in @QQ", new { ExternalId, QQ });
                }
            }
        }
        /// <summary>
        /// 删除Extcredits表(指定群，传入内部群号)
        /// </summary>
        /// <param name="ExternalIds"></param>
        /// <returns></returns>
        public int DeleteExtcredit(List<long> ExternalIds)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Uses the raw ExternalIds with no global-mode rewrite, so rows stored under 0
                    // are removed only if 0 is in the list.
                    return db.Conn.Execute($"DELETE FROM Extcredits WHERE ExternalId in @ExternalIds", new { ExternalIds });
                }
            }
        }

        /// <summary>
        /// 通过QQ获取QQ币相关（不存在时创建）
        /// </summary>
        /// <param name="QQ"></param>
        /// <returns></returns>
        public QQPay GetQQPay(long QQ)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    var o = db.Conn.Query<QQPay>("SELECT * FROM QQPay WHERE QQ=@QQ LIMIT 1", new { QQ }).FirstOrDefault();
                    // Get-or-create of the QQPay row for this QQ; a missing row is inserted and
                    // given the Id returned by Insert.
                    if (o == null)
                    {
                        o = new QQPay() { QQ = QQ };
                        o.Id = db.Conn.Insert(o);
                    }

                    return o;
                }
            }
        }

        /// <summary>
        /// 保存支付Id（用于防止重复赠送）
        /// </summary>
        /// <param name="PayId"></param>
        /// <returns></returns>
        public bool CheckAndSavePayId(string PayId)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Returns true only the first time a PayId is seen, after recording it; later
                    // calls with the same PayId return false. The lookup and the insert run under
                    // the same lock, so two calls on this instance cannot both record it.
                    var o = db.Conn.Query<QQPayLog>("SELECT * FROM QQPayLog WHERE PayId=@PayId LIMIT 1", new { PayId }).FirstOrDefault();
                    if (o == null)
                    {
                        o = new QQPayLog() { PayId = PayId };
                        o.Id = db.Conn.Insert(o);
                        return true;
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// 更新QQ币
        /// </summary>
        /// <param name="QQ"></param>
        /// <param name="Money"></param>
        /// <returns></returns>
        public decimal UpdateQQPay(long QQ, decimal Money)
        {
            lock (this)
            {
                using (DbBase db = new DbBase(conn))
                {
                    // Makes sure the QQPay row exists before the increment, re-entering lock(this)
                    // with its own connection.
                    var o = GetQQPay(QQ);
                    // A negative amount also stamps CashTime with the current local time; a zero
                    // or positive amount only adds to Money.
                    if (Money < 0)
                    {
                        // 兼容多进程 Sqlite 锁行
                        db.Conn.Execute("UPDATE QQPay SET Money=Money+@Money,CashTime=datetime('now', 'localtime') WHERE QQ=@QQ;", new { Money, QQ });
                    }
                    else
                    {
                        db.Conn.Execute("UPDATE QQPay SET Money=Money+@Money WHERE QQ=@QQ;", new { Money, QQ });
                    }
                    // Returns the balance read before the update plus Money. Example: 10 with
                    // Money -3 returns 7.
                    return o.Money + Money;
                }
            }
        }
    }
}
