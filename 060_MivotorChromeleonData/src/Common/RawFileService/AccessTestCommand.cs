/*
 * AccessTestCommand wraps a DatasourceDiscoveryInformation for an access check, and
 * AccessTestResult reports the outcome as either a HasAccess flag or an error text. Both classes
 * map their private fields into a Cm data contract through CmDataMember attributes, while
 * ExtensionData is a plain settable property. Their parameterless constructors are private, so
 * other code has to build them through the checking constructors.
 */
using System;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [CmDataContract(ContractName = "AccessTestCommand")]
    public class AccessTestCommand : ICmExtensibleDataObject
    {
        [CmDataMember(MemberName = "DiscoveryInformation")]
        private readonly DatasourceDiscoveryInformation m_DiscoveryInformation;

        private CmExtensionDataObject m_ExtensionData;

        private AccessTestCommand()
        {
        }

        public AccessTestCommand(DatasourceDiscoveryInformation discoveryInfo)
        {
            // The null check lets DataVaultName and DiscoveryInformation read the field without
            // checks on objects built here.
            if (discoveryInfo == null)
            {
                throw new ArgumentNullException("discoveryInfo");
            }

            m_DiscoveryInformation = discoveryInfo;
        }

        /// <summary>
        /// Forwards to DatasourceName of the stored discovery information instead of keeping a
        /// separate copy of the name.
        /// </summary>
        public string DataVaultName
        {
            get { return m_DiscoveryInformation.DatasourceName; }
        }

        public DatasourceDiscoveryInformation DiscoveryInformation
        {
            get { return m_DiscoveryInformation; }
        }
        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }

        #endregion
    }

    [CmDataContract]
    public class AccessTestResult : ICmExtensibleDataObject
    {
        [CmDataMember(MemberName = "HasAccess")]
        private readonly bool m_HasAccess;

        [CmDataMember(MemberName = "Error")]
        private readonly string m_Error;

        private CmExtensionDataObject m_ExtensionData;

        private AccessTestResult()
        {
        }

        /// <summary>
        /// Leaves m_Error null, so a result built with true or false has Error == null.
        /// </summary>
        public AccessTestResult(bool hasAccess)
        {
            m_HasAccess = hasAccess;
        }

        /// <summary>
        /// Leaves m_HasAccess at its default false, so an error result never reports access.
        /// </summary>
        public AccessTestResult(string error)
        {
            // Both null and "" are rejected, so an error result built here always has a non-empty
            // Error.
            if (string.IsNullOrEmpty(error))
            {
                throw new StringArgumentNullOrEmptyException("error");
            }
            m_Error = error;
        }

        public bool HasAccess
        {
            get { return m_HasAccess; }
        }

        public string Error
        {
            get { return m_Error; }
        }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }

        #endregion
    }
}
