/*
 * Holds one optional string of imported data for a component and takes part in the custom
 * serialization and hashing contracts. A null or empty ImportedData counts as absent: WriteTo
 * writes nothing, AddToHash adds nothing, and IsSerializationToDatabaseRequired reports false. The
 * hash therefore stays in step with what is serialized.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract]
    public class ComponentAdditionalData : ICmSerializable, ICmExtensibleDataObject, IHashable
    {
        private static readonly string s_ImportedDataSerializationName = "ImportedData";

        private string m_ImportedData;

        public ComponentAdditionalData()
        {
        }

        /// <summary>
        /// Throws NullReferenceException when other is null. Sharing the string reference is enough
        /// because strings are immutable.
        /// </summary>
        public ComponentAdditionalData(ComponentAdditionalData other)
        {
            m_ImportedData = other.ImportedData;
        }

        #region ICmSerializable Members

        public void ReadFrom(ICmSerializationSource source)
        {
            source.ReadString(s_ImportedDataSerializationName, out m_ImportedData, false);
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            if (!string.IsNullOrEmpty(m_ImportedData))
            {
                target.WriteString(s_ImportedDataSerializationName, m_ImportedData);
            }
        }

        #endregion

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion

        #region IHashable

        /// <summary>
        /// Null and empty ImportedData give the same hash, since neither adds anything to the
        /// writer.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            if (this.IsSerializationToDatabaseRequired)
            {
                writer.WriteString(ImportedData);
            }
        }

        #endregion

        /// <summary>
        /// True only when ImportedData holds at least one character.
        /// </summary>
        internal bool IsSerializationToDatabaseRequired
        {
            get
            {
                return !string.IsNullOrEmpty(ImportedData);
            }
        }

        #region Public Properties

        [CmDataMember]
        public string ImportedData
        {
            get { return m_ImportedData; }
            set { m_ImportedData = value; }
        }

        #endregion
    }
}
