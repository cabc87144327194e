using System;
using System.Collections.Generic;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data;


namespace Mivotor.Chromeleon.Data
{
/// <summary>
/// Common base for all item data classes.
/// </summary>
/// <summary xml:lang="de">
/// Gemeinsame Basisklasse aller Datenklassen für Elemente.
/// </summary>
/// <summary xml:lang="ja">
/// アイテム データ クラスの共通基本クラス。
/// </summary>
/// <remarks>
/// The list of fields which are serialized to XML for this class are:
/// <list type="number">
///     <item><c>StoredCircuitVersion</c></item>
///     <item><c>CreationLogEntry.SessionId</c>, <c>ID</c>, <c>OwnerId</c>, <c>WhenStamp</c></item>
///     <item><c>LastUpdateLogEntry.SessionId</c>, <c>ID</c>, <c>OwnerId</c>, <c>WhenStamp</c></item>
/// </list>
/// </remarks>
/// <remarks xml:lang="de">
/// Die Liste der Felder, die in XML für diese Klasse serialisiert werden, sind:
/// <list type="number">
///     <item><c>StoredCircuitVersion</c></item>
///     <item><c>CreationLogEntry.SessionId</c>, <c>ID</c>, <c>OwnerId</c>, <c>WhenStamp</c></item>
///     <item><c>LastUpdateLogEntry.SessionId</c>, <c>ID</c>, <c>OwnerId</c>, <c>WhenStamp</c></item>
/// </list>
/// </remarks>
/// <remarks xml:lang="ja">
/// このクラスに関して XML にシリアライズされるフィールドのリストは下記の通りです。
/// <list type="number">
///     <item><c>StoredCircuitVersion</c></item>
///     <item><c>CreationLogEntry.SessionId</c>, <c>ID</c>, <c>OwnerId</c>, <c>WhenStamp</c></item>
///     <item><c>LastUpdateLogEntry.SessionId</c>, <c>ID</c>, <c>OwnerId</c>, <c>WhenStamp</c></item>
/// </list>
/// </remarks>
[CmDataContract()]
public abstract class ItemData : IDisposable, ICmSerializable
{
    /// <summary>
    /// The same key is used for writing in WriteTo and for reading in ReadFrom, so the two must
    /// stay equal.
    /// </summary>
    public const string AdditionalItemDataId = "AdditionalItemData";

    #region Fields

    private ITransactionLogEntry m_CreationLogEntry = null;
    private ITransactionLogEntry m_LastUpdateLogEntry = null;
    private DataItem m_Item = null;
    private string m_DisplaySettings = String.Empty;
    /// <summary>
    /// Display settings start empty and marked as default until something changes them.
    /// </summary>
    private bool m_DisplaySettingsAreDefault = true;
    private Version m_StoredTypeVersion = null;
    private byte[] m_DataHash = null;
    private byte[] m_VersionHash = null;
    private byte[] m_ItemHash = null;
    private Cm6History m_Cm6History;

    // Desc: The m_ExtensibleData field has custom serialization in order to load future extensions
    //       of data written by old versions of the software lacking the particular extension
    //       compiled in
    [CmDataMemberAttribute(MemberName = "ExtensibleData", SerializeUnknownTypeAs = typeof(ExtensibleItemData))]
    private ExtensibleItemData m_ExtensibleData = null;

    private readonly Common.SoftReference<byte[]> m_CacheData;

    private bool m_Disposed = false;

    private AdditionalItemData m_AdditionalItemData = new AdditionalItemData();
    #endregion

    #region Construction

    /// <summary>
    /// Constructor for the ItemData class.
    /// </summary>
    /// <param name="item">The item for this instance.</param>
    internal ItemData(DataItem item)
    {
        if (item == null)
        {
            throw new ArgumentNullException("item");
        }

        this.m_Item           = item;
        // A new item starts at its minimum type version. WriteTo calls ToString on this value, so
        // it must not be null when writing.
        this.m_StoredTypeVersion = item.MinimumTypeVersion;
        // The cache starts empty but the reference object always exists. Both constructors assign
        // it, and it is readonly, so CacheData is never null.
        this.m_CacheData = new Common.SoftReference<byte[]>(null);
    }

