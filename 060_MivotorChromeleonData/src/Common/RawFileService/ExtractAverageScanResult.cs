/*
 * Returns the single averaged scan under the wire name ExtractedScan, which matches the property
 * name.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractAverageScanResult
    {
        [DataMember(Name = "ExtractedScan")]
        public CmScan ExtractedScan
        {
            get;
            set;
        }
    }
}
