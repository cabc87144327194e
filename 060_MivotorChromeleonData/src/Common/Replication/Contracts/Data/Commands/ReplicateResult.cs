namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using System;
  using System.Collections.Generic;
  using global::System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Replicate result.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class ReplicateResult : CommandHeaderBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ReplicateResult"/> class.
    /// </summary>
    public ReplicateResult()
    {
      // A new result starts as failed with an empty error message; the sender must set Successful
      // explicitly.
      Successful = false;
      // Initialised because the setter is private, so callers can only add to this list, not
      // replace it.
      CommittedPackages = new List<Guid>();
      ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Gets or sets a value indicating whether successful.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public bool Successful
    {
      get;
      set;
    }

    /// <summary>
    /// Gets committed packages.
    /// </summary>
    [DataMember]
    [ProtoMember(2)]
    public List<Guid> CommittedPackages
    {
      get; private set;
    }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    [DataMember]
    [ProtoMember(3)]
    public string ErrorMessage
    {
      get;
      set;
    }
  }
}
