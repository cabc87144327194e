/*
 * Returns the extracted scans as a list of CmScan, serialized under the name ExtractedScans.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractScanResult
    {
        [DataMember(Name = "ExtractedScans")]
        public List<CmScan> ExtractedScans
        {
            get;
            set;
        }
    }
}
