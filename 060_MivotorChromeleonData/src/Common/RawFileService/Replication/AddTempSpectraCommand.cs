/*
 * Serializable request contract that carries an array of FileSpectrumData for one raw file,
 * addressed by a data source name and by transaction package, item and raw file GUIDs, plus the
 * index the batch starts at. It implements ICmExtensibleDataObject, so it also holds an
 * ExtensionData slot.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System;
    using System.Runtime.Serialization;
    using Mivotor.Chromeleon.Data.Exceptions;
    using Mivotor.Common.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class AddTempSpectraCommand : ICmExtensibleDataObject
    {
        /// <summary>
        /// Only two inputs are checked: a null or empty data source name and a null data array. An
        /// empty array, Guid.Empty ids and a negative start index are all accepted.
        /// </summary>
        public AddTempSpectraCommand(
            string dataSourceName,
            Guid transactionPackageId,
            Guid itemId,
            Guid rawFileId,
            int startIndex,
            FileSpectrumData[] data)
        {
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            RawFileId = rawFileId;
            DataSourceName = dataSourceName;
            TransactionPackageId = transactionPackageId;
            ItemId = itemId;
            Data = data;
            StartIndex = startIndex;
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
        public FileSpectrumData[] Data { get; set; }

        [DataMember]
        public int StartIndex { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
