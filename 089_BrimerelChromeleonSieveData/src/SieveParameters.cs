using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Brimerel.Chromeleon.SieveData
{
    /// <summary>
    /// The parameters of a component detection ("sieve") run over the MS data of an injection: the
    /// reference injection the other injections are aligned to, named by its data vault and id.
    /// Kept by a processing method (for all its injections) or by a single injection.
    /// </summary>
    [CmDataContract]
    public partial class SieveParameters : INotifyPropertyChanged, IHashable, ICmFormattedSerializable
    {
        private Uri m_ReferenceDataVaultUri;
        private Guid m_ReferenceInjectionId;

        public SieveParameters()
        {
        }

        /// <summary>
        /// Copies the parameters of <paramref name="other"/>.
        /// </summary>
        public SieveParameters(SieveParameters other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }
            m_ReferenceDataVaultUri = other.m_ReferenceDataVaultUri;
            m_ReferenceInjectionId = other.m_ReferenceInjectionId;
            CopySettings(other);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The data vault of the reference injection.
        /// </summary>
        [CmDataMember]
        public Uri ReferenceDataVaultUri
        {
            get { return m_ReferenceDataVaultUri; }
            set
            {
                if (m_ReferenceDataVaultUri != value)
                {
                    m_ReferenceDataVaultUri = value;
                    OnPropertyChanged(nameof(ReferenceDataVaultUri));
                }
            }
        }

        /// <summary>
        /// The id of the reference injection; empty while none is chosen.
        /// </summary>
        [CmDataMember]
        public Guid ReferenceInjectionId
        {
            get { return m_ReferenceInjectionId; }
            set
            {
                if (m_ReferenceInjectionId != value)
                {
                    m_ReferenceInjectionId = value;
                    OnPropertyChanged(nameof(ReferenceInjectionId));
                }
            }
        }

        /// <summary>
        /// True while no reference injection is chosen.
        /// </summary>
        public bool IsDefault
        {
            get { return m_ReferenceDataVaultUri == null && m_ReferenceInjectionId == Guid.Empty; }
        }

        public void AddToHash(IHashWriter writer)
        {
            writer.WriteUri(m_ReferenceDataVaultUri);
            writer.WriteGuid(m_ReferenceInjectionId);
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WritePropertyNotLocalizable("Reference Data Vault", m_ReferenceDataVaultUri);
            target.WritePropertyNotLocalizable("Reference Injection", m_ReferenceInjectionId);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
