using System;

namespace Robot
{
    /// <summary>
    /// POST 数据类型
    /// </summary>
    public enum PostDataType
    {
        /// <summary>
        /// The order sets the implicit values 0, 1 and 2; inserting a member shifts them.
        /// </summary>
        String,
        Byte,
        FilePath
    }

    /// <summary>
    /// 返回Cookie类型
    /// </summary>
    public enum ResultCookieType
    {
        String,
        CookieCollection
    }

    /// <summary>
    /// 返回数据类型
    /// </summary>
    public enum ResultType
    {
        String,
        Byte,
    }
}
