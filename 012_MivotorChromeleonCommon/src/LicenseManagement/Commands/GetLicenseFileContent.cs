/*
 * Defines the request for the license file content and the serializable result that returns that
 * content as one string. The request carries no data beyond what ClientCommandBase provides.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract]
    class GetLicenseFileContentCommand : ClientCommandBase
    {
        public GetLicenseFileContentCommand()
            :base()
        {                        
        }

    }

    [CmDataContract]
    class GetLicenseFileContentResult : ICmExtensibleDataObject
    {
        [CmDataMember(MemberName = "LicenseFileContent")]
        string m_LicenseFileContent;

        /// <summary>
        /// Stores the text as given, so null or empty content passes through unchanged to
        /// FileContent.
        /// </summary>
        public GetLicenseFileContentResult(string licenseFileContent)
        {
            m_LicenseFileContent = licenseFileContent;
        }

        /// <summary>
        /// Gets the requested license file content as text.
        /// </summary>
        public string FileContent
        {
            get
            {
                return m_LicenseFileContent;
            }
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
