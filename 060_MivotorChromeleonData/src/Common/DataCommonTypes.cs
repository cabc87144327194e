// Types of the data access layer's common namespace that no file declared.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>Data vault servers and data vaults as the discovery service lists them (DataDiscoveryClient).</summary>
    public interface IDataDiscoveryClient
    {
        IEnumerable<DataItemDiscoveryInfo> GetDataVaultServers();

        IEnumerable<DataItemDiscoveryInfo> GetDataVaults(Guid serverId);

        DataVaultServerDiscoveryData GetDataVaultServerData(Guid serverId);

        DataVaultDiscoveryData GetDataVaultData(Guid dataVaultId);

        Mivotor.Chromeleon.Common.DataVaultUnavailability.UnavailabilitySchedule GetDataVaultUnavailability(Guid dataVaultId);
    }

    /// <summary>
    /// Decrypts connection strings stored encrypted (base64 of AES-CBC with PKCS7 padding); the
    /// AES key is the SHA-256 hash of the key text and the initialization vector is the UTF-8
    /// bytes of the vector text.
    /// </summary>
    internal sealed class ConnectionStringDecryptor
    {
        private readonly byte[] m_Key;
        private readonly byte[] m_InitVector;

        public ConnectionStringDecryptor(SecureString key, SecureString initVector)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (initVector == null) throw new ArgumentNullException("initVector");

            using (var sha = SHA256.Create())
                m_Key = sha.ComputeHash(Encoding.UTF8.GetBytes(ToPlain(key)));
            m_InitVector = Encoding.UTF8.GetBytes(ToPlain(initVector));
        }

        public string GetConnectionString(string encryptedConnectionString)
        {
            if (encryptedConnectionString == null) throw new ArgumentNullException("encryptedConnectionString");

            byte[] cipher = Convert.FromBase64String(encryptedConnectionString);
            using (var aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(m_Key, m_InitVector))
            using (var stream = new CryptoStream(new MemoryStream(cipher), decryptor, CryptoStreamMode.Read))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static string ToPlain(SecureString value)
        {
            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
