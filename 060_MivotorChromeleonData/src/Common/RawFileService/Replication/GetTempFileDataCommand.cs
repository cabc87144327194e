/*
 * Serializable request contract asking for a byte range of a temporary file. The file is addressed
 * by data source name and by transaction package, item and raw file GUIDs, and the range by a
 * start position and a maximum byte count. Unlike the add and information commands, it does not
 * implement ICmExtensibleDataObject.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System;
    using System.Runtime.Serialization;

    using Mivotor.Chromeleon.Data.Exceptions;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class GetTempFileDataCommand
    {
        /// <summary>
        /// Only the data source name is validated. The start position and byte limit are longs
        /// taken as given, so zero or negative values pass.
        /// </summary>
        public GetTempFileDataCommand(string dataSourceName, Guid transactionPackageId, Guid itemId, Guid rawFileId, long startPosition, long maxNumberOfBytes)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            DataSourceName = dataSourceName;
            TransactionPackageId = transactionPackageId;
            ItemId = itemId;
            RawFileId = rawFileId;
            StartPosition = startPosition;
            MaxNumberOfBytes = maxNumberOfBytes;
        }

        [DataMember]
        public string DataSourceName { get; set; }

        [DataMember]
        public Guid TransactionPackageId { get; set; }

        [DataMember]
        public Guid ItemId { get; set; }

        [DataMember]
        public Guid RawFileId { get; set; }

        [DataMember]
        public long StartPosition { get; set; }

        [DataMember]
        public long MaxNumberOfBytes { get; set; }
    }
}
