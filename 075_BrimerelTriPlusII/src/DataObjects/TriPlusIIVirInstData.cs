using System;
using System.Xml.Serialization;
using Brimerel.GCMS.Xcalibur;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Virtual instrument data
    /// </summary>
    [Serializable]
    [XmlRoot("InstData")]
    public class TriPlusIIVirInstData : ValueObjectBase
    {
        /// <summary>
        /// version info
        /// </summary>
        public VersionInfo Version = new VersionInfo();

        /// <summary>
        /// Status of instrument, used to display in main window
        /// </summary>
        public string StatusMessage = string.Empty;

        /// <summary>
        /// status of instrument
        /// </summary>
        [XmlIgnore]
        public VirInstStatus eStatus = VirInstStatus.Error;

        /// <summary>
        /// Sample info
        /// </summary>
        [XmlIgnore]
        public SampleInfo SampleInfo = new SampleInfo();

        /// <summary>
        /// Only calls the base serializer. It is an explicit hook for the serialization step, and
        /// Version and StatusMessage are the only fields written, since eStatus and SampleInfo are
        /// XmlIgnore.
        /// </summary>
        public override void FinalSerializer()
        {
            base.FinalSerializer();
        }
    }
}
