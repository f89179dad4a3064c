/*
 * Encrypts and decrypts strings with AES, producing and taking Base64 text, with both key and IV
 * derived from a passphrase.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DALREREL.TORNEVEL.Core.Extension
{
    /// <summary>
    /// AES 加解密（参数中的密码类设置）
    /// </summary>
    public static class Crypto
    {
        public static string AESEncrypt(string value, string key)
        {
            // Null or empty input passes through unchanged, and AESDecrypt mirrors this.
            if (string.IsNullOrEmpty(value))
                return value;
            using (var aes = CreateAes(key))
            {
                var bytes = Encoding.UTF8.GetBytes(value);
                // The UTF-8 bytes are encrypted with the default CBC mode and PKCS7 padding of
                // Aes.Create, then Base64-encoded.
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string AESDecrypt(string value, string key)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            using (var aes = CreateAes(key))
            {
                // Expects Base64 text made by AESEncrypt with the same passphrase; text that is
                // not Base64 throws FormatException.
                var bytes = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static Aes CreateAes(string key)
        {
            // SHA-256 of the passphrase gives 32 bytes, so AES-256. The IV is the 16-byte MD5 of
            // those bytes, so it is fixed per passphrase, and the same value with the same
            // passphrase always gives the same output.
            var keyBytes = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            var aes = Aes.Create();
            aes.Key = keyBytes;
            aes.IV = MD5.HashData(keyBytes);
            return aes;
        }
    }
}
