/*
 * Hash and HMAC helpers over UTF-8 input. MD5, SHA-1 and SHA-256 digests are rendered as hex
 * through ToHex, and HMAC-SHA256 is rendered as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Util
{
    /// <summary>
    /// MD5 摘要
    /// </summary>
    public class MD5Encrypt
    {
        /// <summary>
        /// 32位MD5(大写)
        /// </summary>
        public static string GetMd5Str32(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                // ToHex yields lowercase, so the MD5 result is uppercased here. The SHA results
                // stay lowercase.
                return SHAEncryptUtil.ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(str))).ToUpper();
            }
        }

        /// <summary>
        /// 16位MD5：32位结果中间的16位
        /// </summary>
        public static string GetMd5Str16(string str)
        {
            // Takes characters 8 to 23 of the 32-character hex, which are digest bytes 4 to 11.
            return GetMd5Str32(str).Substring(8, 16);
        }
    }

    /// <summary>
    /// SHA 摘要与 HMAC 签名
    /// </summary>
    public class SHAEncryptUtil
    {
        public static string SHA1Encrypt(string str)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(Encoding.UTF8.GetBytes(str)));
            }
        }

        public static string SHA256Encrypt(string str)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return ToHex(sha256.ComputeHash(Encoding.UTF8.GetBytes(str)));
            }
        }

        /// <summary>
        /// HMAC-SHA256，结果为Base64
        /// </summary>
        public static string HmacSHA256(string data, string key)
        {
            // Both the key and the data are UTF-8 encoded before hashing.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        /// <summary>
        /// 小写十六进制
        /// </summary>
        public static string ToHex(byte[] bytes)
        {
            // For example, bytes {0x0A, 0xFF} give "0A-FF", then "0AFF", then "0aff".
            return BitConverter.ToString(bytes).Replace("-", "").ToLower();
        }
    }
}
