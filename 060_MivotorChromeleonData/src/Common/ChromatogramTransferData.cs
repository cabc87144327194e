/*
 * Extends VersionTransferData with an integer of modified flags and a string of XML. Both are
 * serialized by protobuf, as fields 1 and 2 of this subtype, and by the CmData serializer.
 */
using ProtoBuf;

using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;

namespace Mivotor.Chromeleon.Data.Common
{
    [CmDataContract]
    [ProtoContract]
    public class ChromatogramTransferData : VersionTransferData
    {
        public ChromatogramTransferData()
        {}
        
        [CmDataMember]
        [ProtoMember( 1 )]
        public int ModifiedFlags { get; set; }

        [CmDataMember]
        [ProtoMember( 2 )]
        public string XmlData { get; set; }
    }
}
