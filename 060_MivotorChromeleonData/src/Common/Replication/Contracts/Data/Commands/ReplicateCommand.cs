namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using global::System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Replicate command.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class ReplicateCommand : CommandHeaderBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ReplicateCommand"/> class.
    /// </summary>
    public ReplicateCommand()
    {
    }
  }
}
