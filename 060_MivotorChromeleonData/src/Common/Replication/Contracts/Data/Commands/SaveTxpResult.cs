namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using global::System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Save Txp result.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SaveTxpResult : CommandHeaderBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SaveTxpResult"/> class.
    /// </summary>
    public SaveTxpResult()
    {
      // Unlike ReplicateResult, this result starts as successful.
      Successful = true;
      ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Gets or sets a value indicating whether successful.
    /// </summary>
    [DataMember]
    [ProtoMember(1, IsRequired = true)]
    public bool Successful
    {
      // IsRequired forces protobuf-net to write the field even when false, so a false value
      // survives the round trip.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    [DataMember]
    [ProtoMember(2)]
    public string ErrorMessage
    {
      get;
      set;
    }
  }
}
