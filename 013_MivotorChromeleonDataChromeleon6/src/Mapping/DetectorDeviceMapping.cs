using CM6SDKLib;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Combination of the CM6 device name and device driver name.
    /// Device names are available as ICmRawData.DeviceName and ICmRawData.Detector.
    /// Device driver's are available as ICmRawData.DeviceDriver.
    /// </summary>
    /// <remarks>
    /// In most cases the device name is empty and the device driver name should be used instead.
    /// </remarks>
    internal class DetectorDeviceMapping
    {
        public string DetectorDevice { get; private set; }

        public string DriverId { get; private set; }

        private DetectorDeviceMapping(string detector, string deviceName)
        {
            // The device name goes into DriverId on purpose; it is replaced by the driver name
            // only when empty.
            DriverId = deviceName;
            DetectorDevice = detector;
        }

        public DetectorDeviceMapping(ICmRawData rawData)
            : this(rawData.Detector, rawData.DeviceName)
        {
            // Device names are usually empty, so the driver name becomes the fallback identifier.
            if (string.IsNullOrEmpty(DriverId))
            {
                DriverId = rawData.DeviceDriver;
            }
        }

        public DetectorDeviceMapping(ICmRawData3d rawData)
            : this(rawData.Detector, rawData.DeviceName)
        {
            // Same fallback as for 2D raw data: an empty device name is replaced by the driver
            // name.
            if (string.IsNullOrEmpty(DriverId))
            {
                DriverId = rawData.DeviceDriver;
            }
        }
    }
}
