/*
 * Marker attribute limited to properties; each model class here puts it on its Id.
 */
using System;

namespace Dapper
{
    /// <summary>
    ///列映射到表主键
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class KeyAttribute : System.Attribute
    {
        public KeyAttribute()
        { }
    }
}
