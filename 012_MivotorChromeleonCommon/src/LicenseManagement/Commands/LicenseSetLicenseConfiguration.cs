/*
 * Defines the command that carries a collection of LicenseConfigurationEntry values to set, and
 * the result that holds the job's LicenseConfigurationError status. The entries are copied into
 * the list that forms the serialized member. GetKnownTypes, named by the KnownTypes attribute
 * string, reports the entry type to the serializer.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ServiceModel;

using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    class SetLicenseConfigurationCommand : ClientCommandBase
    {
        [CmDataMember(MemberName = "LicenseConfigurationEntryCollection")]
        List<LicenseConfigurationEntry> m_Entries;

        /// <summary>
        /// Leaves m_Entries null, so Entries returns null until the field is populated.
        /// </summary>
        SetLicenseConfigurationCommand()
            : base()
        {
        }

        public SetLicenseConfigurationCommand(IEnumerable<LicenseConfigurationEntry> entries)
            : base()
        {
            // Takes a copy so the command is unaffected by later edits to the caller's sequence. A
            // null sequence throws ArgumentNullException.
            m_Entries = new List<LicenseConfigurationEntry>(entries);
        }

        public IEnumerable<LicenseConfigurationEntry> Entries
        {
            get
            {
                return m_Entries;
            }
        }

        #region used by (Cm)Serializer
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Creates the list on the first call and returns that same list on every later call.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(LicenseConfigurationEntry));
            }

            return m_KnownTypeList;
        }
        #endregion
    }

    [CmDataContract()]
    class SetLicenseConfigurationResult
    {
        /// <summary>
        /// LicenseConfigurationError return status code of license configuration job.
        /// </summary>
        [CmDataMember(MemberName = "LicenseConfigurationError")]
        private readonly EnumSerializationAdapter<LicenseConfigurationError> m_ConfigurationError = new EnumSerializationAdapter<LicenseConfigurationError>(LicenseConfigurationError.None);

        #region constructors

        public SetLicenseConfigurationResult()
        {
        }

        /// <summary>
        /// Overwrites the adapter's initial None with the given status, while the parameterless
        /// constructor keeps None.
        /// </summary>
        public SetLicenseConfigurationResult(LicenseConfigurationError configurationError)
        {
            m_ConfigurationError.Value = configurationError;
        }

        #endregion
        /// <summary>
        /// Gets the LicenseConfigurationError returned by the job.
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
