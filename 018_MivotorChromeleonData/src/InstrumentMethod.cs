using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using ClientInstrumentUri = Mivotor.Chromeleon.Instruments.Client.InstrumentUri;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Reflects an instrument method
    /// </summary>
    /// <criterion id="dataitems-004" name="Notification of changes" />
    [CmDataContract]
    public class InstrumentMethod : DataItem<InstrumentMethodData>, IInstrumentMethod, ICmFormattedSerializable
    {
        /// <summary>
        /// The data category holding the method's XML data.
        /// </summary>
        public const string XmlDataCategory = "XmlData";

        /// <summary>
        /// The URI scheme of instruments.
        /// </summary>
        public const string UriSchemeInstrument = "cm-instrument";

        #region Init
        /// <summary>
        /// Constructor called by the Spawn static method and deserializer
        /// </summary>
        /// <param name="name"></param>
        /// <param name="title"></param>
        /// <param name="instrument"></param>
        /// <param name="server"></param>
        /// <param name="xmlData"></param>
        /// <param name="parent"></param>
        internal InstrumentMethod(string name, string title, string instrument, string server, string xmlData, IParentItem parent)
            : this(name, title, instrument, server, xmlData)
        {
            // The -1 index passed to MoveToInternal is the same value every constructor here uses
            // when placing a new item under its parent.
            MoveToInternal(-1, parent, ParentChildRelationType.Normal);
        }

        internal InstrumentMethod(string name, string title, string instrument, string server, string xmlData)
            : base(name)
        {
            // The handler is created before the null checks, so it is attached even when a later
            // check throws; its instance is not kept here, so it must register itself with this
            // item.
            new InstrumentMethodCustomVariableHandler(this);

            if (title == null)
            {
                throw new ArgumentNullException("title");
            }
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (xmlData == null)
            {
                throw new ArgumentNullException("xmlData");
            }

            // CreateData must run before any Data member is set, because Data is only valid once
            // the data object exists.
            CreateData();

            Data.Title = title;
            Data.Instrument = instrument;
            Data.Server = server;
            // Only the compressed XML is stored; the method object stays null until
            // EnforceMethodLoad deserializes it from BlobData.
            Data.BlobData = XmlCompressor.Compress(xmlData);
        }

        /// <summary>
        /// Constructor called by the Spawn static method and deserializer
        /// </summary>
        /// <param name="name"></param>
        /// <param name="title"></param>
        /// <param name="instrument"></param>
        /// <param name="server"></param>
        /// <param name="method"></param>
        public InstrumentMethod(string name, string title, string instrument, string server, IMethod method)
            : base(name)
        {
            new InstrumentMethodCustomVariableHandler(this);

            if (title == null)
            {
                throw new ArgumentNullException("title");
            }
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            // CreateData must run before the Data fields are assigned below.
            CreateData();

            Data.Title = title;
            Data.Server = server;
            Data.Instrument = instrument;
            // BlobData is left null here; AssureBlobDataExists serializes the method into it when
            // it is first needed.
            Data.Method = method;
            // Subscribing to the method lets later edits inside it mark this item as changed.
            AttachMethod(method);
        }

        /// <summary>
        /// Constructor called by the Spawn Uri with Method and deserializer time
        /// </summary>
        /// <param name="name"></param>
        /// <param name="title"></param>
        /// <param name="instrumentUri"></param>
        /// <param name="method"></param>
        public InstrumentMethod(string name, string title, Uri instrumentUri, IMethod method)
            : base(name)
        {
            new InstrumentMethodCustomVariableHandler(this);

            if (title == null)
            {
                throw new ArgumentNullException("title");
            }
            if (instrumentUri == null)
            {
                throw new ArgumentNullException("instrumentUri");
            }
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            CreateData();

            Data.Title = title;
            // Going through the property splits the URI into Server and Instrument, and it raises
            // change notifications for both of them.
            InstrumentUri = instrumentUri;
            Data.Method = method;
            AttachMethod(method);
        }

        /// <summary>
        /// Constructor called by CopyItem et al
        /// </summary>
        /// <param name="instrumentMethod"></param>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        public InstrumentMethod(IInstrumentMethod instrumentMethod, string name, IParentItem parent)
            : base(instrumentMethod, name)
        {
            // The copy scope wraps the whole copy so that copying data and moving the item are
            // handled as one copy rather than as separate user edits.
            using (new UpdateFlagCopyScope(this, instrumentMethod))
            {
                new InstrumentMethodCustomVariableHandler(this);

                using (new PerformanceTimer("InstrumentMethod.Copy", instrumentMethod.ToString(), PerformanceLog))
                {
                    // The data is cloned before the item is placed under its parent, so the item
                    // is already complete when it is attached.
                    CloneData(instrumentMethod);
                    MoveToInternal(-1, parent, ParentChildRelationType.Normal);
                }
            }
        }

        /// <summary>
        /// Constructor called by CopyVersion et al. with a new id
        /// </summary>
        /// <param name="instrumentMethod"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="versionInfo"></param>
        internal InstrumentMethod(IInstrumentMethod instrumentMethod, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(instrumentMethod, id, name, versionInfo)
        {
            using (new UpdateFlagCopyScope(this, instrumentMethod))
            {
                new InstrumentMethodCustomVariableHandler(this);

                using (new PerformanceTimer("InstrumentMethod.Copy", instrumentMethod.ToString(), PerformanceLog))
                {
                    CloneData(instrumentMethod);
                    MoveToInternal(-1, parent, ParentChildRelationType.Normal);
                }
            }
        }

        /// <summary>
        /// Constructor called by CopyVersion et al. for copied qualification report versions
        /// </summary>
        /// <param name="instrumentMethod"></param>
        /// <param name="versionTransactionNumber"></param>
        /// <param name="parent"></param>
        internal InstrumentMethod(IInstrumentMethod instrumentMethod, Int64 versionTransactionNumber, IParentItem parent)
            : base(instrumentMethod, versionTransactionNumber)
        {
            // Unlike the other copy constructors, this one uses no UpdateFlagCopyScope, so the
            // clone and the move are not wrapped in one.
            new InstrumentMethodCustomVariableHandler(this);
            using (new PerformanceTimer("InstrumentMethod.Copy", instrumentMethod.ToString(), PerformanceLog))
            {
                CloneData(instrumentMethod);
                MoveToInternal(-1, parent, ParentChildRelationType.Normal);
            }
        }

        /// <summary>
        /// Constructor called by the item cache when creating instances from database data
        /// </summary>
        /// <param name="cache">The cache that is holding this instance</param>
        /// <param name="id"></param>
        /// <param name="copiedId"></param>
        /// <param name="versionTransactionNumber"></param>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="relativeId"></param>
        /// <param name="relationType"></param>
        /// <chromeleon-internal />
        internal InstrumentMethod(ItemCache cache, Guid id, Guid copiedId, Int64 versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
            // Only the handler is set up here; data is loaded lazily from the database through the
            // cache.
            new InstrumentMethodCustomVariableHandler(this);
        }

        /// <summary>
        /// An all-empty instance; CreateData runs and an empty string is compressed into BlobData.
        /// </summary>
        private InstrumentMethod()
            : this(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
        {

        }
        #endregion

        /// <summary>
        /// The instrument method's associated file extension.
        /// </summary>
        public override string Extension
        {
            get { return "instmeth"; }
        }

        /// <summary>
        /// Always returns true because the URL line of an instrument method contains
        /// the server name.
        /// </summary>
        public override bool TypeHasUrlLimit
        {
            // An instrument method's URL contains the server name, so the item is always subject
            // to the URL length limit.
            get { return true; }
        }

        /// <summary>
        /// Gets the type's current version - the version that must be persisted when the item is committed
        /// </summary>
        public override Version CurrentTypeVersion
        {
            get { return GetCurrentTypeVersion(false); }
        }

        /// <summary>
        /// Gets the type version that is to be used.
        /// </summary>
        protected override Version GetCurrentTypeVersion(bool forSignatureHash)
        {
            // If we know the type version after committing (from when the file was loaded
            // or created, or the version was set by a derived class) use that version to preserve 
            // backwards compatibility.
            if (BaseData.StoredTypeVersion > TypeVersionWithUnversionedAdditionalItemData)
            {
                return BaseData.StoredTypeVersion;
            }

            // If we calculate the type version for generating the signature hash and
            // the stored type version is not set use current version. This respects the
            // setting of the StoredTypeVersion just in generating the hash. This is necessary
            // to avoid breaking old signatures where the stored data wouldn't otherwise change
            // under the new type version.
            if (forSignatureHash)
            {
                // When the version is computed for a signature hash, the stored version is
                // returned even if it is unset. This keeps the hash of already signed items
                // stable.
                return BaseData.StoredTypeVersion;
            }

            // Use unversioned type if additional item data exists (type version for unversioned additional item data applies)
            if (this.Data.AdditionalItemData != null && this.Data.AdditionalItemData.IsSerializationToDatabaseRequired)
            {
                return TypeVersionWithUnversionedAdditionalItemData;
            }

            // Use unversioned type it there is a signature (type version for unversioned signatures applies)
            ISequence sequence = GetCurrentSequence() ?? OldSequence;
            // A signed sequence keeps the stored type version, so the signature stays valid.
            if (sequence != null && sequence.ElectronicSignature.Status != SignatureStatus.None)
            {
                return BaseData.StoredTypeVersion;
            }

            // The type version is based on the version of the raw file data source or
            // the version of the raw file data source used when the scan was last committed.
            // For Cm 7.1 and later use compressed column type version.
            // For Cm versions before that use the oldest type version.
            IDataSource source = GetCurrentRawFileDataSource() ?? OldDataSource;
            if (source == null)
            {
                return BaseData.StoredTypeVersion;
            }

            System.Version sourceVersion = source.PresentSchemaVersion;

            // A source whose schema is at or above the compressed-column version is capped at that
            // version; any older source falls back to MinimumTypeVersion.
            if (sourceVersion >= SchemaVersions.VersionWithCompressedColumns)
            {
                return SchemaVersions.VersionWithCompressedColumns;
            }
            return MinimumTypeVersion;
        }

        /// <summary>
        /// Gets/sets the title. This is equivalent to the comment property
        /// </summary>
        public string Title
        {
            get
            {
                // If only prefetched data is loaded, the title comes from the prefetched Comment
                // field, which is why Title and comment are the same value.
                EnsureDataOrPreFetchedDataLoaded();
                if (DataLoaded)
                {
                    return Data.Title;
                }

                return PreFetchedData.Comment;
            }
            set
            {
                // SetChanged runs before the write, so the item is marked changed before the new
                // value can be seen.
                this.SetChanged();
                Data.Title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets/sets the Instrument 
        /// </summary>
        public string Instrument
        {
            get
            {
                EnsureDataOrPreFetchedDataLoaded();
                if (DataLoaded)
                {
                    return Data.Instrument;
                }

                return InstrumentPreFetchedData.Instrument;
            }
            set
            {
                this.SetChanged();
                Data.Instrument = value;
                OnPropertyChanged("Instrument");
                // InstrumentUri is computed from Instrument and Server, so its listeners must be
                // notified too.
                OnPropertyChanged("InstrumentUri");
            }
        }

        /// <summary>
        /// Gets/sets the Server. 
        /// </summary>
        public string Server
        {
            get
            {
                EnsureDataOrPreFetchedDataLoaded();
                if (DataLoaded)
                {
                    return Data.Server;
                }

                return InstrumentPreFetchedData.Server;
            }
            set
            {
                this.SetChanged();
                Data.Server = value;
                OnPropertyChanged("Server");
                OnPropertyChanged("InstrumentUri");
            }
        }

        /// <summary>
        /// Represents the Server and Instrument as Uri. 
        /// </summary>
        [ForwardNestedChangedEventsAttribute(false)]
        public Uri InstrumentUri
        {
            get
            {
                // The URI is null if either part is empty; for a Cm 6 method, whose Server is
                // empty, it is always null.
                if (string.IsNullOrEmpty(Server))
                {
                    return null;
                }

                if (string.IsNullOrEmpty(Instrument))
                {
                    return null;
                }

                return ClientInstrumentUri.ApplicationUriFromNames(Server, Instrument);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The server and instrument are set one after the other, so each raises its own
                // change events and the URI is notified twice.
                Names parsedUri = ClientInstrumentUri.NamesFromApplicationUri(value);
                Server = parsedUri.Server;
                Instrument = parsedUri.Instrument;
            }
        }

        internal string XmlData
        {
            get
            {
                // A modified method is reserialized first, so the XML returned matches the current
                // method object.
                AssureBlobDataExists();
                return XmlCompressor.Uncompress(Data.BlobData);
            }
        }

        /// <summary>
        /// Gets/sets the instrument method
        /// </summary>
        public IMethod Method
        {
            get
            {
                // Reading Method can deserialize the blob, which attaches the handler and raises a
                // Method change notification.
                EnforceMethodLoad();
                return Data.Method;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Setting the same instance does nothing, which avoids attaching the handler twice
                // and marking the item changed for no reason.
                if (Data.Method != value)
                {
                    if (Data.Method != null)
                    {
                        // The old method is detached so that its later edits no longer mark this
                        // item as changed.
                        DetachMethod(Data.Method);
                    }

                    Data.Method = value;
                    AttachMethod(value);
                    OnPropertyChanged("Method");
                    SetChanged();
                }
            }
        }

        /// <summary>
        /// Determines whether the instrument method is from Cm 6.  
        /// </summary>
        public bool IsCm6Method
        {
            // Cm 6 instrument methods always have a server that is empty and an instrument that is
            // not, while post 7.0 methods can have a server that is either an empty string or not
            // empty, but they will never have an empty instrument.
            get { return IsInconvertibleCm6Method || (string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(Instrument)); }
        }

        /// <summary>
        /// Determines whether the instrument method is an inconvertible from Cm 6 method. 
        /// For any other kind of instrument methods this returns false.
        /// </summary>
        public bool IsInconvertibleCm6Method
        {
            get
            {
                // A method that is already loaded is treated as convertible.
                if (Data.Method != null)
                {
                    return false;
                }
                AssureBlobDataExists();
                // A method counts as inconvertible when its stored XML decompresses to an empty
                // string.
                return XmlCompressor.IsStringEmpty(Data.BlobData);
            }
        }

        /// <summary>
        /// Ensures the method object is loaded and the Method property returns a valid for editing or
        /// to be run.
        /// </summary>
        public void EnforceMethodLoad()
        {
            if (Data.Method == null)
            {
                AssureBlobDataExists();
                // AssureBlobDataExists runs first, because deserializing needs BlobData to be
                // loaded or serialized.
                Data.DeserializeMethod();
                AttachMethod(Data.Method);
                OnPropertyChanged("Method");
            }
        }

        /// <summary>
        /// Determines whether the method object is loaded. If this is true the Method
        /// property can be accessed without any extra overhead.
        /// </summary>
        public bool IsMethodLoaded
        {
            get { return DataLoaded && Data.Method != null; }
        }

        // This should only be called by someone who already has the item checked out.
        private void AssureBlobDataExists()
        {
            // Our  data exists (we did load our blob data, possibly from file storage, into memory)
            // or, we are a transient data object - this thing has not yet been commited.
            if (Data.BlobData == null)
            {
                // if method is null, then we need to load it ourselves
                if (Data.Method == null)
                {
                    // An inserted item that is not yet committed has no database data to load, so
                    // BlobData can stay null.
                    if (!Inserted)
                    {
                        LoadData(XmlDataCategory);
                    }
                    // it is possible that we are getting the method / blob data of a newly inserted, but uncommitted item, that
                    // was copied from another database connection in a state where data based information is unavailable
                    // we ignore empty data and just create empty entries.
                }
                else
                {
                    Data.SerializeMethod();
                }
            }
            else
            {
                // Existing BlobData is reused unless the loaded method has been modified since it
                // was last serialized.
                if (Data.Method != null && Data.Method.Modified)
                {
                    Data.SerializeMethod();
                }
            }
        }

        internal override void OnCommitted()
        {
            base.OnCommitted();
            // The Modified flag is cleared only after a commit, so the next AssureBlobDataExists
            // does not reserialize the method needlessly.
            if (DataLoaded && Data.Method != null)
            {
                Data.Method.Modified = false;
            }
        }

        /// <summary>
        /// Makes sure the item's data is loaded so that it can
        /// be saved to another data base.
        /// Also make sure the method is serialized into BlobData
        /// </summary>
        internal override void AssureAllVersionedDataLoaded()
        {
            base.AssureAllVersionedDataLoaded();
            // The blob is serialized as well, because a method held only as an object would
            // otherwise not be carried into the other database.
            AssureBlobDataExists();
        }

        #region Copy Support
        /// <summary>
        /// Allows the base class to create a concrete data object.
        /// </summary>
        protected override InstrumentMethodData NewData()
        {
            return new InstrumentMethodData(this);
        }

        /// <summary>
        /// Copies this object without copying any versions.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <param name="copyChild"></param>
        /// <param name="progressCallback"></param>
        /// <param name="copyAborted"></param>
        /// <returns></returns>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name,
            Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback,
            CopyAborted copyAborted)
        {
            return new InstrumentMethod(this, name, parent);
        }

        /// <summary>
        /// Copies the instrument method object, assigning a new id.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <param name="versionInfo"></param>
        /// <returns></returns>
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new InstrumentMethod(this, id, name, parent, versionInfo);
        }

        /// <summary>
        /// Copies the InstrumentMethod object, retaining the original id. This creates a new qualification report version.
        /// </summary>
        /// <param name="versionTransactionNumber"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        protected override IDataItem CopyVersion(Int64 versionTransactionNumber, IParentItem parent)
        {
            return new InstrumentMethod(this, versionTransactionNumber, parent);
        } 
        #endregion

        #region PreFetchedData

        internal InstrumentPreFetchedData InstrumentPreFetchedData
        {
            get
            {
                // This is null if PreFetchedData is of another type; the Instrument and Server
                // getters would then throw.
                return PreFetchedData as InstrumentPreFetchedData;
            }
            set
            {
                PreFetchedData = value;
            }
        }

        /// <summary>
        /// Creates a new ItemPreFetchedData object of the correct type derived from ItemPreFetchedData.
        /// </summary>
        protected override void CreatePreFetchedData()
        {
            InstrumentPreFetchedData = new InstrumentPreFetchedData();
        }

        #endregion

        #region Helpers
        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);

            writer.WriteString(Title);
            writer.WriteString(Instrument);
            writer.WriteString(Server);
            // The method itself is hashed through its serialized XML, so any edit to the method
            // changes the signature hash.
            writer.WriteString(XmlData);
            // Method is included in the XmlData
        }

        protected override bool TypeCanBeCopiedFromProcChild
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region Method Attaching
        private void AttachMethod(IMethod method)
        {
            method.PropertyChanged += Method_PropertyChanged;
        }

        private void DetachMethod(IMethod method)
        {
            method.PropertyChanged -= Method_PropertyChanged;
        }

        private void Method_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the modified-events notification is relevant; other property changes of the
            // method are ignored.
            if (e.PropertyName == SyntaxNodeProperty.ModifiedEvents.ToString())
            {
                // Will bubble up to item and be sent out as IDataItem.Changed and PropertyChanged properly
                if (Data.Method != null && Data.Method.Modified)
                {
                    SetChanged();
                }
            }
        }
        #endregion

        #region ICmFormattedSerializable Members

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            WriteOverviewTo(target);
            // Reading Method here may deserialize it as a side effect.
            MethodFactory.SerializeFormatted(this.Method, target);
        }

        public void WriteOverviewTo(ICmFormattedSerializationTarget target)
        {
            // The second argument is a fixed key that is not localized, so diff columns match
            // across languages.
            ICmFormattedSerializationTarget method = target.AddSubObject(InstrumentMethodResources.DiffViewerOverviewDisplayName, "Overview"); // Don't localize column names
            method.WriteProperty(InstrumentMethodResources.DiffViewerCommentDisplayName, Data.Title);

            method.WriteProperty(InstrumentMethodResources.DiffViewerServerDisplayName, Data.Server);
            method.WriteProperty(InstrumentMethodResources.DiffViewerInstrumentDisplayName, Data.Instrument);
            method.WriteProperty(InstrumentMethodResources.DiffViewerDescriptionDisplayName, this.Method.Comment, SyntaxNodeProperty.Comment.ToString());
        }
        #endregion

    }
}
