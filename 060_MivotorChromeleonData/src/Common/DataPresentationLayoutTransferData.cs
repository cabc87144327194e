/*
 * Extends VersionTransferData with one opaque byte array, serialized as protobuf field 1 and by
 * the CmData serializer.
 */
using ProtoBuf;

using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;

namespace Mivotor.Chromeleon.Data.Common
{
    [CmDataContract]
    [ProtoContract]
    public class DataPresentationLayoutTransferData : VersionTransferData
    {
        public DataPresentationLayoutTransferData()
        {}
        
        [CmDataMember]
        [ProtoMember( 1 )]
        public byte[] BlobData { get; set; }
    }
}
