/*
 * Encrypts short texts with AES into Base64 text and decrypts them back. Encode and Decode each
 * build a transform through CreateTransform, which derives the key and IV from the pass phrase and
 * init vector bytes, so decoding needs the same two byte arrays that encoding used.
 */
namespace Mivotor.Chromeleon.Common
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Encrypts short texts such as stored passwords with AES; the key and the IV are derived
    /// from the caller's pass phrase and init vector bytes. The result is Base64 text.
    /// </summary>
    internal static class PasswordEncryptor
    {
        /// <summary>
        /// Encode and Decode must derive with the same count, or the key and IV differ and stored
        /// texts no longer decrypt.
        /// </summary>
        private const int Iterations = 1000;

        private static ICryptoTransform CreateTransform(byte[] passPhrase, byte[] initVector, bool encrypt)
        {
            using (var derived = new Rfc2898DeriveBytes(passPhrase, initVector, Iterations))
            using (var aes = new AesCryptoServiceProvider())
            {
                // The 32 key bytes are read before the 16 IV bytes from one derivation; swapping
                // the reads changes both values.
                var key = derived.GetBytes(32);
                var iv = derived.GetBytes(16);
                return encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
            }
        }

        internal static string Encode(string plainText, byte[] passPhrase, byte[] initVector)
        {
            // Null gives null rather than an error; Decode does the same.
            if (plainText == null)
                return null;
            var data = Encoding.UTF8.GetBytes(plainText);
            using (var transform = CreateTransform(passPhrase, initVector, true))
                return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
        }

        internal static string Decode(string encryptedText, byte[] passPhrase, byte[] initVector)
        {
            if (encryptedText == null)
                return null;
            // Text that is not Base64 makes FromBase64String throw a FormatException.
            var data = Convert.FromBase64String(encryptedText);
            using (var transform = CreateTransform(passPhrase, initVector, false))
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
        }
    }
}
