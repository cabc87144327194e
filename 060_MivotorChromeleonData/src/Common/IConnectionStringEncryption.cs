namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Encrypts and decrypts connection strings.
    /// </summary>
    internal interface IConnectionStringEncryption
    {
        /// <summary>
        /// Encrypt a string with a given algorithm.
        /// </summary>
        /// <param name="algorithm">Encryption algorithm.</param>
        /// <param name="str">String to be encrypted.</param>
        /// <returns>Encrypted string.</returns>
        string Encrypt(StringEncryptionAlgorithm algorithm, string str);

        /// <summary>
        /// Decrypt a string.
        /// </summary>
        /// <param name="encrypted">true if the string is encrypted.</param>
        /// <param name="str">String to be decrypted.</param>
        /// <returns>Decrypted string.</returns>
        string Decrypt(bool encrypted, string str);
    }
}
