using System;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Encrypts and decrypts strings.
    /// </summary>
    internal interface IStringEncryption
    {
        /// <summary>
        /// Encrypt a string.
        /// </summary>
        /// <param name="str">String to be encrypted.</param>
        /// <returns>Two blocks of encrypted data.</returns>
        Tuple<byte[], byte[]> Encrypt(string str);

        /// <summary>
        /// Decrypt a string.
        /// </summary>
        /// <param name="data1">First block of encrypted data.</param>
        /// <param name="data2">Second block of encrypted data.</param>
        /// <returns>Decrypted string.</returns>
        string Decrypt(byte[] data1, byte[] data2);
    }
}
