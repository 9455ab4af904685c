using System;

namespace Robot.Framework.Utils
{
    /// <summary>
    /// 排序类型
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// 字符串大小排序
        /// </summary>
        String,
        /// <summary>
        /// 数值大小排序
        /// </summary>
        Value,
        /// <summary>
        /// 时间大小排序
        /// </summary>
        DateTime
    }
}
