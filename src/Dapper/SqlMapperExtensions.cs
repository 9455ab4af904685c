/*
 * Insert turns an entity's readable public instance properties into a parameterized INSERT on the
 * table named after the type, then reads SQLite's last_insert_rowid on the same connection and
 * transaction. TableExists counts matching entries in sqlite_master.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper
{
    /// <summary>
    /// 实体插入与表检查（SQLite）
    /// </summary>
    public static class SqlMapperExtensions
    {
        /// <summary>
        /// 把实体的公开属性插入到与类名同名的表，返回新行的 rowid。
        /// 标记 [Key]（自增主键）和 [NoSQL] 的属性不写入；匿名类没有这些标记，全部写入。
        /// </summary>
        public static long Insert<T>(this IDbConnection connection, T entity, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            Type type = typeof(T);
            bool anonymous = type.IsAnonymousType();
            var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && (anonymous || (!p.IsDefined(typeof(KeyAttribute), true) && !p.IsDefined(typeof(NoSQLAttribute), true))))
                .ToList();

            var parameters = new DynamicParameters();
            foreach (var p in props)
                parameters.Add(p.Name, p.GetValue(entity, null));

            // For a class Person with Name and Age, this builds INSERT INTO [Person]
            // ([Name],[Age]) VALUES (@Name,@Age), and each @name is bound from DynamicParameters.
            string sql = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", type.Name,
                string.Join(",", props.Select(p => "[" + p.Name + "]")),
                string.Join(",", props.Select(p => "@" + p.Name)));
            connection.Execute(sql, parameters, transaction, commandTimeout);
            // last_insert_rowid is tracked per connection, so it must run on this connection
            // straight after the Execute; another insert in between would change it.
            return connection.ExecuteScalar<long>("select last_insert_rowid()", null, transaction, commandTimeout);
        }

        /// <summary>
        /// 表是否存在
        /// </summary>
        public static bool TableExists(this IDbConnection connection, string tableName)
        {
            // Only entries whose type is 'table' count, so a view or index with this name gives
            // false.
            return connection.ExecuteScalar<long>("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name=@tableName", new { tableName }) > 0;
        }
    }
}
