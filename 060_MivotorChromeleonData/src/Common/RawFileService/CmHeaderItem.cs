using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// To transfer information via WCF use the Enumerable.ToArray() of this class instead.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class CmHeaderItem
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public CmHeaderItem()
        { }

        /// <summary>
        /// Gets or sets the data type of the header item.
        /// </summary>
        [DataMember]
        public int DataType { get; set; }

        /// <summary>
        /// Gets or sets a flag indication whether the value associated with this label shall be formatted in scientific notation.
        /// </summary>
        [DataMember]
        public bool IsScientificNotation { get; set; }

        /// <summary>
        /// Gets or sets the label of the header item.
        /// </summary>
        [DataMember]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the string length or precision of the header item.
        /// </summary>
        [DataMember]
        public int StringLengthOrPrecision { get; set; }
    }
}
