/*
 * A commit request that carries only the header fields inherited from CommandHeaderBase.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using System.Runtime.Serialization;
  using ProtoBuf;

  [DataContract]
  [ProtoContract]
  public class DatabaseTransactionCommitCommand : CommandHeaderBase
  {
  }
}
