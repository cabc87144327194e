/*
 * Groups one extracted scan: its statistics, segmented data, centroid stream, tolerance mode and
 * mass resolution, each a separate serialized member, as returned by ExtractScanResult and
 * ExtractAverageScanResult.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class CmScan
    {
        [DataMember]
        public CmScanStatistics ScanStatistics
        {
            get;
            set;
        }

        /// <summary>
        /// ToleranceMode is a raw int code, and nothing here maps it to a meaning.
        /// </summary>
        [DataMember]
        public int ToleranceMode
        {
            get;
            set;
        }

        [DataMember]
        public double MassResolution
        {
            get;
            set;
        }

        [DataMember]
        public CmSegmentedScan SegmentedScan
        {
            get;
            set;
        }

        [DataMember]
        public CmCentroidStream CentroidStream
        {
            get;
            set;
        }
    }
}
