using System.Collections.Generic;
using System.Data.OleDb;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to create an InstrumentData instance for MS devices.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetInstrumentInformationCommand : RawFileCommandBase
    {
        /// <summary>
        /// Private Ctor for serialization.
        /// </summary>
        private GetInstrumentInformationCommand()
        { }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="fileId">raw file to open</param>
        /// <param name="deviceIdentification">the device identification</param>
        public GetInstrumentInformationCommand(FileIdentification fileId, DeviceIdentification deviceIdentification)
            : base(fileId)
        {
            // Wraps the single device in a one-element list; a null device still becomes a list
            // holding null.
            DeviceIdentifications = new List<DeviceIdentification> {deviceIdentification};
        }

        /// <summary>
        /// Gets the <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public List<DeviceIdentification> DeviceIdentifications { get; set; }
    }
}
