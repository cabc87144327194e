/*
 * Declares a separate serializable subtype of RawDataItemTransferData that adds no members of its
 * own.
 */
using ProtoBuf;
using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;

namespace Mivotor.Chromeleon.Data.Common
{
    [CmDataContract]
    [ProtoContract]
    public class CustomRawItemTransferData : RawDataItemTransferData
    {
        public CustomRawItemTransferData()
        {}
    }
}
