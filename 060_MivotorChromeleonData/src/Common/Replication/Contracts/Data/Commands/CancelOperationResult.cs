namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using global::System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Cancel operation result.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class CancelOperationResult : CommandHeaderBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CancelOperationResult"/> class.
    /// </summary>
    public CancelOperationResult()
    {
    }

    /// <summary>
    /// Gets or sets the operation task id.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public OperationTaskId OperationTaskId
    {
      // Proto field 1 and the DataMember name are part of the wire contract; changing either
      // breaks existing peers.
      get;
      set;
    }
  }
}
