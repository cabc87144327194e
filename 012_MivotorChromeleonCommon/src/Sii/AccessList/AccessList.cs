using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    /// <summary>
    /// This class represents a list of all valid sii applications and the associated rules, check
    /// the validity of the software at runtime.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class AccessList : ICmExtensibleDataObject
    {
        /// <summary>
        /// Holds XML content the contract does not know, so a read-then-write round trip keeps
        /// unknown elements rather than dropping them.
        /// </summary>
        private CmExtensionDataObject m_ExtensionData;

        /// <summary>
        /// Create a new instance of an AccessList object
        /// </summary>
        public AccessList()
        {
        }

        /// <summary>
        /// Gets or sets the version of the AccessList
        /// </summary>
        [CmDataMember]
        internal Int32 Version { get; set; }

        /// <summary>
        /// Gets or sets the list of SII Applications
        /// </summary>
        [CmDataMember]
        internal List<SiiApplication> SiiApplications { get; set; }

        /// <summary>
        /// Returns a list of the known type that was declared via <see cref="CmDataMemberAttribute.SerializeUnknownTypeAs"/>
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // SiiApplication must be listed here so the serializer can build the entries of
            // SiiApplications; a new application type not listed here would not be read back.
            return new Type[]
            {
                typeof (SiiApplication),
            };
        }

        #region ICmExtensibleDataObject Members

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get
            {
                return m_ExtensionData;
            }
            set
            {
                m_ExtensionData = value;
            }
        }

        #endregion
    }
}
