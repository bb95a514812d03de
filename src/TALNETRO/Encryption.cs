using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace TALNETRO
{
    /// <summary>
    /// AES encryption of strings and numbers with a key and IV derived from a password and a salt
    /// (PBKDF2). The cipher text is Base64; Decrypt of Encrypt with the same password and salt
    /// gives the value back.
    /// </summary>
    public static class Encryption
    {
        private const int ITERATIONS = 1000;

        // Derived key and IV per password and salt, so repeated calls skip the derivation.
        private static readonly Dictionary<string, byte[]> _keys = new Dictionary<string, byte[]>();

        public static string Encrypt(string password, string salt, string value)
        {
            using (Aes aes = CreateAes(password, salt))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(value);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Encrypt(string password, string salt, int value)
        {
            return Encrypt(password, salt, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string Encrypt(string password, string salt, long value)
        {
            return Encrypt(password, salt, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// An empty or null cipher gives an empty string (nothing was stored yet).
        /// </summary>
        public static string Decrypt(string password, string salt, string cipher)
        {
            if (string.IsNullOrEmpty(cipher))
                return string.Empty;
            using (Aes aes = CreateAes(password, salt))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipher);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 0 when nothing was stored.
        /// </summary>
        public static int DecryptInt(string password, string salt, string cipher)
        {
            int value;
            int.TryParse(Decrypt(password, salt, cipher), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// 0 when nothing was stored.
        /// </summary>
        public static long DecryptLong(string password, string salt, string cipher)
        {
            long value;
            long.TryParse(Decrypt(password, salt, cipher), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        private static Aes CreateAes(string password, string salt)
        {
            byte[] derived;
            string id = password + "\n" + salt;
            if (!_keys.TryGetValue(id, out derived))
            {
                // 32 bytes of key and 16 of IV.
                derived = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), ITERATIONS, HashAlgorithmName.SHA256, 48);
                _keys[id] = derived;
            }
            Aes aes = Aes.Create();
            aes.Key = derived.AsSpan(0, 32).ToArray();
            aes.IV = derived.AsSpan(32, 16).ToArray();
            return aes;
        }
    }
}
