/*
 * Keeps an ordered list of audit messages, together with a start time and the highest severity
 * derived from them. Inside a transaction the message content can be moved into a raw data file
 * through the connection adapter. Messages load lazily under the Messages data category, and
 * AddMessage appends and updates the derived fields. Copy constructors clone the source data and
 * attach to the new parent. They then move messages to file when they can, and dispose source data
 * that was loaded only for the copy. Commit and rollback reset the written file positions. Commit
 * also resets the message indexes. Messages are serialized as text only under a condition, and are
 * also serialized in binary form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Transactions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Common.Serialization;
using AuditLevel=Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract]
    public class AuditTrail : DataItem<AuditTrailData>, IAuditTrail, ISerializableBinaryData, IRawDataItem
    {
        internal static readonly Version TypeVersionWithNoSpecialValues = SchemaVersions.VersionWithSstTable;
        internal static readonly Version TypeVersionWithIdAndTrigger = SchemaVersions.VersionWithUnversionedAdditionalItemData;
        internal static readonly Version TypeVersionWithPropertyType = SchemaVersions.Version72SR3Base;

        /// <summary>
        /// Same literal that the injection constructor passes as the name.
        /// </summary>
        public const string DefaultName = "Audit";
        /// <summary>
        /// Data category passed to LoadData by LoadMessages, and also the property name AddMessage
        /// raises for each new message.
        /// </summary>
        public const string MessagesDataCategory = "Messages";

        /// <summary>
        /// A trail owned by an injection is always named Audit. A null injection is rejected before
        /// any data is created.
        /// </summary>
        public AuditTrail(IInjection injection) : base("Audit")
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            CreateData();
            MoveToInternal(-1, injection, ParentChildRelationType.NoAdditionalInfo);
        }

        /// <summary>
        /// An empty or null name is rejected before data is created.
        /// </summary>
        public AuditTrail(string name) : base(name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new StringArgumentNullOrEmptyException("name");
            }
            CreateData();
        }

        /// <summary>
        /// The name is validated by the chained constructor before the trail is placed in the
        /// folder.
        /// </summary>
        public AuditTrail(string name, IFolder folder) : this(name)
        {
            MoveToInternal(-1, folder, ParentChildRelationType.NoAdditionalInfo);
        }

        public AuditTrail(AuditTrail auditTrail, string name, IParentItem parent)
            : base(auditTrail, name)
        {
            using (new PerformanceTimer("AuditTrail.Copy", auditTrail.ToString(), PerformanceLog))
            {
                using (new UpdateFlagCopyScope(this, auditTrail))
                {
                    // Read before cloning, because cloning may load the source's data and change
                    // this flag.
                    bool dataLoaded = auditTrail.DataLoaded;
                    CloneData(auditTrail);
                    // The trail gets its parent before MoveMessagesToFile runs. That method looks
                    // up the raw file data source and returns without moving anything when none is
                    // found.
                    MoveToInternal(-1, parent, ParentChildRelationType.NoAdditionalInfo);

                    // Messages go to a raw file only inside a transaction and only when the
                    // adapter supports the raw file service. Otherwise they stay in the cloned
                    // data.
                    if (Transaction != null && AdapterSupportsRawFileService)
                    {
                        MoveMessagesToFile();
                    }

                    if (!dataLoaded)
                    {
                        //in this case the messages will remain in the Data itemData.Messages and will be discarded immediately
                        //this happens when a document with audit trail was loaded just for copying
                        auditTrail.DisposeData();
                    }
                }
            }
        }

        internal AuditTrail(AuditTrail auditTrail, Guid id, string name,
                                IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(auditTrail, id, name, versionInfo)
        {
            using (new PerformanceTimer("AuditTrail.Copy", auditTrail.ToString(), PerformanceLog))
            {
                using (new UpdateFlagCopyScope(this, auditTrail))
                {
                    bool dataLoaded = auditTrail.DataLoaded;
                    try
                    {
                        // The source's flag is set for the whole copy, and the finally block
                        // clears it even if cloning or moving throws.
                        auditTrail.SkipIntegrityCheck = true;
                        CloneData(auditTrail);
                        MoveToInternal(-1, parent, ParentChildRelationType.NoAdditionalInfo);

                        //Audit trail for late bound instruments
                        if (Transaction != null && AdapterSupportsRawFileService)
                        {
                            MoveMessagesToFile();
                            //inherit the fileId
                            RawFileHash = auditTrail.RawFileHash;
                        }

                        if (!dataLoaded)
                        {
                            //in this case the messages will remain in the Data itemData.Messages and will be discarded immediately
                            //this happens when a document with audit trail was loaded just for copying
                            auditTrail.DisposeData();
                        }
                    }

                    finally
                    {
                        auditTrail.SkipIntegrityCheck = false;
                    }
                }
            }
        }

        internal AuditTrail(AuditTrail auditTrail, Guid id, string name, IParentItem parent,
                                        IDataItemVersionInfo versionInfo, string fileIdToAttach)
            : base(auditTrail, id, name, versionInfo)
        {
            using (new PerformanceTimer("AuditTrail.Copy", auditTrail.ToString(), PerformanceLog))
            {
                using (new UpdateFlagCopyScope(this, auditTrail))
                {
                    // Instead of moving messages, the new data is built around an existing raw
                    // file id. The raw file data source is resolved only after the parent is set.
                    CloneDataAttachToRawFile(auditTrail, fileIdToAttach);
                    MoveToInternal(-1, parent, ParentChildRelationType.NoAdditionalInfo);
                    RawFileDataSource = GetCurrentRawFileDataSource();
                }
            }
        }

        internal AuditTrail(AuditTrail auditTrail, long versionTransactionNumber, IParentItem parent)
            : base(auditTrail, versionTransactionNumber)
        {
            using (new PerformanceTimer("AuditTrail.Copy", auditTrail.ToString(), PerformanceLog))
            {
                // Same steps as the other copies, but without an update flag copy scope.
                bool dataLoaded = auditTrail.DataLoaded;
                CloneData(auditTrail);
                MoveToInternal(-1, parent, ParentChildRelationType.NoAdditionalInfo);

                if (Transaction != null && AdapterSupportsRawFileService)
                {
                    MoveMessagesToFile();
                }

                if (!dataLoaded)
                {
                    //in this case the messages will remain in the Data itemData.Messages and will be discarded immediately
                    //this happens when a document with audit trail was loaded just for copying
                    auditTrail.DisposeData();
                }
            }
        }

        internal AuditTrail(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name,
                                IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        { }

        /// <summary>
        /// Constructor for Deserialization 
        /// </summary>
        private AuditTrail()
            : base(String.Empty)
        {
            CreateData();
        }

        public AuditLevel HighestSeverity
        {
            get { return Data.HighestSeverity; }
        }

        public string Instrument
        {
            get { return Data.Instrument; }
            set
            {
                SetChanged();
                Data.Instrument = value;
                OnPropertyChanged("Instrument");
            }
        }

        public DateTimeOffset StartDateTime
        {
            get { return Data.StartDateTime; }
        }

        /// <summary>
        /// Messages are loaded on first access. A failed load calls RemoveMessages before the
        /// exception is rethrown.
        /// </summary>
        public AuditTrailMessageList Messages
        {
            get
            {
                if (Data.Messages == null)
                {
                    try
                    {
                        LoadMessages();
                    }
                    catch (Exception)
                    {
                        Data.RemoveMessages();
                        throw;
                    }
                }
                return Data.Messages;
            }
        }

        /// <summary>
        /// Macros are filled by the same message load, so reading them loads all messages too.
        /// </summary>
        public IDictionary<string, string> Macros
        {
            get
            {
                if (Data.Messages == null)
                {
                    try
                    {
                        LoadMessages();
                    }
                    catch (Exception)
                    {
                        Data.RemoveMessages();
                        throw;
                    }
                }
                return Data.Macros;
            }
        }
        /// <summary>
        /// Loads existing messages first, so the new one is appended after them. SetChanged runs
        /// before any change to the data.
        /// </summary>
        public void AddMessage(AuditTrailMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            if (Data.Messages == null)
            {
                LoadMessages();
            }
            SetChanged();
            Data.CheckMessageTypeVersion(message);
            Data.InnerMessageList.Add(message);
            bool firstIndexChanged = false;
            bool severityChanged = false;
            // A count of one means this was the first message. Its time, truncated to a whole
            // second with its offset kept, becomes the start time. For example, 10:15:30.750
            // becomes 10:15:30.
            if (Data.Messages.Count == 1)
            {
                // calculate start time as first messages time, but round down to the next previous whole second
                DateTimeOffset firstMessageTime = Data.Messages[0].Time;
                long orgTicks = firstMessageTime.Ticks;
                orgTicks -= orgTicks % TimeSpan.TicksPerSecond;
                Data.StartDateTime = new DateTimeOffset(orgTicks, firstMessageTime.Offset);
                firstIndexChanged = true;
            }

            // Severity only ever rises, so a lower-level message leaves HighestSeverity unchanged.
            if (message.Level > HighestSeverity)
            {
                Data.HighestSeverity = message.Level;
                severityChanged = true;
            }
            // Change events fire only after all fields are updated: Messages always, then
            // StartDateTime and HighestSeverity only when they changed.
            OnPropertyChanged(MessagesDataCategory);
            if (firstIndexChanged)
            {
                OnPropertyChanged("StartDateTime");
            }

            if (severityChanged)
            {
                OnPropertyChanged("HighestSeverity");
            }
        }

        public override string Extension
        {
            get { return "audit"; }
        }

        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild,
                                   CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            return new AuditTrail(this, name, parent);
        }

        /// <summary>
        /// A stored base version above the unversioned-additional-data threshold is returned as is.
        /// Otherwise additional item data that needs database serialization raises the version to
        /// that threshold. Failing both, the data's own stored version is used.
        /// </summary>
        public override Version CurrentTypeVersion
        {
            get
            {
                if (BaseData.StoredTypeVersion > DataItem.TypeVersionWithUnversionedAdditionalItemData)
                    return BaseData.StoredTypeVersion;

                if (Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired)
                {
                    return DataItem.TypeVersionWithUnversionedAdditionalItemData;
                }

                return Data.StoredTypeVersion;

            }
        }

        /// <summary>
        /// overridden because audit trails will not be recopied in existing versions even if their (hidden)
        /// data version is old.
        /// </summary>
        protected override Version GetCurrentTypeVersion(bool forSignatureHash)
        {
            if (forSignatureHash)
            {
                return MinimumTypeVersion; // audit trail hash is calculated without the non existing common hash
            }

            return base.GetCurrentTypeVersion(false); // audit trail instances must be tagged with new version when written
        }

        /// <summary>
        /// Loading all versioned data includes the messages, which aren't part of the base load.
        /// </summary>
        internal override void AssureAllVersionedDataLoaded()
        {
            base.AssureAllVersionedDataLoaded();
            if (Data.Messages == null)
            {
                LoadMessages();
            }
        }

        /// <summary>
        /// Every newly created data object, including the one made by the deserialization
        /// constructor, is initialized as new.
        /// </summary>
        protected override void CreateData()
        {
            base.CreateData();
            Data.InitializeNew();
        }

        /// <summary>
        /// When messages came from deserialization, all three indexes move to the end of the list.
        /// For example, 12 loaded messages set each index to 12, so only messages added later count
        /// as uncommitted or unwritten. Otherwise every index is set to -1.
        /// </summary>
        internal override void OnCommitted()
        {
            base.OnCommitted();
            if (DataLoaded)
            {
                if (Data.IsDeserialized && Data.Messages != null)
                {
                    Data.FirstUncommittedMessage = Data.Messages.Count;
                    Data.FirstUnwrittenMessage = Data.Messages.Count;
                    Data.FirstUnwrittenMessageReplication = Data.Messages.Count;
                }
                else
                {
                    Data.FirstUncommittedMessage = -1;
                    Data.FirstUnwrittenMessage = -1;
                    Data.FirstUnwrittenMessageReplication = -1;
                }
            }
        }

        protected override AuditTrailData NewData()
        {
            return new AuditTrailData(this);
        }

        /// <summary>
        /// Commit and rollback reset the file positions and clear the raw file data source in the
        /// same way.
        /// </summary>
        internal override void CommitStatus()
        {
            base.CommitStatus();
            if (DataLoaded)
            {
                Data.FirstWrittenFilePosition = -1;
                Data.LastWrittenFilePosition = -1;
                RawFileDataSource = null;
            }
        }

        internal override void RollbackStatus()
        {
            base.RollbackStatus();
            if (DataLoaded)
            {
                Data.FirstWrittenFilePosition = -1;
                Data.LastWrittenFilePosition = -1;
                RawFileDataSource = null;
            }
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new AuditTrail(this, id, name, parent, versionInfo);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo, string fileIdToAttach)
        {
            return new AuditTrail(this, id, name, parent, versionInfo, fileIdToAttach);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new AuditTrail(this, versionTransactionNumber, parent);
        }

        /// <summary>
        /// The hash combines the serialized data with a raw data hash written by the adapter. This
        /// requires a host at or above TypeVersionWithRawDataHash and a data source adapter;
        /// otherwise it throws.
        /// </summary>
        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);
            writer.WriteObject(Data);
            IDataSourceHost host = Host;
            if (host == null)
            {
                throw new InvalidOperationException();
            }
            var hostVersion = host.CurrentTypeVersion;
            if (hostVersion < DataSourceHost.TypeVersionWithRawDataHash)
            {
                throw new DataCompatibilityException();
            }

            IDataSourceAdapter adapter = ConnectionAdapter as IDataSourceAdapter;
            if (adapter == null)
            {
                throw new InvalidOperationException();
            }
            adapter.WriteRawDataHashToHashStream(this, writer);
        }

        /// <summary>
        /// A trail contributes a single key: its path under basePath, mapped to a list holding its
        /// one FileId.
        /// </summary>
        internal override IDictionary<CopiedItemPath, IList<string>> GetRawFileIds(CopiedItemPath basePath)
        {
            CopiedItemPath path = new CopiedItemPath(basePath, CopiedId, ParentRelation);
            Dictionary<CopiedItemPath, IList<string>> ids = new Dictionary<CopiedItemPath, IList<string>>() { { path, new List<string>() { FileId } } };
            return ids;
        }

        internal override HashSet<CopiedItemPath> GetRawDataItemKeys(CopiedItemPath basePath)
        {
            CopiedItemPath path = new CopiedItemPath(basePath, CopiedId, ParentRelation);
            HashSet<CopiedItemPath> keys = new HashSet<CopiedItemPath>() { path };
            return keys;
        }

        /// <summary>
        /// When the parent is a DataItem, entries are shown only if that parent's old parent is
        /// still valid, present and not deleted. Otherwise the base class decides.
        /// </summary>
        protected override bool ShowAuditTrailEntriesOnDelete()
        {
            DataItem oldParent = Parent as DataItem;
            if (oldParent != null)
            {
                IParentItem grandFather = oldParent.OldParent;
                return oldParent.OldParentIsValid && grandFather != null && !grandFather.Deleted;
            }
            return base.ShowAuditTrailEntriesOnDelete();
        }


        public IDataSource RawFileDataSource
        {
            get { return Data.RawFileDataSource; }
            set { Data.RawFileDataSource = value; }
        }

        public string FileId
        {
            get { return Data.FileId; }
            set { Data.FileId = value; }
        }

        public byte[] RawFileHash
        {
            get { return Data.RawFileHash; }
            set { Data.RawFileHash = value; }
        }

        /// <summary>
        /// a temp flag to skip content validation in coping process
        /// </summary>
        public bool SkipIntegrityCheck { get; set; }

        /// <summary>
        /// Without the SerializeRawData condition, only the base data is written and no messages
        /// are.
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            if (target.Conditions.GetDefinedValue("SerializeRawData") != null)
            {
                // Always serialize the whole Audit Trail content
                AssureAllDataLoaded();
                Data.WriteMessagesTo(target);
            }
        }

        /// <summary>
        /// Messages are always read, whether or not the writer included them.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            Data.ReadMessagesFrom(source);
        }

        /// <summary>
        /// Everything is loaded before writing, and the messages are removed from memory once
        /// written.
        /// </summary>
        public void WriteBinaryDataTo(BinaryWriter writer)
        {
            AssureAllDataLoaded();
            Data.WriteBinaryDataTo(writer);
            Data.RemoveMessages();
        }

        /// <summary>
        /// Binary-read messages move to a raw file whenever a transaction is active. Unlike in the
        /// copy constructors, adapter support isn't checked here.
        /// </summary>
        public void ReadBinaryDataFrom(BinaryReader reader)
        {
            Data.ReadBinaryDataFrom(reader);
            if (Transaction != null)
            {
                MoveMessagesToFile();
            }
        }

        /// <summary>
        /// Replicated items, whether original or remote, send their messages as temporary raw data
        /// tagged with the transaction id. For an original item, the redirected vault's data source
        /// receives them first. These messages stay in memory. Every other item gets a new raw data
        /// file: its id becomes FileId, the messages are inserted, and then they are dropped from
        /// memory.
        /// </summary>
        private void MoveMessagesToFile()
        {
            IDataSource dataSource = GetCurrentRawFileDataSource();
            if (dataSource == null)
            {
                //probably the behavior when an Audit Trail's parent hasn't been set yet.
                //I believe it must be set because the cache information is needed to redirect
                //Audit trail to the proper RawFilesX
                return;
            }

            using (new RawFileOperationScope())
            {
                RawFileDataSource = dataSource;
                DataItem item = dataSource as DataItem;
                DbConnectionAdapter adapter = item.ConnectionAdapter as DbConnectionAdapter;
                RedirectionType redirectionType = this.GetRedirectionType();
                if (redirectionType == RedirectionType.ReplicatedOriginalItem ||
                    redirectionType == RedirectionType.ReplicatedRemoteXVaultItem)
                {
                    CacheTransaction transaction = CacheTransaction;
                    // Replicated items need the sequence's redirect info, which supplies the
                    // redirected item id used for every send.
                    if (Sequence == null || Sequence.RedirectInfo == null)
                    {
                        throw new InvalidOperationException();
                    }
                    IRedirectInfo redirectInfo = Sequence.RedirectInfo;
                    var client = adapter.RawFileServerClient;
                    //Call SendAll to send messages to the original location and the redirected location
                    transaction.ContainsSentTempRawData = true;
                    if (redirectionType == RedirectionType.ReplicatedOriginalItem)
                    {
                        Uri dataVaultUrl = redirectInfo.RedirectUrl.GetDataVaultUrl();
                        DataSource redirectedDataSource = ItemCache.GetItem(dataVaultUrl) as DataSource;
                        DbConnectionAdapter dbConnectionAdapter = redirectedDataSource.DataSourceAdapter as DbConnectionAdapter;
                        var redirectedClient = dbConnectionAdapter.RawFileServerClient;
                        dbConnectionAdapter.InsertTempRawData(redirectedClient, redirectedDataSource.Name, true, this, redirectInfo.RedirectedItemId, transaction.Id);
                    }
                    adapter.InsertTempRawData(client, DataSource.Name, false, this, redirectInfo.RedirectedItemId, transaction.Id);
                }
                else
                {
                    FileId = adapter.CreateRawDataFile(this);
                    adapter.InsertRawData(this, FileId);
                    Data.RemoveMessages();
                }
            }
        }

        internal void LoadMessages()
        {
            LoadData(MessagesDataCategory);
        }

        /// <summary>
        /// Builds this trail's data from the source's data around an existing file id.
        /// MayBeOutdated and MayBeDeleted are cleared before InitDataAfterLoadOrCreate runs.
        /// </summary>
        private void CloneDataAttachToRawFile(IDataItem item, string fileId)
        {
            DataItem source = item as DataItem;
            AuditTrailData orginalData = source.BaseData as AuditTrailData;
            Data = new AuditTrailData(orginalData, this, fileId);
            MayBeOutdated = false;
            MayBeDeleted = false;
            InitDataAfterLoadOrCreate();
        }
    }
}
