/*
 * Every write passes through Write(byte[]) and every cursor-moving read through ReadBytes, so
 * capacity growth and bounds checks live only in those two methods. Writes copy at Position, grow
 * the backing array to at least double its size when needed, and raise Length only past its old
 * end, so moving Position back and writing overwrites bytes in place. Typed values are built high
 * byte first by hand, while time, IP and hex text conversions go to Util.
 */
using System;
using System.Text;

namespace Robot.Framework.Utils
{
    /// <summary>
    /// 大端字节缓冲区：读写共用一个游标 Position；Length 为已写入（或读入）数据的最大长度。
    /// 读到末尾之后再读会抛出异常。
    /// </summary>
    public class ByteBuffer
    {
        /// <summary>
        /// Backing store whose size is the capacity and may exceed Length; only the first Length
        /// bytes are meaningful.
        /// </summary>
        private byte[] data;

        /// <summary>
        /// 空的可增长写缓冲区
        /// </summary>
        public ByteBuffer()
        {
            // Initial capacity of 64 bytes; Length stays 0 until something is written.
            data = new byte[64];
        }

        /// <summary>
        /// 读缓冲区，Position 为 0；null 视为空
        /// </summary>
        public ByteBuffer(byte[] data)
        {
            // The array is cloned, so later changes by the caller do not alter what this buffer
            // reads.
            this.data = data == null ? new byte[0] : (byte[])data.Clone();
            Length = (uint)this.data.Length;
        }

        /// <summary>
        /// Logical size: the furthest byte written, or the input array length. The setter is
        /// private, so only Write can extend it.
        /// </summary>
        public uint Length { get; private set; }

        /// <summary>
        /// Public and unchecked, so a caller may set it beyond Length; Remaining then reports 0 and
        /// every read throws.
        /// </summary>
        public uint Position { get; set; }

        public uint Remaining
        {
            // Guarded so that a Position past Length yields 0 instead of wrapping the unsigned
            // subtraction; with Length 4 and Position 6 it gives 0, not 4294967294.
            get { return Position < Length ? Length - Position : 0; }
        }

        public bool HasRemaining
        {
            get { return Remaining > 0; }
        }

        /// <summary>
        /// 读取指定位置的字节，不移动 Position
        /// </summary>
        public byte Get(uint index)
        {
            // Checks against Length, not capacity, so spare bytes beyond the written data cannot
            // be read.
            if (index >= Length)
                throw new IndexOutOfRangeException();
            return data[index];
        }

        /// <summary>
        /// 返回 [0, Length) 的全部数据，与 Position 无关
        /// </summary>
        public byte[] ToArray()
        {
            byte[] result = new byte[Length];
            // Copies exactly Length bytes and drops the spare capacity; an empty buffer gives an
            // empty array.
            Array.Copy(data, result, Length);
            return result;
        }

        #region 写

        public ByteBuffer Write(byte[] value)
        {
            // A null array writes nothing and leaves Position unchanged.
            if (value == null)
                return this;
            uint end = Position + (uint)value.Length;
            // Grows to the larger of the needed end and double the capacity. For example, capacity
            // 64, Position 62 and a 4-byte write need 66 and resize to 128. A zero-length array
            // from the read constructor grows straight to end.
            if (end > data.Length)
                Array.Resize(ref data, (int)Math.Max(end, (uint)data.Length * 2));
            Array.Copy(value, 0, data, Position, value.Length);
            Position = end;
            // Length only grows, so after moving Position back and overwriting, the later data
            // still counts.
            if (end > Length)
                Length = end;
            return this;
        }

        public ByteBuffer Write(byte value)
        {
            return Write(new byte[] { value });
        }

        public ByteBuffer Write(ushort value)
        {
            // High byte first: 0x1234 is written as 12 34.
            return Write(new byte[] { (byte)(value >> 8), (byte)value });
        }

