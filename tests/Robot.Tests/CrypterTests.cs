/*
 * Checks Crypter's byte cipher on empty, short and longer input. The output comes in whole 8-byte
 * blocks of at least 16 bytes and decrypts back with its own key. Another key or a cut-short
 * cipher gives null. A second test round-trips Util's text cipher.
 */
using System.Linq;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    public class CrypterTests
    {
        [Theory]
        [InlineData(0)]
        [InlineData(6)]
        [InlineData(37)]
        public void RoundTripsAndRefusesAWrongKey(int length)
        {
            byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            // Keys 2 to 17: every byte differs from the first key, and decrypting with it must
            // give null.
            byte[] other = Enumerable.Range(2, 16).Select(i => (byte)i).ToArray();
            byte[] plain = Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();

            byte[] cipher = new Crypter().Encrypt(plain, key);

            Assert.Equal(0, cipher.Length % 8);
            Assert.True(cipher.Length >= 16);
            Assert.Equal(plain, new Crypter().Decrypt(cipher, key));
            Assert.Null(new Crypter().Decrypt(cipher, other));
            // Dropping one byte leaves a length that is not a multiple of 8, and Decrypt answers
            // null.
            Assert.Null(new Crypter().Decrypt(cipher.Take(cipher.Length - 1).ToArray(), key));
        }

        /// <summary>Util's AES text cipher takes a key of any length: the AES key is the key's MD5.</summary>
        [Fact]
        public void TextCipherTakesAKeyOfAnyLength()
        {
            string cipher = Util.Encrypt("第一行\r\nsecond", "机器人的密钥");

            Assert.NotEqual("第一行\r\nsecond", cipher);
            Assert.Equal("第一行\r\nsecond", Util.Decrypt(cipher, "机器人的密钥"));
        }
    }
}
