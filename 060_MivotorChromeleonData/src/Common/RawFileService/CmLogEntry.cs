using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Composite object that represents a single entry in CM Log's property table.
    /// </summary>
    /// <remarks>
    /// Since this class is used by WCF, the following contract is used: 
    /// [DataContract(Namespace = <see cref="Chromeleon.Common.Constants.TargetNamespace"/>)]
    /// </remarks>
    [DataContract(Namespace = Chromeleon.Common.Constants.TargetNamespace)]
    public class CmLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CmLogEntry"/> class.
        /// </summary>
        public CmLogEntry()
        { }

        /// <summary> 
        /// Labels of the CmLogEntry
        /// </summary>
        [DataMember]
        public string[] Labels { get; set; }

        /// <summary>
        /// Horizontal length (dimension) of the CmLogEntry
        /// </summary>
        [DataMember]
        public int Length { get; set; }

        /// <summary>
        /// Values of the CmLogEntry
        /// </summary>
        [DataMember]
        public string[] Values { get; set; }
    }
}
