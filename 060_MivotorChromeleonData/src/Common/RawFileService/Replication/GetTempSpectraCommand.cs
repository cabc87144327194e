/*
 * Serializable request contract asking for a run of spectra from a raw file's temporary data,
 * given as a start index and a count. The file is addressed by data source name and by transaction
 * package, item and raw file GUIDs.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System;
    using System.Runtime.Serialization;

    using Mivotor.Chromeleon.Data.Exceptions;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class GetTempSpectraCommand
    {
        /// <summary>
        /// Only the data source name is checked. The start index and count are passed through as
        /// given, so zero or negative counts are not rejected here.
        /// </summary>
        public GetTempSpectraCommand(string dataSourceName, Guid transactionPackageId, Guid itemId, Guid rawFileId, int startIndex, int numberOfSpectra)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            DataSourceName = dataSourceName;
            TransactionPackageId = transactionPackageId;
            ItemId = itemId;
            RawFileId = rawFileId;
            StartIndex = startIndex;
            NumberOfSpectra = numberOfSpectra;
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
        public int StartIndex { get; set; }

        [DataMember]
        public int NumberOfSpectra { get; set; }
    }
}
