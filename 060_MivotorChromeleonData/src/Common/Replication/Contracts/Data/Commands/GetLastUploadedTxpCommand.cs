/*
 * Three contracts derived from CommandHeaderBase: an empty request, a data form carrying a
 * TxpItemId, and a result carrying a GUID. Each serializes through both protobuf-net and the data
 * contract serializer.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    /// <summary>
    /// Gets the last uploaded TXP sequence
    /// </summary>
    [ProtoContract, DataContract]
    public class GetLastUploadedTxpCommand : CommandHeaderBase
    {
    }

    [ProtoContract, DataContract]
    public class GetLastUploadedTxpCommandData : CommandHeaderBase
    {
        [DataMember]
        [ProtoMember(1)]
        public TxpItemId TxpItemId { get; set; }
    }

    [ProtoContract, DataContract]
    public class GetLastUploadedTxpResult : CommandHeaderBase
    {
        [DataMember]
        [ProtoMember(1)]
        public System.Guid LastUploadedTxp { get; set; }
    }
}
