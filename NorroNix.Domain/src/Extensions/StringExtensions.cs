/*
 * String helpers for removing substrings, parsing dates, and encrypting and decrypting per user.
 * Encrypt's output can be read back only by Decrypt, for the same user on the same kind of
 * platform.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace NorroNix.Domain.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Passed as extra entropy to both Protect and Unprotect, so changing it makes earlier
        /// Windows ciphertext undecryptable.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("NorroNix");

        public static string RemoveUnwantedCharacters(this string value, params string[] unwantedCharacters)
        {
            foreach (var unwanted in unwantedCharacters)
            {
                // Removes whole substrings in the given order; a null value throws.
                value = value.Replace(unwanted, string.Empty);
            }

            return value;
        }

        public static DateTime ParseDateTimeString(this string value)
        {
            // The result depends on the machine's culture, and text it cannot parse throws
            // FormatException.
            return DateTime.Parse(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Encrypts for the current user: DPAPI on Windows, elsewhere AES with a key kept in the
        /// user's NorroNix folder.
        /// </summary>
        public static string Encrypt(this string value)
        {
            var data = Encoding.UTF8.GetBytes(value);

            if (OperatingSystem.IsWindows())
            {
                return Convert.ToBase64String(ProtectedData.Protect(data, Entropy, DataProtectionScope.CurrentUser));
            }

            using var aes = Aes.Create();
            aes.Key = GetUserKey();
            // Output is the base64 IV, a colon, then the base64 ciphertext. The IV is the random
            // one Aes.Create made, so the same text encrypts differently each time.
            return Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
        }

        /// <summary>
        /// Gives an empty string for text that was not encrypted, or not by this user.
        /// </summary>
        public static string Decrypt(this string value)
        {
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), Entropy,
                        DataProtectionScope.CurrentUser));
                }

                // Base64 never contains a colon, so the first part is the IV and the second is the
                // ciphertext. A value with no colon fails on parts[1] and ends up in the catch.
                var parts = value.Split(':');
                using var aes = Aes.Create();
                aes.Key = GetUserKey();
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(parts[1]), Convert.FromBase64String(parts[0])));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static byte[] GetUserKey()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NorroNix");
            var keyPath = Path.Combine(folder, "user.key");

            if (!File.Exists(keyPath))
            {
                Directory.CreateDirectory(folder);
                // 32 random bytes make an AES-256 key. If the file is removed, a new key is
                // written, and earlier non-Windows ciphertext then decrypts to an empty string.
                File.WriteAllBytes(keyPath, RandomNumberGenerator.GetBytes(32));
            }

            return File.ReadAllBytes(keyPath);
        }
    }
}
