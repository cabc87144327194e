/*
 * The reply that carries the data vault's properties, serialized as protobuf tag 1, with a public
 * setter.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using System.Runtime.Serialization;
  using ProtoBuf;

  [DataContract]
  [ProtoContract]
  public class GetDataVaultPropertiesResult : CommandHeaderBase
  {
    [DataMember]
    [ProtoMember(1)]
    public DataVaultProperties Properties { get; set; }
  }
}
