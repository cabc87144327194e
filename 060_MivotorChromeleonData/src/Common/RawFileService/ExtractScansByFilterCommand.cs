using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to extract the scans matching a scan filter.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class ExtractScansByFilterCommand : RawFileCommandBase
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="fileId">raw file path</param>
        /// <param name="deviceIdentification">ms device identification</param>
        /// <param name="scanFilter">the scan filter</param>
        /// <param name="extractOption">indicating whether only the header should be returned or everything should be extracted.</param>
        public ExtractScansByFilterCommand(FileIdentification fileId, DeviceIdentification deviceIdentification,
                                           string scanFilter, ExtractScanOptions extractOption)
            : base(fileId)
        {
            // The device is set only here, since the setter is private; the filter and option stay
            // changeable afterwards.
            DeviceIdentification = deviceIdentification;
            ScanFilter = scanFilter;
            // Picks whether only the header or the full scan data is extracted for each matching
            // scan.
            ExtractOption = extractOption;
        }

        /// <summary>
        /// Gets the <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; private set; }

        /// <summary>
        /// Gets or sets the scan filter.
        /// </summary>
        [DataMember]
        public string ScanFilter { get; set; }

        /// <summary>
        /// Gets or sets the extract option.
        /// </summary>
        [DataMember]
        public ExtractScanOptions ExtractOption { get; set; }
    }
}
