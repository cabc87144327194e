using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command that gets a trailer extra CMLog information from a given device
    /// </summary>
    [DataContract(Namespace = Constants.TargetNamespace)]
    public class GetTrailerExtraInformationCommand : RawFileCommandBase
    {
        /// <summary>
        /// Initializes the <see cref="GetTrailerExtraInformationCommand"/> type.
        /// </summary>
        /// <param name="fileId">The file ID.</param>
        /// <param name="deviceIdentification">The device identification used to get the trailer extra CM Log information.</param>
        /// <param name="scanNumbers">The scan numbers.</param>
        public GetTrailerExtraInformationCommand(
            FileIdentification fileId,
            DeviceIdentification deviceIdentification,
            IEnumerable<int> scanNumbers)
            : base(fileId)
        {
            // The scan numbers are copied into a list at construction, so the given sequence is
            // read only once, and a null sequence throws here.
            DeviceIdentification = deviceIdentification;
            ScanNumbers = scanNumbers.ToList();
        }

        /// <summary>
        /// Device to get the trailer extra data from.
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; private set; }

        /// <summary>
        /// The range of scans to retrieve trailer extra CM Log information about.
        /// </summary>
        [DataMember]
        public List<int> ScanNumbers { get; private set; }
    }
}
