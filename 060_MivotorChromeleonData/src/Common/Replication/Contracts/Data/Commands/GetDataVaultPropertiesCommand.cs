/*
 * A request for data vault properties that carries only the inherited header fields.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using System.Runtime.Serialization;
  using ProtoBuf;

  [DataContract]
  [ProtoContract]
  public class GetDataVaultPropertiesCommand : CommandHeaderBase
  {
  }
}
