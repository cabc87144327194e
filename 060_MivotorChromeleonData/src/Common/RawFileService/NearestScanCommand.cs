using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to transfer the nearest scan request in the protocol.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class NearestScanCommand : RawFileCommandBase
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public NearestScanCommand(FileIdentification fileId, DeviceIdentification deviceIdentification,
                               string filter, double time, double lowerLimit, double upperLimit,
                               ExtractScanOptions options) 
            : base(fileId)
        {
            // Time is the target in the run, and LowerLimit and UpperLimit are stored as given,
            // without checks on their order or relation to Time.
            ScanFilter = filter;
            Time = time;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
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
        /// Gets the time in the run.
        /// </summary>
        [DataMember]
        public double Time { get; private set; }

        /// <summary>
        /// Gets the upper limit.
        /// </summary>
        [DataMember]
        public double UpperLimit { get; private set; }

        /// <summary>
        /// Gets the lower limit.
        /// </summary>
        [DataMember]
        public double LowerLimit { get; private set; }
    }
}
