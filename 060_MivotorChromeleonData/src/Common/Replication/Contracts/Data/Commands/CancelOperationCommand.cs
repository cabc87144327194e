namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using global::System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Cancel operation command.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class CancelOperationCommand : CommandHeaderBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CancelOperationCommand"/> class.
    /// </summary>
    public CancelOperationCommand()
    {
    }
  }
}
