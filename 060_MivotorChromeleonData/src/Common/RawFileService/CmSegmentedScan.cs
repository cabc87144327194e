using System.Linq;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// To transfer information via WCF use the Enumerable.ToArray() of this class instead.
    /// </summary>
    /// 
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon", Name = "CmScan")]
    public class CmSegmentedScan
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public CmSegmentedScan()
        { }

        /// <summary>
        /// Gets or sets an array of the peak option flags.
        /// </summary>
        [DataMember]
        public int[] PeakOptionFlags { get; set; }

        /// <summary>
        /// Gets or sets an array of the intensities.
        /// </summary>
        [DataMember]
        public double[] Intensities { get; set; }

        /// <summary>
        /// Gets or sets an array of the positions.
        /// </summary>
        [DataMember]
        public double[] Positions { get; set; }

        /// <summary>
        /// Gets or sets an array of the ranges.
        /// </summary>
        [DataMember]
        public CmMassRange[] Ranges { get; set; }

        /// <summary>
        /// Gets or sets an array of the sizes of each segment.
        /// </summary>
        [DataMember]
        public int[] SegmentSizes { get; set; }
    }
}
