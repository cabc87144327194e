/*
 * Keeps a chromatography sequence as a lockable data item. Its scalar settings live in a
 * SequenceData object, and its layouts, procedures, injections, reports and other children live in
 * the child collection. Most setters follow one pattern: mark the item changed, write into Data,
 * then raise property-changed notifications; the instrument, server and title getters fall back to
 * pre-fetched header data when the full data is not loaded. Copy constructors clone the data,
 * attach the copy to its parent and then copy children in dependency order, so injections are
 * copied after the layouts and procedures they use. Overrides choose the schema type version,
 * force unversioned updates for pending signature changes, guard deletion, feed the integrity
 * hash, pick audit-trail texts and bulk load sibling sequences. A formatted export writes
 * properties, signature, custom fields, injections and table columns, and custom formulas are kept
 * in the extensible sequence data.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.Notifications;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Properties;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Chromeleon.Instruments.Client;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Implementation;
    using Mivotor.Common.Utilities;
    using DS = Mivotor.Chromeleon.Data;

    /// <summary>
    /// Chromatographic sequence file
    /// </summary>
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.SequenceResources")]
    [CmDataContract]
    public class Sequence : LockableItem<SequenceData>, ISequence, ISampleParent, ICmFormattedSerializable, ICustomFormulaSource
    {
        /// <summary>
        /// Mapping name of an injection custom field used as a marker.
        /// BeingCreatedFromInjectionQueryResults looks for it on a newly inserted sequence to
        /// choose the query-results audit text. It is matched with ==, so the text must stay
        /// exactly as it is.
        /// </summary>
        public static readonly string CreatedFromInjQueryResults_CustomFieldMappingName = "{126F4315-64CB-40E4-9939-27A863D4954E}";
        /// <summary>
        /// Type versions that GetCurrentTypeVersion can return, each tied to a feature found in the
        /// stored data. They are aliases of SchemaVersions entries, so which schema version a
        /// feature needs is decided there and not here.
        /// </summary>
        internal static readonly Version TypeVersionWithOriginalProcedure = SchemaVersions.VersionWithSequenceOriginalProcedure;
        internal static readonly Version TypeVersionWithElectronicSignature = SchemaVersions.VersionWithElectronicSignature;
        internal static readonly Version TypeVersionWithRedirectInfo = SchemaVersions.VersionWithRedirectInfo;
        /// <summary>
        /// The original data vault schema feature maps to the single-injection-workflow schema
        /// version, and the next field maps audit-trail children to the raw-file-hashing version.
        /// </summary>
        internal static readonly Version TypeVersionWithOriginalDataVaultSchema = SchemaVersions.VersionWithSingleInjectionWorkflow;
        internal static readonly Version TypeVersionWithAbsoluteLinking = SchemaVersions.VersionWithAbsoluteLinking;
        internal static readonly Version TypeVersionWithAuditTrailChildren = SchemaVersions.VersionWithRawFileHashing;

        #region DisplayNames/PropertyNames
        /// <summary>
        /// The name constants below serve as keys for OnPropertyChanged and as resource ids in the
        /// GlobalizedProperty attributes. The export labels are also looked up from these ids, so a
        /// renamed constant must still match the resource keys.
        /// </summary>
        public const string SkipRedirectInfoCondition = "SkipRedirectInfoCondition";

        public const string TitleDisplayName = "Title_DisplayName";
        public const string PropertyTitle = "Title";

        public const string InstrumentDisplayName = "Instrument_DisplayName";
        public const string PropertyInstrument = "Instrument";

        public const string ServerDisplayName = "Server_DisplayName";
        public const string PropertyServer = "Server";

        public const string InstrumentUriDisplayName = "InstrumentUri_DisplayName";
        public const string PropertyInstrumentUri = "InstrumentUri";

        public const string PreferredChannelDisplayName = "PreferredChannel_DisplayName";
        public const string PropertyPreferredChannel = "PreferredChannel";

        public const string PreferredReportDefinitionNameDisplayName = "PreferredReportDefinitionName_DisplayName";
        public const string PropertyPreferredReportDefinitionName = "PreferredReportDefinitionName";

        public const string PreferredDataPresentationLayoutNameDisplayName = "PreferredDataPresentationLayoutName_DisplayName";
        public const string PropertyPreferredDataPresentationLayoutName = "PreferredDataPresentationLayoutName";

        public const string DesignatedSignatureStatesDisplayName = "DesignatedSignatureStates_DisplayName";
        public const string PropertyDesignatedSignatureStates = "DesignatedSignatureStates";

        public const string PropertyTableLayoutName = "TableLayout";
        public const string PropertyLocked = "Locked";
        public const string PropertyTableLayoutIsDefaultName = "TableLayoutIsDefault";

        public const string PropertyImportedResults = "ImportedResults";

        public const string PropertyCreatedByQualificationRun = "CreatedByQualificationRun";

        public const string DisplayingImportedResultsDisplayName = "DisplayingImportedResults_DisplayName";

        public const string PropertyDisplayingImportedResults = "DisplayingImportedResults";

        public const string ImportedDisplayName = "Imported_DisplayName";

        public const string PropertyImported = "Imported";

        public const string NotificationSettingsDisplayName = "NotificationSettings_DisplayName";

        public const string PropertyNotificationSettings = "NotificationSettings";

        #endregion DisplayNames/PropertyNames
        /// <summary>
        /// Type of the sequence editor view layout. WriteTo resolves it lazily by name, and the
        /// field is shared by all instances. While it is null, the table-columns node is left out
        /// of the export.
        /// </summary>
        private static System.Type s_SequenceViewLayoutType;

        #region Initialize

        /// <summary>
        ///  initializes the sequence and moves it to the parent
        /// </summary>        
        public Sequence(string name, IParentItem parent)
            : this(name)
        {
            // Runs after this(name), so the data exists before the new sequence is attached to the
            // parent as an owned child.
            MoveToInternal(-1, parent, ParentChildRelationType.OwnedByParent);
        }

        /// <summary>
        ///  initializes the sequence
        /// </summary>        
        public Sequence(string name)
            : base(name)
        {
            // The base constructor has already run when a null name is rejected here. The
            // parameterless constructor passes an empty string, which this check accepts.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // Fresh data is created for the new sequence. The setters write straight into Data, so
            // it must exist before any of them is used.
            CreateData();
        }

        /// <summary>
        ///  initializes the sequence and adds the procedure
        /// </summary>        
        public Sequence(string name, IProcedure procedure)
            : base(name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (procedure == null)
            {
                throw new ArgumentNullException("procedure");
            }

            // Data is created before the procedure is added. OriginalProcedure returns
            // Children.Procedures[0], so a procedure added here to an otherwise empty procedure
            // list becomes the original procedure.
            CreateData();
            Children.Procedures.Add(procedure);
        }

        /// <summary>
        /// Constructor to prevent from complaining: "Warning	29	The type Mivotor.Chromeleon.Data.Sequence needs to implement a public default constructor to be serializable with CMDataContract."
        /// </summary>
        public Sequence()
            : this(string.Empty)
        {
        }
        #endregion Initialize

        #region Copy constructor

        /// <summary>
        /// The public copy constructors chain down to the private one and fill in defaults. By
        /// default every child is copied, the signature is kept, progress goes to a callback that
        /// always continues, and a fresh CopyAborted starts out not aborted.
        /// </summary>
        public Sequence(ISequence sequence, string name, IParentItem parent)
            : this(sequence, name, parent, false)
        {
        }

        public Sequence(ISequence sequence, string name, IParentItem parent, bool removeSignature)
            : this(sequence, name, parent, new Predicate<IDataItem>((IDataItem child) => true), removeSignature)
        {
        }

        public Sequence(ISequence sequence, string name, IParentItem parent, Predicate<IDataItem> copyChild)
            : this(sequence, name, parent, copyChild, false)
        {
        }

        public Sequence(ISequence sequence, string name, IParentItem parent, Predicate<IDataItem> copyChild, bool removeSignature)
            : this(sequence, name, parent, copyChild, new CopyProgressCallback((IDataItem item) => true), new CopyAborted(), removeSignature)
        {
        }

        /// <summary>
        /// Full copy. The data is cloned first, then the copy is attached to its parent, and only
        /// then are the children copied, because child copies are created with this sequence as
        /// their parent.
        /// </summary>
        private Sequence(ISequence sequence, string name, IParentItem parent, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted, bool removeSignature)
            : base(sequence, name)
        {
            // The timer logs the copy under the source's name. UpdateFlagCopyScope spans both the
            // data cloning and the child copying.
            using (new PerformanceTimer("Sequence.Copy", sequence.ToString(), DataItem.PerformanceLog))
            using (new UpdateFlagCopyScope(this, sequence))
            {
                // With removeSignature, the cloned electronic signature is reset right after
                // cloning, so the copy starts without the source's signature data.
                CloneSequenceData(sequence, removeSignature);

                // the new item is not to be registered in this cache yet
                MoveToInternal(-1, parent, ParentChildRelationType.OwnedByParent);

                // Child copying, which can include the raw data of injections, runs inside a
                // RawFileOperationScope that is disposed once all children are done.
                using (new RawFileOperationScope())
                {
                    CopySequenceChildren(sequence, copyChild, progressCallback, copyAborted, removeSignature);
                }
            }
        }

        /// <summary>
        /// copies from a version record
        /// </summary>
        internal Sequence(ISequence sequence, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(sequence, id, name, versionInfo)
        {
            // Copy from a version record. Only the data is cloned and the item is attached to the
            // parent; children are not copied, and unlike the full copy there is no option to
            // reset the signature.
            using (new PerformanceTimer("Sequence.Copy", sequence.ToString(), DataItem.PerformanceLog))
            using (new UpdateFlagCopyScope(this, sequence))
            {
                CloneData(sequence);

                // the new item is not to be registered in this cache yet
                MoveToInternal(-1, parent, ParentChildRelationType.OwnedByParent);
            }
        }

        /// <summary>
        /// copies from a version record; Does not copy signature, because the version item is not yet registered in the cache
        /// </summary>
        internal Sequence(ISequence sequence, long versionTransactionNumber, IParentItem parent)
            : base(sequence, versionTransactionNumber)
        {
            // Same as the previous constructor, but keyed by a transaction number and without an
            // UpdateFlagCopyScope around the cloning.
            using (new PerformanceTimer("Sequence.Copy", sequence.ToString(), DataItem.PerformanceLog))
            {
                CloneData(sequence);

                // the new item is not to be registered in this cache yet
                MoveToInternal(-1, parent, ParentChildRelationType.OwnedByParent);
            }
        }
        #endregion

        #region Internal Construction/Destruction

        /// <summary>
        /// Used by the cache to create a new dataitem of the proper type
        /// </summary>
        internal Sequence(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// File extension of sequence items. SourceExtension returns the same value when the
        /// sequence acts as a custom formula source.
        /// </summary>
        public override string Extension
        {
            get { return "seq"; }
        }

        public override bool TypeHasUrlLimit
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Version copies use the internal version-record constructors, which clone data but leave
        /// children uncopied.
        /// </summary>
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new Sequence(this, id, name, parent, versionInfo);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new Sequence(this, versionTransactionNumber, parent);
        }

        /// <summary>
        /// The current version of this type, applies to new items only.
        /// </summary>
        public override Version CurrentTypeVersion
        {
            // make sure that sequences created with Chromeleon versions before this is supported are created in the database according to the applicable schema     
            // only for signature-related items older sequences are required; no changes in the schema of older sequences because of other reasons are done
            get { return GetCurrentTypeVersion(false); }
        }

        /// <summary>
        /// Forwarder for the non-static DataItem property. For code access via Sequence.
        /// </summary>
        public override IRedirectInfo RedirectInfo
        {
            // Reads Data directly, so unlike Instrument it has no pre-fetched fallback.
            // GetCurrentTypeVersion and CheckDelete read their redirect fields through this
            // property.
            get { return Data.RedirectInfo; }
        }

        [GlobalizedProperty(DescriptionId = PropertyInstrument + "_Description", DisplayNameId = InstrumentDisplayName)]
        public string Instrument
        {
            get
            {
                // When the full data is not loaded, the value comes from the
                // InstrumentPreFetchedData header instead. The setter always writes into Data.
                EnsureDataOrPreFetchedDataLoaded();
                if (DataLoaded)
                {
                    return Data.Instrument;
                }
                else
                {
                    return InstrumentPreFetchedData.Instrument;
                }
            }

            set
            {
                // The setter also notifies InstrumentUri, because that value is derived from
                // Server and Instrument.
                SetChanged();
                Data.Instrument = value;
                OnPropertyChanged(PropertyInstrument);
                OnPropertyChanged(PropertyInstrumentUri);
            }
        }

        [GlobalizedProperty(DescriptionId = PropertyServer + "_Description", DisplayNameId = ServerDisplayName)]
        public string Server
        {
            get
            {
                // Same fallback as Instrument: the full data when loaded, otherwise the
                // pre-fetched header. The setter also notifies InstrumentUri.
                EnsureDataOrPreFetchedDataLoaded();
                if (DataLoaded)
                {
                    return Data.Server;
                }
                else
                {
                    return InstrumentPreFetchedData.Server;
                }
            }

            set
            {
                SetChanged();
                Data.Server = value;
                OnPropertyChanged(PropertyServer);
                OnPropertyChanged(PropertyInstrumentUri);
            }
        }

        [ForwardNestedChangedEvents(false)]
        [GlobalizedProperty(DescriptionId = PropertyInstrumentUri + "_Description", DisplayNameId = InstrumentUriDisplayName)]
        public Uri InstrumentUri
        {
            get
            {
                // Both names are needed. A null or empty server or instrument gives a null URI
                // instead of a partial one.
                if (string.IsNullOrEmpty(Server))
                {
                    return null;
                }
                if (string.IsNullOrEmpty(Instrument))
                {
                    return null;
                }
                return Mivotor.Chromeleon.Instruments.Client.InstrumentUri.ApplicationUriFromNames(Server, Instrument);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Splits the URI into server and instrument names and assigns them through the
                // setters, so each raises its own notifications. Server is set first, so listeners
                // can briefly see the new server together with the old instrument.
                Names names = Mivotor.Chromeleon.Instruments.Client.InstrumentUri.NamesFromApplicationUri(value);
                Server = names.Server;
                Instrument = names.Instrument;
            }
        }

        [GlobalizedProperty(DescriptionId = PropertyTitle + "_Description", DisplayNameId = TitleDisplayName)]
        public string Title
        {
            get
            {
                EnsureDataOrPreFetchedDataLoaded();
                if (DataLoaded)
                {
                    return Data.Title;
                }
                else
                {
                    // Without full data, the title comes from the pre-fetched Comment field.
                    return PreFetchedData.Comment;
                }
            }

            set
            {
                SetChanged();
                Data.Title = value;
                OnPropertyChanged(PropertyTitle);
            }
        }

        [GlobalizedProperty(DescriptionId = PropertyPreferredChannel + "_Description", DisplayNameId = PreferredChannelDisplayName)]
        public string PreferredChannel
        {
            // Reads Data with no pre-fetched fallback. The setter accepts any value, including
            // null, which WriteSequenceProperties exports as an empty string.
            get { return Data.PreferredChannel; }
            set
            {
                SetChanged();
                Data.PreferredChannel = value;
                OnPropertyChanged(PropertyPreferredChannel);
            }
        }

        [GlobalizedProperty(DescriptionId = PropertyPreferredReportDefinitionName + "_Description", DisplayNameId = PreferredReportDefinitionNameDisplayName)]
        public string PreferredReportDefinitionName
        {
            get { return Data.PreferredReportDefinitionName; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Normalises the stored text. A plain name is kept as it is. An absolute URI must
                // point at a report definition; it is stored as the item name if its parent is
                // this sequence, otherwise as the full absolute URI.
                string sequenceRelativeName = value;

                // A null result is treated as a plain name, and the given text is stored
                // unchanged.
                Uri valueUri = UriHelper.ConvertToUri(value, UriKind.Absolute);

                if (valueUri != null)
                {
                    ItemType targetType = ItemCache.GetItemTypeFromUri(valueUri);

                    if (targetType.ItemTypeId != ItemTypeId.ReportDefinition)
                    {
                        throw new ArgumentException("value is not a report definition", "value");
                    }

                    // Example: a URI whose parent URI equals this sequence's Url is reduced to its
                    // item name, which the getter then finds in this sequence's own
                    // ReportDefinitions list. A URI of a report under another parent keeps its
                    // absolute form.
                    if (valueUri.ParentUri().Equals(Url))
                    {
                        sequenceRelativeName = valueUri.ItemName();
                    }
                    else
                    {
                        sequenceRelativeName = valueUri.AbsoluteUri;
                    }
                }

                SetChanged();
                Data.PreferredReportDefinitionName = sequenceRelativeName;
                OnPropertyChanged(PropertyPreferredReportDefinitionName);
                // The derived PreferredReportDefinition property is notified as well, since its
                // getter reads this name.
                OnPropertyChanged("PreferredReportDefinition");
            }
        }

        [ForwardNestedChangedEvents(false)]
        public IReportDefinition PreferredReportDefinition
        {
            get
            {
                // Lookup order: an empty name means no report. Next comes this sequence's own
                // reports by name, then the item cache if the text is an absolute URI. Anything
                // else gives null, and so does a URI that resolves to an item of another type.
                if (PreferredReportDefinitionName == string.Empty)
                {
                    return null;
                }

                if (ReportDefinitions.ContainsKey(PreferredReportDefinitionName))
                {
                    return ReportDefinitions[PreferredReportDefinitionName];
                }

                // The preferred report may refer to another sequence in the database
                Uri valueUri = UriHelper.ConvertToUri(PreferredReportDefinitionName, UriKind.Absolute);

                if (valueUri == null)
                {
                    return null;
                }

                IDataItem item;
                if (ItemCache.TryGetItem(valueUri, out item))
                {
                    return item as IReportDefinition;
                }

                return null;
            }

            // Turns the item back into stored text by the same rule as the name setter: null
            // becomes an empty string, an own report becomes its name, and a report elsewhere
            // becomes its absolute URI. The name setter then validates and normalises again.
            set
            {
                if (value == null)
                {
                    PreferredReportDefinitionName = string.Empty;
                }
                else if (value.Parent as Sequence == this)
                {
                    PreferredReportDefinitionName = value.Name;
                }
                else
                {
                    PreferredReportDefinitionName = value.Url.AbsoluteUri;
                }
            }
        }

        [GlobalizedProperty(DescriptionId = PropertyPreferredDataPresentationLayoutName + "_Description", DisplayNameId = PreferredDataPresentationLayoutNameDisplayName)]
        public string PreferredDataPresentationLayoutName
        {
            get { return Data.PreferredDataPresentationLayoutName; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Same normalisation as PreferredReportDefinitionName, except that an absolute URI
                // must name a data presentation layout.
                string sequenceRelativeName = value;

                Uri valueUri = UriHelper.ConvertToUri(value, UriKind.Absolute);

                if (valueUri != null)
                {
                    ItemType targetType = ItemCache.GetItemTypeFromUri(valueUri);

                    if (targetType.ItemTypeId != ItemTypeId.DataPresentationLayout)
                    {
                        throw new ArgumentException("value is not a data presentation layout", "value");
                    }

                    if (valueUri.ParentUri().Equals(Url))
                    {
                        sequenceRelativeName = valueUri.ItemName();
                    }
                    else
                    {
                        sequenceRelativeName = valueUri.AbsoluteUri;
                    }
                }

                SetChanged();
                Data.PreferredDataPresentationLayoutName = sequenceRelativeName;
                OnPropertyChanged(PropertyPreferredDataPresentationLayoutName);
                OnPropertyChanged("PreferredDataPresentationLayout");
            }
        }

        [ForwardNestedChangedEvents(false)]
        public IDataPresentationLayout PreferredDataPresentationLayout
        {
            get
            {
                // Same lookup order as PreferredReportDefinition: empty means none, then own
                // layouts by name, then the item cache for an absolute URI, otherwise null.
                if (PreferredDataPresentationLayoutName == string.Empty)
                {
                    return null;
                }

                if (DataPresentationLayouts.ContainsKey(PreferredDataPresentationLayoutName))
                {
                    return DataPresentationLayouts[PreferredDataPresentationLayoutName];
                }

                // The preferred data presentation layout may refer to another sequence in the database
                Uri valueUri = UriHelper.ConvertToUri(PreferredDataPresentationLayoutName, UriKind.Absolute);

                if (valueUri == null)
                {
                    return null;
                }

                IDataItem item;
                if (ItemCache.TryGetItem(valueUri, out item))
                {
                    return item as IDataPresentationLayout;
                }

                return null;
            }

            // Mirrors the PreferredReportDefinition setter: null becomes empty, an own layout
            // becomes its name, and any other layout becomes its absolute URI.
            set
            {
                if (value == null)
                {
                    PreferredDataPresentationLayoutName = string.Empty;
                }
                else if (value.Parent as Sequence == this)
                {
                    PreferredDataPresentationLayoutName = value.Name;
                }
                else
                {
                    PreferredDataPresentationLayoutName = value.Url.AbsoluteUri;
                }
            }
        }

        public IInjectionList Injections
        {
            get { return Children.Injections; }
        }

        public IProcessingMethodList ProcessingMethods
        {
            get { return Children.ProcessingMethods; }
        }

        public IInstrumentMethodList InstrumentMethods
        {
            get
            {
                return Children.InstrumentMethods;
            }
        }

        public IReportDefinitionList ReportDefinitions
        {
            get { return Children.ReportDefinitions; }
        }

        public IDataPresentationLayoutList DataPresentationLayouts
        {
            get { return Children.DataPresentationLayouts; }
        }

        public ISpectraLibraryList SpectraLibraries
        {
            get { return Children.SpectraLibraries; }
        }

        public IAssociatedFileList AssociatedFiles
        {
            get { return Children.AssociatedFiles; }
        }

        public IElectronicReportList ElectronicReports
        {
            get { return Children.ElectronicReports; }
        }

        /// <summary>
        /// Sequence-level custom field definitions and their values both live in Data.
        /// InitDataAfterLoadOrCreate pairs them through CustomPropertiesHelper, and WriteTo exports
        /// each value, looked up by the field's mapping name.
        /// </summary>
        public ICustomFieldCollection CustomFields
        {
            get { return Data.SequenceCustomFields; }
        }

        public ICustomFieldValueCollection CustomFieldValues
        {
            get { return Data.SequenceCustomFieldValues; }
        }

        [ForwardNestedChangedEvents(false)]
        public IProcedure OriginalProcedure
        {
            get
            {
                IProcedure originalProcedure = null;

                // The original procedure is simply the first procedure child, and null when there
                // is none. GetCurrentTypeVersion and the creation audit text depend on it.
                if (Children.Procedures.Count >= 1)
                {
                    originalProcedure = Children.Procedures[0];
                }

                return originalProcedure;
            }
        }

        /// <summary>
        /// Xml string containing table layout in editor
        /// </summary>
        [GlobalizedProperty(DescriptionId = PropertyTableLayoutName + "_Description", DisplayNameId = PropertyTableLayoutName + "_DisplayName")]
        public string TableLayout
        {
            get
            {
                // Returns empty text while the default layout is in use, even if DisplaySettings
                // still holds XML. The hash and the export therefore only see a custom layout.
                if (!Data.DisplaySettingsAreDefault)
                {
                    return Data.DisplaySettings;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Null is rejected. This setter leaves TableLayoutIsDefault alone, so a layout set
                // while the flag is true stays hidden by the getter until the flag is cleared.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetChanged();
                Data.DisplaySettings = value;
                OnPropertyChanged(PropertyTableLayoutName);
            }
        }

        /// <summary>
        /// True if table layout is the default (native) layout
        /// </summary>
        [GlobalizedProperty(DescriptionId = PropertyTableLayoutIsDefaultName + "_Description", DisplayNameId = PropertyTableLayoutIsDefaultName + "_DisplayName")]
        public bool TableLayoutIsDefault
        {
            get { return Data.DisplaySettingsAreDefault; }
            set
            {
                SetChanged();
                Data.DisplaySettingsAreDefault = value;
                // TableLayout is notified too, because its getter depends on this default flag.
                OnPropertyChanged(PropertyTableLayoutName);
                OnPropertyChanged(PropertyTableLayoutIsDefaultName);
            }
        }

        /// <summary>
        /// Allows to change the table layout intentionally caused by the app.
        /// </summary>
        /// <param name="implicitUpdate"> True to mark this as an implicit update. Such updates will NOT be stored in the rev file. </param>
        public void SetTableLayout(string layout, bool isDefault, bool implicitUpdate = false)
        {
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            // An implicit change is recorded under the Implicit category instead of the plain
            // change marking. The layout text and the default flag are then set together, which
            // the two separate properties cannot do.
            if (implicitUpdate)
            {
                SetChanged(ItemPropertyCategories.Implicit);
            }
            else
            {
                SetChanged();
            }

            Data.DisplaySettings = layout;
            Data.DisplaySettingsAreDefault = isDefault;
            OnPropertyChanged(PropertyTableLayoutName);
            OnPropertyChanged(PropertyTableLayoutIsDefaultName);
        }

        /// <summary>
        /// Sets the designate signature status for this sequence.
        /// </summary>
        [GlobalizedProperty(DescriptionId = PropertyDesignatedSignatureStates + "_Description", DisplayNameId = DesignatedSignatureStatesDisplayName)]
        public SignatureStatus DesignatedSignatureStates
        {
            // Also feeds GetCurrentTypeVersion: any value other than Unsigned selects the
            // electronic-signature type version, except when the version is computed for the
            // signature hash.
            get { return Data.DesignatedSignatureStates; }
            set
            {
                SetChanged();
                Data.DesignatedSignatureStates = value;
                OnPropertyChanged(PropertyDesignatedSignatureStates);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Revert to a specific version.
        /// </summary>
        /// <param name="versionNumber">The version to revert to</param>
        /// <param name="injectionsOnly">True to only revert the injections and signal, false to undo all</param>
        public void Revert(int versionNumber, bool injectionsOnly)
        {
            // With injectionsOnly, only the item kinds accepted by RevertInjectionsOnly are
            // reverted; otherwise every old/new pair passes the filter.
            PairPredicate<IDataItem> filter;
            if (injectionsOnly)
            {
                filter = RevertInjectionsOnly;
            }
            else
            {
                filter = (oldVersion, newVersion) => true;
            }
            Revert(versionNumber, filter);
        }

        /// <summary>
        /// Replaces another sequence with a copy of this one while reusing the replaced sequence's
        /// raw data. It requires a target that has a parent and the KeepRawDataFiles option. A null
        /// callback becomes one that always continues.
        /// </summary>
        public ISequence ReplaceKeepRawData(ISequence replacedSequence, CopyOptions copyOptions, CopyProgressCallback progressCallback)
        {
            if (replacedSequence == null)
            {
                throw new ArgumentNullException("replacedSequence");
            }
            if (replacedSequence.Parent == null)
            {
                // Both ArgumentExceptions carry no message: one is thrown for a target without a
                // parent, the other when KeepRawDataFiles is missing from copyOptions.
                throw new ArgumentException();
            }
            if ((copyOptions & CopyOptions.KeepRawDataFiles) == 0)
            {
                throw new ArgumentException();
            }
            if (progressCallback == null)
            {
                progressCallback = (item) => true;
            }

            // The parent is captured before the target is deleted, because the copy is placed
            // under it afterwards.
            IParentItem originalParent = replacedSequence.Parent;
            var dataItem = replacedSequence as DataItem;

            // when replacing a sequence keeping the raw data (sample results), we need to re-attach the raw
            // data for each item
            // first retrieve a list of all raw data items in the target sequence

            IDictionary<CopiedItemPath, IList<string>> rawDataItemCopiedIds1 = dataItem.GetRawFileIds(CopiedItemPath.Empty);

            // The map holds raw file ids per copied-item path of the replaced sequence, and the
            // set holds the raw data keys of this sequence.
            HashSet<CopiedItemPath> rawDataItemCopiedIds2 = GetRawDataItemKeys(CopiedItemPath.Empty);

            // note that we only insert missing raw data items (which are not there yet in the database), but we
            // do not update existing raw data items

            var missingRawDataItem = rawDataItemCopiedIds1.Keys.Where(path => !rawDataItemCopiedIds2.Contains(path)).ToList();

            // Paths found only in the replaced sequence are dropped from the map, so only raw data
            // this sequence also has is re-attached. Example: target paths A, B and C against own
            // keys A and B leave A and B in the map.
            foreach (CopiedItemPath path in missingRawDataItem)
            {
                rawDataItemCopiedIds1.Remove(path);
            }

            // The target is deleted while the raw data named by this sequence's keys is kept.
            // CopyToAttachRawData then creates the copy under the original parent using the
            // filtered map.
            dataItem.DeleteKeepRawData(rawDataItemCopiedIds2);

            // then, copy
            return CopyToAttachRawData(originalParent, copyOptions, rawDataItemCopiedIds1, progressCallback) as ISequence;
        }

        #endregion Public Methods

        #region ImportedResults
        [GlobalizedProperty(DescriptionId = PropertyDisplayingImportedResults + "_Description", DisplayNameId = DisplayingImportedResultsDisplayName)]
        public bool DisplayingImportedResults
        {
            get
            {
                // The extensible-data flags read false when Data or its extensible part is
                // missing, and their setters do nothing in that case.
                return (Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.DisplayingImportedResults;
            }
            set
            {
                if ((Data != null) && (Data.ExtensibleSequenceData != null))
                {
                    Data.ExtensibleSequenceData.DisplayingImportedResults = value;
                    SetChanged();
                    OnPropertyChanged(PropertyDisplayingImportedResults);

                    // Set to true even when the value did not change. This class only ever sets it
                    // to true; clearing it is left to callers.
                    HasChangedDisplayingImportedResults = true;
                }
            }
        }

        [GlobalizedProperty(DescriptionId = PropertyCreatedByQualificationRun + "_Description", DisplayNameId = PropertyCreatedByQualificationRun + "_DisplayName")]
        public bool CreatedByQualificationRun
        {
            get
            {
                return (Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.CreatedByQualificationRun;
            }
            set
            {
                if ((Data != null) && (Data.ExtensibleSequenceData != null))
                {
                    // Only a real change marks the item changed and raises a notification. The
                    // reporting flags below use the same guard.
                    if (Data.ExtensibleSequenceData.CreatedByQualificationRun != value)
                    {
                        SetChanged();
                        Data.ExtensibleSequenceData.CreatedByQualificationRun = value;
                        OnPropertyChanged(PropertyCreatedByQualificationRun);
                    }
                }
            }
        }

        /// <summary>The sequence's reports are printed while it runs (kept with its extensible data).</summary>
        public bool PrintReport
        {
            // Same null guards and change check as CreatedByQualificationRun; the notification
            // uses the property's own name.
            get { return (Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.PrintReport; }
            set
            {
                if ((Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.PrintReport != value)
                {
                    SetChanged();
                    Data.ExtensibleSequenceData.PrintReport = value;
                    OnPropertyChanged(nameof(PrintReport));
                }
            }
        }

        public bool ExportReport
        {
            get { return (Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.ExportReport; }
            set
            {
                if ((Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.ExportReport != value)
                {
                    SetChanged();
                    Data.ExtensibleSequenceData.ExportReport = value;
                    OnPropertyChanged(nameof(ExportReport));
                }
            }
        }

        public bool SaveElectronicReport
        {
            get { return (Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.SaveElectronicReport; }
            set
            {
                if ((Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.SaveElectronicReport != value)
                {
                    SetChanged();
                    Data.ExtensibleSequenceData.SaveElectronicReport = value;
                    OnPropertyChanged(nameof(SaveElectronicReport));
                }
            }
        }

        public Mivotor.InstrumentServerInterfaces.ReportingOption ReportingOption
        {
            get
            {
                // When there is no data or extensible data, the getter returns the enum's default
                // value.
                return (Data != null) && (Data.ExtensibleSequenceData != null)
                    ? Data.ExtensibleSequenceData.ReportingOption
                    : default(Mivotor.InstrumentServerInterfaces.ReportingOption);
            }
            set
            {
                if ((Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.ReportingOption != value)
                {
                    SetChanged();
                    Data.ExtensibleSequenceData.ReportingOption = value;
                    OnPropertyChanged(nameof(ReportingOption));
                }
            }
        }

        [GlobalizedProperty(DescriptionId = PropertyImported + "_Description", DisplayNameId = ImportedDisplayName)]
        public bool Imported
        {
            // Reads false without extensible data. The setter only writes the flag when the
            // extensible data exists.
            get { return (Data != null) && (Data.ExtensibleSequenceData != null) && Data.ExtensibleSequenceData.IsImported; }
            set
            {
                if ((Data != null) && (Data.ExtensibleSequenceData != null))
                {
                    Data.ExtensibleSequenceData.IsImported = value;
                }
            }
        }

        /// <summary>
        /// True if sequence or any of its injections have been changed to display or hide the imported results; False results
        /// if the displaying imported Results have not been changed.
        /// </summary>
        public bool HasChangedDisplayingImportedResults { get; set; }

        public void RemoveAllImportedData()
        {
            // Clears both sequence flags and each injection's imported data. Every injection must
            // be an Injection, because the cast throws otherwise.
            Data.ExtensibleSequenceData.DisplayingImportedResults = false;
            Data.ExtensibleSequenceData.IsImported = false;
            foreach (IInjection injection in Injections)
            {
                ((Injection)injection).BaseData.AdditionalItemData.SetImportedData(string.Empty);
            }
        }
        #endregion
        #region Electronic signatures

        public IElectronicSignature ElectronicSignature
        {
            // The signature object lives in Data. CloneSequenceData resets it, and CommitStatus
            // and RollbackStatus clear its pending state.
            get { return Data.ElectronicSignature; }
        }

        /// <summary>
        /// Explicit ISampleParent members that expose the injection field definitions kept in Data.
        /// RegisterComplexPropertyEvents forwards their changes to Data.
        /// </summary>
        IFieldCollection ISampleParent.SampleFields
        {
            get { return Data.InjectionFields; }
        }

        ICustomFieldCollection ISampleParent.SampleCustomFields
        {
            get { return Data.InjectionCustomFields; }
        }

        #endregion Sequence

        #region Overrides for Copy and Update
        /// <summary>
        /// Copies without versions go through the private full copy constructor with the caller's
        /// filter, progress and abort objects, and keep the signature.
        /// </summary>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name,
            Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            return new Sequence(this, name, parent, copyChild, progressCallback, copyAborted, false);
        }

        /// <summary>
        /// Copies another item's children into this sequence without removing the signatures of
        /// copied electronic reports.
        /// </summary>
        internal override void CopyChildren(IParentItem item, Predicate<IDataItem> shallCopy, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            CopySequenceChildren(item, shallCopy, progressCallback, copyAborted, false);
        }

        private void CopySequenceChildren(IParentItem item, Predicate<IDataItem> shallCopy, CopyProgressCallback progressCallback, CopyAborted copyAborted, bool removeSignature)
        {
            // Children are copied in dependency order: layouts, procedures, injections, electronic
            // reports, and then everything else. Each stage checks Aborted before every child, so
            // once aborted the remaining children are skipped. ChildrenChanged is saved here and
            // restored at the end, so copying leaves that flag as it was.
            bool oldChildrenChanged = ChildrenChanged;

            // first copy children that are needed by others (layouts and procedures are used by injections)
            foreach (DataItem child in item.Children.Where(child => child is ISequenceLayout))
            {
                if (!copyAborted.Aborted)
                {
                    CopyOneChild(child, shallCopy, progressCallback, copyAborted);
                }
            }
            foreach (DataItem child in item.Children.Where(child => child is IProcedure))
            {
                if (!copyAborted.Aborted)
                {
                    CopyOneChild(child, shallCopy, progressCallback, copyAborted);
                }
            }
            foreach (DataItem child in item.Children.Where(child => child is IInjection))
            {
                if (!copyAborted.Aborted)
                {
                    CopyOneChild(child, shallCopy, progressCallback, copyAborted);
                }
            }

            // electronic report need to be copied after the above (children which this one my refer to)
            foreach (DataItem child in item.Children.Where(child => child is IElectronicReport))
            {
                if (!copyAborted.Aborted)
                {
                    // Electronic reports use their own CopyItemNoVersions overload, which takes
                    // removeSignature. The filter is applied only to reports whose copy can be
                    // aborted; any other report is copied whatever the filter says.
                    var electronicReportChild = child as DS.ElectronicReport;

                    if (electronicReportChild.CanAbortCopyOperation && !shallCopy(electronicReportChild))
                    {
                        continue;
                    }

                    string name = electronicReportChild.CreateCopyName(this);

                    // Aborted stays true once set. If the callback asks to stop, an abortable
                    // report is skipped but a report that cannot abort is still copied, and the
                    // abort then stops all later children.
                    bool abort = !progressCallback(electronicReportChild);
                    copyAborted.Aborted = copyAborted.Aborted ? true : abort;

                    if (!copyAborted.Aborted || !electronicReportChild.CanAbortCopyOperation)
                    {
                        DS.ElectronicReport newDataItem = electronicReportChild.CopyItemNoVersions(this, name, shallCopy, progressCallback, copyAborted, removeSignature);

                        if (newDataItem != null)
                        {
                            newDataItem.Recursive = true;
                        }
                    }
                }
            }

            // The last stage takes every child that is none of the four kinds copied above.
            foreach (DataItem child in item.Children.Where(child => !(child is IInjection || child is ISequenceLayout || child is IProcedure || child is IElectronicReport)))
            {
                if (!copyAborted.Aborted)
                {
                    CopyOneChild(child, shallCopy, progressCallback, copyAborted);
                }
            }

            ChildrenChanged = oldChildrenChanged;
        }

        protected override IEnumerable<ItemList> FirstCopiedChildLists
        {
            get { return EnumerateLists(this); }
        }

        /// <summary>
        /// Supplies FirstCopiedChildLists with the owned lists of layouts, procedures, injections
        /// and electronic reports, in the same order as CopySequenceChildren. Children must be a
        /// ChildCollection for GetList to be reached.
        /// </summary>
        private static IEnumerable<ItemList> EnumerateLists(Sequence sequence)
        {
            ChildCollection children = sequence.Children as ChildCollection;
            yield return children.GetList(typeof(ISequenceLayout),
                ParentChildRelationType.OwnedByParent);

            yield return children.GetList(typeof(IProcedure),
                ParentChildRelationType.OwnedByParent);

            yield return children.GetList(typeof(IInjection),
                ParentChildRelationType.OwnedByParent);

            yield return children.GetList(typeof(IElectronicReport),
                ParentChildRelationType.OwnedByParent);
        }

        /// <summary>
        /// Clones the source's data, then resets the cloned signature on request; the reset must
        /// follow the clone or it would be overwritten.
        /// </summary>
        private void CloneSequenceData(IDataItem item, bool removeSignature)
        {
            CloneData(item);

            if (removeSignature)
            {
                Data.ElectronicSignature.Reset();
            }
        }

        /// <summary>
        /// After the base step, helper objects are built over the injection custom fields and over
        /// the sequence custom fields with their values; the instances are not kept in a field.
        /// Event registration follows.
        /// </summary>
        protected override void InitDataAfterLoadOrCreate()
        {
            base.InitDataAfterLoadOrCreate();
            new CustomFieldsAndValuesHelper(Data.InjectionCustomFields, this);
            new CustomPropertiesHelper(CustomFields, CustomFieldValues, this);

            RegisterComplexPropertyEvents();
        }

        protected override void RegisterComplexPropertyEvents()
        {
            base.RegisterComplexPropertyEvents();

            // Nested changes of redirect info, sample fields and sample custom fields are
            // forwarded to Data, and custom field value changes go to Data's handler. DisposeData
            // removes that handler, so the two must stay paired.
            Data.EventForwarders.Add(new NestedPropertyChangedEventForwarder("RedirectInfo", Data.OnNestedPropertyChanged, RedirectInfo as DS.RedirectInfo));
            Data.EventForwarders.Add(new FieldCollectionEventForwarder("SampleFields", Data.OnNestedPropertyChanged, ((ISampleParent)this).SampleFields));
            Data.EventForwarders.Add(new CustomFieldCollectionEventForwarder("SampleCustomFields", Data.OnNestedPropertyChanged, ((ISampleParent)this).SampleCustomFields));

            CustomFieldValues.CustomFieldValueChanged += Data.CustomFieldValueChangedHandler;
        }

        /// <summary>
        /// Must be called in all dispose methods
        /// </summary>
        internal override void DisposeData()
        {
            // The handler is removed only when data is loaded, because CustomFieldValues reads
            // Data. Removal happens before the base disposes the data.
            if (DataLoaded)
            {
                CustomFieldValues.CustomFieldValueChanged -= Data.CustomFieldValueChangedHandler;
            }

            base.DisposeData();
        }

        /// <summary>
        /// Each sequence gets its own SequenceData bound to this item; LoadData builds the same
        /// kind of object directly for bulk-loaded siblings.
        /// </summary>
        protected override SequenceData NewData()
        {
            return new SequenceData(this);
        }

        /// <summary>
        /// Type Safe InstrumentPreFetchedData
        /// </summary>
        internal InstrumentPreFetchedData InstrumentPreFetchedData
        {
            // A sequence's pre-fetched data is an InstrumentPreFetchedData created by
            // CreatePreFetchedData; the cast gives null for any other kind.
            get { return PreFetchedData as InstrumentPreFetchedData; }
            set { PreFetchedData = value; }
        }

        protected override void CreatePreFetchedData()
        {
            InstrumentPreFetchedData = new InstrumentPreFetchedData();
        }

        /// <summary>
        /// A sequence is its own sequence for the base class, both for the current and for the old
        /// sequence lookup.
        /// </summary>
        protected override ISequence SequenceInternal
        {
            get { return this; }
        }

        internal override ISequence OldSequence
        {
            get { return this; }
        }

        protected override ItemOperation GetCurrentAuditTrailOperation(ItemOperation defaultOperation)
        {
            // If the base operation is already CreateElectronicSignature it is kept. Otherwise the
            // signature may replace it with a pending operation of its own.
            ItemOperation operation = base.GetCurrentAuditTrailOperation(defaultOperation);

            // give a pending electronic signature operation priority over other operations
            if (ItemOperation.CreateElectronicSignature != operation)
            {
                operation = Data.ElectronicSignature.GetPendingAuditTrailOperation(operation);
            }

            return operation;
        }

        /// <summary>
        /// If status changes are pending, these have to be committed even if the version number is at its limit
        /// </summary>
        internal override bool ForceUnversionedUpdate
        {
            get
            {
                // if the designated signature state is Unsigned, ApprovalRequired or ApprovalApplied,
                // an unversioned update is applied
                // i.e., the complete ItemIdentification (VersionNumber and TransactionNumber) remains
                // unchanged and thus all derived items cascade
                SignatureStates? designatedState = Data.ElectronicSignature.PendingState;

                // A pending Unsigned, ApprovalRequired or ApprovalApplied state forces an
                // unversioned update; any other pending state falls through to the next checks.
                if (designatedState.HasValue)
                {
                    switch (designatedState.GetValueOrDefault())
                    {
                        case SignatureStates.Unsigned:
                        case SignatureStates.ApprovalRequired:
                        case SignatureStates.ApprovalApplied:
                            return true;
                    }
                }

                // the same applies if any user has been removed from the signature
                if (Data.ElectronicSignature.PendingResignStates != SignatureStates.Unsigned)
                {
                    return true;
                }

                // a change of "Locked" must be handled as metadata change, (unsigned case)
                // unless other attributes subject to SignStatus are handled as well
                if ((ItemStatus.ChangedPropertiesCategories & ~ItemPropertyCategories.SignStatus) == 0
                  && (ItemStatus.ChangedPropertiesCategories & ItemPropertyCategories.Locked) != 0)
                {
                    // Reached when every changed category lies inside SignStatus and Locked is
                    // among them. A change to any category outside SignStatus makes this test
                    // fail.
                    return true;
                }

                return false;
            }
        }

        protected override Version GetCurrentTypeVersion(bool forSignatureHash)
        {
            // Checks run in a fixed order and the first match wins. A stored version above the
            // audit-trail version is returned as it is.
            if (BaseData.StoredTypeVersion > TypeVersionWithAuditTrailChildren)
            {
                // never downgrade the version of this time, if the item's mandatory version is higher already.
                return BaseData.StoredTypeVersion;
            }

            // With children loaded, the audit-trail version is chosen only if an audit trail child
            // exists. Without loaded children, a stored version that already reaches it is
            // trusted.
            if (ChildrenLoaded)
            {
                if (Children.Any(child => child is IAuditTrail))
                {
                    return TypeVersionWithAuditTrailChildren;
                }
            }
            else if (BaseData.StoredTypeVersion >= TypeVersionWithAuditTrailChildren)
            {
                return BaseData.StoredTypeVersion;
            }

            // absolute links (ILinkableItem.LinkId) can be used instead of relative ones
            // (string)PreferredReportDefinitionName and (string)PreferredDataPresentationLayoutName
            if (UriHelper.ConvertToUri(PreferredReportDefinitionName, UriKind.Absolute) != null
              || UriHelper.ConvertToUri(PreferredDataPresentationLayoutName, UriKind.Absolute) != null)
            {
                // Example: PreferredReportDefinitionName holding an absolute URI to a report under
                // another parent selects the absolute-linking version, while a plain name falls
                // through to the later checks.
                return TypeVersionWithAbsoluteLinking;
            }

            // TypeVersionWithUnversionedAdditionalItemData is used when the additional item data
            // reports that it must be written to the database.
            if (Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired)
            {
                return TypeVersionWithUnversionedAdditionalItemData;
            }

            if (RedirectInfo.OriginalDataVaultSchemaVersion != null)
            {
                return TypeVersionWithOriginalDataVaultSchema;
            }

            if ((RedirectInfo.OriginalUrl != null)
                || (RedirectInfo.RedirectUrl != null)
                || (RedirectInfo.User != null))
            {
                return TypeVersionWithRedirectInfo;
            }

            // A designated or actual signature status other than Unsigned selects the signature
            // version. For the signature hash this check is skipped and the procedure test
            // follows.
            if (DesignatedSignatureStates != SignatureStatus.Unsigned
                || ElectronicSignature.Status != SignatureStatus.Unsigned)
            {
                // in case this is the signature hash we do not want to have different signature hashes for the same content
                if (!forSignatureHash)
                {
                    return TypeVersionWithElectronicSignature;
                }
            }

            // Same pattern as the audit-trail check: with children loaded, an original procedure
            // decides; otherwise a stored version at or above the procedure version keeps it.
            // Anything else gives MinimumTypeVersion.
            if (ChildrenLoaded)
            {
                if (OriginalProcedure != null)
                {
                    return TypeVersionWithOriginalProcedure;
                }
            }
            else if (BaseData.StoredTypeVersion >= TypeVersionWithOriginalProcedure)
            {
                // never downgrade the version of this time, if the item's mandatory version is higher already.
                return TypeVersionWithOriginalProcedure;
            }

            return MinimumTypeVersion;
        }

        internal override void CommitStatus()
        {
            // remove reserved storage if version is restored
            if (DataLoaded)
            {
                // When data is loaded, the temporary original procedure name and the pending
                // signature state are cleared before the base commit, so they do not carry over.
                Data.TempOriginalProcedureName = null;

                Data.ElectronicSignature.ClearPendingState();
            }

            base.CommitStatus();
        }

        internal override void RollbackStatus()
        {
            // remove reserved storage if version is restored
            if (DataLoaded)
            {
                // Rollback clears the same two values as CommitStatus before calling the base.
                Data.TempOriginalProcedureName = null;

                Data.ElectronicSignature.ClearPendingState();
            }

            base.RollbackStatus();
        }

        protected override void CheckDelete(bool recursive)
        {
            Reload(ItemReloadOptions.LoadHeaderDataOnly); // avoid delete from inconsistent state

            AccessCheck.CheckAccess(this);

            // A redirected sequence cannot be deleted recursively; a non-recursive delete passes
            // this check.
            if (RedirectInfo.RedirectUrl != null)
            {
                // redirected items get confused, if redirect info is removed, do not allow to delete them
                if (recursive)
                {
                    throw new InvalidOperationException(string.Format(
                                                            CultureInfo.CurrentCulture,
                                                            ErrorMessages.CannotWriteSequenceIsRedirected, this));
                }
            }

            if (Locked)
            {
                IDataItem top = TopLockingItem;
                // A locked sequence can be deleted only if the delete is non-recursive, the
                // sequence is itself the top locking item and the user has the
                // DeleteLockedSequence privilege. In every other case the error names the top
                // locking item.
                if (!(top as Sequence == this && AccessCheck.HasPrivilege(this, "DeleteLockedSequence")) || recursive)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ItemIsLocked, top));
                }
            }
        }

        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            // Writes the hashed content: base data, then the scalar properties, designated states
            // and table layout. The order of writes is part of the hash, so reordering changes the
            // hash of existing items.
            base.WriteDataToHashStream(writer);
            writer.WriteString(Title);
            writer.WriteString(Instrument);
            writer.WriteString(Server);
            writer.WriteString(PreferredChannel);
            writer.WriteString(PreferredReportDefinitionName);
            writer.WriteString(PreferredDataPresentationLayoutName);

            writer.WriteEnum(DesignatedSignatureStates);

            writer.WriteString(TableLayout);

            if (writer.IsVerifying)
            {
                // When verifying, the written field collection depends on the hash method stored
                // with the item. Newer methods use the filtered collection and, from the
                // sequence-hash method on, the two former external default names too.
                if (writer.Method >= ItemHashMethod.ExcludeSomeSampleFields)
                {
                    // SampleClass and SampleSet have been removed from the field collection
                    var collection = FieldCollection.GetCollectionForHash(Data.InjectionFields, DS.SampleDefaults.OriginalPropertyFields, DS.SampleDefaults.ClassicFields72SR1);
                    writer.WriteObject(collection);
                    if (writer.Method >= ItemHashMethod.ExcludeSomeSampleFieldsInSequenceHash)
                    {
                        writer.WriteString(Data.ExtensibleSequenceData.FormerExternalDefaultReportTemplate);
                        writer.WriteString(Data.ExtensibleSequenceData.FormerExternalDefaultDataPresentationLayout);
                    }
                }
                else
                {
                    // Oldest method: every injection field except Guid, NumberOfReinjections and
                    // AutoDilutionRatio, in collection order.
                    FieldCollection collection = new FieldCollection();

                    // this is the pre-5.5 version including SampleClass and SampleSet, but excluding the Guid acquired by ECM and the formerly-renamed-fields
                    foreach (var field in Data.InjectionFields)
                    {
                        if (!field.MappingName.Equals("Guid") &&
                            !field.MappingName.Equals("NumberOfReinjections") &&
                            !field.MappingName.Equals("AutoDilutionRatio"))
                        {
                            collection.Add(field);
                        }
                    }
                    writer.WriteObject(collection);
                }
            }
            else
            {
                // the current version has been renamed in 7.2 SR1 including SampleClass too, while still excluding NumberOfReinjections and AutoDilutionRatio
                var collection = FieldCollection.GetCollectionForHash(Data.InjectionFields, DS.SampleDefaults.OriginalPropertyFields, DS.SampleDefaults.ClassicFields72SR1);
                // When a new hash is created, the newest form is always written, and NeedAtLeast
                // requires at least the ExcludeSomeSampleFieldsInSequenceHash method.
                writer.WriteObject(collection);
                writer.WriteString(Data.ExtensibleSequenceData.FormerExternalDefaultReportTemplate);
                writer.WriteString(Data.ExtensibleSequenceData.FormerExternalDefaultDataPresentationLayout);

                writer.NeedAtLeast(ItemHashMethod.ExcludeSomeSampleFieldsInSequenceHash);
            }

            // During loading for verification, CreatedByQualificationRun content is read only for SchemaVersions.VersionWithCreatedByValidationRun
            // and later. For items with older schema versions, the property is ignored, because the underlying schema does not contain this information.
            // If a sequence created by a qualification run has been used before and such sequence item's version is at the maximum
            // the hash no longer covers CreatedByQualificationRun => decreased security.
            // Thus downgrade is only allowed, if CreatedByQualification is not set.
            if (CreatedByQualificationRun)
            {
                // Written only when true, so a sequence without the flag hashes the same as one
                // stored before the flag existed.
                writer.WriteBool(CreatedByQualificationRun);
            }

            // The injection custom fields, sequence custom fields and sequence custom field values
            // close the hash, in that order.
            writer.WriteObject(Data.InjectionCustomFields);
            writer.WriteObject(Data.SequenceCustomFields);
            writer.WriteObject(Data.SequenceCustomFieldValues);
        }
        #endregion

        /// <summary>
        ///  Indicates whether the item with its children should be bulkloaded in case its sequence is bulkloading
        /// </summary>
        internal override bool ChildrenVersionListBulkLoad
        {
            get
            {
                return true; // childitem's bulkload should be governed by its parent sequence
            }

        }

        internal override IEnumerable<IIdentity> GetAdditionalReferencedVersionedIdentities()
        {
            foreach (IIdentity identity in base.GetAdditionalReferencedVersionedIdentities())
            {
                yield return identity;
            }

            // The redirect user, when set, is yielded after all base identities.
            IIdentity redirectUser = Data.RedirectInfo.User;

            if (redirectUser != null)
            {
                yield return redirectUser;
            }
        }
        protected override Dictionary<Guid, ITransactionLogEntry> GetReferencedVersionedTransactionsImpl()
        {
            Dictionary<Guid, ITransactionLogEntry> transactions = base.GetReferencedVersionedTransactionsImpl();

            // Signature transactions are merged into the base map by Id, and an Id already present
            // is overwritten. The signature must be the concrete ElectronicSignature type.
            ElectronicSignature electronicSignature = ElectronicSignature as ElectronicSignature;

            foreach (var transaction in electronicSignature.GetReferencedTransactions())
            {
                transactions[transaction.Id] = transaction;
            }

            return transactions;
        }

        protected override IEnumerable<KeyValuePair<string, DetailsPair>> GetDataAuditTrailDescriptionsAndDetails(ItemOperation operation)
        {
            // Chooses the audit texts. A creation from an e-workflow procedure yields one text and
            // stops. Creation from injection query results yields another and stops. Otherwise the
            // base entries are passed through unless the creation was found not to be a copy.
            bool createdViaCopy = true;

            // a new sequence
            if (operation == ItemOperation.Create)
            {
                // redirected sequences are primarily intended as raw data archives and shall not be copied any more
                // yet, the original sequence object (in the modified state) is stored in the redirected folder for historical reasons
                // and as part of the process to maintain a copy of raw data only in the redirected folder instead (while the new generated revision gets rid of raw data)
                // in this case, we don't default the operation to "Copy" (but leave empty as in the case of "Create")
                // illegal state handling:
                // the user has no rights to delete redirected sequences anymore, to prevent that the signature information gets lost
                // if a redirected sequence is deleted and re-inserted (note however that this is still possible yet not handled for sequences in a folder that have been redirected with a Chromeleon version before 7.2, at least for sequences with signature status "unsigned", because here the user has still sufficient rights for a direct database operation)
                if (ShowCopyAuditTrailEntries && OriginalUrl != null && OriginalUrl.Host.Length > 0)
                {
                    // current OriginalUrl is non-empty, thus was already set, no "artificial" modification of ItemOperation.Create
                    createdViaCopy = false;
                }
                else if (OriginalProcedure != null && (OriginalProcedure as DataItem).OriginalUrl != null)
                {
                    // A new sequence whose original procedure carries an OriginalUrl gets only the
                    // e-workflow text, formatted with that URL.
                    createdViaCopy = false;
                    string auditTrailCreatedFromEWorkflow = string.Format(CultureInfo.CurrentCulture, Resources.ObjectAuditTrailCreatedFromEWorkflowDescription, (OriginalProcedure as DataItem).OriginalUrl);
                    yield return new KeyValuePair<string, DetailsPair>(auditTrailCreatedFromEWorkflow, null);
                    yield break;
                }
            }

            // Checked for every operation, but the check holds only for an inserted item without
            // an OriginalUrl.
            if (BeingCreatedFromInjectionQueryResults())
            {
                yield return new KeyValuePair<string, DetailsPair>(Resources.ObjectAuditTrailCreatedFromInjectionQueryResults, null);
                yield break;
            }

            // only for sequences redirected via fallback mechanism we may still copy them instead of creating them from scratch
            if (createdViaCopy)
            {
                foreach (var auditTrailEntry in base.GetDataAuditTrailDescriptionsAndDetails(operation))
                {
                    yield return auditTrailEntry;
                }
            }
        }

        internal override bool DoNotChangeLastUpdate
        {
            // While resign states are pending, the last-update information is left unchanged.
            get { return ((ElectronicSignature)ElectronicSignature).PendingResignStates != SignatureStates.Unsigned; }
        }

        /// <summary>
        /// Loads this sequence alone, or, when the parent is bulk loading, loads the data of all
        /// unloaded sibling sequences with one adapter call. Bulk loading is skipped for
        /// server-internal caches and moved items.
        /// </summary>
        protected override void LoadData()
        {
            // check if sequence is being bulk-loaded
            bool isBulkLoad = Parent != null &&
                !Cache.IsServerInternal &&
                !Moved &&
                ItemCache.IsBulkLoadingParent(Parent);

            // bulk load only if
            // - parent item is being bulkloaded
            // - this item's data hasn't been loaded yet
            // - some of the other children in the parent's list are not being bulk loaded
            if (isBulkLoad)
            {
                // This sequence must be found among the parent's children. If it is not, it loads
                // alone, and a child collection that was not loaded before this check is disposed
                // again.
                IParentItemInternal parent = Parent as IParentItemInternal;
                bool childrenLoaded = parent.ChildrenLoaded;
                IChildCollection parentChildren = Parent.Children as IChildCollection;

                // the item must be among the parent's children
                if (!parentChildren.Any(child => child.Equals(this)))
                {
                    isBulkLoad = false;

                    // If the children were loaded before initially, this may change the underlying collection.
                    // If it were loaded initially after calling CreateChildCollection, the collection is already recreated with this item available.
                    if (!childrenLoaded)
                    {
                        parent.DisposeChildCollection();
                    }
                }
            }

            if (!isBulkLoad)
            {
                base.LoadData();

                return;
            }

            List<IDataItem> bulkLoadItems = new List<IDataItem>();

            // create new empty sequence data                
            try
            {
                IItemList containingList = ContainingList;
                // Collects every sibling in the containing list whose data is not loaded and which
                // is not in a transaction, plus this sequence even if it is in one. Each must be a
                // Sequence, as the later casts assume.
                foreach (IDataItem bulkedItem in containingList)
                {
                    DataItem bulkedDataItem = bulkedItem as DataItem;
                    if (!bulkedDataItem.DataLoadedNoRenew)
                    {
                        if (bulkedItem.Transaction == null || Equals(bulkedItem))
                        {
                            bulkLoadItems.Add(bulkedItem);
                        }
                    }
                }

                foreach (IDataItem bulkLoadItem in bulkLoadItems)
                {
                    Sequence seq = bulkLoadItem as Sequence;
                    // Each collected sequence first gets empty data, is marked as not outdated and
                    // is initialised, so the adapter can fill all of them in one LoadChildrenData
                    // call on the parent.
                    seq.Data = new SequenceData(bulkLoadItem as DataItem);
                    seq.MayBeOutdated = false;
                    seq.InitDataAfterNew();
                }

                // bulk load child data
                IDataSourceAdapter dataSourceAdapter = ConnectionAdapter as IDataSourceAdapter;
                dataSourceAdapter.LoadChildrenData(Parent, bulkLoadItems, ParentRelation);

                // after loading, register the events and remember original state
                foreach (IDataItem bulkItem in bulkLoadItems)
                {
                    // After loading, events are registered and the loaded state is kept as the
                    // original for every collected sequence.
                    Sequence seq = bulkItem as Sequence;
                    seq.InitDataAfterLoadOrCreate();
                    seq.KeepOriginalData();
                }
            }
            catch
            {
                // On any failure, the data of all collected sequences is set back to null so they
                // count as not loaded, and the exception is rethrown.
                foreach (IDataItem bulkItem in bulkLoadItems)
                {
                    Sequence seq = bulkItem as Sequence;
                    seq.Data = null; // not loaded
                }

                throw;
            }
        }

        /// <summary>
        /// If any injection has a custom field with mapping name CreatedFromInjQueryResults_CustomFieldMappingName and this is the first version of the sequence, it is created from injection query results.
        /// </summary>
        private bool BeingCreatedFromInjectionQueryResults()
        {
            // True only for an inserted item without an OriginalUrl whose injections have a custom
            // field with the marker mapping name.
            if (this.Inserted && this.OriginalUrl == null && (Injections != null) && (Injections.CustomFields != null))
            {
                return Injections.CustomFields.Any(item => (item.MappingName == CreatedFromInjQueryResults_CustomFieldMappingName));
            }

            return false;
        }

        #region Serialization
        /// <summary>
        /// Exports the scalar properties under their localised display names, followed by the
        /// import flags, the qualification flag, a hash of the table layout and the notification
        /// settings.
        /// </summary>
        private void WriteSequenceProperties(ICmFormattedSerializationTarget target)
        {
            // redirection to report definitions from other server branches can be set as absolute link, so absolute link is allowed to be exported
            string absoluteUriOrName;
            Uri preferredReportDefinitionNameUri = UriHelper.ConvertToUri(PreferredReportDefinitionName, UriKind.Absolute);
            if (preferredReportDefinitionNameUri != null)
            {
                // Absolute links are exported unescaped, so an escaped space such as %20 is
                // written as a plain space. Plain names go out unchanged.
                absoluteUriOrName = Uri.UnescapeDataString(preferredReportDefinitionNameUri.AbsoluteUri);
            }
            else
            {
                absoluteUriOrName = PreferredReportDefinitionName;
            }

            // the same as above applies for PreferredDataPresentationLayoutName
            string preferredDataPresentationLayoutName;
            Uri uriPreferredDataPresentationLayoutName = UriHelper.ConvertToUri(PreferredDataPresentationLayoutName, UriKind.Absolute);
            if (uriPreferredDataPresentationLayoutName != null)
            {
                preferredDataPresentationLayoutName = Uri.UnescapeDataString(uriPreferredDataPresentationLayoutName.AbsoluteUri);
            }
            else
            {
                preferredDataPresentationLayoutName = PreferredDataPresentationLayoutName;
            }

            // Null values become empty strings, so every property line is written.
            var propertyMapping = new[]
                {
                    new {
                        PropertyName = PropertyTitle,
                        Value = Title != null ? Title : string.Empty
                    },
                    new {
                        PropertyName = PropertyInstrument,
                        Value = Instrument != null ? Instrument : string.Empty
                    },
                    new {
                        PropertyName = PropertyServer,
                        Value = Server != null ? Server : string.Empty
                    },
                    new {
                        PropertyName = PropertyPreferredChannel,
                        Value = PreferredChannel != null ? PreferredChannel : string.Empty
                    },
                    new {
                        PropertyName = PropertyPreferredReportDefinitionName,
                        // PreferredReportDefinitionName is serialized more or less relatively,
                        // i.e. without base url of the sequence. But because the same export/import
                        // logic is used for read only display in the client of items with different
                        // base urls, the following is the wrong condition to handle relative and
                        // absolute links: if (preferredReportDefinitionNameUri != null)
                        Value = absoluteUriOrName != null ? absoluteUriOrName : string.Empty
                    },

                    new {
                        PropertyName = PropertyPreferredDataPresentationLayoutName,
                        Value = preferredDataPresentationLayoutName != null ? preferredDataPresentationLayoutName : string.Empty
                    },
                };

            GlobalizedPropertyAttributeInfo info = new GlobalizedPropertyAttributeInfo(typeof(Sequence));

            foreach (var item in propertyMapping)
            {
                target.WriteProperty(
                    info.GetPropertyAttributeValue(
                        item.PropertyName,
                        GlobalizedPropertyAttributeType.DisplayNameId),
                    item.Value);
            }

            // Imported is always written; DisplayingImportedResults only for imported sequences.
            target.WriteYesNo(
                info.GetPropertyAttributeValue(
                    PropertyImported,
                    GlobalizedPropertyAttributeType.DisplayNameId),
                 Imported);

            if (Imported)
            {
                target.WriteYesNo(
                    info.GetPropertyAttributeValue(
                        PropertyDisplayingImportedResults,
                        GlobalizedPropertyAttributeType.DisplayNameId),
                     DisplayingImportedResults);
            }

            target.WriteYesNo(
                SequenceResources.CreatedByQualificationRun_DisplayName,
                CreatedByQualificationRun);

            {
                // The table layout is exported as a hash value only, 0 when empty. TableLayout is
                // empty while the default layout is in use.
                int hash = string.IsNullOrEmpty(TableLayout) ? 0 : TableLayout.GetHashCode();
                target.WriteHashValue(info.GetPropertyAttributeValue(PropertyTableLayoutName, GlobalizedPropertyAttributeType.DisplayNameId), hash);
            }

            // Notification settings are written only when they exist, which needs loaded
            // extensible data.
            if (NotificationSettings != null)
            {
                target.WriteObject(info.GetPropertyAttributeValue(PropertyNotificationSettings, GlobalizedPropertyAttributeType.DisplayNameId), NotificationSettings);
            }
        }

        /// <summary>
        /// Writes a signature sub-node with the designated states, the status text, and the
        /// operator, time and comment of the submit, review and approve entries. A missing log
        /// entry gives empty strings.
        /// </summary>
        private void WriteSignatureNode(ICmFormattedSerializationTarget target)
        {
            GlobalizedPropertyAttributeInfo info = new GlobalizedPropertyAttributeInfo(typeof(Sequence));
            ICmFormattedSerializationTarget signatureNode = target.AddSubObject(ElectronicSignatureResources.SignatureNodeName, ElectronicSignatureResources.SignatureNodeType);

            signatureNode.WriteProperty(
                info.GetPropertyAttributeValue(PropertyDesignatedSignatureStates, GlobalizedPropertyAttributeType.DisplayNameId),
                DesignatedSignatureStates.ToLocalizedDesignatedString());

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(SignatureStatus));

            // Do not use ToLocalizedString() here, because it does not make sense for status inspection
            signatureNode.WriteProperty(
                ElectronicSignatureResources.SignStatus_DisplayName,
                converter.ConvertToString(ElectronicSignature.Status));

            signatureNode.WriteProperty(
                ElectronicSignatureResources.SubmitOperator_DisplayName,
                ElectronicSignature.SubmitLogEntry != null ?
                    ElectronicSignature.SubmitLogEntry.User.Name :
                    string.Empty);

            signatureNode.WriteProperty(
                ElectronicSignatureResources.SubmitTime_DisplayName,
                ElectronicSignature.SubmitLogEntry != null ?
                    ElectronicSignature.SubmitLogEntry.StartTime.ToString() :
                    string.Empty);

            signatureNode.WriteProperty(
                ElectronicSignatureResources.SubmitComment_DisplayName,
                ElectronicSignature.SubmitLogEntry != null ?
                    ElectronicSignature.SubmitLogEntry.Comment :
                    string.Empty);

            signatureNode.WriteProperty(
                ElectronicSignatureResources.ReviewOperator_DisplayName,
                ElectronicSignature.ReviewLogEntry != null ?
                    ElectronicSignature.ReviewLogEntry.User.Name :
                    string.Empty);

            signatureNode.WriteProperty(
                ElectronicSignatureResources.ReviewTime_DisplayName,
                ElectronicSignature.ReviewLogEntry != null ?
                    ElectronicSignature.ReviewLogEntry.StartTime.ToString() :
                    string.Empty);

            signatureNode.WriteProperty(
                ElectronicSignatureResources.ReviewComment_DisplayName,
                ElectronicSignature.ReviewLogEntry != null ?
                    ElectronicSignature.ReviewLogEntry.Comment :
                    string.Empty);

            signatureNode.WriteProperty(
                ElectronicSignatureResources.ApproveOperator_DisplayName,
                ElectronicSignature.ApproveLogEntry != null ?
                    ElectronicSignature.ApproveLogEntry.User.Name :
                    string.Empty);

            signatureNode.WriteProperty(
                ElectronicSignatureResources.ApproveTime_DisplayName,
                ElectronicSignature.ApproveLogEntry != null ?
                    ElectronicSignature.ApproveLogEntry.StartTime.ToString() :
                    string.Empty);

            signatureNode.WriteProperty(
                ElectronicSignatureResources.ApproveComment_DisplayName,
                ElectronicSignature.ApproveLogEntry != null ?
                    ElectronicSignature.ApproveLogEntry.Comment :
                    string.Empty);
        }

        /// <summary>
        /// Header text and visibility of one default table column; the setters are private, so a
        /// value is fixed once built.
        /// </summary>
        private struct LayoutColumn
        {
            public LayoutColumn(string displayName, bool visible) : this()
            {
                this.DisplayName = displayName;
                this.Visible = visible;
            }

            public string DisplayName { get; private set; }
            public bool Visible { get; private set; }
        }

        /// <summary>
        /// Builds the default columns from the injections' item properties, keyed by property name
        /// and skipping names ending in _Value or _BindingValue as well as Category. The display
        /// name falls back from the globalized resource to the descriptor's description and then
        /// its display name, and a property left without any name is skipped. ViewDefaultLayout
        /// affects only NumberOfReinjections.
        /// </summary>
        private Dictionary<string, LayoutColumn> GetDefaultSequenceViewLayoutColumns(bool ViewDefaultLayout)
        {
            var columns = new Dictionary<string, LayoutColumn>();

            var info = new GlobalizedPropertyAttributeInfo(typeof(Injection));

            foreach (PropertyDescriptor item in Injections.GetItemProperties(null))
            {
                if (!item.Name.EndsWith("_Value", StringComparison.OrdinalIgnoreCase)
                    && !item.Name.EndsWith("_BindingValue", StringComparison.OrdinalIgnoreCase)
                    && item.Name != "Category")
                {
                    string displayName = info.GetPropertyAttributeValue(item.Name, GlobalizedPropertyAttributeType.DisplayNameId);
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = item.Description;
                    }

                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = item.DisplayName;
                    }

                    if (item.Name == "InjectVolume")
                    {
                        // InjectVolume gets its default unit appended in brackets; for a unit of
                        // ml, the header text is followed by [ml]. The first type definition of
                        // the field must be numeric.
                        var injectVolumeField = Injections.Fields["InjectVolume"];
                        var injectVolumeType = injectVolumeField.TypeDefinitionCollection.First().Value;
                        var injectVolumeNumericType = injectVolumeType as Mivotor.Chromeleon.Common.DataTypes.ITypeNumeric;
                        if (!string.IsNullOrEmpty(injectVolumeNumericType.DefaultUnit))
                        {
                            displayName += " [" + injectVolumeNumericType.DefaultUnit + "]";
                        }
                    }

                    if (!string.IsNullOrEmpty(displayName))
                    {
                        LayoutColumn layoutColumn;

                        switch (item.Name)
                        {
                            case "Identification":
                                // Identification is hidden and labelled with the first part of
                                // SamplePropertyNames.Identification before the delimiter, not
                                // with the resolved display name.
                                string oldDefaultDisplayName = SamplePropertyNames.Identification.Split(new[] {SamplePropertyNames.Delimiter},
                                    StringSplitOptions.None)[0];
                                layoutColumn = new LayoutColumn(oldDefaultDisplayName, false);
                                break;
                            case "IsRetentionTimeStandard":
                            case "AutoDilutionRatio":
                            case "Guid":
                                layoutColumn = new LayoutColumn(displayName, false);
                                break;
                            case "NumberOfReinjections":
                                if (!ViewDefaultLayout)
                                {
                                    layoutColumn = new LayoutColumn(displayName, false);
                                }
                                else
                                {
                                    layoutColumn = new LayoutColumn(displayName, true);
                                }
                                break;
                            default:
                                layoutColumn = new LayoutColumn(displayName, true);
                                break;
                        }
                        // Dictionary.Add throws if a property name repeats.
                        columns.Add(item.Name, layoutColumn);
                    }
                }
            }

            // SingleInjectionLocked is always added last and visible.
            var columnLocked = new LayoutColumn(SequenceResources.SingleInjectionLocked, true);
            columns.Add("SingleInjectionLocked", columnLocked);

            return columns;
        }

        /// <summary>
        /// Writes the default layout node: the preferred channel, or Chromatogram when none is set,
        /// as Visible, then each default column with its visible or hidden text. The node type name
        /// comes from s_SequenceViewLayoutType, so WriteTo calls this only once that type is
        /// resolved.
        /// </summary>
        private void WriteDefaultSequenceViewLayout(ICmFormattedSerializationTarget target)
        {
            ICmFormattedSerializationTarget layoutNode = target.AddSubObject(SequenceResources.TableColumnsNodeName, s_SequenceViewLayoutType.Name, Id.ToString());

            if (!string.IsNullOrEmpty(PreferredChannel))
            {
                layoutNode.WriteProperty(PreferredChannel, "Visible");
            }
            else
            {
                layoutNode.WriteProperty("Chromatogram", "Visible");
            }

            var columns = GetDefaultSequenceViewLayoutColumns(true);
            foreach (KeyValuePair<string, LayoutColumn> item in columns)
            {
                layoutNode.WriteProperty(item.Value.DisplayName, item.Value.Visible ? SequenceResources.VisibleColumnDisplayValue : SequenceResources.HiddenColumnDisplayValue);
            }
        }

        /// <summary>
        /// Adds to a stored layout every default column whose property name is not yet among its
        /// OriginalName values. Each new element clones the first existing column element and
        /// replaces its header, original name, description and visibility, written as Y or N.
        /// NumberOfReinjections is hidden here because the columns are built with ViewDefaultLayout
        /// false.
        /// </summary>
        private XmlDocument AddMissingColumns(XmlDocument viewLayoutDoc)
        {
            try
            {
                var availableColumns = GetDefaultSequenceViewLayoutColumns(false);
                var availOriginalNames = availableColumns.Keys.ToList();
                XDocument viewLayoutXDoc = viewLayoutDoc.ToXDocument();
                XElement rootElement = viewLayoutXDoc.Root.Element("SequenceEditorViewLayout");
                List<XElement> elements = rootElement.Elements("IColumnVisibilityManagement").ToList();
                var nameColumns = elements.Select(layout => (string)layout.Element("OriginalName").Attribute("value")).ToList();
                var missingColumns = availOriginalNames.Except(nameColumns).ToList();

                if (missingColumns.Any())
                {
                    foreach (string item in missingColumns)
                    {
                        XElement copy = new XElement(elements.ElementAt(0));
                        copy.Element("HeaderText").SetAttributeValue("value", availableColumns[item].DisplayName);
                        copy.Element("OriginalName").SetAttributeValue("value", item);
                        copy.Element("Description").SetAttributeValue("value", item);
                        copy.Element("Visible").SetAttributeValue("value", availableColumns[item].Visible ? "Y" : "N");

                        rootElement.Add(copy);
                    }

                    XmlDocument temp = viewLayoutXDoc.ToXmlDocument();

                    return temp;
                }
            }
            catch (Exception)
            {
                // do nothing, we just export previous viewLayout
            }
            // The unchanged document is returned when nothing was missing or when reading or
            // editing the XML failed, for example with a layout that has no column elements.
            return viewLayoutDoc;
        }

        /// <summary>
        /// Notification settings of the entire sequence, including notifications for batches.
        /// </summary>
        [GlobalizedProperty(DescriptionId = PropertyNotificationSettings + "_Description", DisplayNameId = NotificationSettingsDisplayName)]
        public NotificationSettings NotificationSettings
        {
            get
            {
                // Null without extensible data. The setter marks the item changed and notifies
                // only when the extensible data exists.
                if (Data != null && Data.ExtensibleSequenceData != null)
                {
                    return Data.ExtensibleSequenceData.NotificationSettings;
                }
                return null;
            }

            set
            {
                if (Data != null && Data.ExtensibleSequenceData != null)
                {
                    SetChanged();
                    Data.ExtensibleSequenceData.NotificationSettings = value;
                    OnPropertyChanged(PropertyNotificationSettings);
                }
            }
        }

        /// <summary>
        /// For changes made inside the existing NotificationSettings object: it marks the item
        /// changed and notifies without replacing the object.
        /// </summary>
        public void NotificationSettingsChanged()
        {
            SetChanged();
            OnPropertyChanged(PropertyNotificationSettings);
        }

        /// <summary>
        /// Writes the export in a fixed order: name, sequence properties, signature node, custom
        /// field values, injections keyed by relative id, table columns, then custom formulas.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            GlobalizedPropertyAttributeInfo dataItemInfo = new GlobalizedPropertyAttributeInfo(typeof(DataItem));

            target.WriteProperty(
                 dataItemInfo.GetPropertyAttributeValue(DataItem.PropertyDataItemName, GlobalizedPropertyAttributeType.DisplayNameId),
                 Name);

            // export sequence properties
            WriteSequenceProperties(target);

            // export electronic signature

            WriteSignatureNode(target);

            ICmFormattedSerializationTarget customFieldsNode = target.AddSubObject(SequenceResources.CustomFieldsNodeName, SequenceResources.CustomFieldsNodeType);

            foreach (CustomField field in Data.SequenceCustomFields)
            {
                // Each custom field must have a value with the same mapping name, and that value
                // must be non-null for ToString.
                ICustomFieldValue value = Data.SequenceCustomFieldValues.GetByMappingName(field.MappingName);
                customFieldsNode.WriteProperty(field.ShortName, value.Value.ToString());
            }

            // export Injectioncaption + list of children without recursion
            ICmFormattedSerializationTarget injectionNode = target.AddSubObject(SequenceResources.InjectionsNodeName, SequenceResources.InjectionsNodeType);

            foreach (Injection injection in Injections)
            {
                injectionNode.WriteObject(injection.Name.ToString(),
                    injection, injection.RelativeId.ToString());
            }

            // Type.GetType returns null if the type cannot be loaded. In that case the lookup is
            // repeated on the next export, and no table columns are written this time.
            if (s_SequenceViewLayoutType == null)
            {
                s_SequenceViewLayoutType = System.Type.GetType("Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorViewLayout, Mivotor.SequenceEditorControl");
            }

            if (s_SequenceViewLayoutType != null)
            {
                // A custom layout is parsed, given its missing columns and read back as the layout
                // object, which is written only if it implements ICmFormattedSerializable; LoadXml
                // throws on invalid XML. A default or empty layout writes the default columns
                // instead.
                if (!TableLayoutIsDefault && !string.IsNullOrEmpty(TableLayout))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(TableLayout);

                    XmlDocument output = AddMissingColumns(doc);

                    CmDataReader reader = new CmDataReader(output);
                    reader.Source.RegisterKnownObject(s_SequenceViewLayoutType);
                    object sequenceViewLayout;
                    if (reader.Source.ReadKnownObject("SequenceEditorViewLayout", out sequenceViewLayout, false) && sequenceViewLayout != null)
                    {
                        ICmFormattedSerializable csfs = sequenceViewLayout as ICmFormattedSerializable;
                        if (csfs != null)
                        {
                            target.WriteObject(SequenceResources.TableColumnsNodeName, csfs, Id.ToString());
                        }
                    }
                }
                else
                {
                    WriteDefaultSequenceViewLayout(target);
                }
            }

            // export formulas
            CustomFormulaSourceHelper.WriteCustomFormulas(target, this);
        }
        #endregion

        #region Revert
        /// <summary>
        /// Revert filter for one old/new pair. The new version is checked unless it is null, in
        /// which case the old one is; the parent is taken the same way. It accepts signals,
        /// chromatograms, injections, spectral fields and audit trails whose parent is an
        /// injection. Because &amp;&amp; binds before ||, other audit trails are rejected.
        /// </summary>
        private bool RevertInjectionsOnly(IDataItem oldVersion, IDataItem newVersion)
        {
            IDataItem item = newVersion;
            if (item == null)
            {
                item = oldVersion;
            }

            IDataItem parentItem = null;
            if (newVersion != null)
            {
                parentItem = newVersion.Parent;
            }

            if (parentItem == null && oldVersion != null)
            {
                parentItem = oldVersion.Parent;
            }

            return item is ISignal ||
                   item is IChromatogram ||
                   item is IInjection ||
                   item is IAuditTrail && parentItem is IInjection ||
                   item is ISpectralField;
        }

        #endregion
        #region ICustomFormulaSource

        #region Public Methods

        /// <summary>
        /// Add a copy of the given CustomFormula to the sequence
        /// If the CustomFormula already exists then add fails and calling method false.
        /// </summary>
        public bool AddCustomFormula(ICustomFormula formula)
        {
            // Names are compared ignoring case. If a formula with the name already exists, nothing
            // is added and false is returned. A new CustomFormula built from the argument is
            // stored, not the argument itself.
            if (!Data.ExtensibleSequenceData.CustomFormulas.Any(f => string.Equals(f.Name, formula.Name, StringComparison.OrdinalIgnoreCase)))
            {
                Data.ExtensibleSequenceData.CustomFormulas.Add(new CustomFormula(formula));

                SetChanged();

                OnSourceChanged("add");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Get a custom formula in the current sequence given by formula name.  Return null if not found.
        /// </summary>
        /// <param name="name">The formula name</param>
        public ICustomFormula GetCustomFormula(string name)
        {
            // Returns the first formula whose name matches ignoring case, or null.
            return Data.ExtensibleSequenceData.CustomFormulas.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Get all the custom formulas in the current sequence.  Will return an empty collection if no formulas exist.
        /// </summary>
        public IEnumerable<ICustomFormula> GetCustomFormulas()
        {
            // Returns the stored list itself, not a copy.
            return Data.ExtensibleSequenceData.CustomFormulas;
        }

        /// <summary>
        /// Remove a custom formula from the sequence by name.  If the formula does not exist then return false.
        /// </summary>
        /// <param name="name">The name of the formula</param>
        public bool RemoveCustomFormula(string name)
        {
            var formula = GetCustomFormula(name);
            if (formula != null)
            {
                // RemoveAll with the found name removes every formula whose name matches ignoring
                // case.
                Data.ExtensibleSequenceData.CustomFormulas.RemoveAll(f => string.Equals(f.Name, formula.Name, StringComparison.OrdinalIgnoreCase));

                SetChanged();

                OnSourceChanged("remove");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Update a formula definition.  If the formula does not exist then return false.
        /// </summary>
        /// <param name="formula">The formula to update</param>
        public bool UpdateCustomFormula(ICustomFormula formula)
        {
            var existingFormula = GetCustomFormula(formula.Name);
            if (existingFormula != null)
            {
                // The formula is replaced in place at the first matching index, so it keeps its
                // position. A new CustomFormula is built from the argument.
                var index = Data.ExtensibleSequenceData.CustomFormulas.FindIndex(f => string.Equals(f.Name, existingFormula.Name, StringComparison.OrdinalIgnoreCase));
                Data.ExtensibleSequenceData.CustomFormulas[index] = new CustomFormula(formula);

                SetChanged();

                OnSourceChanged("update");

                return true;
            }

            return false;
        }
        #endregion

        #region Extensions
        /// <summary>
        /// The extension of the source
        /// </summary>
        public string SourceExtension
        {
            get { return Extension; }
        }

        public string SourceName
        {
            get { return Name; }
        }

        public event CustomFormulaSourceChangedEventHandler SourceChanged;

        /// <summary>
        /// Raised after each add, remove or update, with the action text add, remove or update;
        /// SetChanged has already run by then.
        /// </summary>
        private void OnSourceChanged(string action)
        {
            if (SourceChanged != null)
            {
                SourceChanged(this, new CustomFormulaSourceChangedEventArgs(action));
            }
        }
        #endregion
        #endregion
    }
}
