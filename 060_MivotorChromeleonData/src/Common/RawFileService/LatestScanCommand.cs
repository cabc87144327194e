using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to transfer the latest scan request in the protocol.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class LatestScanCommand : RawFileCommandBase
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public LatestScanCommand(FileIdentification fileId, DeviceIdentification deviceIdentification, string filter, double searchRange, ExtractScanOptions options) 
            : base(fileId)
        {
            // Filter, device and option are fixed after construction; only SearchRange may be
            // changed later.
            ScanFilter = filter;
            SearchRange = searchRange;
            DeviceIdentification = deviceIdentification;
            ExtractOption = options;
        }

        /// <summary>
        /// Gets the <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; private set; }

        /// <summary>
        /// Gets the <see cref="ExtractScanOptions"/>.
        /// </summary>
        [DataMember]
        public ExtractScanOptions ExtractOption { get; private set; }

        /// <summary>
        /// Gets the scan filter.
        /// </summary>
        [DataMember]
        public string ScanFilter { get; private set; }

        /// <summary>
        /// Gets or sets the range to be searched for a scan.
        /// </summary>
        [DataMember]
        public double SearchRange { get; set; }
    }
}
