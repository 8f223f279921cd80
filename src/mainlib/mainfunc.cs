/*
 * Gives two string helpers: one decrypts Base64 AES ciphertext into UTF-8 text, and one turns a
 * possibly null object into trimmed text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace mainlib
{
    public class mainfunc
    {
        //AES-CBC(PKCS7)解密：key與IV皆為金鑰字串的UTF-8位元組
        public string aesDecryptBase64(string SourceStr, string CryptoKey)
        {
            // These bytes also serve as the IV, which must be 16 bytes, so the key string must
            // encode to exactly 16 UTF-8 bytes or creating the decryptor throws.
            byte[] key = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] data = Convert.FromBase64String(SourceStr);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, key))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string ISDBNULLT(object oData)
        {
            if (oData == null)
            {
                return "";
            }

            // For example, "  A01 " gives "A01"; DBNull.Value also gives an empty string because
            // its ToString is empty.
            return oData.ToString().Trim();
        }
    }
}
