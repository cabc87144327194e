/*
 * Holds the fixed identifiers the driver shares: driver and device IDs, parameter and data-section
 * keys, and the names of instrument status fields, all as compile-time constants.
 */
using System;
namespace Brimerel.TriPlusII.CmDDK.Common
{
    public class Constants
    {
        public const string DriverID = "Brimerel.TriPlus100LS";
        public const string DeviceID = "TriPlus100LS_Autosampler";
        public const string DeviceDescription = "TriPlus 100 LS Autosampler";
        public const string SamplerID = "Sampler";

        public const string DeviceNameParID = "Device Name";
        public const string DataInfoParID = "DataInfo";
        public const string ConfigurationSettingsParID = "ConfigurationSettings";

		    /// <summary>
		    /// Contains a {0} placeholder, so it must pass through string.Format before it can be
		    /// used as a mutex name.
		    /// </summary>
		    public const string MutexNamePrefix = "Brimerel.TriPlus100LS.Driver - {0}";
        /// <summary>
        /// Being a const, this value is copied into each assembly that reads it, so changing it
        /// means recompiling those assemblies.
        /// </summary>
        public const Int16 CAT_ThirdPartyData = 293;
        public const String ThirdPartyData = "ThirdPartyData";

        public const String ConfigurationDataID = "ConfigurationData";
        public const string ConfigurationDataText = "Configuration Data";

        public const String StatusDataID = "StatusData";
        public const string StatusDataText = "Status Data";

        /// <summary>
        /// These two IDs carry the driver prefix, unlike the plain section IDs above.
        /// </summary>
        public const string MethodDataID = "Brimerel.TriPlus100LS.MethodData";
        public const string MethodDataPrintOutID = "Brimerel.TriPlus100LS.MethodDataPrintout";

        public const string ServerNameID = "ServerAddress";
        public const string InstID = "InstID";
        public const string BarCodeID = "BarCode";
        public const string StatusMessageID = "StatusMessage";
        public const string LastErrorID = "LastError";
        public const string HardwareVersionID = "HardwareVersion";
        public const string FirmwareVersionID = "FirmwareVersion";
        public const string IsDisableHandheldID = "IsDisableHandheld";

        public const string TriPlusBitmap = "TriPlusII.bmp";
    }
}
