using System;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    class Token
    {
        public ushort Type { get; set; }

        /// <summary>
        /// 会话者
        /// </summary>
        public uint QQ { get; set; }

        /// <summary>
        /// 群号码
        /// </summary>
        public uint ClusterId { get; set; }

        /// <summary>
        /// 公开Id
        /// </summary>
        public uint ExternalId { get; set; }

        /// <summary>
        /// Token数据
        /// </summary>
        public byte[] TokenData { get; set; }

        /// <summary>
        /// token生成时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Time is set to local now when the object is built, not when the token data arrives.
        /// </summary>
        public Token()
        {
            Time = DateTime.Now;
        }
    }
}
