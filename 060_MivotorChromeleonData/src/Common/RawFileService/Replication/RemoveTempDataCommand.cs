/*
 * Serializable request contract that names the temporary data to remove by data source name, item
 * GUID and transaction package GUID. Unlike the other commands here, it has no raw file GUID.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System;
    using System.Runtime.Serialization;

    using Mivotor.Chromeleon.Data.Exceptions;
    using Mivotor.Common.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class RemoveTempDataCommand : ICmExtensibleDataObject
    {
        /// <summary>
        /// itemId comes before transactionPackageId here, the reverse of the other command
        /// constructors. Only the data source name is checked.
        /// </summary>
        public RemoveTempDataCommand(string dataSourceName, Guid itemId, Guid transactionPackageId)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            DataSourceName = dataSourceName;
            ItemId = itemId;
            TransactionPackageId = transactionPackageId;
        }

        [DataMember]
        public string DataSourceName { get; set; }

        [DataMember]
        public Guid ItemId { get; set; }

        [DataMember]
        public Guid TransactionPackageId { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
