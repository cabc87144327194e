/*
 * Defines the command that asks for license configuration entries, identified by
 * LicenseUserIdentification values, to be removed, and the result that reports a
 * LicenseConfigurationError status. The command copies the given identities into the list that
 * forms its serialized member. GetKnownTypes, named in the KnownTypes attribute string, gives the
 * serializer the element type.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    class RemoveLicenseConfigurationCommand : ClientCommandBase
    {
        [CmDataMember(MemberName = "LicenseUserIdentificationCollection")]
        List<LicenseUserIdentification> m_Entries;

        /// <summary>
        /// Leaves m_Entries null, so Entries returns null until the field is filled in.
        /// </summary>
        RemoveLicenseConfigurationCommand()
            : base()
        {
        }

        public RemoveLicenseConfigurationCommand(IEnumerable<LicenseUserIdentification> entries)
            : base()
        {
            // Copying keeps the command unchanged by later edits to the caller's sequence. A null
            // sequence throws ArgumentNullException.
            m_Entries = new List<LicenseUserIdentification>(entries);
        }

        /// <summary>
        /// Entries of the configuration to be removed from the current license server configuration. 
        /// </summary>
        public IEnumerable<LicenseUserIdentification> Entries
        {
            get
            {
                return m_Entries;
            }
        }

        #region used by (Cm)Serializer
        private static List<Type> m_KnownTypeList;

        private static IEnumerable<Type> GetKnownTypes()
        {
            // Built on the first call, and the same list is returned afterwards.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(LicenseUserIdentification));
            }

            return m_KnownTypeList;
        }
        #endregion
    }

    [CmDataContract]
    class RemoveLicenseConfigurationResult
    {
        /// <summary>
        /// LicenseConfigurationError return status code of license configuration job
        /// </summary>
        [CmDataMember(MemberName = "LicenseConfigurationError")]
        private readonly EnumSerializationAdapter<LicenseConfigurationError> m_ConfigurationError = new EnumSerializationAdapter<LicenseConfigurationError>(LicenseConfigurationError.None);

        #region constructors
        public RemoveLicenseConfigurationResult()
        {
        }

        /// <summary>
        /// The enum is wrapped in an EnumSerializationAdapter that starts at None. This constructor
        /// overwrites its Value, while the parameterless one keeps None.
        /// </summary>
        public RemoveLicenseConfigurationResult(LicenseConfigurationError configurationError)
        {
            m_ConfigurationError.Value = configurationError;
        }
        #endregion

        /// <summary>
        /// Gets the LicenseConfigurationError returned by the job
        /// </summary>
        public LicenseConfigurationError ConfigurationError
        {
            get
            {
                return m_ConfigurationError.Value;
            }
        }
    }
}
