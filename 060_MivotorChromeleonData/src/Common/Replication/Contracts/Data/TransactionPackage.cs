/*
 * Carries one replicated database transaction between data vaults as a message that both the WCF
 * data contract serializer and protobuf-net can handle. The public constructors check the sequence
 * URI, the save command and the network-vault sequence id, copy the transaction id from the
 * command's current transaction log, and chain into the private constructor that sets the creating
 * and required versions. The other members are settable fields filled in along the replication
 * path. For example, SaveResult is set after a save on the target vault, and TriggerOnly makes the
 * cross-vault executor remap item ids before saving.
 */
using System;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Serialization;
using JetBrains.Annotations;
using ProtoBuf;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
  /// <summary>
  /// Represents a database transaction package.
  /// </summary>
  [DataContract]
  [KnownType(typeof(ItemIdCopyIdPathMap))]
  [ProtoContract]
  [ProtoInclude(1, typeof (SaveCommand))]
  [ProtoInclude(2, typeof (SaveResult))]
  [ProtoInclude(3, typeof(ItemIdCopyIdPathMap))]
  [ProtoInclude(4, typeof(Chromeleon7DataVaultSettings))]
  [ProtoInclude(5, typeof(AccessControlListData))]
  public class TransactionPackage
  {
    /// <summary>
    /// These backing fields exist so that the version setters can store a default in place of null.
    /// </summary>
    private Version m_CreatingVersion;
    private Version m_RequiredVersion;

    /// <summary>
    /// Both public constructors chain here, so every package they build starts with
    /// ProductInfo.DataLayerVersion as creating version and
    /// SchemaVersions.VersionWithWanReplication as required version.
    /// </summary>
    private TransactionPackage()
    {
      CreatingVersion = ProductInfo.DataLayerVersion;
      RequiredVersion = SchemaVersions.VersionWithWanReplication;
    }

    public TransactionPackage([NotNull] Uri sequenceUri, Guid netVaultSequenceItemId, Guid xVaultSequenceItemId, Uri xVaultSequenceUri, [NotNull] SaveCommand saveCommand, ItemIdCopyIdPathMap itemIdCopyIdPathMap, bool isRedirected,
      bool originalDataVaultSupportsTxpReplication)
      : this()
    {
      // A null sequence URI, a null save command or an empty network-vault sequence id is
      // rejected. The cross-vault id and URI may be empty or null, because the download
      // constructor passes them that way.
      if (sequenceUri == null)
        throw new ArgumentNullException("sequenceUri");

      if (saveCommand == null)
        throw new ArgumentNullException("saveCommand");

      if (Guid.Empty == netVaultSequenceItemId)
        throw new ArgumentException("NetVault sequence item id is not valid.");

      SequenceUri = sequenceUri;
      XVaultSequenceUri = xVaultSequenceUri;
      XVaultSequenceItemId = xVaultSequenceItemId;
      NetVaultSequenceItemId = netVaultSequenceItemId;
      // If the command has no current transaction log, TransactionId stays Guid.Empty.
      if (saveCommand.CurrentTransactionLog != null)
      {
        TransactionId = saveCommand.CurrentTransactionLog.Id;
      }
      SaveCommand = saveCommand;
      ItemIdCopyIdPathMap = itemIdCopyIdPathMap;
      IsRedirected = isRedirected;
      OriginalDataVaultSupportsTxpReplication = originalDataVaultSupportsTxpReplication;
      // A new settings object is created here and no caller value is taken, so
      // OriginalDataVaultSettings is non-null right after construction.
      OriginalDataVaultSettings = new Chromeleon7DataVaultSettings();
    }

    /// <summary>
    /// Used for download of device configurations from cloud to directory.
    /// </summary>
    /// <param name="sequenceUri"></param>
    /// <param name="netVaultSequenceItemId"></param>
    /// <param name="saveCommand"></param>
    /// <param name="isRedirected"></param>
    /// <param name="originalDataVaultSupportsTxpReplication"></param>
    public TransactionPackage([NotNull] Uri sequenceUri, Guid netVaultSequenceItemId, SaveCommand saveCommand, bool isRedirected, bool originalDataVaultSupportsTxpReplication)
      : this(sequenceUri, netVaultSequenceItemId, Guid.Empty, null, saveCommand, null, isRedirected,
        originalDataVaultSupportsTxpReplication)
    {
      // This runs after the chained constructor has set everything else. In that call the
      // cross-vault sequence id is Guid.Empty and its URI and the item-id map are null. A null
      // saveCommand still throws there.
      IsDownloadPackage = true;
    }

    /// <summary>
    /// Protobuf field numbers identify each property on the wire, so existing numbers must stay as
    /// they are. The numbering runs 5 to 29 out of order, and new members need unused numbers.
    /// </summary>
    [DataMember]
    [ProtoMember(5)]
    public Guid TransactionId { get; set; }

    [DataMember]
    [ProtoMember(6)]
    public Guid PreviousTransactionId { get; set; }

    [DataMember]
    [ProtoMember(7)]
    public Uri SequenceUri { get; set; }

    [DataMember]
    [ProtoMember(8)]
    public bool IsRedirected { get; set; }

    [DataMember]
    [ProtoMember(9)]
    public bool IsTransmissionToNetworkVault { get; set; }

    [DataMember]
    [ProtoMember(10)]
    public bool IsDownloadPackage { get; set; }

    [DataMember]
    [ProtoMember(11)]
    public ItemIdCopyIdPathMap ItemIdCopyIdPathMap { get; set; }

    /// <summary>
    /// The cross-vault executor may set ReplicatedItem on this command and, for trigger-only
    /// packages, rewrite its item ids in place.
    /// </summary>
    [DataMember]
    [ProtoMember(12)]
    public SaveCommand SaveCommand { get; set; }

    /// <summary>
    /// The cross-vault executor fills this after a successful save on a vault whose sequence
    /// supports replication, before the package is queued.
    /// </summary>
    [DataMember]
    [ProtoMember(13)]
    public SaveResult SaveResult { get; set; }

    [DataMember]
    [ProtoMember(14)]
    public Guid XVaultSequenceItemId { get; set; }

    [DataMember]
    [ProtoMember(15)]
    public Uri XVaultSequenceUri { get; set; }

    [DataMember]
    [ProtoMember(16)]
    public string ClientExceptionString { get; set; }

    [DataMember]
    [ProtoMember(17)]
    public Guid NetVaultSequenceItemId { get; set; }

    [DataMember]
    [ProtoMember(18)]
    public Version OriginalDataVaultSchemaVersion { get; set; }

    [DataMember]
    [ProtoMember(28)]
    public Version OriginalDataVaultServiceVersion { get; set; }

    [DataMember]
    [ProtoMember(29)]
    public Version XVaultServiceVersion { get; set; }

    [DataMember]
    [ProtoMember(19)]
    public Chromeleon7DataVaultSettings OriginalDataVaultSettings { get; set; }

    [DataMember]
    [ProtoMember(20)]
    public bool SetRedirectInfo { get; set; }

    [DataMember]
    [ProtoMember(21)]
    public bool OriginalDataVaultSupportsTxpReplication { get; set; }

    #region delete tranactionLog during replication
    [DataMember]
    [ProtoMember(22)]
    public Guid LastTransactionId { get; set; }

    [DataMember]
    [ProtoMember(23)]
    public long LastUpdateTransactionNumber { get; set; }

    /// <summary>
    /// When this is true, the executor maps source item ids to target item ids and drops the
    /// redirect info from the command before saving.
    /// </summary>
    [DataMember]
    [ProtoMember(24)]
    public bool TriggerOnly { get; set; }
    #endregion delete tranactionLog during replication

    [DataMember]
    [ProtoMember(25)]
    public AccessControlListData ACLData { get; set; }

    /// <summary>
    /// IsRequired makes protobuf-net write this value every time, even when it equals a default.
    /// </summary>
    [ProtoMember(26, IsRequired = true)]
    [CmDataMember]
    public Version CreatingVersion
    {
      [UsedImplicitly]
      get
      {
        return m_CreatingVersion;
      }
      set
      {
        // Null is replaced by the data layer version, the same default the private constructor
        // uses, so assigning null never clears the field.
        if (null == value)
        {
          m_CreatingVersion = ProductInfo.DataLayerVersion;
          return;
        }
        m_CreatingVersion = value;
      }
    }
    
    [CmDataMember]
    [ProtoMember(27, IsRequired = true)]
    public Version RequiredVersion
    {
      get
      {
        return m_RequiredVersion;
      }
      set
      {
        // Null falls back to the WAN-replication schema version, the same default the private
        // constructor uses.
        if (null == value)
        {
          m_RequiredVersion = SchemaVersions.VersionWithWanReplication;
          return;
        }
        m_RequiredVersion = value;
      }
    }

    /// <summary>
    /// Lists only the transaction id, both sequence item ids and TriggerOnly. URIs, the command and
    /// the versions are left out.
    /// </summary>
    public override string ToString()
    {
      return string.Format("TransactionId: {0}, XVaultSequenceItemId: {1}, NetVaultSequenceItemId: {2}, TriggerOnly: {3}", TransactionId, XVaultSequenceItemId, NetVaultSequenceItemId, TriggerOnly);
    }
  }
}
