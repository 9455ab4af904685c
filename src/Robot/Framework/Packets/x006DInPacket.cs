/*
 * Reads the reply to command 0x006D. The whole of Data is first written to the log as hex through
 * QQLog.Error. After that come a type byte and a token-type byte; for token type 0 one more byte
 * is skipped and sign is read with a UInt16 length prefix.
 */
using Robot.Framework.Utils;
using System;
namespace Robot.Framework.Packets
{
    /// <summary>
    /// 0x006D数据包
    /// </summary>
    class x006DInPacket : InPacket
    {
        public byte[] sign { get; set; }

        #region 与InPacket类一致

        public x006DInPacket(QQClient client, OutPacket outPacket, byte[] buffer)
            : base(client, outPacket, buffer)
        {
        }

        /// <summary>
        /// 包体解析
        /// </summary>
        public override void ParseBody()
        {
            QQLog.Error(new Exception(Data.ToHex("", "{0} ")), "");
            ByteBuffer body = new ByteBuffer(Data);
            var type = body.ReadByte();

            var tokenType = body.ReadByte();// token 类型
            // For any other token type sign stays null.
            if(tokenType == 0)
            {
                var tag = body.ReadByte();//token长度
                // The UInt16 is read first and then gives how many bytes are copied into sign.
                this.sign = body.ReadBytes(body.ReadUInt16());
            }
        }

        #endregion
    }
}
