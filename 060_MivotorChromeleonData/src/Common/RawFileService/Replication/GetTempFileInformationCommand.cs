/*
 * Serializable request contract that identifies one raw file's temporary data by data source name
 * and by transaction package, item and raw file GUIDs, with an ExtensionData slot.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System;
    using System.Runtime.Serialization;

    using Mivotor.Chromeleon.Data.Exceptions;
    using Mivotor.Common.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class GetTempFileInformationCommand : ICmExtensibleDataObject
    {
        public GetTempFileInformationCommand(
            string dataSourceName,
            Guid transactionPackageId,
            Guid itemId,
            Guid rawFileId)
        {
            // A null or empty data source name throws. The three GUIDs are not checked, so
            // Guid.Empty is accepted.
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            RawFileId = rawFileId;
            DataSourceName = dataSourceName;
            TransactionPackageId = transactionPackageId;
            ItemId = itemId;
        }

        [DataMember]
        public string DataSourceName { get; set; }

        [DataMember]
        public Guid TransactionPackageId { get; set; }

        [DataMember]
        public Guid ItemId { get; set; }

        [DataMember]
        public Guid RawFileId { get; set; }

        /// <summary>
        /// Not a DataMember and not set by the constructor, so it stays null unless assigned.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