    /// <summary>
    /// Constructor for the ItemData class.
    /// </summary>
    /// <param name="data">The ItemData to copy as a basis for this instance.</param>
    /// <param name="item">The item for this instance.</param>
    internal ItemData(ItemData data, DataItem item)
    {
        // log will be cloned because measurement times will be filled in later
        if (data.m_CreationLogEntry != null)
        {
            // The clone must be a TransactionLogEntry, or the cast throws InvalidCastException.
            this.m_CreationLogEntry = (TransactionLogEntry)data.m_CreationLogEntry.Clone();
        }

        if (data.m_LastUpdateLogEntry != null)
        {
            this.m_LastUpdateLogEntry = (TransactionLogEntry)data.m_LastUpdateLogEntry.Clone();
        }

        // The transaction number is copied as a value, so the two copies can then change
        // independently.
        this.LastTransactionNumber = data.LastTransactionNumber;

        if (item == null)
        {
            throw new ArgumentNullException("item");
        }

        this.m_Item           = item;
        this.m_DisplaySettings = data.m_DisplaySettings;
        this.m_DisplaySettingsAreDefault = data.m_DisplaySettingsAreDefault;
        // Version is immutable, so sharing the reference between the copies is enough.
        this.m_StoredTypeVersion = data.m_StoredTypeVersion;

        // Each hash array is cloned, so editing one copy's bytes leaves the other unchanged. A
        // null hash stays null.
        if (data.m_DataHash != null)
        {
            this.m_DataHash = (byte[])data.m_DataHash.Clone();
        }

        if (data.m_VersionHash != null)
        {
            this.m_VersionHash = (byte[])data.m_VersionHash.Clone();
        }

        if (data.m_ItemHash != null)
        {
            this.m_ItemHash = (byte[])data.m_ItemHash.Clone();
        }
        if (data.m_ExtensibleData != null)
        {
            this.m_ExtensibleData = (ExtensibleItemData)data.m_ExtensibleData.Clone();
        }
        // If the source holds null, this copy keeps the empty AdditionalItemData from the field
        // initializer, so the copy never ends up with null here.
        if (data.m_AdditionalItemData != null)
        {
            this.m_AdditionalItemData = new AdditionalItemData(data.m_AdditionalItemData);
        }

        var target = data.m_CacheData.Target;
        // Target is read once into a local, so the null check and the Clone act on the same array.
        // The bytes are cloned so the copy never shares a cache buffer with the source.
        this.m_CacheData = new Common.SoftReference<byte[]>(target != null ? (byte[])target.Clone() : null);
    }

    /// <summary>
    /// Creates a copy of this instance for the given item.
    /// </summary>
    /// <param name="newItem">The item for the copy.</param>
    internal abstract ItemData Copy(DataItem newItem);

    #endregion Construction

    #region Public/Internal Properties

    /// <summary>
    /// Gets or sets the creation log entry for the item.
    /// </summary>
    /// <value>
    /// An <c>ITransactionLogEntry</c> instance.
    /// </value>
    internal ITransactionLogEntry CreationLogEntry
    {
        get
        {
            return this.m_CreationLogEntry;
        }

        set
        {
            this.m_CreationLogEntry = value;
        }
    }

    /// <summary>
    /// Gets or sets the update log entry for the item.
    /// </summary>
    /// <value>
    /// An <c>ITransactionLogEntry</c> instance.
    /// </value>
    internal ITransactionLogEntry LastUpdateLogEntry
    {
        get
        {
            return this.m_LastUpdateLogEntry;
        }

        set
        {
            this.m_LastUpdateLogEntry = value;
        }
    }

    /// <summary>
    /// Gets or sets the transaction number when the item was last inserted/updated.
    /// </summary>
    /// <value>
    /// The number of the last transaction.
    /// </value>
    internal long LastTransactionNumber { get; set; }

    /// <summary>
    /// Gets or sets the display settings of the item.
    /// </summary>
    internal string DisplaySettings
    {
        get
        {
            return this.m_DisplaySettings;
        }

        set
        {
            this.m_DisplaySettings = value;
        }
    }

    /// <summary>
    /// Determines if the settings are default or have been touched.
    /// </summary>
    internal bool DisplaySettingsAreDefault
    {
        get
        {
            return this.m_DisplaySettingsAreDefault;
        }

        set
        {
            this.m_DisplaySettingsAreDefault = value;
        }
    }

    /// <summary>
    /// Gets or sets the stored type version of the item.
    /// </summary>
    /// <value>
    /// A <c>Version</c> that represents the version of the type saved for this item.
    /// This may differ from the current version of the type.
    /// </value>
    internal virtual Version StoredTypeVersion
    {
        get
        {
            return this.m_StoredTypeVersion;
        }

        set
        {
            this.m_StoredTypeVersion = value;
        }
    }

    internal NestedEventForwarderCollection EventForwarders
    {
        get
        {
            return this.m_EventForwarders;
        }
    }

    /// <summary>
    /// Each instance creates its own collection. The copy constructor does not copy it, so a copy
    /// starts with no forwarders.
    /// </summary>
    private readonly NestedEventForwarderCollection m_EventForwarders = new NestedEventForwarderCollection();

    internal void OnNestedPropertyChanged(string changedProperty, object innerObject, EventArgs innerArgs)
    {
        // Item is never null after construction, because both constructors and the setter reject
        // null.
        this.Item.OnNestedPropertyChanged(changedProperty, innerObject, innerArgs);
    }

    /// <summary>
    /// Gets and sets the DataItem associated with this ItemData instance
    /// </summary>
    internal DataItem Item
    {
        get
        {
            return this.m_Item;
        }

        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.m_Item = value;
        }
    }

    /// <summary>
    /// Gets or sets a hash for the item.
    /// </summary>
    internal byte[] DataHash
    {
        get
        {
            return this.m_DataHash;
        }

        set
        {
            this.m_DataHash = value;
        }
    }

