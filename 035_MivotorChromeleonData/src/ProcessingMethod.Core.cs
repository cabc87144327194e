/*
 * Implements the processing method item, a parent item that keeps its settings in a
 * ProcessingMethodData object and whose children are injections and reference spectra, grouped by
 * relation type. Copy constructors work in a fixed order: load the source, copy its data, run
 * InitializePass1, attach to the parent, copy the children and the custom formulas they reference,
 * run InitializePass2, and finish with InitDataAfterLoadOrCreate. Most properties forward to Data,
 * and setters call SetChanged and OnPropertyChanged. The class also hashes its contents, writes
 * and reads sub-targets for its child lists, checks child additions and removals, reverts to older
 * versions, and stores the custom formulas it serves as an ICustomFormulaSource.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Mivotor.Common.Globalization;
using log4net;
using System.Xml;
using Brimerel.Chromeleon.SieveData;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Data
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    public partial class ProcessingMethod : 
        ParentItem<ProcessingMethodData> ,
        IProcessingMethod,
        ISampleParent,
        ICmFormattedSerializable,
        ICmExtensibleDataObject,
        ICustomFormulaSource
    {
        /// <summary>
        /// Builds the data through the name-only constructor first, so Data exists before
        /// MoveToInternal attaches the item to parent with the Completion relation.
        /// </summary>
        public ProcessingMethod(string name, IParentItem parent) : this(name)
        {
            MoveToInternal(-1, parent, ParentChildRelationType.Completion);
        }

        #region Members

        /// <summary>
        /// Handed to FixedInjectionsSynchronization; the copy constructors assign the same logger
        /// again.
        /// </summary>
        private ILog m_Log = LogManager.GetLogger(typeof(ProcessingMethod));

        #endregion

        #region Data access

        /// <summary>
        /// The null check runs only after the base constructor has received name, and an empty
        /// string passes it. CreateData then runs, so every item built this way has data from the
        /// start.
        /// </summary>
        public ProcessingMethod(string name) : base(name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            this.CreateData();
        }

        /// <summary>
        /// Passes an empty name, which the null check in the name constructor accepts.
        /// </summary>
        public ProcessingMethod() : this(string.Empty)
        {
        }

        /// <summary>
        /// Create a new processing method from another processing method (that may belong to another database).
        /// </summary>
        public ProcessingMethod(IProcessingMethod processingMethod, string name, IParentItem parent) : this(processingMethod, name, parent, 
            delegate { return true; })
        {
        }

        /// <summary>
        /// Create a new processing method from another processing method.
        /// </summary>
        public ProcessingMethod(IProcessingMethod processingMethod, string name, IParentItem parent, 
            Predicate<IDataItem> copyChild) : this(processingMethod, name, parent, copyChild,
            delegate { return true; }, new CopyAborted())
        {
        }

        /// <summary>
        /// Create a new processing method from another processing method.
        /// </summary>
        private ProcessingMethod(IProcessingMethod processingMethod, string name, IParentItem parent,
            Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted)
            : base(processingMethod, name)
        {
            m_Log = LogManager.GetLogger(typeof(ProcessingMethod));
            // The timer and the UpdateFlagCopyScope stay open for the whole copy, so they cover
            // the child and custom formula copying as well as the data copy.
            using (var performanceTimer = new PerformanceTimer("ProcessingMethod.Copy", processingMethod.ToString(), PerformanceLog))
            using (new UpdateFlagCopyScope(this, processingMethod))
            {
            // fromPM and the DataItem casts are dereferenced below, so the source must be a
            // ProcessingMethod instance.
            var fromPM = processingMethod as ProcessingMethod;
            (processingMethod as DataItem).AssureAllDataLoaded();
            // AssureAllDataLoaded has just run, so BaseData is complete when it is copied with
            // this instance as the new owner.
            var baseData = ((DataItem) processingMethod).BaseData;

            Data = (ProcessingMethodData) baseData.Copy(this);
            // Pass 1 runs before the item is attached and before children are copied. Pass 2 is
            // deferred until the children and custom formulas are in place, and
            // InitDataAfterLoadOrCreate comes last so its event registration sees the finished
            // data.
            Data.InitializePass1(this, fromPM.Data);
            MoveToInternal(-1, parent, ParentChildRelationType.Completion);

            // copyChild, progressCallback and copyAborted are passed on unchanged. The public
            // overloads supply delegates that always return true and a new CopyAborted, so through
            // them every child is copied.
            CopyChildren(processingMethod, copyChild, progressCallback, copyAborted);
            // copy custom formula things
            CopyCustomFormulas(processingMethod);
            Data.InitializePass2(this, fromPM.Data);
            InitDataAfterLoadOrCreate();
            }
        }

        /// <summary>
        /// Create a new processing method from an existing version (identified by ID and name).
        /// </summary>
        /// <param name="processingMethod"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="versionInfo"></param>
        internal ProcessingMethod(IProcessingMethod processingMethod, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo) :
            base(processingMethod, id, name, versionInfo)
        {
            // Unlike the full copy, this version copy copies no children and stops after
            // InitializePass1. InitDataAfterVersionCopy below carries out the matching
            // InitializePass2 and the post-load step.
            m_Log = LogManager.GetLogger(typeof(ProcessingMethod));
            using (var performanceTimer = new PerformanceTimer("ProcessingMethod.Copy", processingMethod.ToString(), PerformanceLog))
            using (new UpdateFlagCopyScope(this, processingMethod))
            {
            (processingMethod as DataItem).AssureAllDataLoaded();
            ItemData baseData = (processingMethod as DataItem).BaseData;

            ProcessingMethodData data = baseData.Copy(this) as ProcessingMethodData;
            Data = data;
            // The as-casts assume the source is a ProcessingMethod, the same precondition as in
            // the full copy constructor.
            this.Data.InitializePass1(this, (processingMethod as ProcessingMethod).Data);
            MoveToInternal(-1, parent, ParentChildRelationType.Completion);
            // copy custom formula things
            CopyCustomFormulas(processingMethod);
            }
        }

        /// <summary>
        /// Create a new processing method from an existing version (identified by version transaction number).
        /// </summary>
        /// <param name="processingMethod"></param>
        /// <param name="versionTransactionNumber"></param>
        /// <param name="parent"></param>
        internal ProcessingMethod(IProcessingMethod processingMethod, long versionTransactionNumber, IParentItem parent)
            : base(processingMethod, versionTransactionNumber)
        {
            // Same steps as the id-based version copy, but the version is chosen by transaction
            // number and no UpdateFlagCopyScope is opened.
            m_Log = LogManager.GetLogger(typeof(ProcessingMethod));
            using (var performanceTimer = new PerformanceTimer("ProcessingMethod.Copy", processingMethod.ToString(), PerformanceLog))
            {
            (processingMethod as DataItem).AssureAllDataLoaded();
            ItemData baseData = (processingMethod as DataItem).BaseData;

            ProcessingMethodData data = baseData.Copy(this) as ProcessingMethodData;
            Data = data;
            this.Data.InitializePass1(this, (processingMethod as ProcessingMethod).Data);
            MoveToInternal(-1, parent, ParentChildRelationType.Completion);
            // copy custom formula things
            CopyCustomFormulas(processingMethod);
            }
        }

        /// <summary>
        /// Creates and copies no data; it only passes the cache, identifiers, parent, relative id
        /// and relation type to the base class.
        /// </summary>
        internal ProcessingMethod(ItemCache cache, Guid id, Guid copiedId,
            long versionTransactionNumber, string name, IParentItem parent, int relativeId,
            ParentChildRelationType relationType) : base(cache, id,
            copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        { }

        /// <summary>
        /// SourceExtension returns this same value for the custom formula source interface.
        /// </summary>
        public override string Extension
        {
            get
            {
                return "procmeth";
            }
        }

        public override bool TypeHasUrlLimit
        {
            get { return true; }
        }

        /// <summary>
        /// Versions returned by CurrentTypeVersion when the method holds system suitability tests
        /// or additional data.
        /// </summary>
        internal static readonly Version TypeVersionWithSst = SchemaVersions.VersionWithSstTable;
        internal static readonly Version TypeVersionWithAdditionalData = SchemaVersions.VersionWithProcessingMethodAdditionalData;

        /// <summary>
        /// Returns the most recent type version required for reading a given <see cref="ProcessingMethod"/>.
        /// </summary>
        public override Version CurrentTypeVersion
        {
            // The first matching case wins. A stored version above
            // TypeVersionWithUnversionedAdditionalItemData is kept. Next, additional item data
            // that needs database serialisation, on the method or on any Component, selects that
            // version. Then additional or extensible data selects TypeVersionWithAdditionalData,
            // and any system suitability test selects TypeVersionWithSst. Otherwise
            // MinimumTypeVersion is used. Example: a method with one test and nothing else yields
            // TypeVersionWithSst.
            get
            {
                if (BaseData.StoredTypeVersion > DataItem.TypeVersionWithUnversionedAdditionalItemData)
                {
                    return BaseData.StoredTypeVersion;
                }

                // OfType restricts the check to Component instances, so other IComponent
                // implementations in the list never raise the version.
                if (Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired ||
                    Components.OfType<Component>().Any(component => component.ComponentAdditionalData != null &&
                    component.ComponentAdditionalData.IsSerializationToDatabaseRequired))
                {
                    return TypeVersionWithUnversionedAdditionalItemData;
                }

                // A component only needs to have non-default extensible data here; it does not
                // need to require database serialisation.
                if (Data.AdditionalData.IsSerializationToDatabaseRequired ||
                    Components.OfType<Component>().Any(component => !component.ComponentExtensibleData.IsDefault))
                {
                    return TypeVersionWithAdditionalData;
                }

                if (SystemSuitabilityTests.Count > 0)
                {
                    return TypeVersionWithSst;
                }

                return MinimumTypeVersion;
            }
        }

        #endregion

        #region IProcessingMethod implementation
        /// <summary>
        /// The settings properties that follow return Data's sub-objects themselves, so callers
        /// change settings on those objects and no setter of this class is involved.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "AlgorithmVersions_DisplayName", DescriptionId = "AlgorithmVersions_Description")]
        public IAlgorithmVersions AlgorithmVersions
        {
            get { return Data.AlgorithmVersions; }
        }

        [GlobalizedProperty(DisplayNameId = "MsLibraryScreening_DisplayName",
            DescriptionId = "MsLibraryScreening_Description")]
        public IMSLibraryScreening MsLibraryScreening
        {
            get { return Data.MsLibraryScreening; }
        }

        [GlobalizedProperty(DisplayNameId = "CompositeScoring_DisplayName",
            DescriptionId = "CompositeScoring_Description")]
        public ICompositeScoring CompositeScoring
        {
            get { return Data.CompositeScoring; }
        }

        [GlobalizedProperty(DisplayNameId = "MsSettings_DisplayName",
            DescriptionId = "MsSettings_Description")]
        public IMsSettings MsSettings
        {
            get { return Data.MsSettings; }
        }

        [GlobalizedProperty(DisplayNameId = "MsDetection_DisplayName",
            DescriptionId = "MsDetection_Description")]
        public IMsDetection MsDetection
        {
            get { return Data.MsDetection; }
        }

        [GlobalizedProperty(DisplayNameId = "SmartDetection_DisplayName",
            DescriptionId = "SmartDetection_Description")]
        public ISmartDetection SmartDetection
        {
            get { return Data.SmartDetection; }
        }

        [GlobalizedProperty(DisplayNameId = "DetectionAlgorithm_DisplayName",
            ShortNameId = "DetectionAlgorithm_ShortName",
            DescriptionId = "DetectionAlgorithm_Description")]
        public DetectionAlgorithmMode DetectionAlgorithm
        {
            get { return this.Data.AlgorithmMode; }
            set
            {
                // Only a real change marks the item changed and raises the notification.
                // SetChanged runs before the value is stored, and the notification runs after.
                if (this.Data.AlgorithmMode != value)
                {
                    this.SetChanged();
                    this.Data.AlgorithmMode = value;
                    this.OnPropertyChanged(PropertyDetectionAlgorithm);
                }
            }
        }

        [GlobalizedProperty(DisplayNameId = "Title_DisplayName",
            ShortNameId = "Title_ShortName", DescriptionId = "Title_Description")]
        public StringValue Title
        {
            get
            {
                // Title can be answered without the full data. When only pre-fetched data is
                // loaded, the typed title from the pre-fetch record is returned.
                EnsureDataOrPreFetchedDataLoaded();
                if (DataLoaded)
                {
                    return this.Data.Title;
                }
                else
                {
                    return this.ProcessingMethodPreFetchedData.TypedTitle;
                }
            }
        }

        [GlobalizedProperty(DisplayNameId = "MatrixBlankSubtractionEnabled_DisplayName",
            ShortNameId = "MatrixBlankSubtractionEnabled_ShortName",
            DescriptionId = "MatrixBlankSubtractionEnabled_Description")]
        public bool MatrixBlankSubtractionEnabled
        {
            get { return this.Data.MatrixBlankSubtractionEnabled; }
            // Unlike DetectionAlgorithm, this setter marks the item changed and notifies even when
            // the value stays the same.
            set
            {
                this.SetChanged();
                this.Data.MatrixBlankSubtractionEnabled = value;
                this.OnPropertyChanged(PropertyMatrixBlankSubtractionEnabled);
            }
        }

        [GlobalizedProperty(DisplayNameId = "AmountInterpretation_DisplayName",
            DescriptionId = "AmountInterpretation_Description")]
        public IAmountInterpretation AmountInterpretation
        {
            get { return Data.AmountInterpretation; }
        }

        [GlobalizedProperty(DisplayNameId = "BlankRunSubtraction_DisplayName",
            DescriptionId = "BlankRunSubtraction_Description")]
        public IBlankRunSubtraction BlankRunSubtraction
        {
            get { return Data.BlankRunSubtraction; }
        }

        [GlobalizedProperty(DisplayNameId = "Calibration_DisplayName",
            DescriptionId = "Calibration_Description")]
        public ICalibration Calibration
        {
            get { return Data.Calibration; }
        }

        [GlobalizedProperty(DisplayNameId = "ComponentTable_DisplayName",
            DescriptionId = "ComponentTable_Description")]
        public IComponentList Components
        {
            get { return Data.Components; }
        }

        [GlobalizedProperty(DisplayNameId = "DetectionSettings_DisplayName",
            DescriptionId = "DetectionSettings_Description")]
        public IDetectionSettingList DetectionSettings
        {
            get { return Data.DetectionSettings; }
        }

        [GlobalizedProperty(DisplayNameId = "UIPeakGroupTable_DisplayName",
            DescriptionId = "UIPeakGroupTable_Description")]
        public IUnidentifiedPeakGroupList UnidentifiedPeakGroups
        {
            get { return Data.UnidentifiedPeakGroups; }
        }

        public XmlNode Appearance
        {
            get { return Data.Appearance; }
            // Raises the notification under the literal name "Appearance" and makes no SetChanged
            // call.
            set
            {
                Data.Appearance = value;
                this.OnPropertyChanged("Appearance");
            }
        }

        public string DisplaySettings
        {
            get { return Data.DisplaySettings; }
            set
            {
                // Any assignment counts as a change, including one that sets the current value
                // again.
                this.SetChanged();
                Data.DisplaySettings = value;
                // necessary to keep DisplaySettings serialized in DB even if set to its default value (this can happen
                // when the processing method is imported or copied to other sequence folder)
                Data.DisplaySettingsAreDefault = false;
                this.OnPropertyChanged(PropertyDisplaySettings);
            }
        }

        [GlobalizedProperty(DisplayNameId = "RetentionTimeDetermination_DisplayName",
            ShortNameId = "RetentionTimeDetermination_ShortName",
            DescriptionId = "RetentionTimeDetermination_Description")]
        public RetentionTimeDetermination RetentionTimeDetermination
        {
            get { return this.Data.RetentionTimeDetermination; }
            set
            {
                this.SetChanged();
                this.Data.RetentionTimeDetermination = value;
                this.OnPropertyChanged(PropertyRetentionTimeDetermination);
            }
        }

        [GlobalizedProperty(DisplayNameId = "PeakWidthDetermination_DisplayName",
            ShortNameId = "PeakWidthDetermination_ShortName",
            DescriptionId = "PeakWidthDetermination_Description")]
        public PeakWidthDetermination PeakWidthDetermination
        {
            get { return this.Data.PeakWidthDetermination; }
            set
            {
                this.SetChanged();
                this.Data.PeakWidthDetermination = value;
                this.OnPropertyChanged(PropertyPeakWidthDetermination);
            }
        }

        [GlobalizedProperty(DisplayNameId = "DelayTimeSettings_DisplayName",
            DescriptionId = "DelayTimeSettings_Description")]
        public IDelayTimeSettings DelayTimeSettings
        {
            get { return this.Data.DelayTimeSettings; }
        }

        [GlobalizedProperty(DisplayNameId = "GlobalCalibrationSettings_DisplayName",
            DescriptionId = "GlobalCalibrationSettings_Description")]
        public IGlobalCalibrationSettings GlobalCalibrationSettings
        {
            get { return Data.GlobalCalibrationSettings; }
        }

        [GlobalizedProperty(DisplayNameId = "SpectraLibraryScreening_DisplayName",
            DescriptionId = "SpectraLibraryScreening_Description")]
        public ISpectraLibraryScreening SpectraLibraryScreening
        {
            get { return Data.SpectraLibraryScreening; }
        }

        [GlobalizedProperty(DisplayNameId = "UVSettings_DisplayName",
            DescriptionId = "UVSettings_Description")]
        public IUVSettings UVSettings
        {
            get { return Data.UVSettings; }
        }

        public IFieldCollection GlobalFields
        {
            get { return Data.GlobalFields; }
        }

        [GlobalizedProperty(DisplayNameId = "SystemSuitabilityTests_DisplayName",
            DescriptionId = "SystemSuitabilityTests_Description")]
        public ISystemSuitabilityTestList SystemSuitabilityTests
        {
            get { return Data.SystemSuitabilityTests; }
        }

        public SieveParameters SieveParameters
        {
            get { return Data.SieveParameters; }
        }
        #endregion

        #region ISampleCompleteDefinitionParent implementation

        #region ISampleParent implementation

        /// <summary>
        /// Through ISampleParent the sample fields are the injection fields. WriteTo, ReadFrom, the
        /// hash and the event forwarders all work on this one collection.
        /// </summary>
        IFieldCollection ISampleParent.SampleFields
        {
            get { return Data.InjectionFields; }
        }

        ICustomFieldCollection ISampleParent.SampleCustomFields
        {
            get { return Data.InjectionCustomFields; }
        }

        #endregion
        #endregion

        #region clean up

        /// <summary>
        /// The additional data is marked clean after a commit only when DataLoaded is true.
        /// </summary>
        internal override void OnCommitted()
        {
            base.OnCommitted();

            if (DataLoaded)
            {
                Data.AdditionalData.IsDirty = false;
            }
        }

        #endregion

        #region Data handling

        /// <summary>
        /// Values are written in a fixed order after the base item's data. Reordering, adding or
        /// removing a write changes the hash produced for the same content.
        /// </summary>
        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);
            writer.WriteString(Title.UncheckedValue);
            writer.WriteBool(MatrixBlankSubtractionEnabled);
            writer.WriteEnum(this.RetentionTimeDetermination);
            writer.WriteEnum(DetectionAlgorithm);
            writer.WriteString(DisplaySettings);
            writer.WriteObject(this.AmountInterpretation);
            writer.WriteEnum(this.BlankRunSubtraction.SubtractionMode);
            writer.WriteObject(this.GlobalCalibrationSettings);
            writer.WriteObject(this.SpectraLibraryScreening);
            writer.WriteObject(this.UVSettings);
            writer.WriteObject(this.DelayTimeSettings);
            writer.WriteObject(Components);
            writer.WriteObject(UnidentifiedPeakGroups);
            writer.WriteObject(DetectionSettings);
            writer.WriteObject(this.SmartDetection);
            writer.WriteObject(this.Calibration);
            writer.WriteObject(SystemSuitabilityTests);

            // In verifying mode the layout follows writer.Method and writer.SubmitVersion.
            // Otherwise the newest layout is written, and NeedAtLeast requires Version2.
            if (writer.IsVerifying)
            {
                // Below Version2 the injection fields are hashed without Guid,
                // NumberOfReinjections and AutoDilutionRatio, and no additional data blob is
                // written.
                if (writer.Method < ItemHashMethod.Version2)
                {
                    FieldCollection filteredFields = new FieldCollection();
                    foreach (IField field in Data.InjectionFields)
                    {
                        if (!field.MappingName.Equals("Guid") && !field.MappingName.Equals("NumberOfReinjections") &&
                            !field.MappingName.Equals("AutoDilutionRatio"))
                        {
                            filteredFields.Add(field);
                        }
                    }
                    writer.WriteObject(filteredFields);
                }
                else
                {
                    if (writer.SubmitVersion >= new Version(7, 2, 1, 0))
                    {
                        if (Data.AdditionalDataLoadedFromDb || Data.AdditionalData.IsSerializationToDatabaseRequired)
                        {
                            writer.WriteBytes(Data.AdditionalDataBlob);
                        }
                    }
                    else
                    {
                        writer.WriteBytes(Data.AdditionalDataLoadedFromDb ? Data.AdditionalDataBlob :
                            ProcessingMethodResources.InitialAdditionalData_7_2_0_3765);
                    }
                    // The injection fields are reduced with the original property fields and the
                    // classic field set before hashing. The non-verifying branch makes the same
                    // call, so both produce the same field layout.
                    IFieldCollection hashFields = FieldCollection.GetCollectionForHash(Data.InjectionFields,
                        SampleDefaults.OriginalPropertyFields, SampleDefaults.ClassicFields72SR1);
                    writer.WriteObject(hashFields);
                }
            }
            else
            {
                if (Data.AdditionalData.IsSerializationToDatabaseRequired)
                {
                    writer.WriteBytes(Data.AdditionalDataBlob);
                }
                IFieldCollection hashFields = FieldCollection.GetCollectionForHash(Data.InjectionFields,
                    SampleDefaults.OriginalPropertyFields, SampleDefaults.ClassicFields72SR1);
                writer.WriteObject(hashFields);
                writer.NeedAtLeast(ItemHashMethod.Version2);
            }

            // Global fields and injection custom fields end every variant of the stream.
            writer.WriteObject(GlobalFields);
            writer.WriteObject(Data.InjectionCustomFields);
        }

        /// <summary>
        /// A blank-run injection, meaning an injection with the Injected relation, can always be
        /// removed. A reference spectrum still referenced by any component's
        /// ReferenceSpectrumSettings blocks removal with InvalidOperationException. Every other
        /// child passes without a check.
        /// </summary>
        protected override void CheckRemoveChild(IDataItem child)
        {
            if (child is IInjection && child.ParentRelation == ParentChildRelationType.Injected)
            {
                return;
            }

            if (child is IReferenceSpectrum)
            {
                foreach (IComponent component in Components)
                {
                    ReferenceSpectrumSettings settings = (ReferenceSpectrumSettings) component.ReferenceSpectrumSettings;
                    // References are compared by identity, so only the same spectrum object counts
                    // as in use.
                    if (settings.ReferenceSpectrum == child)
                    {
                        throw new InvalidOperationException(Resources.ChildCollectionChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Allows at most one blank-run injection: adding an IInjection with the Injected relation
        /// throws if the Injected list already holds one. Other children and relations are not
        /// checked.
        /// </summary>
        protected override void CheckAddChild(IDataItem child, ParentChildRelationType relationType)
        {
            if (child is IInjection && relationType == ParentChildRelationType.Injected)
            {
                IInjectionList blankRunInjections = ((ChildCollection) this.Children).GetList(typeof(IInjection),
                    ParentChildRelationType.Injected) as IInjectionList;
                if (blankRunInjections.Count > 0)
                {
                    throw new InvalidOperationException(ErrorMessages.MoreThanOneBlankRunInjection);
                }
            }
        }

        /// <summary>
        /// A new item runs the base initialisation and then Data.Initialize(this). Neither
        /// InitializePass1 nor InitializePass2 is involved, unlike the copy and revert paths.
        /// </summary>
        protected override void InitDataAfterNew()
        {
            base.InitDataAfterNew();
            Data.Initialize(this);
        }

        /// <summary>
        /// Called at the end of the copy constructor, InitDataAfterUpdateFrom, RevertInternal and
        /// InitDataAfterVersionCopy. It upgrades every smart detection to the algorithm version
        /// stored for Smart, registers the nested property forwarders, and creates a
        /// CustomFieldsAndValuesHelper over the injection custom fields. That helper is not kept in
        /// a field.
        /// </summary>
        protected override void InitDataAfterLoadOrCreate()
        {
            base.InitDataAfterLoadOrCreate();
            Data.AdditionalData.UpgradeAlgorithmVersionOfAllSmartDetections(this.AlgorithmVersions[DetectionAlgorithmMode.Smart], false);
            RegisterComplexPropertyEvents();
            new CustomFieldsAndValuesHelper(Data.InjectionCustomFields, this);
        }

        /// <summary>
        /// Replays both initialisation passes against the previous data and then the shared
        /// post-load step. No children are copied between the passes here.
        /// </summary>
        protected override void InitDataAfterUpdateFrom(ItemData originalData)
        {
            ProcessingMethodData original = originalData as ProcessingMethodData;
            Data.InitializePass1(this, original);
            Data.InitializePass2(this, original);
            InitDataAfterLoadOrCreate();
        }

        /// <summary>
        /// The data is replaced only when resurrecting or when the version numbers differ; with
        /// equal numbers the method goes straight to FixRevertedItem. The order mirrors the copy
        /// constructor: data copy and pass 1, then children, then pass 2 and post-load
        /// initialisation.
        /// </summary>
        internal override void RevertInternal(IDataItem oldVersion, PairPredicate<IDataItem> revertChild, bool resurrection)
        {
            if (oldVersion == null)
            {
                throw new ArgumentNullException("oldVersion");
            }
            if (!(oldVersion is ProcessingMethod))
            {
                // Any version that is not a ProcessingMethod is rejected with an ArgumentException
                // that carries no message.
                throw new ArgumentException();
            }

            ProcessingMethod oldProcessingMethod = oldVersion as ProcessingMethod;
            if (resurrection || VersionNumber != oldVersion.VersionNumber)
            {
                // The current data is disposed before the old version's data is copied in. If any
                // later step throws, the newly built data is disposed too and the exception is
                // rethrown.
                this.DisposeData();
                try
                {
                    Data = (ProcessingMethodData) oldProcessingMethod.Data.Copy(this);
                    Data.InitializePass1(this, oldProcessingMethod.Data);
                    RevertChildren(oldVersion, revertChild);
                    Data.InitializePass2(this, oldProcessingMethod.Data);
                    InitDataAfterLoadOrCreate();
                    SetChanged();

                    DataItem parentItem = this.Parent as DataItem;
                    // The name is restored only when the parent was not itself reverted and the
                    // names differ ignoring case. For example, reverting from "METHOD" to "Method"
                    // keeps the current spelling.
                    bool parentReverted = parentItem != null && parentItem.VersionReverted;
                    if (!parentReverted && this.Name.ToUpperInvariant() != oldVersion.Name.ToUpperInvariant())
                    {
                        this.Name = oldVersion.Name;
                    }

                    // Versioned types record that a revert happened and which version number was
                    // restored.
                    if (IsTypeVersioned)
                    {
                        VersionReverted = true;
                        VersionRevertedTo = oldVersion.VersionNumber;
                    }
                }
                catch
                {
                    this.DisposeData();
                    throw;
                }
            }
            // Runs on both paths, including when no data was copied.
            this.FixRevertedItem();
        }

        /// <summary>
        /// Adds forwarders for the sample fields and sample custom fields on top of the base
        /// registrations, so changes inside them reach Data.OnNestedPropertyChanged as SampleFields
        /// and SampleCustomFields. ReadFrom unregisters them and registers them again around its
        /// reading.
        /// </summary>
        protected override void RegisterComplexPropertyEvents()
        {
            base.RegisterComplexPropertyEvents();
            Data.EventForwarders.Add(new FieldCollectionEventForwarder("SampleFields", Data.OnNestedPropertyChanged,
                ((ISampleParent) this).SampleFields));
            Data.EventForwarders.Add(new CustomFieldCollectionEventForwarder("SampleCustomFields", Data.OnNestedPropertyChanged,
                ((ISampleParent) this).SampleCustomFields));
        }

        /// <summary>
        /// Returns a new ProcessingMethodData created with this item as owner.
        /// </summary>
        protected override ProcessingMethodData NewData()
        {
            return new ProcessingMethodData(this);
        }

        #endregion

        /// <summary>
        /// Yields the three injection lists in the order Completion (fixed calibration), Injected
        /// (blank run) and ExternallyDetected (fixed calibration blank run), matching the lists
        /// WriteTo stores under the three injection sub-target names.
        /// </summary>
        protected override IEnumerable<ItemList> FirstCopiedChildLists
        {
            get
            {
                // note that we don't copy the pure reference spectra lists from the processing method component definition
                // since they have been copied in the component list already
                yield return ((ChildCollection) this.Children).GetList(typeof(IInjection),
                    ParentChildRelationType.Completion);
                yield return ((ChildCollection)this.Children).GetList(typeof(IInjection),
                    ParentChildRelationType.Injected);
                yield return ((ChildCollection)this.Children).GetList(typeof(IInjection),
                    ParentChildRelationType.ExternallyDetected);
            }
        }

        /// <summary>
        /// A full copy goes through the private constructor, so the child filter, progress callback
        /// and abort object all reach CopyChildren.
        /// </summary>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, 
            Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            return new ProcessingMethod(this, name, parent, copyChild, progressCallback, copyAborted);
        }

        /// <summary>
        /// Creates a version copy through the id-based internal constructor, which copies no
        /// children.
        /// </summary>
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new ProcessingMethod(this, id, name, parent, versionInfo);
        }

        /// <summary>
        /// Creates a version copy chosen by transaction number; children are not copied here
        /// either.
        /// </summary>
        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new ProcessingMethod(this, versionTransactionNumber, parent);
        }

        /// <summary>
        /// Completes a version copy. The constructor ran only pass 1, so pass 2 and the shared
        /// post-load step run here against the original's data, which must come from a
        /// ProcessingMethod.
        /// </summary>
        protected override void InitDataAfterVersionCopy(IDataItem original)
        {
            Data.InitializePass2(this, (original as ProcessingMethod).Data);
            InitDataAfterLoadOrCreate();
        }

        #region Pre-fetch logic

        /// <summary>
        /// Typed view of the base pre-fetched data; the getter yields null if a different type is
        /// stored.
        /// </summary>
        internal ProcessingMethodPreFetchedData ProcessingMethodPreFetchedData
        {
            get { return PreFetchedData as ProcessingMethodPreFetchedData; }
            set { PreFetchedData = value; }
        }

        protected override void CreatePreFetchedData()
        {
            this.ProcessingMethodPreFetchedData = new ProcessingMethodPreFetchedData();
        }

        /// <summary>
        /// The title forwarder exists only while pre-fetched data is loaded, so it is disposed and
        /// cleared under that check, before the base disposal.
        /// </summary>
        protected override void DisposePreFetchedData()
        {
            if (PreFetchedDataLoaded)
            {
                this.ProcessingMethodPreFetchedData.TitleEventForwarder.Dispose();
                this.ProcessingMethodPreFetchedData.TitleEventForwarder = null;
            }
            base.DisposePreFetchedData();
        }

        /// <summary>
        /// After the base initialisation, nested changes of Title are forwarded to
        /// OnPreFetchedNestedPropertyChanged under PropertyTitle.
        /// </summary>
        protected override void InitPreFetchedData()
        {
            base.InitPreFetchedData();
            this.ProcessingMethodPreFetchedData.TitleEventForwarder = new NestedPropertyChangedEventForwarder(
                ProcessingMethod.PropertyTitle, this.OnPreFetchedNestedPropertyChanged, Title);
        }

        internal override bool ChildrenVersionListBulkLoad
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Copies the pre-fetched title value into Data.Title whenever that title changes; the
        /// event arguments are not used.
        /// </summary>
        private void OnPreFetchedNestedPropertyChanged(string changedProperty, object innerObject,
            EventArgs innerArgs)
        {
            string oldTitle = ProcessingMethodPreFetchedData.TypedTitle.Value;
            Data.Title.Value = oldTitle;
        }

        #endregion

        /// <summary>
        /// Custom formulas are gathered only when the source method has system suitability tests.
        /// Each test's culture-invariant test value formula is scanned, against sources taken from
        /// the source method's sequence.
        /// </summary>
        private void CopyCustomFormulas(IProcessingMethod processingMethod)
        {
            if (processingMethod.SystemSuitabilityTests.Any())
            {
                var manager = new Mivotor.Chromeleon.Data.Utilities.CustomFormulaSourceManager(processingMethod.Sequence);
                List<ICustomFormulaSource> sources = manager.GetSources().ToList();
                
                foreach (var test in processingMethod.SystemSuitabilityTests)
                {
                    SearchAndCopyCustomFormulas(test.Condition.TestValueFormula.CultureInvariantFormula, sources);
                }
            }            
        }

        /// <summary>
        /// For every custom formula name used in formulaString that this method lacks, the formula
        /// is copied from the first source defining it, and its own text is then scanned
        /// recursively. Because AddCustomFormula stores A before scanning it, a cycle ends: if A
        /// uses B and B uses A, copying adds A and then B, and B's reference finds A already
        /// present. Names that no source defines are skipped without error.
        /// </summary>
        private void SearchAndCopyCustomFormulas(string formulaString, List<ICustomFormulaSource> sources)
        {
            ReportFormula formula = new ReportFormula(formulaString);
            IList<string> formulaCustomFormulaNames = FormulaHelper.ExtractCustomFormulaNames(formula);
            foreach (string name in formulaCustomFormulaNames)
            {
                var cf = GetCustomFormula(name);
                if (cf == null)
                {
                    var source = sources.FirstOrDefault(s => s.GetCustomFormula(name) != null);
                    if (source != null)
                    {
                        cf = source.GetCustomFormula(name);
                        AddCustomFormula(cf);
                        SearchAndCopyCustomFormulas(cf.Formula, sources);
                    }
                }
            }            
        }

        #region Load data mode

        /// <summary>
        /// Every full data load is followed by FixLocalization.
        /// </summary>
        protected override void LoadData()
        {
            base.LoadData();

            // Deliver default type definitions depending on the current locale.
            FixLocalization();
        }

        internal bool LoadDataMode
        {
            get
            {
                return Data.LoadDataMode;
            }
        }
        #endregion

        #region Fixed calibration management
        /// <summary>
        /// The fixed calibration injections are the injection children with the Completion
        /// relation; the result is null if that list is not an IInjectionList.
        /// </summary>
        internal IInjectionList FixedCalibrationInjections
        {
            get
            {
                IItemList itemList = ((ChildCollection)this.Children).GetList(typeof(IInjection), ParentChildRelationType.Completion);
                return itemList as IInjectionList;
            }
        }
        #endregion

        #region Upgrade from Chromeleon 6.3
        protected override bool TypeCanBeCopiedFromProcChild
        {
            get { return true; }
        }
        #endregion

        #region Localization fixes
        /// <summary>
        /// Adjusts, in place, the localisation of the detection settings, the smart detection
        /// settings, and the ConsiderVoidPeak and CobraSmoothingWidth values. It skips all of this
        /// when the parent sequence has a signature status other than None; a parent that is not a
        /// sequence does not block it.
        /// </summary>
        private void FixLocalization()
        {
            ISequence knownSequence = Parent as ISequence;
            if (knownSequence != null && knownSequence.ElectronicSignature.Status != SignatureStatus.None)
            {
                // Don't corrupt data for signed sequences
                return;
            }

            if (DetectionSettings != null)
            {
                DetectionSettingList detectionSettings = DetectionSettings as DetectionSettingList;
                if (detectionSettings != null)
                {
                    detectionSettings.FixLocalizationIssue();
                }
            }

            if (SmartDetection != null)
            {
                SmartDetectionSettingList smartDetectionSettings = this.SmartDetection.SmartDetectionSettings as SmartDetectionSettingList;
                if (smartDetectionSettings != null)
                {
                    smartDetectionSettings.FixLocalizationIssue();
                }

                // this two peak detection settings are valued data items but still need to be fixed this way
                TypeSystemUtilities.FixLocalization(this.SmartDetection.ConsiderVoidPeak, ProcessingMethodUtilities.DetectionDiscreteNameFix);
                TypeSystemUtilities.FixLocalization(this.SmartDetection.CobraSmoothingWidth, ProcessingMethodUtilities.DetectionDiscreteNameFix);
            }
        }

        #endregion

        #region Type def helpers
        /// <summary>
        /// Returns the type definition stored under key for field mappingName. With a field
        /// collection, the stored instance is returned unless cloneType is set, so without cloning
        /// callers share it. Without a field collection the default field types are used, and the
        /// result is always a clone whatever cloneType says.
        /// </summary>
        public static IType GetChromelType(string mappingName, string key, IFieldCollection fieldCollection, IDefaultTypes defaultTypes, bool cloneType)
        {
            IType type = null;
            if (fieldCollection != null)
            {
                IField field = fieldCollection[mappingName];
                if (cloneType)
                {
                    type = field.TypeDefinitionCollection[key].Clone() as IType;
                }
                else
                {
                    type = field.TypeDefinitionCollection[key];
                }
            }
            else
            {
                type = defaultTypes.FieldTypes[mappingName][key].Clone() as IType;
            }
            return type;
        }
        #endregion

        /// <summary>
        /// Named by the CmDataContract attribute's KnownTypes. The list is built on the first call
        /// and the same instance is returned afterwards.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(ReferenceSpectrum));
                m_KnownTypeList.Add(typeof(Injection));
            }
            return m_KnownTypeList;
        }

        #region Membertypes
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Loaded from the Component resources of the interfaces assembly, using the channel
        /// constant as key, and cached in a static field. Null means not yet loaded, so if
        /// GetString finds no entry and returns null, the lookup is repeated on each call.
        /// </summary>
        public static string MsQuanChannelDisplayName
        {
            get
            {
                if (s_MsQuanChannelDisplayName == null)
                {
                    System.Resources.ResourceManager resMan = new System.Resources.ResourceManager(
                        "Mivotor.Chromeleon.Data.Interfaces.Resources.Component", typeof(IDataItem).Assembly);
                    s_MsQuanChannelDisplayName = resMan.GetString(MsQuanChannel);
                }
                return s_MsQuanChannelDisplayName;
            }
        }

        static string s_MsQuanChannelDisplayName;

        /// <summary>
        /// Uses the same caching as MsQuanChannelDisplayName, with AllChannels as the resource key.
        /// </summary>
        public static string AllChannelsDisplayName
        {
            get
            {
                if (s_AllChannelsDisplayName == null)
                {
                    System.Resources.ResourceManager resMan = new System.Resources.ResourceManager(
                        "Mivotor.Chromeleon.Data.Interfaces.Resources.Component", typeof(IDataItem).Assembly);
                    s_AllChannelsDisplayName = resMan.GetString(AllChannels);
                }
                return s_AllChannelsDisplayName;
            }
        }

        static string s_AllChannelsDisplayName;

        /// <summary>
        /// Uses the same caching as MsQuanChannelDisplayName, with TicChannel as the resource key.
        /// </summary>
        public static string TicChannelDisplayName
        {
            get
            {
                if (s_TicChannelDisplayName == null)
                {
                    System.Resources.ResourceManager resMan = new System.Resources.ResourceManager(
                        "Mivotor.Chromeleon.Data.Interfaces.Resources.Component", typeof(IDataItem).Assembly);
                    s_TicChannelDisplayName = resMan.GetString(TicChannel);
                }
                return s_TicChannelDisplayName;
            }
        }

        static string s_TicChannelDisplayName;
        #endregion

        #region IXmlSerializable Implementation of ProcessingMethod

        #region Private constant values
        /// <summary>
        /// WriteTo adds this as a define to the target's conditions before it writes anything.
        /// </summary>
        public const string SerializeWholeProcessingMethod = "SerializeWholeProcessingMethod";

        internal const string InjectionFieldsId = "InjectionFields";

        public const string TemplatesDirectoryName = "ProcessingMethodTemplates";

        /// <summary>
        /// Sub-target names written by WriteTo and matched by ReadFrom; renaming one would stop
        /// ReadFrom from recognising entries written under the old name.
        /// </summary>
        private const string BlankRunInjectionId = "BlankRunInjection";
        private const string FixedCalibrationInjectionId = "FixedCalibrationInjection";
        private const string FixedCalibrationBlankRunInjectionId = "FixedCalibrationBlankRunInjection";

        private const string ReferenceSpectrumId = "ReferenceSpectrum";

        internal const string CalibrationConditionId = "CalibrationCondition";
        #endregion

        /// <summary>
        /// Writes the sample fields, then one sub-target per injection for each of the three
        /// injection lists and one per reference spectrum, and finally the base content.
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            target.Conditions.AddDefine(SerializeWholeProcessingMethod, SerializeWholeProcessingMethod);
            ISampleParent sampleParent = this;
            // A field is written if it is not among the original property fields or differs from
            // its default there.
            FieldCollection filteredFields = new FieldCollection();
            foreach (IField sampleField in sampleParent.SampleFields)
            {
                // The write condition above is only applied for non default values.
                if (!SampleDefaults.OriginalPropertyFields.Contains(sampleField.MappingName) ||
                    !sampleField.Equals(SampleDefaults.OriginalPropertyFields[sampleField.MappingName]))
                {
                    filteredFields.Add(sampleField);
                }
            }
            target.WriteObject(InjectionFieldsId, filteredFields);

            WriteInjectionList(target, BlankRunInjectionId, ParentChildRelationType.Injected);
            WriteInjectionList(target, FixedCalibrationInjectionId, ParentChildRelationType.Completion);
            WriteInjectionList(target, FixedCalibrationBlankRunInjectionId, ParentChildRelationType.ExternallyDetected);

            IReferenceSpectraList referenceSpectra = ((ChildCollection) this.Children).GetList(typeof(IReferenceSpectrum),
                ParentChildRelationType.Completion) as IReferenceSpectraList;

            foreach (IReferenceSpectrum referenceSpectrum in referenceSpectra)
            {
                // Each spectrum gets its own sub-target written under an empty name, and ReadFrom
                // reads it back under that same empty name.
                target.AddSubTarget(ReferenceSpectrumId).WriteObject(String.Empty, referenceSpectrum);
            }

            base.WriteTo(target);
        }

        private void WriteInjectionList(ICmSerializationTarget target, string subTarget, ParentChildRelationType type)
        {
            IInjectionList injections = ((ChildCollection) this.Children).GetList(typeof(IInjection), type) as IInjectionList;
            foreach (IInjection injection in injections)
            {
                target.AddSubTarget(subTarget).WriteObject(String.Empty, injection);
            }
        }

        /// <summary>
        /// Child events and nested property events are unregistered first and registered again only
        /// at the end, so filling the fields and lists raises none of them in between.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            this.UnregisterChildEvents();
            this.UnregisterComplexPropertyEvents();

            // Read additional conditionals
            ISampleParent sampleParent = this;

            IFieldCollection globalFields = new FieldCollection();
            // The sample fields are replaced only when the injection fields object is present.
            // AddComplementaryTypeInformation is applied with the original property fields and
            // then with the current fields; after that the current collection is cleared and
            // refilled with the read fields.
            if (source.ReadObject(InjectionFieldsId, globalFields, false, out globalFields))
            {
                FieldCollection filteredFields = sampleParent.SampleFields as FieldCollection;
                if (filteredFields != null)
                {
                    globalFields.AddComplementaryTypeInformation(SampleDefaults.OriginalPropertyFields, true);
                    globalFields.AddComplementaryTypeInformation(filteredFields, false);

                    filteredFields.Clear();
                    foreach (IField field in globalFields)
                    {
                        // An InjectTime type read as a date-time type is replaced by its
                        // date-time-offset form; other fields, and InjectTime types of any other
                        // kind, stay as read.
                        if (String.Equals(field.MappingName, "InjectTime"))
                        {
                            Field f = field as Field;
                            IType type;
                            if (f != null && f.TypeDefinitionCollection.TryGetValue("InjectTime", out type))
                            {
                                ITypeDateTime dateTimeType = type as ITypeDateTime;
                                if (dateTimeType != null)
                                {
                                    var sampleDateTimeType = TypeDateTimeOffset.FromTypeDateTime(dateTimeType);
                                    f.TypeDefinitionCollectionInternal["InjectTime"] = sampleDateTimeType;
                                }
                            }
                        }

                        filteredFields.Add(field);
                    }
                }
            }

            // Read injections and spectra are appended to these existing child lists; entries
            // already present are not cleared.
            IInjectionList blankRunInjections = ((ChildCollection) this.Children).GetList(typeof(IInjection), ParentChildRelationType.Injected) as IInjectionList;
            IInjectionList fixedCalibrationInjections = ((ChildCollection) this.Children).GetList(typeof(IInjection),
                                                                                             ParentChildRelationType.Completion) as IInjectionList;
            IInjectionList fixedCalibrationBlankRunInjections = ((ChildCollection) this.Children).GetList(typeof(IInjection), ParentChildRelationType.ExternallyDetected) as IInjectionList;
            IReferenceSpectraList referenceSpectrumList = ((ChildCollection) this.Children).GetList(typeof(IReferenceSpectrum),
                                                                                                    ParentChildRelationType.Completion) as IReferenceSpectraList;

            // blank runs
            foreach (ICmSerializationSource subSource in source.SubSources)
            {
                // Each sub-source is compared with the four names used by WriteTo. Unknown names
                // are ignored, and objects that read as null are dropped.
                if (subSource.Name == BlankRunInjectionId)
                {
                    IInjection blankRunInjection = subSource.ReadKnownObject<IInjection>(String.Empty, true);
                    if (blankRunInjection != null)
                    {
                        blankRunInjections.Add(blankRunInjection);
                    }
                }

                if (subSource.Name == FixedCalibrationInjectionId)
                {
                    IInjection fixedCalibrationInjection = subSource.ReadKnownObject<IInjection>(String.Empty, true);
                    if (fixedCalibrationInjection != null)
                    {
                        fixedCalibrationInjections.Add(fixedCalibrationInjection);
                    }
                }

                if (subSource.Name == FixedCalibrationBlankRunInjectionId)
                {
                    IInjection fixedCalibrationBlankRunInjection = subSource.ReadKnownObject<IInjection>(String.Empty, true);
                    if (fixedCalibrationBlankRunInjection != null)
                    {
                        fixedCalibrationBlankRunInjections.Add(fixedCalibrationBlankRunInjection);
                    }
                }

                if (subSource.Name == ReferenceSpectrumId)
                {
                    IReferenceSpectrum referenceSpectrum = subSource.ReadKnownObject<IReferenceSpectrum>(String.Empty, true);
                    if (referenceSpectrum != null)
                    {
                        referenceSpectrumList.Add(referenceSpectrum);
                    }
                }
            }
            // The base content is read after the children, and events are registered again in
            // reverse order of their removal.
            base.ReadFrom(source);
            this.RegisterComplexPropertyEvents();
            this.RegisterChildEvents();
        }
        #endregion


        #region ICmFormattedSerializable implementation

        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Formatted serialisation writes the data first and then this source's custom formulas.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            Data.WriteTo(target);
            CustomFormulaSourceHelper.WriteCustomFormulas(target, this);
        }

        #endregion

        #region ICustomFormulaSource Members

        /// <summary>
        /// Names are compared ignoring case, so adding "Ratio" when "RATIO" exists returns false
        /// and changes nothing. On success a new CustomFormula built from the argument is stored
        /// rather than the passed object, and the item is marked changed before SourceChanged fires
        /// with "add".
        /// </summary>
        public bool AddCustomFormula(ICustomFormula formula)
        {
            bool customFormulaExists = Data.ExtensibleProcessingMethodData.CustomFormulas.Any(
                        f => String.Equals(f.Name, formula.Name, StringComparison.OrdinalIgnoreCase));

            if (!customFormulaExists)
            {
                Data.ExtensibleProcessingMethodData.CustomFormulas.Add(new CustomFormula(formula));
                SetChanged();
                OnSourceChanged("add");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first formula whose name matches ignoring case, or null.
        /// </summary>
        public ICustomFormula GetCustomFormula(string name)
        {
            return Enumerable.FirstOrDefault(Data.ExtensibleProcessingMethodData.CustomFormulas, f => String.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public System.Collections.Generic.IEnumerable<ICustomFormula> GetCustomFormulas()
        {
            return Data.ExtensibleProcessingMethodData.CustomFormulas;
        }

        /// <summary>
        /// Removes every entry whose name matches the found formula's name ignoring case, then
        /// marks the change and raises "remove". Returns false with nothing changed when no formula
        /// has that name.
        /// </summary>
        public bool RemoveCustomFormula(string name)
        {
            ICustomFormula cf = GetCustomFormula(name);
            if (cf != null)
            {
                Data.ExtensibleProcessingMethodData.CustomFormulas.RemoveAll(f => String.Equals(f.Name, cf.Name, StringComparison.OrdinalIgnoreCase));
                SetChanged();
                OnSourceChanged("remove");
                return true;
            }

            return false;
        }

        public string SourceExtension
        {
            get { return Extension; }
        }

        public string SourceName
        {
            get { return Name; }
        }

        /// <summary>
        /// Replaces the formula found by name, ignoring case, with a new CustomFormula built from
        /// the argument at the same index, so list order is kept. Returns false when no formula has
        /// that name.
        /// </summary>
        public bool UpdateCustomFormula(ICustomFormula formula)
        {
            ICustomFormula cf = GetCustomFormula(formula.Name);
            if (cf != null)
            {
                int index = Data.ExtensibleProcessingMethodData.CustomFormulas.FindIndex(f => String.Equals(f.Name, cf.Name, StringComparison.OrdinalIgnoreCase));
                Data.ExtensibleProcessingMethodData.CustomFormulas[index] = new CustomFormula(formula);
                SetChanged();
                OnSourceChanged("update");
                return true;
            }

            return false;
        }

        public event CustomFormulaSourceChangedEventHandler SourceChanged;
        /// <summary>
        /// Raises SourceChanged with the action text only when there is a subscriber.
        /// </summary>
        private void OnSourceChanged(string action)
        {
            if (SourceChanged != null)
            {
                SourceChanged(this, new CustomFormulaSourceChangedEventArgs(action));
            }
        }

        #endregion
    }
}
