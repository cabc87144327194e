using System;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// To qualify a device within a raw file
    /// </summary>
    [DataContract(Namespace = @"http://www.mivotor.com/namespaces/chromeleon")]
	[CmDataContract]
    public class DeviceIdentification
    {
        /// <summary>
        /// Device type value used for mass-spectrometer devices.
        /// </summary>
        public const int DeviceTypeMS = 0;

        /// <summary>
        /// Ctor for de-serialization purpose.
        /// </summary>
        private DeviceIdentification() { }

        /// <summary>
        /// Ctor in consumer land.
        /// </summary>
        /// <param name="deviceType">type of the device.</param>
        /// <param name="index">index of the device.</param>
        public DeviceIdentification(int deviceType, int index)
        {
            DeviceType = deviceType;
            Index = index;
        }

        /// <summary>
        /// Gets or sets the device type.
        /// </summary>
        [DataMember]
		[CmDataMember]
        public int DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the index of the device.
        /// </summary>
        [DataMember]
		[CmDataMember]
        public int Index { get; set; }

        /// <summary>
        /// Returns an independent copy so changes to the copy do not alter the original's type or
        /// index.
        /// </summary>
        public DeviceIdentification Clone()
        {
            return new DeviceIdentification(DeviceType, Index);
        }
    }
}
