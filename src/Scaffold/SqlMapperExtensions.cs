using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net;
using System.Data;
using ProtoBuf;
using Robot.Framework;
using Robot.Framework.Entities;
using Robot.Framework.Utils;
using Robot.Framework.SDK;
using Robot.Framework.Packets;
using Robot.Framework.Net;

namespace Dapper
{
    public static class SqlMapperExtensions
    {
        public static long Insert<T>(this IDbConnection connection, T entity, IDbTransaction transaction = null, int? commandTimeout = null) where T : class { throw new System.NotImplementedException(); }
        public static bool TableExists(this IDbConnection connection, string tableName) { throw new System.NotImplementedException(); }
    }
}
