/*
 * Holds one SQLite connection and at most one pending transaction for a single using block. The
 * constructor opens the connection, Conn reopens it if it was closed, and Tran exposes the
 * transaction started by BeginTransation so commands can enlist in it. EndTransaction commits,
 * RollBack discards, and Dispose closes the connection after committing anything still pending.
 */
using System;
using System.Data;

namespace Dapper
{
    public class DbBase : IDisposable
    {
        #region 对象初始化、销毁 + SQLite连接

        private IDbConnection _conn;

        private IDbTransaction _tran;

        public IDbConnection Conn
        {
            get
            {
                if (_conn.State == ConnectionState.Closed)
                {
                    _conn.Open();
                }
                return _conn;
            }
        }

        public IDbTransaction Tran
        {
            get { return _tran; }
        }

        public DbBase(string conn)
        {
            _conn = new System.Data.SQLite.SQLiteConnection(conn);
            // The connection is opened immediately, so a bad path or password fails in the
            // constructor rather than on first use.
            _conn.Open();
        }

        public void ChangePassword(string newPassword)
        {
            ((System.Data.SQLite.SQLiteConnection)Conn).ChangePassword(newPassword);
        }

        #endregion 对象初始化、销毁 + SQLite连接

        #region 事务

        /// <summary>
        /// 开启事务
        /// </summary>
        public void BeginTransation()
        {
            // A second call while a transaction is pending keeps the existing one; there is no
            // nesting or counting.
            if (_tran == null)
            {
                _tran = _conn.BeginTransaction();
            }
        }

        private void CloseConn()
        {
            if (_conn != null && _conn.State == ConnectionState.Open)
            {
                // Dispose commits a pending transaction rather than rolling it back, so call
                // RollBack first to discard changes. The connection is closed even when the commit
                // throws.
                try
                {
                    if (_tran != null)
                    {
                        _tran.Commit();
                        _tran = null;
                    }
                }
                finally
                {
                    _conn.Close();
                    // Nulling the field makes a second Dispose a no-op, because CloseConn checks
                    // for null first.
                    _conn = null;
                }
            }
        }

        public void Dispose()
        {
            CloseConn();
        }

        /// <summary>
        /// 提交更新的事务
        /// </summary>
        public void EndTransaction()
        {
            if (_tran != null)
            {
                try
                {
                    _tran.Commit();
                }
                finally
                {
                    // The field is cleared even when Commit throws, so a later BeginTransation can
                    // start a fresh transaction.
                    _tran = null;
                }
            }
        }

        /// <summary>
        /// 回滚更新的事务
        /// </summary>
        public void RollBack()
        {
            if (_tran != null)
            {
                try
                {
                    _tran.Rollback();
                }
                finally
                {
                    _tran = null;
                }
            }
        }

        #endregion 事务
    }
}
