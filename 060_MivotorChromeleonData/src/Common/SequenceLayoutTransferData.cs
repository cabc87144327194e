/*
 * Holds four bracket layout settings for a sequence, tagged 1 to 4 for protobuf-net and marked for
 * the CmData serializer: two maximum counts, a count of alternating brackets and a flag for a
 * bracket after the sequence header.
 */
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    [Mivotor.Common.Serialization.CmDataContract]
    [ProtoContract]
    public class SequenceLayoutTransferData : VersionTransferData
    {
        public SequenceLayoutTransferData()
        {
        }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(1)]
        public int MaxSamplesPerBracket { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(2)]
        public int MaxBrackets { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(3)]
        public int NumberOfAlternatingBrackets { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(4)]
        public bool UseBracketAfterSequenceHeader { get; set; }
    }
}
