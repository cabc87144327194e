/*
 * Defines the command that carries new license file content as text and the serializable result
 * that wraps a LicenseUpdateResult. Only the result type names a GetKnownTypes method in its
 * attribute, which lists LicenseUpdateResult for the serializer.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract]
    class UpdateLicenseCommand : ClientCommandBase
    {
        [CmDataMember(MemberName = "LicenseFileContent")]
        string m_LicenseFileContent;

        UpdateLicenseCommand()
            : base()
        {
        }

        public UpdateLicenseCommand(string licenseFileContent)
            : base()
        {
            // Stores the content unchanged, so null or empty text is not rejected here.
            m_LicenseFileContent = licenseFileContent;
        }

        /// <summary>
        /// Gets the requested license file content as text.
        /// </summary>
        public string LicenseFileContent
        {
            get
            {
                return m_LicenseFileContent;
            }
        }
    }

    [CmDataContract(KnownTypes = "GetKnownTypes")]
    class UpdateLicenseResult : ICmExtensibleDataObject
    {
        [CmDataMember(MemberName = "UpdateResult")]
        readonly LicenseUpdateResult m_UpdateResult;

        static List<Type> s_KnownTypeList;

        /// <summary>
        /// Leaves the readonly m_UpdateResult at its default value, since only the other
        /// constructor assigns it.
        /// </summary>
        UpdateLicenseResult()
        {
        }

        public UpdateLicenseResult(LicenseUpdateResult result)
        {
            m_UpdateResult = result;
        }

        public LicenseUpdateResult UpdateResult
        {
            get
            {
                return m_UpdateResult;
            }
        }

        /// <summary>
        /// Builds its single-entry list on the first call and returns that same list afterwards.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(LicenseUpdateResult),
                };
            }

            return s_KnownTypeList;
        }

        #region ICmExtensibleDataObject Members
        public CmExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }
}
