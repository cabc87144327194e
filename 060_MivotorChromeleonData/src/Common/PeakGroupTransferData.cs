/*
 * Adds a peak group's start and end times, as doubles, to the base peak identification transfer
 * data, serialized under the unidentified peak group contract name.
 */
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    [ProtoContract(Name = "UnidentifiedPeakGroupTransferData")]
    [CmDataContract(ContractName = "UnidentifiedPeakGroupTransferData")]
    public class PeakGroupTransferData : PeakIdentificationTransferData
    {
        [CmDataMember]
        [ProtoMember(1)]
        public double StartTime { get; set; }

        [CmDataMember]
        [ProtoMember(2)]
        public double EndTime { get; set; }
    }
}
