using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Contains data identifying the instrument.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class CmInstrumentData
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public CmInstrumentData() { }

        /// <summary>
        /// Gets or sets the name of the instrument.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the model name of the instrument. 
        /// </summary>
        [DataMember]
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the instrument.
        /// </summary>
        [DataMember]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the software version of the instrument.
        /// </summary>
        [DataMember]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the hardware version of the instrument.
        /// </summary>
        [DataMember]
        public string HardwareVersion { get; set; }

        /// <summary>
        /// Gets or sets a string array containing the labels of the channels.
        /// </summary>
        [DataMember]
        public List <string> ChannelLabels { get; set; }

        /// <summary>
        /// Gets or sets the units of the detector as an integer.
        /// </summary>
        [DataMember]
        public int Units { get; set; }
    }
}
