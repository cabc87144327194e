/*
 * A data class that holds one TxpItemId (protobuf tag 1), and a command class that has only
 * inherited header fields.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using System.Runtime.Serialization;
  using ProtoBuf;

  [ProtoContract]
  [DataContract]
  public class GetUploadedTxpCommandData
  {
    [DataMember]
    [ProtoMember(1)]
    public TxpItemId TxpItemId { get; set; }
  }

  [DataContract]
  [ProtoContract]
  public class GetUploadedTxpCommand : CommandHeaderBase
  {
  }
}
