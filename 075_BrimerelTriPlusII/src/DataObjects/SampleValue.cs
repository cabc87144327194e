using Ctc.Palplus.Integration.Driver;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// parameters of one vial or script
    /// </summary>
    [Serializable]
    [XmlRoot("SampleValue")]
    public class SampleValue : ValueObjectBase
    {
        /// <summary>
        /// row in sequence
        /// </summary>
        public int SequenceRow;

        /// <summary>
        /// whether has sample index parameter
        /// </summary>
        public bool IsHasSampleIndexParameter;

        /// <summary>
        /// whether monitor result
        /// </summary>
        public bool IsMonitorResult;

        /// <summary>
        /// vial ID
        /// </summary>
        public string VialID = string.Empty;

        /// <summary>
        /// script name
        /// </summary>
        public string ScriptName = string.Empty;

        /// <summary>
        /// display name
        /// </summary>
        public string DisplayName = string.Empty;

        /// <summary>
        /// parameters defined in method
        /// </summary>
        public IDictionary<string, DataValue> MethodParameters = new Dictionary<string, DataValue>();

        /// <summary>
        /// parameters defined in sample
        /// </summary>
        public ParameterCollection SampleParameterCollection = new ParameterCollection();

        /// <summary>
        /// sample ID
        /// </summary>
        public string SampleID = string.Empty;

        /// <summary>
        /// whether is sample type
        /// </summary>
        public bool IsSampleType = true;
    }
}
