/*
 * Encrypts and decrypts one 64-bit block, held as two uints, with a key of four uints. It uses the
 * TEA round structure with 16 rounds by default and relies on uint arithmetic wrapping modulo
 * 2^32. v needs at least two elements and k at least four.
 */
namespace Robot.Framework.Utils
{
    internal static class Tea
    {
        public static void Encrypt(uint[] v, uint[] k, uint n = 16, uint delta = 0x9E3779B9)
        {
            uint y = v[0], z = v[1], sum = 0;
            while (n-- != 0) 
            {
                sum += delta;
                y += ((z << 4) + k[0]) ^ (z + sum) ^ ((z >> 5) + k[1]);
                z += ((y << 4) + k[2]) ^ (y + sum) ^ ((y >> 5) + k[3]);                
            }
            v[0] = y;
            v[1] = z;
        }

        /// <summary>
        /// This is the inverse of Encrypt only with Encrypt's defaults. The starting sum, delta
        /// &lt;&lt; 4, equals delta times 16, the sum after 16 rounds, and each round undoes z and
        /// then y in the reverse order.
        /// </summary>
        internal static void decode(uint[] v, uint[] k)
        {
            uint n = 16;
            uint sum;
            uint y = v[0], z = v[1];
            uint delta = 0x9E3779B9;

            sum = delta << 4;
            while (n-- != 0)
            {
                z -= ((y << 4) + k[2]) ^ (y + sum) ^ ((y >> 5) + k[3]);
                y -= ((z << 4) + k[0]) ^ (z + sum) ^ ((z >> 5) + k[1]);
                sum -= delta;
            }

            v[0] = y;
            v[1] = z; 
        }
    }
}
