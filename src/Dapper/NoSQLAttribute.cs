/*
 * Empty marker attribute that can only be placed on properties and carries no values.
 */
using System;

namespace Dapper
{
    /// <summary>
    ///不用进行持久化的属性标识，可用于表结构变更后不需要引发错误的兼容
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class NoSQLAttribute : System.Attribute
    {
        public NoSQLAttribute()
        { }
    }
}
