namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using System.Collections.Generic;
  using global::System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Replicate command data.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class ReplicateCommandData
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ReplicateCommandData"/> class.
    /// </summary>
    public ReplicateCommandData()
    {
    }

    /// <summary>
    /// Gets or sets the item id.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public TxpItemId ItemId
    {
      // Proto tags 1 and 2 are the wire contract, so keep them when renaming or reordering
      // properties.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the replication packages.
    /// </summary>
    [DataMember]
    [ProtoMember(2)]
    public List<ReplicationPackage> ReplicationPackages
    {
      // Null after deserialisation when the sender sent no packages.
      get;
      set;
    }
  }
}