    /// <summary>
    /// Gets or sets a hash for the item.
    /// </summary>
    internal byte[] VersionHash
    {
        get
        {
            return this.m_VersionHash;
        }

        set
        {
            this.m_VersionHash = value;
        }
    }

    /// <summary>
    /// Gets or sets a hash for the item.
    /// </summary>
    internal byte[] ItemHash
    {
        get
        {
            return this.m_ItemHash;
        }

        set
        {
            this.m_ItemHash = value;
        }
    }

    /// <summary>
    /// Gets or sets the extensible data of the item.
    /// </summary>
    internal ExtensibleItemData ExtensibleData
    {
        get
        {
            return this.m_ExtensibleData;
        }

        set
        {
            this.m_ExtensibleData = value;
        }
    }

    /// <summary>
    /// Gets or sets extra data of the item.
    /// </summary>
    internal AdditionalItemData AdditionalItemData
    {
        get
        {
            return this.m_AdditionalItemData;
        }

        set
        {
            this.m_AdditionalItemData = value;
        }
    }

    internal Common.SoftReference<byte[]> CacheData
    {
        get
        {
            return m_CacheData;
        }
    }

    internal void AssureCm6HistoryLoaded()
    {
        // The history is built on first use from the item and the AdditionalItemData present at
        // that moment. It is never rebuilt here, so a later setter call or ReadFrom that replaces
        // AdditionalItemData does not reach an already built history.
        if (m_Cm6History == null)
            m_Cm6History = new Cm6History(m_Item, m_AdditionalItemData);
    }

    public IEnumerable<ICm6HistoryEntry> Cm6History
    {
        get
        {
            AssureCm6HistoryLoaded();
            // Every read of this property loads the history if it has not been loaded yet.
            return m_Cm6History.HistoryEntries;
        }
    }

    #endregion

    #region Methods/Functions

    /// <summary>
    /// The copy constructor does not carry this over, so a copy starts with null.
    /// </summary>
    internal IBaseNode OriginalData { get; set; }

    public void Dispose()
    {
        this.Dispose(true);
        // This tells the runtime not to run any finalizer for an object that has already been
        // disposed.
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // A second Dispose call does nothing.
        if (!this.m_Disposed)
        {
            if (disposing)
            {
                // Disconnect any event forwarders connected to the nested properties
                foreach (var iEventForwarder in EventForwarders)
                    iEventForwarder.Dispose();
                // Emptying the collection stops it from holding forwarders that are already
                // disposed.
                EventForwarders.Clear();
            }
            m_Disposed = true;
        }
    }

    /// <summary>
    /// Get a Node containing all pertinent information for this instance.
    /// This may be sent to a ISerializationTarget for storing into corresponding media.
    /// </summary>
    /// <param name="target">
    /// The <c>ISerializationTarget</c> object that the data is written to.
    /// </param>
    public virtual void WriteTo(ICmSerializationTarget target)
    {
        // store the version of the type under which this item was stored
        target.WriteString("StoredTypeVersion", this.m_StoredTypeVersion.ToString());

        // The entry is written only when required. ReadFrom reads it as optional and keeps the
        // current object when the entry is absent.
        if (m_AdditionalItemData.IsSerializationToDatabaseRequired)
            target.WriteObject(AdditionalItemDataId, m_AdditionalItemData);
        // CreationLog and LastUpdateLog will be serialized by the DataItem.WriteTo()
        // method because there the item id is known which is required for logging
        // the item to the CommonDB
    }

    /// <summary>
    /// Sets information into this from a ISerializationSource.
    /// </summary>
    /// <param name="source">
    /// The <c>ISerializationSource</c> object that the data is read from.
    /// </param>
    public virtual void ReadFrom(ICmSerializationSource source)
    {
        string version;
        // The third argument marks the entry as optional, so a missing "StoredTypeVersion" returns
        // false instead of failing. Data written without a version then takes the item's own
        // MinimumTypeVersion rather than a fixed 1.0.
        var hasVersion = source.ReadString("StoredTypeVersion", out version, false);
        if (!hasVersion)
        {
            // Lazy approach: if no stored type version: This must be a data item
            // read from disk from Chromeleon 1.5, that was written with the version
            // of the circuit, that was in the lib at item creation time.
            // Version 1.0 did not store the version, so 1.0 is assumed.
            // However do not use our initial version 1.0. Use the item's 1.0
            // since it was the initial version the item was using as well!
            this.StoredTypeVersion = this.m_Item.MinimumTypeVersion;
        }
        else
        {
            this.StoredTypeVersion = new Version(version);
        }

        // Note: This is for the .cda of older Chromeleon versions (< 7.2.5) or results that were
        //       integrated using an older version. For Chromeleon results the DataDirectoryManager
        //       will cache the AdditionalItemData since it might be needed for the creation of the
        //       SDI data file (Personal Signing).
        source.ReadObject<AdditionalItemData>(AdditionalItemDataId, m_AdditionalItemData, false, out m_AdditionalItemData);

        // CreationLog and LastUpdateLog will be serialized by the DataItem.WriteTo()
        // method because there the item id is known which is required for logging
        // the item to the CommonDB
    }

    #endregion
}

}
