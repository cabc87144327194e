using System;
using System.Collections.Generic;
using Brimerel.Chromeleon;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using log4net;
using ProtoBuf;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Server
{
  /// <summary>
  ///   Used for saving data to the Chromeleon data layer
  /// </summary>
  [ProtoContract]
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  [ProtoInclude(1, typeof(TransactionLogData))]
  [ProtoInclude(2, typeof(ItemTransactionOptions))]
  [ProtoInclude(3, typeof(ItemTransferData))]
  [ProtoInclude(4, typeof(VersionTransferData))]
  [ProtoInclude(5, typeof(LogicalVersionTransferData))]
  [ProtoInclude(6, typeof(ChildCollectionKey))]
  [ProtoInclude(7, typeof(ItemOrderTransferData))]
  [ProtoInclude(8, typeof(IdentityData))]
  [ProtoInclude(9, typeof(RoleData))]
  [ProtoInclude(10, typeof(SharedAuditTrailTransferData))]
  [ProtoInclude(11, typeof(CopiedItemPath))]
  public class SaveCommand : ICmSerializable
  {
    public SaveCommand()
    {
      Identities = new List<IdentityData>();
      Roles      = new List<RoleData>();
      ImportedTransactionLogs = new List<TransactionLogData>();
      ItemTransactionOptions = new Dictionary<Guid, ItemTransactionOptions>();
      ItemData = new List<ItemTransferData>();
      VersionData = new List<VersionTransferData>();
      LogicalVersionData = new List<LogicalVersionTransferData>();
      ItemOrder = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>();
      ObjectAuditTrailEntries = new List<SharedAuditTrailTransferData>();
      RawDataItemsToKeep = new Dictionary<Guid, IList<CopiedItemPath>>();
      ChangedSequenceItems = new Dictionary<Guid, IList<Guid>>();
      // Default lock is Shared; exclusive locking of single items is requested through LockedItems
      // instead.
      LockOptions = GlobalWriteLockOptions.Shared;
      LockedItems = new List<Guid>();
      ApplicationHint = ApplicationHint.General;

      // Stamped at construction so every new command states the data layer version that built it
      // and the schema version it needs; a deserialized command gets these overwritten by the
      // stored values.
      CreatingVersion = ProductInfo.DataLayerVersion;
      // Defaults to the schema with WAN replication, so a server below that schema must refuse
      // even a command that uses no replication fields.
      RequiredVersion = SchemaVersions.VersionWithWanReplication;
    }

    /// <summary>
    ///   Version of the data layer code that was used to create this <c>SaveCommand</c> object.
    ///   It is used by the DataLayer server to determine whether the generated SaveCommand is too new.
    ///   It is also checked on the DataLayer client to determine whether the target DataLayer server is too old.
    /// </summary>
    [ProtoMember(34)]
    [CmDataMember]
    public Version CreatingVersion { get; set; }

    /// <summary>
    ///   Minimum version of the schema required for processing this save command by the data layer server.
    /// </summary>
    [CmDataMember]
    [ProtoMember(35)]
    public Version RequiredVersion { get; set; }

    /// <summary>
    ///   Retrieves the transaction log data for this save command.
    /// </summary>
    [CmDataMember]
    [ProtoMember(15)]
    public TransactionLogData CurrentTransactionLog { get; set; }

    /// <summary>
    ///   Gets the options for items included in this save command.
    /// </summary>
    /// <value>
    ///   The item transaction options, indexed by item ID.
    /// </value>
    [ProtoMember(17)]
    public IDictionary<Guid, ItemTransactionOptions> ItemTransactionOptions { get; private set; }

    /// <summary>
    ///   Gets the raw data entry information for the data items to save
    /// </summary>
    [ProtoMember(18)]
    [CmDataMember(SerializationType=typeof(List<ItemTransferData>))]
    public IList<ItemTransferData> ItemData { get; private set; }

    /// <summary>
    ///   Gets the version information for the data items to save.
    /// </summary>
    [ProtoMember(19)]
    [CmDataMember(SerializationType = typeof(List<VersionTransferData>))]
    public IList<VersionTransferData> VersionData { get; private set; }

    /// <summary>
    ///   Gets the logical version information for the data items to save.
    /// </summary>
    [CmDataMember(SerializationType = typeof(List<LogicalVersionTransferData>))]
    [ProtoMember(20)]
    public IList<LogicalVersionTransferData> LogicalVersionData { get; private set; }

    /// <summary>
    ///   Gets the item order to change.
    /// </summary>
    [ProtoMember(21)]
    public IDictionary<ChildCollectionKey, IList<ItemOrderTransferData>> ItemOrder { get; private set; }

    /// <summary>
    ///   Gets the imported transaction log data.
    /// </summary>
    [CmDataMember(SerializationType = typeof(List<TransactionLogData>))]
    [ProtoMember(22)]
    public IList<TransactionLogData> ImportedTransactionLogs { get; private set; }

    /// <summary>
    ///   Gets the user identities that are modified or added by this SaveCommand object.
    /// </summary>
    [CmDataMember(SerializationType = typeof(List<IdentityData>))]
    [ProtoMember(23)]
    public IList<IdentityData> Identities { get; private set; }

    /// <summary>
    ///   Gets the roles that are modified or added by this SaveCommand object.
    /// </summary>
    [CmDataMember(SerializationType = typeof(List<RoleData>))]
    [ProtoMember(24)]
    public IList<RoleData> Roles { get; private set; }

    /// <summary>
    ///   Gets the audit trail entries that are added by this save command.
    /// </summary>
    [CmDataMember(SerializationType = typeof(List<SharedAuditTrailTransferData>))]
    [ProtoMember(25)]
    public IList<SharedAuditTrailTransferData> ObjectAuditTrailEntries { get; private set; }

    /// <summary>
    ///   Gets the raw data item paths whose related physical files should be archived rather than deleted when the items
    ///   are deleted.
    /// </summary>
    /// <value>
    ///   The physical raw data item paths, indexed by the ID of the logical item.
    /// </value>
    [ProtoMember(26)]
    public IDictionary<Guid, IList<CopiedItemPath>> RawDataItemsToKeep { get; private set; }

    /// <summary>
    ///   Gets or sets a value indicating whether audit trail changes must be recorded in this transaction.
    /// </summary>
    /// <remarks>
    ///   Returns <c>true</c> if audit trail changes must be recorded in this transaction.
    /// </remarks>
    [ProtoMember(27)]
    [CmDataMember]
    public bool ForceEnableAuditTrail { get; set; }

    /// <summary>
    ///   The ID of the data item that is being replicated, or <c>Guid.Empty</c> if this save command is not for replication.
    /// </summary>
    [ProtoMember(28)]
    public Guid ReplicatedItem { get; set; }

    /// <summary>
    /// Included in ToString and in the transaction log line alongside ReplicatedItem.
    /// </summary>
    [ProtoMember(37)]
    public bool DeferredReplication { get; set; }

    /// <summary>
    ///   The Id's of the data items that are being replicated together with the IDs of the optional child data items that
    ///   must be replicated too, or an empty dictionary if this save command is not for replication.
    /// </summary>
    [ProtoMember(29)]
    public IDictionary<Guid, IList<Guid>> ChangedSequenceItems { get; private set; }

    /// <summary>
    ///   Gets or sets the options that control locking of the database while the save command is being processed.
    /// </summary>
    /// <value>
    ///   The <see cref="GlobalWriteLockOptions" /> enumeration value that contains the lock options.
    /// </value>
    public GlobalWriteLockOptions LockOptions
    {
      // Reads and writes go through the adapter field, which is what actually gets serialized; the
      // property itself carries no serialization attribute.
      get { return m_LockOptionsAdapter.Value; }
      set { m_LockOptionsAdapter.Value = value; }
    }

    /// <summary>
    ///   Gets or sets the items that need to be exclusively locked when processing this save command.
    /// </summary>
    [CmDataMember]
    [ProtoMember(31)]
    public IList<Guid> LockedItems { get; private set; }

    /// <summary>
    ///   Gets or sets a value indicating whether data versioning must be recorded in this transaction.
    /// </summary>
    /// <remarks>
    ///   Returns <c>true</c> if data versioning must be recorded in this transaction.
    /// </remarks>
    [ProtoMember(32)]
    [CmDataMember]
    public bool? ForceEnableVersioning { get; set; }

    /// <summary>
    ///   Gets or sets the hint for the kind of application that uses these versions.
    /// </summary>
    /// <remarks>This value is primarily used for audit trail generation.</remarks>
    public ApplicationHint ApplicationHint
    {
      get
      {
        return m_ApplicationHintAdapter.Value; 
      }

      set
      {
         m_ApplicationHintAdapter.Value = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the DataLayer client wants to receive a list of items that are synchronized with the save command
    /// </summary>
    [CmDataMember]
    [ProtoMember(36)]
    public bool ReturnUpToDateItems { get; set; }

    /// <summary>
    ///   Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    ///   A string that represents the object.
    /// </returns>
    public override string ToString()
    {
      // Only the replication fields are shown, to keep the text short in logs.
      return String.Format("ReplicatedItem: {0}, DeferredReplication: {1}", ReplicatedItem, DeferredReplication);
    }

    /// <summary>
    /// Supplies the known types named by the CmDataContract attribute; the list must stay in step
    /// with the ProtoInclude types on the class so both serializers can resolve the same element
    /// types. The lazy fill is not locked, so two threads may each build a list, which only costs a
    /// duplicate allocation.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<Type>
                          {
                            typeof (TransactionLogData),
                            typeof (ItemTransactionOptions),
                            typeof (ItemTransferData),
                            typeof (VersionTransferData),
                            typeof (LogicalVersionTransferData),
                            typeof (ChildCollectionKey),
                            typeof (ItemOrderTransferData),
                            typeof (IdentityData),
                            typeof (RoleData),
                            typeof (SharedAuditTrailTransferData),
                            typeof (CopiedItemPath)
                          };
      }
      return s_KnownTypeList;
    }

    /// <summary>
    ///   Reads the serialized data into the fields of this instance.
    /// </summary>
    /// <param name="source">
    ///   The <see cref="ICmSerializationSource" /> where the serialized data is read from.
    /// </param>
    public void ReadFrom(ICmSerializationSource source)
    {
      // The three dictionaries carry no ProtoMember-free CmDataMember attribute, so this method is
      // their only path through the Cm serializer; clearing first means reading into a reused
      // instance replaces rather than merges, and Add below would otherwise throw on a key already
      // present.
      ItemTransactionOptions.Clear();
      ItemOrder.Clear();
      RawDataItemsToKeep.Clear();

      // Each dictionary entry travels as its own sub source holding one "Key" and one "Value"
      // object, so a sub source name may appear any number of times; names that match none of the
      // three constants are skipped.
      var subs = source.SubSources;
      foreach (var sub in subs)
      {
        if (sub.Name == ItemTransactionOptionSubSourceName)
        {
          var key = sub.ReadKnownObject<Guid>(KeyObjectName, true);
          var value = sub.ReadKnownObject<ItemTransactionOptions>(ValueObjectName, true);

          // Add throws ArgumentException if the stream holds the same key twice, so a duplicate
          // entry fails the whole read instead of silently overwriting.
          ItemTransactionOptions.Add(key, value);
        }
        if (sub.Name == ItemOrderSubSourceName)
        {
          var key = sub.ReadKnownObject<ChildCollectionKey>(KeyObjectName, true);
          // The value is read as a concrete List because WriteTo writes the IList value as it is
          // stored; the types named here must match what the writer puts in, or the read fails.
          var value = sub.ReadKnownObject<List<ItemOrderTransferData>>(ValueObjectName, true);

          ItemOrder.Add(key, value);
        }
        if (sub.Name == RawDataItemsToKeepSubSourceName)
        {
          var key = sub.ReadKnownObject<Guid>(KeyObjectName, true);
          var value = sub.ReadKnownObject<List<CopiedItemPath>>(ValueObjectName, true);

          RawDataItemsToKeep.Add(key, value);
        }
      }
    }

    /// <summary>
    ///   Writes the data from the fields of this instance to the serialization target.
    /// </summary>
    /// <param name="target">
    ///   The <see cref="ICmSerializationTarget" /> where the serialized data is written to
    /// </param>
    public void WriteTo(ICmSerializationTarget target)
    {
      // Writes one sub target per dictionary entry; an empty dictionary writes nothing, and
      // ReadFrom then leaves the cleared dictionary empty. The sub target names and the Key/Value
      // object names must stay identical to the constants ReadFrom matches on.
      foreach (var item in ItemTransactionOptions)
      {
        var subTarget = target.AddSubTarget(ItemTransactionOptionSubSourceName);
        subTarget.WriteObject(KeyObjectName, item.Key);
        subTarget.WriteObject(ValueObjectName, item.Value);
      }
      foreach (var pair in ItemOrder)
      {
        var subTarget = target.AddSubTarget(ItemOrderSubSourceName);
        subTarget.WriteObject(KeyObjectName, pair.Key);
        subTarget.WriteObject(ValueObjectName, pair.Value);
      }
      foreach (var pair in RawDataItemsToKeep)
      {
        var subTarget = target.AddSubTarget(RawDataItemsToKeepSubSourceName);
        subTarget.WriteObject(KeyObjectName, pair.Key);
        subTarget.WriteObject(ValueObjectName, pair.Value);
      }
    }

    private static ILog Log
    {
      get { return s_Log; }
    }

    /// <summary>
    /// Flags that select which sections LogCommand writes; combine them with bitwise or, All covers
    /// every section.
    /// </summary>
    [Flags]
    public enum LogOptions
    {
      Transaction = 1 << 0,
      Options = 1 << 1,
      Items = 1 << 2,
      Versions = 1 << 3,
      All = Transaction | Options | Items | Versions
    }

    /// <summary>
    ///   Logs the contents of the specified save command to the log object.
    /// </summary>
    /// <param name="cmd">
    ///   The cmd.
    /// </param>
    /// <param name="context">
    ///   The context.
    /// </param>
    /// <param name="logOptions">
    ///   The log options.
    /// </param>
    public static void LogCommand(SaveCommand cmd, string context, LogOptions logOptions = LogOptions.All)
    {
      if (cmd == null)
        throw new ArgumentNullException("cmd");

      // Context prefixes every log line so entries from different callers can be told apart; an
      // empty context is rejected rather than logged as a bare line.
      if (String.IsNullOrEmpty(context))
        throw new StringArgumentNullOrEmptyException("context");

      // Each section is independent; the transaction line is skipped when there is no current
      // transaction log, even if the Transaction flag is set.
      if (logOptions.HasFlag(LogOptions.Transaction) && cmd.CurrentTransactionLog != null)
        Log.DebugFormat("{0} Transaction Id=\"{1}\" CurrentNo=\"{2}\" Deferred=\"{3}\"",
          context, cmd.CurrentTransactionLog.Id, cmd.CurrentTransactionLog.Number, cmd.DeferredReplication);

      if (logOptions.HasFlag(LogOptions.Options))
      {
        // create three lookups
        var items = new Dictionary<Guid, ItemTypeId>();
        var names = new Dictionary<Guid, string>();
        var numbers = new Dictionary<Guid, long>();
        foreach (var item in cmd.ItemData)
        {
          items[item.Id] = item.TypeId;
        }
        foreach (var ver in cmd.VersionData)
        {
          // A zero or negative invalidate number marks a version that is still current, so it is
          // mapped to FinalTransactionNumber to rank above every invalidated version. Example:
          // versions invalidated at 12 and 0 for one item rank as 12 and Final, so the current
          // version's name is used.
          var number = ver.InvalidateTransactionNumber;
          if (number <= 0)
            number = TransactionConstants.FinalTransactionNumber;
          // find the version with the latest invalidate transaction
          long lastNumber;
          // Keeps the name of the version with the highest invalidate number per item; on a tie
          // the first seen version wins because the comparison is strict.
          if (!numbers.TryGetValue(ver.ItemId, out lastNumber) || lastNumber < number)
          {
            numbers[ver.ItemId] = number;
            names[ver.ItemId] = ver.Name;
          }
        }
        foreach (var itemOptions in cmd.ItemTransactionOptions)
        {
          ItemTypeId type;
          // Options may exist for items absent from ItemData or VersionData, so missing lookups
          // fall back to None and "<n/a>" instead of failing.
          if (!items.TryGetValue(itemOptions.Key, out type))
            type = ItemTypeId.None;
          string name;
          if (!names.TryGetValue(itemOptions.Key, out name))
            name = "<n/a>";

          var opts = itemOptions.Value;
          var osb = new List<string>();
          // not very efficient, but performance does not matter here
          if (opts.Insert)
            osb.Add("Insert");
          if (opts.Update)
            osb.Add("Update");
          if (opts.Delete)
            osb.Add("Delete");
          if (opts.Move)
            osb.Add("Move");
          if (opts.Rename)
            osb.Add("Rename");
          if (opts.Renumber)
            osb.Add("Renumber");
          if (opts.AccessControlChanged)
            osb.Add("AccessControlChanged");
          if (opts.ChildrenChanged)
            osb.Add("ChildrenChanged");
          if (opts.UpdateRedirectInfo)
            osb.Add("UpdateRedirectInfo");

          // With no flags set this logs an empty Options value rather than skipping the item.
          var o = String.Join(", ", osb);
          Log.DebugFormat("{0} Option Id=\"{1}\" Options=\"{2}\" Type=\"{3}\" Name=\"{4}\"",
            context, itemOptions.Key, o, type, name);
        }
      }
      if (logOptions.HasFlag(LogOptions.Items))
      {
        foreach (var info in cmd.ItemData)
        {
          Log.DebugFormat("{0} Item Id=\"{1}\" Type=\"{2}\" Parent=\"{3}\" CopiedId=\"{4}\" RelativeId=\"{5}\" LastTxnNo=\"{6}\"",
            context, info.Id, info.TypeId, info.ParentId, info.CopiedId, info.RelativeId, info.LastUpdateTransactionNumber);
        }
      }
      if (logOptions.HasFlag(LogOptions.Versions))
      {
        foreach (var ver in cmd.VersionData)
        {
          Log.DebugFormat("{0} Version ItemId=\"{1}\" Name=\"{2}\" Create=\"{3}\" Invalid=\"{4}\" VersionId=\"{5}\" TypeVersion=\"{6}\"",
            context, ver.ItemId, ver.Name, ver.CreateTransactionNumber, ver.InvalidateTransactionNumber, ver.VersionId, ver.TypeVersion);
          // Raw data versions log a second line with the saved byte range of the raw file.
          var raw = ver as RawDataItemTransferData;
          if (raw != null)
          {
            Log.DebugFormat("{0} Version ItemId=\"{1}\" Name=\"{2}\" Offset=\"{3}\" Length=\"{4}\"",
              context, ver.ItemId, ver.Name, raw.SavedRange.Offset, raw.SavedRange.Length);
          }
        }
      }
    }

    /// <summary>
    /// Name of the item transaction option sub source
    /// </summary>
    private const string ItemTransactionOptionSubSourceName = "ItemTransactionOption";

    /// <summary>
    /// Name of the item order sub source
    /// </summary>
    private const string ItemOrderSubSourceName = "ItemOrder";

    /// <summary>
    /// Name of the RawDataItemsToKeep sub source
    /// </summary>
    private const string RawDataItemsToKeepSubSourceName = "RawDataItemsToKeep";

    /// <summary>
    /// Name of the Key object
    /// </summary>
    private const string KeyObjectName = "Key";

    /// <summary>
    /// Name of the Value object
    /// </summary>
    private const string ValueObjectName = "Value";

    private static List<Type> s_KnownTypeList;

    /// <summary>
    /// The enum is serialized through an adapter under the property's own name, so the wire name
    /// stays "LockOptions" while the public property is a plain enum; field numbers 30 and 33 must
    /// not be reused by other members.
    /// </summary>
    [ProtoMember(30, Name = "LockOptions")]
    [CmDataMember(MemberName = "LockOptions")]
    private readonly EnumSerializationAdapter<GlobalWriteLockOptions> m_LockOptionsAdapter =
      new EnumSerializationAdapter<GlobalWriteLockOptions>();

    /// <summary>
    /// Same adapter pattern as LockOptions, keeping the serialized member name "ApplicationHint"
    /// and protobuf field 33.
    /// </summary>
    [CmDataMember(MemberName = "ApplicationHint")]
    [ProtoMember(33, Name = "ApplicationHint")]
    private readonly EnumSerializationAdapter<ApplicationHint> m_ApplicationHintAdapter =
      new EnumSerializationAdapter<ApplicationHint>();

    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof (SaveCommand)));
  }


  /// <summary>
  ///   Used for storing data that has been saved to the Chromeleon data layer
  /// </summary>
  [ProtoContract]
  public class SaveResult
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="SaveResult" /> class.
    /// </summary>
    public SaveResult()
    {
      // A zero transaction number and zero duration mean the result has not been filled in by the
      // server yet.
      CurrentTransactionNumber = 0;
      Duration = TimeSpan.Zero;
      TransactionNumbers = new Dictionary<Guid, Int64>();
      NextAuditTrailEntryNumbers = new Dictionary<Guid, int>();
      RawFilesToDelete = new List<RawFileIdentity>();
      // Filled only when the command sets ReturnUpToDateItems; otherwise stays empty.
      UpToDateItems = new List<Guid>();
    }

    [ProtoMember(1)]
    public long CurrentTransactionNumber { get; set; }

    [ProtoMember(2)]
    public TimeSpan Duration { get; set; }

    /// <summary>
    /// Keyed by item ID, like the other dictionaries in this result.
    /// </summary>
    [ProtoMember(3)]
    public IDictionary<Guid, Int64> TransactionNumbers { get; private set; }

    /// <summary>
    /// Keyed by item ID, holding the next audit trail entry number.
    /// </summary>
    [ProtoMember(4)]
    public IDictionary<Guid, int> NextAuditTrailEntryNumbers { get; private set; }

    [ProtoMember(5)]
    public IList<RawFileIdentity> RawFilesToDelete { get; private set; }

    /// <summary>
    /// The gets or set the list of the up to date items (synchronized version is the same as version on the server) 
    /// </summary>
    [ProtoMember(6)]
    public IList<Guid> UpToDateItems { get; private set; }
  }
}
