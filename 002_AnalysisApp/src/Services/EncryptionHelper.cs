/*
 * Turns text into Base64 AES ciphertext and back, for values such as the cookies SettingsServices
 * stores. Both methods derive the key and IV the same way from a built-in passphrase and salt, so
 * Decrypt reverses Encrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AnalysisApp.Services
{
    internal class EncryptionHelper
    {
        public static string Encrypt(string clearText)
        {
            var EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            // Text is encoded as UTF-16 (Encoding.Unicode), and Decrypt must use the same
            // encoding; a null clearText throws here.
            var clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (var encryptor = Aes.Create())
            {
                var pdb = new Rfc2898DeriveBytes(EncryptionKey, new byte[]
                    {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d});
                // Key and IV come from one Rfc2898DeriveBytes stream: the first 32 bytes form the
                // key and the next 16 the IV, so both methods must request them in this order.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        cs.Close();
                    }

                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }

            return clearText;
        }

        public static string Decrypt(string cipherText)
        {
            // Null passes through as null, so an unset stored value survives Refresh.
            if (cipherText == null) return null;
            var EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            // Turns spaces back into '+', which Base64 uses and which URL-decoding turns into
            // spaces.
            cipherText = cipherText.Replace(" ", "+");
            var cipherBytes = Convert.FromBase64String(cipherText);
            using (var encryptor = Aes.Create())
            {
                var pdb = new Rfc2898DeriveBytes(EncryptionKey, new byte[]
                    {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d});
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }

                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }

            return cipherText;
        }
    }
}
