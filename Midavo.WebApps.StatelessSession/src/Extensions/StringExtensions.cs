using System;
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;

namespace Midavo.WebApps.Extensions
{
    public static class StringExtensions
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        public static bool isEmpty(this string? value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Seconds since the Unix epoch
        /// </summary>
        public static long UnixTime(DateTime date)
        {
            return new DateTimeOffset(date).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Encrypts with AES-GCM keyed by the SHA-256 of the secret; the output is nonce, tag and
        /// cipher text in URL-safe Base64, so it can be stored in a cookie.
        /// </summary>
        public static string Encrypt(this string value, string secret)
        {
            var plain = Encoding.UTF8.GetBytes(value);
            var output = new byte[NonceSize + TagSize + plain.Length];
            RandomNumberGenerator.Fill(output.AsSpan(0, NonceSize));
            using (var aes = Cipher(secret))
            {
                aes.Encrypt(output.AsSpan(0, NonceSize), plain, output.AsSpan(NonceSize + TagSize), output.AsSpan(NonceSize, TagSize));
            }
            return Base64Url.EncodeToString(output);
        }

        /// <summary>
        /// Reverses Encrypt; throws when the secret is wrong or the value was altered
        /// </summary>
        public static string Decrypt(this string value, string secret)
        {
            var input = Base64Url.DecodeFromChars(value);
            var plain = new byte[input.Length - NonceSize - TagSize];
            using (var aes = Cipher(secret))
            {
                aes.Decrypt(input.AsSpan(0, NonceSize), input.AsSpan(NonceSize + TagSize), input.AsSpan(NonceSize, TagSize), plain);
            }
            return Encoding.UTF8.GetString(plain);
        }

        private static AesGcm Cipher(string secret)
        {
            return new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(secret)), TagSize);
        }
    }
}
