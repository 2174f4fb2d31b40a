/*
 * Hashes strings to uppercase hex, performs the license comparison used by the license check, and
 * encrypts and decrypts strings with AES-128 in CBC mode, using Base64 for the ciphertext. Encrypt
 * and decrypt derive the key the same way and share one fixed IV, so text encrypted with one key
 * decrypts only with a key whose first 16 UTF-8 bytes are the same.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    /// <summary>
    /// 通用加密算法
    /// </summary>
    public static class EncryptHelper
    {
        #region Private Field

        /// <summary>
        /// Used as the IV by both AES methods; its 16 characters encode to exactly the 16 bytes
        /// that the 128-bit block size requires.
        /// </summary>
        private const string AES_IV = @"0102030405060708";

        #endregion

        #region Public Method

        /// <summary>
        /// MD5
        /// </summary>
        /// <param name="str">string</param>
        /// <returns>MD5</returns>
        public static string Md5(this string str)
        {
            // Encoding.Default is the system code page, so non-ASCII input can hash differently on
            // machines with different code pages, unlike Sha1, which uses UTF-8.
            byte[] bytes = Encoding.Default.GetBytes(str);
            byte[] hash = MD5.Create().ComputeHash(bytes);
            // format to hex
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("X2"));    // uppercase hex
            }
            return sb.ToString();   // 32 characters
        }       
        /// <summary>
        /// sha1算法
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Sha1(this string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            byte[] hash = SHA1.Create().ComputeHash(bytes);
            // format to hex
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("X2")); // uppercase hex
            }
            return sb.ToString();   // 40 characters
        }
       
        /// <summary>
        /// 验证license
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns>
        public static bool LegalLicense(string license)
        {
            // The comparison is exact and case-sensitive, so the license must be the 40 uppercase
            // hex characters that Sha1 produces for the fingerprint plus this suffix.
            var str = FingerPrint.Value() + "__LICENSE_SALT_PLACEHOLDER";

            return str.Sha1() == license;
        }

        /// <summary>
        /// 对称加密
        /// </summary>
        /// <param name="key"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string AESEncrypt(string key, string password) 
        {
            RijndaelManaged rDel = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                KeySize = 128,
                BlockSize = 128
            };

            // The key is fitted to 16 bytes: a 3-byte key such as "abc" is followed by 13 zero
            // bytes, while a 20-byte key keeps only its first 16.
            byte[] keyArray = Encoding.UTF8.GetBytes(key);
            byte[] newArray = new byte[16];
            int len = keyArray.Length;
            if(len > newArray.Length)
            {
                len = newArray.Length;
            }
            Array.Copy(keyArray, newArray, len);
            rDel.Key = newArray;
            
            byte[] ivArray = Encoding.UTF8.GetBytes(AES_IV);
            rDel.IV = ivArray;
            
            ICryptoTransform cTransform = rDel.CreateEncryptor();            
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(password);
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// 对称解密
        /// </summary>
        /// <param name="key"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string AESDecrypt(string key, string password)
        {
            RijndaelManaged rDel = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                KeySize = 128,
                BlockSize = 128
            };

            // Invalid Base64 throws FormatException here; a wrong key typically fails the PKCS7
            // padding check in TransformFinalBlock and throws CryptographicException.
            byte[] parTemp = Convert.FromBase64String(password);
            byte[] keyArray = Encoding.UTF8.GetBytes(key);
            byte[] newArray = new byte[16];
            int len = keyArray.Length;
            if (len > newArray.Length)
            {
                len = newArray.Length;
            }
            Array.Copy(keyArray, newArray, len);
            rDel.Key = newArray;
            
            byte[] ivArray = Encoding.UTF8.GetBytes(AES_IV);
            rDel.IV = ivArray;
            
            ICryptoTransform cTransform = rDel.CreateDecryptor();        
            byte[] resultArray = cTransform.TransformFinalBlock(parTemp, 0, parTemp.Length);

            return Encoding.UTF8.GetString(resultArray);
        }

        #endregion
    }
}
