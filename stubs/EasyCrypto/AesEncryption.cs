// Stand-in for the EasyCrypto NuGet package (not served here): only the password-based AES calls
// the program makes. Own format: Base64 of salt (16) + IV (16) + AES-256-CBC cipher text, with the
// key derived from the password by PBKDF2 (Rfc2898, 10000 rounds).
using System;
using System.Security.Cryptography;
using System.Text;

namespace EasyCrypto
{
    public static class AesEncryption
    {
        public static string EncryptWithPassword(string plainText, string password)
        {
            using (var aes = Aes.Create())
            {
                var salt = new byte[16];
                using (var rng = RandomNumberGenerator.Create())
                    rng.GetBytes(salt);
                aes.Key = DeriveKey(password, salt);
                aes.GenerateIV();
                var data = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher;
                using (var enc = aes.CreateEncryptor())
                    cipher = enc.TransformFinalBlock(data, 0, data.Length);
                var all = new byte[32 + cipher.Length];
                Buffer.BlockCopy(salt, 0, all, 0, 16);
                Buffer.BlockCopy(aes.IV, 0, all, 16, 16);
                Buffer.BlockCopy(cipher, 0, all, 32, cipher.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string DecryptWithPassword(string cipherText, string password)
        {
            var all = Convert.FromBase64String(cipherText);
            var salt = new byte[16];
            var iv = new byte[16];
            Buffer.BlockCopy(all, 0, salt, 0, 16);
            Buffer.BlockCopy(all, 16, iv, 0, 16);
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(password, salt);
                aes.IV = iv;
                using (var dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(all, 32, all.Length - 32));
            }
        }

        private static byte[] DeriveKey(string password, byte[] salt)
        {
            using (var kdf = new Rfc2898DeriveBytes(password, salt, 10000))
                return kdf.GetBytes(32);
        }
    }
}
