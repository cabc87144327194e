/*
 * Returns the extracted scan statistics as a list of CmScanStatistics, serialized under the name
 * ExtractedScanStatistics, which matches the property name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractScanStatisticsResult
    {
        [DataMember(Name = "ExtractedScanStatistics")]
        public List<CmScanStatistics> ExtractedScanStatistics
        {
            get;
            set;
        }
    }
}
