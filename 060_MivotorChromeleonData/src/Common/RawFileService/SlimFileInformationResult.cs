using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result of SlimFileInformationCommand.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class SlimFileInformationResult
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public SlimFileInformationResult()
        {
        }

        /// <summary>
        /// Gets or sets the instrument <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public DeviceIdentification ValidMSDevice { get; set; }
    }
}
