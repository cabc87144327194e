/*
 * Requests scan statistics, without data points, for the listed scan numbers of one device in a
 * file.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractScanStatisticsCommand : RawFileCommandBase
    {
        public ExtractScanStatisticsCommand(FileIdentification fileId, DeviceIdentification deviceIdentification, IEnumerable<int> scanNumbers)
            : base(fileId)
        {
            DeviceIdentification = deviceIdentification;
            // The numbers are copied into a new list at construction; a null sequence makes ToList
            // throw ArgumentNullException.
            ScanNumbers = scanNumbers.ToList();
        }

        /// <summary>
        /// Gets the device identification
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; private set; }

        [DataMember]
        public List<int> ScanNumbers { get; private set; }
    }
}
