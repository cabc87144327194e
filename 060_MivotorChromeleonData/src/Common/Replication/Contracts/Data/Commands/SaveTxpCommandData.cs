namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using global::System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Save Txp command data.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SaveTxpCommandData
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SaveTxpCommandData"/> class.
    /// </summary>
    public SaveTxpCommandData()
    {
    }

    /// <summary>
    /// Gets or sets the item id.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public TxpItemId ItemId
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the package.
    /// </summary>
    [DataMember]
    [ProtoMember(2)]
    public TransactionPackage Package
    {
      get;
      set;
    }
  }
}
