/*
 * The reply to a commit request: a success flag and an error message, under protobuf tags 1 and 2,
 * set only inside this assembly.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using System.Runtime.Serialization;
  using ProtoBuf;

  [DataContract]
  [ProtoContract]
  public class DatabaseTransactionCommitResult : CommandHeaderBase
  {
    [ProtoMember(1)]
    [DataMember]
    public bool Success { get; internal set; }

    [ProtoMember(2)]
    [DataMember]
    public string ErrorMessage { get; internal set; }
  }
}
