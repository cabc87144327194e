namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
  using Mivotor.Chromeleon.Data.Server;
  using global::ProtoBuf;
  using System;

  /// <summary>
  /// Replication package.
  /// </summary>
  [ProtoContract]
  public class ReplicationPackage
  {
    /// <summary>
    /// Prevents a default instance of the <see cref="ReplicationPackage"/> class from being created.
    /// </summary>
    private ReplicationPackage()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReplicationPackage"/> class.
    /// </summary>
    /// <param name="package">The package.</param>
    public ReplicationPackage(TransactionPackage package)
    {
      // Only this constructor validates; the private parameterless one exists for protobuf-net
      // deserialisation.
      if (package == null)
      {
        throw new ArgumentNullException("package");
      }

      // Trigger-only packages leave TransactionPackage null, so no package body is carried.
      if (!package.TriggerOnly)
      {
        this.TransactionPackage = package;
      }

      // The flag, save result and transaction id are copied for every package, trigger-only or
      // not.
      TriggerOnly = package.TriggerOnly;
      SaveResult = package.SaveResult;
      TransactionId = package.TransactionId;
    }

    /// <summary>
    /// Gets a value indicating whether trigger only.
    /// </summary>
    [ProtoMember(1)]
    public bool TriggerOnly
    {
      get; private set;
    }

    /// <summary>
    /// Gets the transaction package.
    /// </summary>
    [ProtoMember(2)]
    public TransactionPackage TransactionPackage
    {
      get; private set;
    }

    /// <summary>
    /// Gets the save result.
    /// </summary>
    [ProtoMember(3)]
    public SaveResult SaveResult
    {
      get; private set;
    }

    /// <summary>
    /// Gets the transaction id.
    /// </summary>
    [ProtoMember(4)]
    public Guid TransactionId
    {
      get; private set;
    }
  }
}
