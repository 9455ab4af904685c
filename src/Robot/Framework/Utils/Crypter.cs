/*
 * Encrypt builds the padded plaintext and runs a chain in which each 8-byte block is XORed with
 * the previous ciphertext before Tea.Encrypt and with the previous pre-TEA value after it. Decrypt
 * runs the mirrored chain with Tea.decode, then checks the zero trailer and cuts out the data.
 * Both chains start from zero words. Each instance has its own Random, seeded from a new Guid.
 */
using System;

namespace Robot.Framework.Utils
{
    /// <summary>
    /// QQ 的 TEA 加解密（16轮，块间链接）：明文前加 [(随机 &amp; 0xF8) | 填充长度]、填充随机字节、
    /// 2字节随机盐，后加 7 个 0；数据与密钥均按大端读写。
    /// </summary>
    public class Crypter
    {
        private Random random = new Random(Guid.NewGuid().GetHashCode());

        /// <summary>
        /// 加密，返回长度为 8 的倍数
        /// </summary>
        /// <param name="data">明文</param>
        /// <param name="key">16字节密钥</param>
        public byte[] Encrypt(byte[] data, byte[] key)
        {
            // ToWords reads four 32-bit words, so only the first 16 key bytes are used.
            uint[] k = ToWords(key, 0, 4);
            // Picks padLen from 0 to 7 so that header, padding, 2 salt bytes, data and 7 zeros add
            // up to a multiple of 8. For 5 data bytes, (8 - 15 % 8) % 8 = 1, giving 16 bytes.
            int padLen = (8 - (data.Length + 10) % 8) % 8;
            byte[] plain = new byte[data.Length + padLen + 10];
            // padLen + 3 random bytes: the first supplies the header's high bits, and the rest
            // fill the padding and the 2 salt bytes.
            byte[] rand = new byte[padLen + 3];
            random.NextBytes(rand);
            // The low three bits carry padLen, which Decrypt reads back with & 0x07.
            plain[0] = (byte)((rand[0] & 0xF8) | padLen);
            Array.Copy(rand, 1, plain, 1, padLen + 2);
            // Data starts after the header, padding and salt; the final 7 bytes keep their initial
            // zero.
            Array.Copy(data, 0, plain, padLen + 3, data.Length);

            byte[] result = new byte[plain.Length];
            uint[] prePlain = new uint[2], preCrypt = new uint[2];
            for (int i = 0; i < plain.Length; i += 8)
            {
                uint[] p = ToWords(plain, i, 2);
                // x is the plaintext block XOR the previous ciphertext; it becomes prePlain for
                // the next block.
                uint[] x = { p[0] ^ preCrypt[0], p[1] ^ preCrypt[1] };
                uint[] c = { x[0], x[1] };
                Tea.Encrypt(c, k);
                // XORing with the previous x means a change in one block alters every later
                // ciphertext block.
                c[0] ^= prePlain[0];
                c[1] ^= prePlain[1];
                FromWords(c, result, i);
                prePlain = x;
                preCrypt = c;
            }
            return result;
        }

        /// <summary>
        /// 解密，长度、密钥或填充不对时返回 null
        /// </summary>
        /// <param name="data">密文</param>
        /// <param name="key">16字节密钥</param>
        public byte[] Decrypt(byte[] data, byte[] key)
        {
            // Rejects null, lengths that are not a multiple of 8, anything under 16 bytes (the
            // smallest Encrypt output, from empty data with padLen 6) and keys under 16 bytes.
            if (data == null || data.Length % 8 != 0 || data.Length < 16 || key == null || key.Length < 16)
                return null;
            uint[] k = ToWords(key, 0, 4);

            byte[] plain = new byte[data.Length];
            uint[] prePlain = new uint[2], preCrypt = new uint[2];
            for (int i = 0; i < data.Length; i += 8)
            {
                uint[] c = ToWords(data, i, 2);
                // Removes the outer XOR with the previous pre-TEA value before decoding.
                uint[] x = { c[0] ^ prePlain[0], c[1] ^ prePlain[1] };
                Tea.decode(x, k);
                // XORing the decoded block with the previous ciphertext recovers the plaintext
                // bytes.
                FromWords(new uint[] { x[0] ^ preCrypt[0], x[1] ^ preCrypt[1] }, plain, i);
                prePlain = x;
                preCrypt = c;
            }

            int padLen = plain[0] & 0x07;
            int len = plain.Length - padLen - 10;
            // Negative only when the header claims more padding than fits; a 16-byte input with
            // padLen 7 gives -1.
            if (len < 0)
                return null;
            // The last 7 bytes must all be zero, the trailer Encrypt leaves; otherwise the result
            // is null.
            for (int i = plain.Length - 7; i < plain.Length; i++)
                if (plain[i] != 0)
                    return null;
            byte[] result = new byte[len];
            // Skips the header byte, the padLen padding bytes and the 2 salt bytes; 16 bytes with
            // padLen 6 yield an empty array.
            Array.Copy(plain, padLen + 3, result, 0, len);
            return result;
        }

        /// <summary>
        /// Reads count consecutive 4-byte words from offset through Util.GetUInt.
        /// </summary>
        private static uint[] ToWords(byte[] bs, int offset, int count)
        {
            uint[] words = new uint[count];
            for (int i = 0; i < count; i++)
                words[i] = Util.GetUInt(bs, offset + i * 4, 4);
            return words;
        }

        /// <summary>
        /// Writes each word most significant byte first, advancing offset by 4 per word.
        /// </summary>
        private static void FromWords(uint[] words, byte[] bs, int offset)
        {
            foreach (uint w in words)
            {
                bs[offset++] = (byte)(w >> 24);
                bs[offset++] = (byte)(w >> 16);
                bs[offset++] = (byte)(w >> 8);
                bs[offset++] = (byte)w;
            }
        }
    }
}
