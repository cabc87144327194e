using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to transfer the tune data request in the protocol.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetTuneDataCommand : RawFileCommandBase
    {
        /// <summary>
        /// Private Ctor for serialization.
        /// </summary>
        private GetTuneDataCommand()
        { }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="fileIdentification">raw file identification</param>
        /// <param name="deviceIdentification">ms device identification</param>
        public GetTuneDataCommand(FileIdentification fileIdentification, DeviceIdentification deviceIdentification)
            :base(fileIdentification)
        {
            // The device stays replaceable through the public setter after construction.
            DeviceIdentification = deviceIdentification;
        }

        /// <summary>
        /// Gets or sets the <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; set; }
    }
}
