using System;
using System.Xml.Serialization;
using Brimerel.TriPlusII;
using Brimerel.TriPlusII.Services;
using Ctc.Palplus.Integration.Driver.Scheduled;
using Ctc.Palplus.Integration.Driver;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Version info of instrument
    /// </summary>
    [Serializable]
    [XmlRoot("VersionInfo")]
    public class VersionInfo : ValueObjectBase
    {
        /// <summary>
        /// Firmware version
        /// </summary>
        public string FWVersion = string.Empty;

        /// <summary>
        /// Hardware version
        /// </summary>
        public string HWVersion = string.Empty;
    }
}
