/*
 * Encrypts and decrypts mail server passwords by passing them to PasswordEncryptor together with
 * two fixed byte arrays, a pass phrase and an init vector. Both methods use the same arrays, so
 * text from Encrypt decodes with Decrypt only while both arrays stay unchanged.
 */
using System;

namespace Mivotor.Chromeleon.Common.Notifications
{
    /// <summary>
    /// Object that handles email passwords.
    /// </summary>
    public static class MailServerReader
    {
        // Placeholder values: supply the real pass phrase and init vector.
        private static readonly byte[] PassPhraseBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static readonly byte[] InitVectorBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static string Encrypt(string plainText)
        {
            return PasswordEncryptor.Encode(plainText, PassPhraseBytes, InitVectorBytes);
        }

        public static string Decrypt(string encryptedText)
        {
            return PasswordEncryptor.Decode(encryptedText, PassPhraseBytes, InitVectorBytes);
        }
    }
}
