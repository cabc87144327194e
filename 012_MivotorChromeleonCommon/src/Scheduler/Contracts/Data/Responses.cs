namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using Mivotor.Common.Serialization;

    #region NoTaskRelatedRequestResponses

    /// <summary>
    /// This class represents the response of a sync raw data request by the scheduler client
    /// </summary>
    [CmDataContract]
    public class SyncRawDataResponse : ICmExtensibleDataObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncRawDataResponse" /> class.
        /// </summary>
        public SyncRawDataResponse()
        {
        }

        /// <summary>
        /// Gets or sets the task identifier
        /// </summary>
        [CmDataMember(IsRequired = true)]
        public string TaskIdentifier { get; set; }

        /// <summary>
        /// Gets or sets intended extensions to this data type, or null.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }
    }

    /// <summary>
    /// This class represents the clean up archival vault response of clean up archival vault by the scheduler client.
    /// </summary>
    [CmDataContract]
    public class CleanupXVaultResponse : ICmExtensibleDataObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CleanupXVaultResponse" /> class.
        /// </summary>
        public CleanupXVaultResponse()
        {
        }

        /// <summary>
        /// Gets or sets the task identifier
        /// </summary>
        [CmDataMember(IsRequired = true)]
        public string TaskIdentifier { get; set; }

        /// <summary>
        /// Gets or sets intended extensions to this data type, or null.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }
    }

    #endregion
}
