namespace Robot.Framework.Utils
{
    /// <summary>
    /// Util 中 16 进制转换的扩展方法写法
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// bytes转16进制字符串，见 Util.ToHex
        /// </summary>
        public static string ToHex(this byte[] bs, string NewLine = "", string separator = "{0} ")
        {
            return Util.ToHex(bs, NewLine, separator);
        }

        /// <summary>
        /// 将2位16进制转byte，见 Util.ToBytes
        /// </summary>
        public static byte[] ToBytes(this string hexStr)
        {
            return Util.ToBytes(hexStr);
        }
    }
}
