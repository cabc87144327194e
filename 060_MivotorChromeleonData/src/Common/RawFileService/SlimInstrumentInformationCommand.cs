using System.Data.OleDb;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to retrieve slim instrument information for a device.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class SlimInstrumentInformationCommand : RawFileCommandBase
    {

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="fileIdentification">raw file to open</param>
        /// <param name="deviceIdentification">the device identification</param>
        public SlimInstrumentInformationCommand(FileIdentification fileIdentification, DeviceIdentification deviceIdentification)
            : base(fileIdentification)
        {
            // The device may be replaced later, as the property has a public setter.
            DeviceIdentification = deviceIdentification;
        }

        /// <summary>
        /// Ctor for serialization
        /// </summary>
        private SlimInstrumentInformationCommand()
        { }

        /// <summary>
        /// Gets the <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; set; }

    }
}
