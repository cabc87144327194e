/*
 * Serializable pair of user ID and password, together with a credential type. The plain values are
 * kept in memory, while serialization goes through EncryptedUserId and EncryptedPassword. These
 * encrypt on read and decrypt on write using the shared CTaskCryptDataAdapter provider. Null or
 * empty values are always stored as empty strings.
 */
using System;

using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public class CmCredentials : ICmExtensibleDataObject, ICloneable
    {
        private string m_Password;
        private string m_UserId;

        /// <summary>
        /// The type is serialized as a required CredentialType wrapper, which writes the enum by
        /// name.
        /// </summary>
        [CmDataMember(MemberName = "Type", IsRequired = true)] private readonly CredentialType m_EnumSerializationAdapterCredentialTypes = new CredentialType();

        public CmCredentials()
        {
            m_UserId = string.Empty;
            m_Password = string.Empty;
        }

        private CmCredentials(CmCredentials other)
            : this()
        {
            // Copies through the encrypted properties, so each clone encrypts and then decrypts
            // both values once.
            EncryptedUserId = other.EncryptedUserId;
            EncryptedPassword = other.EncryptedPassword;
            CmType = other.CmType;
        }

        public CredentialTypes CmType
        {
            get { return m_EnumSerializationAdapterCredentialTypes.Value; }
            set { m_EnumSerializationAdapterCredentialTypes.Value = value; }
        }

        public string UserId
        {
            get { return m_UserId; }
            set { m_UserId = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }

        public string Password
        {
            get { return m_Password; }
            set { m_Password = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }

        [CmDataMember()]
        public string EncryptedUserId
        {
            // An empty value is still encrypted. It yields the "00000" prefix followed by one
            // padded cipher block.
            get { return CTaskCryptDataAdapter.CryptoProvider.EncryptData(m_UserId); }
            // A null or empty encrypted value sets an empty string without decrypting. Any other
            // value must be in the length-prefixed form that EncryptData produces.
            set { m_UserId = string.IsNullOrEmpty(value) ? string.Empty : CTaskCryptDataAdapter.CryptoProvider.DecryptData(value); }
        }

        [CmDataMember()]
        public string EncryptedPassword
        {
            get { return CTaskCryptDataAdapter.CryptoProvider.EncryptData(m_Password); }
            set { m_Password = string.IsNullOrEmpty(value) ? string.Empty : CTaskCryptDataAdapter.CryptoProvider.DecryptData(value); }
        }

        public CmExtensionDataObject ExtensionData { get; set; }

        public object Clone()
        {
            return new CmCredentials(this);
        }
    }
}
