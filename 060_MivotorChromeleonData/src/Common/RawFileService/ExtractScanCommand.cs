/*
 * Requests the scans with the given numbers from one device of a file, with an ExtractScanOptions
 * value choosing what to extract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractScanCommand : RawFileCommandBase
    {
        public ExtractScanCommand(FileIdentification fileId, DeviceIdentification deviceIdentification, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption)
            : base(fileId)
        {
            DeviceIdentification = deviceIdentification;
            ExtractOption = extractOption;
            // ToList copies the numbers, so later changes to the caller's collection do not alter
            // the request; a null sequence makes ToList throw ArgumentNullException.
            ScanNumbers = scanNumbers.ToList();
        }

        /// <summary>
        /// Gets the device identification
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; private set; }

        [DataMember]
        public List<int> ScanNumbers { get; private set; }

        [DataMember]
        public ExtractScanOptions ExtractOption  { get; private set; }
    }
}
