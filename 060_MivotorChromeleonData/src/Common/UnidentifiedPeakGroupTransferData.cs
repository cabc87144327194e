/*
 * Adds start and end times, as protobuf fields 1 and 2, to the peak identification data for a
 * group of unidentified peaks.
 */
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    [CmDataContract]
    [ProtoContract]
    public class UnidentifiedPeakGroupTransferData : PeakIdentificationTransferData
    {
        public UnidentifiedPeakGroupTransferData()
        {
        }

        [CmDataMember(), ProtoMember(1, IsRequired=false)]
        public double StartTime { get; set; }
        [CmDataMember(), ProtoMember(2, IsRequired=false)]
        public double EndTime { get; set; }
    }
}
