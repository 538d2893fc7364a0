using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IS.DaldeNia.Platform.Common
{
    /// <summary>
    /// DES encryption of stored secrets (the inspectors' passwords).
    /// </summary>
    public static class Encoder
    {
        private static readonly byte[] Key = { 0x4B, 0x2E, 0x91, 0x07, 0xD3, 0x58, 0xA6, 0x1C };

        private static readonly byte[] IV = { 0x73, 0xE0, 0x15, 0xB9, 0x2A, 0xC4, 0x68, 0xFD };

        /// <summary>
        /// Encrypts the UTF-8 bytes of the text with DES (CBC, PKCS7) and returns them as Base64.
        /// </summary>
        public static string DESEncrypt(string text)
        {
            using (var des = new DESCryptoServiceProvider())
            using (var output = new MemoryStream())
            {
                using (var crypto = new CryptoStream(output, des.CreateEncryptor(Key, IV), CryptoStreamMode.Write))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    crypto.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
