namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Specifies the available options to encrypt the connection string.
  /// </summary>
  public enum ConnectionStringEncryption
  {
    /// <summary>
    /// No encryption of the connection string.
    /// The connection string will be stored in clear text.
    /// </summary>
    None,
    /// <summary>
    /// The connection string gets encrypted using RSA key and AES encryption.
    /// The data can be decrypted on different machines but user name and password are required.
    /// The encryption type represents a weak encryption using RSA 1024 bit.
    /// Standalone mode in Chromeleon 7.1.3 started using RSA 2048 bit and this new setting represents the stronger encryption.
    /// </summary>
    RsaAes,

    /// <summary>
    /// The connection string gets encrypted using RSA key and AES encryption.
    /// The data can be decrypted on different machines but user name and password are required.
    /// The encryption type represents the stronger encryption using RSA 2048 bit.
    /// </summary>
    Rsa2048Aes,

    /// <summary>AES with the data vault key.</summary>
    DataVault,

    /// <summary>AES with the BromideBase key.</summary>
    BromideBase
  }
}
