/*
 * Decodes a temporary-session token from a ByteBuffer. Read keeps the first token raw and parses
 * the second as a nested buffer. From it, Read takes the type, creation time, lifetime, sender and
 * receiver, discarding fields in between, then branches on the type for group details.
 */
using System;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    class TempSession
    {
        /// <summary>
        /// 会话者
        /// </summary>
        public uint Sender { get; set; }

        /// <summary>
        /// 被会话者
        /// </summary>
        public uint Receive { get; set; }

        /// <summary>
        /// 公开Id
        /// </summary>
        public uint ExternalId { get; set; }

        /// <summary>
        /// 群号码
        /// </summary>
        public uint ClusterId { get; set; }

        /// <summary>
        /// 回话类型
        /// </summary>
        public ushort TokenType { get; set; }

        /// <summary>
        /// Token数据
        /// </summary>
        public byte[] Token { get; set; }

        /// <summary>
        /// token生成时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// token有效期
        /// </summary>
        public uint LiveTime { get; set; }

        public void Read(ByteBuffer buf)
        {
            Token = buf.ReadToken();
            var info = new ByteBuffer(buf.ReadToken());
            info.ReadUInt16();
            TokenType = info.ReadUInt16();
            info.ReadUInt16();
            Time = info.ReadDateTime();
            LiveTime = info.ReadUInt32();
            Sender = info.ReadUInt32();
            Receive = info.ReadUInt32();
            info.ReadUInt32();
            info.ReadDateTime();
            // Type 0x200 carries ClusterId and then ExternalId after the common part.
            if (TokenType == 0x200)
            {
                ClusterId = info.ReadUInt32();
                ExternalId = info.ReadUInt32();
            }
            else if (TokenType == 0x1C9)
            {
                // Type 0x1C9 has a number and a time that are read and discarded, and both ids are
                // set to 0. Any other type leaves ClusterId and ExternalId as they were.
                info.ReadUInt32();
                info.ReadDateTime();
                ClusterId = 0;
                ExternalId = 0;
            }
        }
    }
}
