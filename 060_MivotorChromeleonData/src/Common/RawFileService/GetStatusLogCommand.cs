using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to transfer the status log request in the protocol.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetStatusLogCommand : RawFileCommandBase
    {
        /// <summary>
        /// Private Ctor for serialization.
        /// </summary>
        private GetStatusLogCommand()
        { }

        /// <summary>
        /// Ctor.
        /// </summary>
        public GetStatusLogCommand(FileIdentification fileId, DeviceIdentification deviceId)
            :base(fileId)
        {
            // The device may be replaced later, as the property has a public setter.
            DeviceIdentification = deviceId;
        }

        /// <summary>
        /// Gets or sets the <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; set; }
    }
}
