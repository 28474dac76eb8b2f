/*
 * Three byte-level transforms: encrypt adds 5 to each UTF-8 byte of a string, customSym1 XORs the
 * first length bytes with one key, and customSym2 XORs them with a key that steps up per byte.
 */
using System;
using System.Text;

namespace Encryptspace
{
    public class Encrypt
    {
        public static byte[] encrypt(string s)
        {
            byte[] srcBytes = Encoding.UTF8.GetBytes(s);
            byte[] asc2Bytes = new byte[srcBytes.Length];
            for (int i = 0; i < srcBytes.Length; ++i)
            {
                // UTF-8 never yields a byte above 0xF4 (244), so the result is at most 249 and
                // Convert.ToByte cannot overflow.
                int asc2Byte = Convert.ToInt32(srcBytes[i]);
                //此处便是加密关键了
                asc2Byte += 5;
                asc2Bytes[i] = Convert.ToByte(asc2Byte);
            }

            return asc2Bytes;
        }

        /// <summary>
        /// 简单的自定义对称(异或加密） 组合起来构造 2^8*2^8 种加密组合
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] customSym1(byte[] data, UInt32 length, byte key)
        {
            // Reads data[0..length-1], so length must not exceed data.Length; XOR undoes itself,
            // so a second call with the same key restores the input.
            byte[] rst = new byte[length];
            for (int i = 0; i < length; ++i)
            {
                rst[i] = data[i];
                rst[i] ^= key;
            }
            return rst;
        }

        /// <summary>
        /// 进化的自定义对称(异或加密)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] customSym2(byte[] data, UInt32 length, byte key)
        {
            byte[] rst = new byte[length];
            for (int i = 0; i < length; ++i)
            {
                rst[i] = data[i];
                rst[i] ^= key;

                // The key rises by one per byte and wraps from 254 to 1; start 253 gives 253, 254,
                // 1, 2. Only the local copy of key changes, so decrypting is the same call with
                // the same starting key.
                if (key < 254)
                {
                    key += 1;
                }

                else
                {
                    key = 1;
                }
            }
            
            return rst;
        }
    }
}
