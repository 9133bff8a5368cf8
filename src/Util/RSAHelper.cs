/*
 * Converts a Java-style PKCS#8 Base64 RSA private key into the XML form that
 * RSACryptoServiceProvider loads, using Bouncy Castle to parse it. It also signs UTF-8 text with
 * SHA256withRSA using that XML key and returns the signature as Base64. The Alipay client calls
 * the conversion and then the signing on each request.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace WxAliLib.Util
{
    /// <summary>
    /// RSA 密钥格式转换
    /// </summary>
    public class RSAKeyConvert
    {
        /// <summary>
        /// Java 格式私钥(PKCS#8 Base64)转 .NET XML 私钥
        /// </summary>
        public static string RSAPrivateKeyJava2DotNet(string privateKey)
        {
            // Bad Base64 throws FormatException. A key that is not an RSA CRT private key fails
            // the cast.
            RsaPrivateCrtKeyParameters key = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey));
            // .NET 要求 D 与模数等长，P、Q、DP、DQ、InverseQ 为其一半
            int size = key.Modulus.ToByteArrayUnsigned().Length, half = (size + 1) / 2;
            // For a 2048-bit key, size is 256 and half is 128. An odd size such as 257 rounds half
            // up to 129.
            return "<RSAKeyValue><Modulus>" + ToBase64(key.Modulus, size) + "</Modulus><Exponent>" + ToBase64(key.PublicExponent, 0)
                + "</Exponent><P>" + ToBase64(key.P, half) + "</P><Q>" + ToBase64(key.Q, half) + "</Q><DP>" + ToBase64(key.DP, half)
                + "</DP><DQ>" + ToBase64(key.DQ, half) + "</DQ><InverseQ>" + ToBase64(key.QInv, half) + "</InverseQ><D>" + ToBase64(key.Exponent, size) + "</D></RSAKeyValue>";
        }

        private static string ToBase64(Org.BouncyCastle.Math.BigInteger value, int length)
        {
            byte[] bytes = value.ToByteArrayUnsigned();
            // A shorter value is left-padded with zero bytes, which keeps its numeric value. For
            // example, a 127-byte P with half 128 gets one leading zero. Length 0, used for the
            // exponent, never pads.
            if (bytes.Length < length)
            {
                byte[] padded = new byte[length];
                Array.Copy(bytes, 0, padded, length - bytes.Length, bytes.Length);
                bytes = padded;
            }
            return Convert.ToBase64String(bytes);
        }
    }

    /// <summary>
    /// RSA 签名
    /// </summary>
    public class RSACryption
    {
        /// <summary>
        /// SHA256withRSA 签名(UTF-8)，结果为Base64
        /// </summary>
        public static string SignSHA2(string content, string xmlPrivateKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(xmlPrivateKey);
                // Hashes the UTF-8 bytes with SHA-256 and applies PKCS#1 v1.5 signature padding.
                return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }
    }
}
