using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// To transfer information via WCF use the Enumerable.ToArray() of this class instead.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class CmMassRange
    {
        /// <summary>
        /// Low and High are stored as given; the constructor does not check that low is at most
        /// high.
        /// </summary>
        public CmMassRange(Double low, Double high)
        {
            Low = low;
            High = high;
        }

        /// <summary>
        /// Gets or sets the low in the range.
        /// </summary>
        [DataMember(Name = "Low")]
        public Double Low { get; set; }
        
        /// <summary>
        /// Gets or sets the high in the range.
        /// </summary>
        [DataMember(Name = "High")]
        public Double High { get; set; }
    }
}