        public ByteBuffer Write(uint value)
        {
            // Most significant byte first: 0x01020304 becomes 01 02 03 04.
            return Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        public ByteBuffer Write(bool value)
        {
            // true is stored as 1 and false as 0; ReadBool accepts any nonzero byte as true.
            return Write((byte)(value ? 1 : 0));
        }

        /// <summary>
        /// 4字节时间戳（秒）
        /// </summary>
        public ByteBuffer Write(DateTime value)
        {
            return Write(Util.GetTimeSpan(value));
        }

        /// <summary>
        /// 2字节长度 + 数据
        /// </summary>
        public ByteBuffer WriteToken(byte[] value)
        {
            // Null becomes an empty token, which is just the length prefix 00 00.
            if (value == null)
                value = new byte[0];
            // The prefix is the byte count as a ushort; the three bytes AA BB CC produce 00 03 AA
            // BB CC.
            return Write((ushort)value.Length).Write(value);
        }

        /// <summary>
        /// UTF8 字节，不带长度
        /// </summary>
        public ByteBuffer WriteUTF8String(string value)
        {
            // No length is written, so the reader must already know the byte count to pass to
            // ReadUTF8String.
            return Write(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Short-named aliases for Write(byte) and, below, Write(ushort); both return this for
        /// chaining.
        /// </summary>
        public ByteBuffer wb(byte value)
        {
            return Write(value);
        }

        public ByteBuffer wus(ushort value)
        {
            return Write(value);
        }

        #endregion

        #region 读

        public byte[] ReadBytes(uint count)
        {
            // The check runs before copying, so a failed read leaves Position where it was; a
            // count of 0 always succeeds with an empty array.
            if (count > Remaining)
                throw new IndexOutOfRangeException(string.Format("读取 {0} 字节越界，剩余 {1} 字节", count, Remaining));
            byte[] result = new byte[count];
            Array.Copy(data, Position, result, 0, count);
            Position += count;
            return result;
        }

        public byte ReadByte()
        {
            return ReadBytes(1)[0];
        }

        public ushort ReadUInt16()
        {
            byte[] b = ReadBytes(2);
            // Joins two big-endian bytes: 12 34 gives 0x1234.
            return (ushort)((b[0] << 8) | b[1]);
        }

        public uint ReadUInt32()
        {
            byte[] b = ReadBytes(4);
            // Each byte is widened to uint before shifting so that b[0] << 24 never passes through
            // a signed int; 80 00 00 01 gives 0x80000001.
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }

        public bool ReadBool()
        {
            return ReadByte() != 0;
        }

        /// <summary>
        /// 2字节长度 + 数据
        /// </summary>
        public byte[] ReadToken()
        {
            // The prefix is consumed before the length check. With only 00 05 AA left, Position
            // moves past 00 05, and then ReadBytes(5) throws with 1 byte remaining.
            return ReadBytes(ReadUInt16());
        }

        /// <summary>
        /// 4字节时间戳（秒）转本地时间
        /// </summary>
        public DateTime ReadDateTime()
        {
            // The four unsigned bytes are reinterpreted as an int, so FF FF FF FF reaches
            // Util.GetDateTime as -1.
            return Util.GetDateTime((int)ReadUInt32());
        }

        public string ReadUTF8String(uint length)
        {
            // length counts bytes, not characters; a multi-byte character cut off at the end
            // decodes as the replacement character.
            return Encoding.UTF8.GetString(ReadBytes(length));
        }

        public string ReadGB2312String(uint length)
        {
            // length is in bytes, and GB2312 characters take one or two bytes each.
            return Encoding.GetEncoding("GB2312").GetString(ReadBytes(length));
        }

        public byte[] ReadRemaining()
        {
            // Takes everything after Position and leaves Remaining at 0; at the end it returns an
            // empty array.
            return ReadBytes(Remaining);
        }

        /// <summary>
        /// 4字节IP，返回如：127.0.0.1
        /// </summary>
        public string ReadIP()
        {
            // Consumes exactly four bytes in stored order and leaves formatting to
            // Util.GetIpStringFromBytes.
            return Util.GetIpStringFromBytes(ReadBytes(4));
        }

        #endregion

        public override string ToString()
        {
            // Shows all Length bytes regardless of Position, in the line and item format passed to
            // Util.ToHex.
            return Util.ToHex(ToArray(), "\r\n", "{0} ");
        }
    }
}
