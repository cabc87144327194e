/*
 * Holds one shared set of ADO.NET DataTable and DataColumn references, plus five string constants,
 * as static members. The file has declarations only. No field carries an initializer, and a static
 * readonly field can be assigned only during the class's static initialization, so a field left
 * unassigned there reads as null. The fields are laid out in groups: a DataTable field followed by
 * DataColumn fields that usually share its name prefix, with several exceptions noted below. That
 * layout is not enforced, so at runtime DataColumn.Table, not the field's position or name, shows
 * which table a column object sits in.
 */
namespace Mivotor.Chromeleon.Data.Server {
    internal static partial class DatabaseSchema {
        /// <summary>
        /// A const string is compiled into every place that reads it, and reading one never runs
        /// the class's static initialization, unlike the first read of any static readonly field
        /// below. After changing one of these five values, rebuild every assembly that references
        /// it, or that assembly keeps the old text.
        /// </summary>
        public const string MinimumSchemaVersionPropertyKey = "MinimumSchemaVersion";
        /// <summary>
        /// This value differs from MinimumSchemaVersionPropertyKey only in its first word. Code
        /// that copies either value as a literal instead of using the constant must match the text
        /// exactly, case included, to hit the same key.
        /// </summary>
        public const string RecalledSchemaVersionPropertyKey = "RecalledSchemaVersion";
        public const string ColumnTypePropertyKey = "ColumnType";
        /// <summary>
        /// These keys, like the two above, are plain text. Nothing in this class attaches them to
        /// any table or column, so which objects carry them is decided wherever they are read or
        /// written.
        /// </summary>
        public const string DisableLockEscalationPropertyKey = "DisableLockEscalation";
        public const string DisallowPageLocksPropertyKey = "DisallowPageLocks";
        /// <summary>
        /// This starts a run of small groups, from here through RoleTable, in which each DataTable
        /// field is followed by exactly two DataColumn fields. IdentityTable, with three, is the
        /// one exception. static readonly fixes only the reference: rows, columns and
        /// ExtendedProperties of the shared table can still change. DataTable is safe for
        /// concurrent reads only, so writes from several threads need outside locking.
        /// </summary>
        public static readonly System.Data.DataTable ItemTypeTable;
        public static readonly System.Data.DataColumn ItemTypeTypeColumn;
        public static readonly System.Data.DataColumn ItemTypeNameColumn;
        public static readonly System.Data.DataTable SampleTypeTable;
        /// <summary>
        /// This is a different field and object from SampleSampleTypeColumn under SampleTable and
        /// from DetectionSettingSampleTypeColumn under DetectionSettingTable, even though all three
        /// names contain SampleType.
        /// </summary>
        public static readonly System.Data.DataColumn SampleTypeTypeColumn;
        public static readonly System.Data.DataColumn SampleTypeNameColumn;
        public static readonly System.Data.DataTable InjectionStatusTable;
        public static readonly System.Data.DataColumn InjectionStatusStatusColumn;
        public static readonly System.Data.DataColumn InjectionStatusNameColumn;
        /// <summary>
        /// The columns of this group and the next have near twins under LinkTable:
        /// LinkTypeTypeColumn against LinkLinkTypeColumn, and LinkUsageLinkUsageColumn against
        /// LinkLinkUsageColumn. Each name is a separate object, so swapping one for the other still
        /// compiles but refers to another column.
        /// </summary>
        public static readonly System.Data.DataTable LinkTypeTable;
        public static readonly System.Data.DataColumn LinkTypeTypeColumn;
        public static readonly System.Data.DataColumn LinkTypeDescriptionColumn;
        public static readonly System.Data.DataTable LinkUsageTable;
        public static readonly System.Data.DataColumn LinkUsageLinkUsageColumn;
        public static readonly System.Data.DataColumn LinkUsageDescriptionColumn;
        public static readonly System.Data.DataTable DataTypeTable;
        /// <summary>
        /// DataTypeDataTypeColumn is separate from TypeDefinitionDataTypeColumn and
        /// CustomValueDataTypeColumn declared near the end. The three share the DataType ending, so
        /// check the full prefix when picking one.
        /// </summary>
        public static readonly System.Data.DataColumn DataTypeDataTypeColumn;
        public static readonly System.Data.DataColumn DataTypeNameColumn;
        public static readonly System.Data.DataTable IdentityTypeTable;
        /// <summary>
        /// This is easy to confuse with IdentityTypeColumn under IdentityTable. Here Type appears
        /// twice; there it appears once, and the two fields hold different objects.
        /// </summary>
        public static readonly System.Data.DataColumn IdentityTypeTypeColumn;
        public static readonly System.Data.DataColumn IdentityTypeNameColumn;
        public static readonly System.Data.DataTable AccessControlTypeTable;
        /// <summary>
        /// The near twin is AccessControlTypeColumn under AccessControlEntryTable. That one has a
        /// single Type, and the two fields are separate objects.
        /// </summary>
        public static readonly System.Data.DataColumn AccessControlTypeTypeColumn;
        public static readonly System.Data.DataColumn AccessControlTypeNameColumn;
        public static readonly System.Data.DataTable ConsecutiveNumberTable;
        public static readonly System.Data.DataColumn ConsecutiveNumberCategoryColumn;
        public static readonly System.Data.DataColumn ConsecutiveNumberLastValueColumn;
        /// <summary>
        /// Lock-named fields also appear as ContainerLockedColumn, SampleLockedStatusColumn and
        /// SampleSingleInjectionLockTransactionColumn. They are unrelated declarations, and nothing
        /// in this class ties them to LockTable.
        /// </summary>
        public static readonly System.Data.DataTable LockTable;
        public static readonly System.Data.DataColumn LockPathColumn;
        public static readonly System.Data.DataColumn LockTransactionIdColumn;
        public static readonly System.Data.DataTable CompatibilityTable;
        public static readonly System.Data.DataColumn CompatibilityRuleTypeColumn;
        public static readonly System.Data.DataColumn CompatibilityRuleDefinitionColumn;
        public static readonly System.Data.DataTable IdentityTable;
        public static readonly System.Data.DataColumn IdentityTypeColumn;
        public static readonly System.Data.DataColumn IdentityIdColumn;
        public static readonly System.Data.DataColumn IdentityNameColumn;
        public static readonly System.Data.DataTable RoleTable;
        public static readonly System.Data.DataColumn RoleIdColumn;
        public static readonly System.Data.DataColumn RoleNameColumn;
        /// <summary>
        /// Ten column fields follow. StartTime sits with StartTimeLocal and TimeZoneOffset, and
        /// AuditTrailTable repeats that trio of endings. SampleTable and LibrarySpectrumTable use a
        /// Utc sibling instead of a Local one. Code that handles time fields the same way across
        /// groups should check which sibling each group declares.
        /// </summary>
        public static readonly System.Data.DataTable TransactionTable;
        public static readonly System.Data.DataColumn TransactionIdColumn;
        /// <summary>
        /// Several groups declare both a ...TransactionId and a ...TransactionNumber field: Item,
        /// Version, LogicalVersion, ElectronicReport, ItemAuditTrail and ElectronicSignature.
        /// ItemOrder declares only transaction numbers and Lock only a transaction id. The Id and
        /// Number fields are separate objects.
        /// </summary>
        public static readonly System.Data.DataColumn TransactionNumberColumn;
        public static readonly System.Data.DataColumn TransactionDataSourceNameColumn;
        public static readonly System.Data.DataColumn TransactionStartTimeColumn;
        public static readonly System.Data.DataColumn TransactionStartTimeLocalColumn;
        public static readonly System.Data.DataColumn TransactionTimeZoneOffsetColumn;
        public static readonly System.Data.DataColumn TransactionDurationColumn;
        public static readonly System.Data.DataColumn TransactionUserIdColumn;
        public static readonly System.Data.DataColumn TransactionClientComputerColumn;
        public static readonly System.Data.DataColumn TransactionCommentColumn;
        /// <summary>
        /// Only the first column field keeps the full ReplicationTransaction prefix. The other
        /// three start with Replication alone, so a search on the table's full prefix finds just
        /// one of the four.
        /// </summary>
        public static readonly System.Data.DataTable ReplicationTransactionTable;
        public static readonly System.Data.DataColumn ReplicationTransactionIdColumn;
        public static readonly System.Data.DataColumn ReplicationSourceItemIdColumn;
        public static readonly System.Data.DataColumn ReplicationOrderNoColumn;
        public static readonly System.Data.DataColumn ReplicationDeferredColumn;
        /// <summary>
        /// Ten column fields follow. ChildInfoColumn and CacheDataColumn carry no Item prefix.
        /// ItemCreateTransactionNumberColumn is declared last in the group, away from
        /// ItemCreateTransactionIdColumn, so reading only the top of the group misses it.
        /// </summary>
        public static readonly System.Data.DataTable ItemTable;
        public static readonly System.Data.DataColumn ItemIdColumn;
        public static readonly System.Data.DataColumn ItemCreateTransactionIdColumn;
        public static readonly System.Data.DataColumn ItemLastUpdateTransactionIdColumn;
        /// <summary>
        /// ItemLastUpdateTransactionNumberColumn and the next field,
        /// ItemLastItemUpdateTransactionNumberColumn, differ only by the extra word Item. They are
        /// separate objects, and a mix-up between them compiles without warning.
        /// </summary>
        public static readonly System.Data.DataColumn ItemLastUpdateTransactionNumberColumn;
        public static readonly System.Data.DataColumn ItemLastItemUpdateTransactionNumberColumn;
        public static readonly System.Data.DataColumn ChildInfoColumn;
        /// <summary>
        /// This field is separate from VersionItemHashColumn, VersionDataHashColumn and
        /// LogicalVersionHashColumn declared below. Each hash-named field is its own object.
        /// </summary>
        public static readonly System.Data.DataColumn ItemHashColumn;
        public static readonly System.Data.DataColumn ItemUnversionedAdditionalDataColumn;
        public static readonly System.Data.DataColumn CacheDataColumn;
        public static readonly System.Data.DataColumn ItemCreateTransactionNumberColumn;
        /// <summary>
        /// Twenty column fields follow. Create and Invalidate each appear with both a
        /// TransactionNumber and a TransactionId field, and LastSiblingsTransactionNumber has no
        /// TransactionId partner.
        /// </summary>
        public static readonly System.Data.DataTable VersionTable;
        public static readonly System.Data.DataColumn VersionIdColumn;
        public static readonly System.Data.DataColumn VersionItemIdColumn;
        /// <summary>
        /// VersionTypeVersionColumn and VersionTypeColumn, declared near the end of this group, are
        /// different fields even though both begin VersionType.
        /// </summary>
        public static readonly System.Data.DataColumn VersionTypeVersionColumn;
        public static readonly System.Data.DataColumn VersionCreateTransactionNumberColumn;
        public static readonly System.Data.DataColumn VersionInvalidateTransactionNumberColumn;
        public static readonly System.Data.DataColumn VersionLastSiblingsTransactionNumberColumn;
        public static readonly System.Data.DataColumn VersionCreateTransactionIdColumn;
        public static readonly System.Data.DataColumn VersionInvalidateTransactionIdColumn;
        public static readonly System.Data.DataColumn VersionDisplaySettingsColumn;
        public static readonly System.Data.DataColumn VersionExtensionDataColumn;
        public static readonly System.Data.DataColumn VersionCommentColumn;
        public static readonly System.Data.DataColumn VersionDataHashColumn;
        public static readonly System.Data.DataColumn VersionItemHashColumn;
        /// <summary>
        /// RelativeId, CopiedId and ParentId are three separate fields. CalibrationSettingTable
        /// repeats the Id and CopiedId pairing for injections and disabled components.
        /// </summary>
        public static readonly System.Data.DataColumn VersionRelativeIdColumn;
        public static readonly System.Data.DataColumn VersionCopiedIdColumn;
        public static readonly System.Data.DataColumn VersionParentIdColumn;
        public static readonly System.Data.DataColumn VersionNameColumn;
        public static readonly System.Data.DataColumn VersionUniqueNameColumn;
        public static readonly System.Data.DataColumn VersionTypeColumn;
        public static readonly System.Data.DataColumn VersionParentRelationTypeColumn;
        /// <summary>
        /// Seven column fields follow, with the same Create and Invalidate, Number and Id pattern
        /// as VersionTable. There is no LastSiblings counterpart, and the hash field is named
        /// simply LogicalVersionHashColumn.
        /// </summary>
        public static readonly System.Data.DataTable LogicalVersionTable;
        public static readonly System.Data.DataColumn LogicalVersionItemIdColumn;
        public static readonly System.Data.DataColumn LogicalVersionNumberColumn;
        public static readonly System.Data.DataColumn LogicalVersionCreateTransactionNumberColumn;
        public static readonly System.Data.DataColumn LogicalVersionInvalidateTransactionNumberColumn;
        public static readonly System.Data.DataColumn LogicalVersionCreateTransactionIdColumn;
        public static readonly System.Data.DataColumn LogicalVersionInvalidateTransactionIdColumn;
        public static readonly System.Data.DataColumn LogicalVersionHashColumn;
        /// <summary>
        /// Parent and child id fields come with a SequentialNumber field, a name LinkTable also
        /// uses. Unlike Version and LogicalVersion, this group declares Create and Invalidate
        /// transaction numbers only, with no transaction id fields.
        /// </summary>
        public static readonly System.Data.DataTable ItemOrderTable;
        public static readonly System.Data.DataColumn ItemOrderParentIdColumn;
        public static readonly System.Data.DataColumn ItemOrderChildIdColumn;
        public static readonly System.Data.DataColumn ItemOrderSequentialNumberColumn;
        public static readonly System.Data.DataColumn ItemOrderChildTypeColumn;
        public static readonly System.Data.DataColumn ItemOrderRelationColumn;
        public static readonly System.Data.DataColumn ItemOrderCreateTransactionNumberColumn;
        public static readonly System.Data.DataColumn ItemOrderInvalidateTransactionNumberColumn;
        /// <summary>
        /// Seven column fields follow. DataSourceSchemaVersionColumn is a column reference, while
        /// MinimumSchemaVersionPropertyKey and RecalledSchemaVersionPropertyKey are string
        /// constants, and nothing here links the two kinds.
        /// </summary>
        public static readonly System.Data.DataTable DataSourceTable;
        public static readonly System.Data.DataColumn DataSourceIdColumn;
        public static readonly System.Data.DataColumn DataSourceSchemaVersionColumn;
        public static readonly System.Data.DataColumn DataSourceFileServerAddressColumn;
        public static readonly System.Data.DataColumn DataSourceFileRootPathColumn;
        public static readonly System.Data.DataColumn DataSourceAuditTrailEnabledColumn;
        public static readonly System.Data.DataColumn DataSourceVersioningEnabledColumn;
        public static readonly System.Data.DataColumn DataSourceSaveCommentRequiredColumn;
        public static readonly System.Data.DataTable ContainerTable;
        public static readonly System.Data.DataColumn ContainerIdColumn;
        public static readonly System.Data.DataColumn ContainerLockedColumn;
        public static readonly System.Data.DataColumn ContainerPathColumn;
        /// <summary>
        /// Eleven column fields follow. SequenceDesignatedSignatureStatesColumn has a same-ending
        /// counterpart under SequenceDefinitionTable. SequencePrefChannelColumn spells Pref where
        /// SequenceDefinitionPreferredChannelColumn spells Preferred, so a search on one spelling
        /// misses the other.
        /// </summary>
        public static readonly System.Data.DataTable SequenceTable;
        public static readonly System.Data.DataColumn SequenceIdColumn;
        public static readonly System.Data.DataColumn SequenceInstrumentColumn;
        public static readonly System.Data.DataColumn SequenceServerColumn;
        public static readonly System.Data.DataColumn SequenceTitleColumn;
        public static readonly System.Data.DataColumn SequencePrefChannelColumn;
        public static readonly System.Data.DataColumn SequenceOriginalProcedureColumn;
        public static readonly System.Data.DataColumn SequenceDesignatedSignatureStatesColumn;
        /// <summary>
        /// The Redirect and Original fields are declared separately: two Url fields, one Redirect
        /// user field, and Original fields for the procedure and the data vault info. There is no
        /// Redirect counterpart for every Original field.
        /// </summary>
        public static readonly System.Data.DataColumn SequenceRedirectUrlColumn;
        public static readonly System.Data.DataColumn SequenceOriginalUrlColumn;
        public static readonly System.Data.DataColumn SequenceRedirectUserColumn;
        public static readonly System.Data.DataColumn SequenceOriginalDataVaultInfoColumn;
        /// <summary>
        /// Twenty-two column fields follow. InjectionSampleStatusColumn,
        /// ProcedureSampleNumberOfInjectionsColumn and ProcedureSampleCategoryColumn are declared
        /// in this group but do not begin with Sample, so a prefix search on Sample skips them.
        /// </summary>
        public static readonly System.Data.DataTable SampleTable;
        public static readonly System.Data.DataColumn SampleIdColumn;
        public static readonly System.Data.DataColumn SampleSampleTypeColumn;
        /// <summary>
        /// This field is separate from InjectionStatusStatusColumn under InjectionStatusTable. The
        /// names differ only by the word Sample in the middle.
        /// </summary>
        public static readonly System.Data.DataColumn InjectionSampleStatusColumn;
        public static readonly System.Data.DataColumn SampleConcentrationLevelColumn;
        public static readonly System.Data.DataColumn SampleCommentColumn;
        public static readonly System.Data.DataColumn SampleSamplePositionColumn;
        public static readonly System.Data.DataColumn SampleInjectVolumeColumn;
        /// <summary>
        /// Here the unsuffixed InjectTime sits with a Utc sibling and a TimeZoneOffset sibling.
        /// That is the reverse of TransactionTable and AuditTrailTable, which pair the unsuffixed
        /// StartTime with a Local sibling.
        /// </summary>
        public static readonly System.Data.DataColumn SampleInjectTimeColumn;
        public static readonly System.Data.DataColumn SampleInjectTimeUtcColumn;
        public static readonly System.Data.DataColumn SampleInjectTimeTimeZoneOffsetColumn;
        public static readonly System.Data.DataColumn SampleSpikeGroupColumn;
        public static readonly System.Data.DataColumn SampleWeightColumn;
        public static readonly System.Data.DataColumn SampleDilutionFactorColumn;
        public static readonly System.Data.DataColumn SampleIstdAmountColumn;
        public static readonly System.Data.DataColumn SampleIdentificationColumn;
        public static readonly System.Data.DataColumn SampleReplicateIdColumn;
        public static readonly System.Data.DataColumn SampleLockedStatusColumn;
        public static readonly System.Data.DataColumn SampleSingleInjectionLockTransactionColumn;
        public static readonly System.Data.DataColumn SampleGuidColumn;
        /// <summary>
        /// SampleNumberOfReinjectionsColumn, the next field
        /// ProcedureSampleNumberOfInjectionsColumn, and
        /// ComponentNumberOfInjectionsForAverageValueColumn further down are three separate objects
        /// with similar names.
        /// </summary>
        public static readonly System.Data.DataColumn SampleNumberOfReinjectionsColumn;
        public static readonly System.Data.DataColumn ProcedureSampleNumberOfInjectionsColumn;
        public static readonly System.Data.DataColumn ProcedureSampleCategoryColumn;
        /// <summary>
        /// ItemQueryPrefChannelColumn uses the shortened Pref spelling, as
        /// SequencePrefChannelColumn does, whereas SequenceDefinitionPreferredChannelColumn uses
        /// Preferred.
        /// </summary>
        public static readonly System.Data.DataTable ItemQueryTable;
        public static readonly System.Data.DataColumn ItemQueryIdColumn;
        public static readonly System.Data.DataColumn ItemQueryXmlDataColumn;
        public static readonly System.Data.DataColumn ItemQueryPrefChannelColumn;
        /// <summary>
        /// Fifty-two column fields follow. The last seven end in ColumnObsolete, and each has a
        /// same-named field without that suffix declared earlier in the group. Code that refers to
        /// one of a pair does not reach the other.
        /// </summary>
        public static readonly System.Data.DataTable ProcessingMethodTable;
        public static readonly System.Data.DataColumn ProcessingMethodIdColumn;
        public static readonly System.Data.DataColumn ProcessingMethodTitleColumn;
        public static readonly System.Data.DataColumn ProcessingMethodBlankRunSubtractionModeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodMatrixBlankSubtractionEnabledColumn;
        public static readonly System.Data.DataColumn ProcessingMethodInjectVolumeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodReferenceInjectVolumeTypeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodCalibrationModeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodCurveFittingColumn;
        public static readonly System.Data.DataColumn ProcessingMethodSeparateCalibrationColumn;
        public static readonly System.Data.DataColumn ProcessingMethodDeadTimeColumn;
        /// <summary>
        /// SecondDetectorDelaytime and ThirdDetectorDelaytime are written with a lowercase t, so a
        /// search for DelayTime with a capital T misses them if it is case-sensitive.
        /// </summary>
        public static readonly System.Data.DataColumn ProcessingMethodSecondDetectorDelaytimeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodThirdDetectorDelaytimeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodSecondDetectorColumn;
        public static readonly System.Data.DataColumn ProcessingMethodThirdDetectorColumn;
        public static readonly System.Data.DataColumn ProcessingMethodRetentionTimeDeterminationColumn;
        public static readonly System.Data.DataColumn ProcessingMethodAppearanceColumn;
        public static readonly System.Data.DataColumn ProcessingMethodScreeningSearchInAllSpectraLibrariesColumn;
        public static readonly System.Data.DataColumn ProcessingMethodScreeningThresholdColumn;
        /// <summary>
        /// The Screening fields from here, the UV fields from UVMatchCriterion on, and the
        /// ComponentReferenceSpectrum fields under ComponentTable each end in the same five names:
        /// MatchCriterion, RestrictWavelengthRange, SpectrumDerivative, WavelengthRangeMin and
        /// WavelengthRangeMax. Mapping code copied from one set to another must change the prefix
        /// on every line.
        /// </summary>
        public static readonly System.Data.DataColumn ProcessingMethodScreeningMatchCriterionColumn;
        public static readonly System.Data.DataColumn ProcessingMethodScreeningRestrictWavelengthRangeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodScreeningSpectrumDerivativeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodScreeningWavelengthRangeMinColumn;
        public static readonly System.Data.DataColumn ProcessingMethodScreeningWavelengthRangeMaxColumn;
        public static readonly System.Data.DataColumn ProcessingMethodScreeningCompareRestrictionsColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVBackgroundSubtractionModeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVPeakSpectrumBunchColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVLeftRegionBunchColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVRightRegionBunchColumn;
        /// <summary>
        /// FirstRange and SecondRange each come as a Min and Max pair, separate from the
        /// UVWavelengthRange pair further down the same group.
        /// </summary>
        public static readonly System.Data.DataColumn ProcessingMethodUVFirstRangeMinColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVFirstRangeMaxColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVSecondRangeMinColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVSecondRangeMaxColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVPeakPurityLimitColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVMatchCriterionColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVRestrictWavelengthRangeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVSpectrumDerivativeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVWavelengthRangeMinColumn;
        public static readonly System.Data.DataColumn ProcessingMethodUVWavelengthRangeMaxColumn;
        public static readonly System.Data.DataColumn ProcessingMethodDetectionAlgorithmColumn;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionMinimumPeakWidthColumn;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionConsiderVoidPeakColumn;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumn;
        public static readonly System.Data.DataColumn ProcessingMethodAdditionalDataColumn;
        /// <summary>
        /// These seven fields pair with ScreeningSearchInAllSpectraLibraries,
        /// ScreeningRestrictWavelengthRange and the five SmartDetection fields above. Each Obsolete
        /// field holds a different object from its twin, so changes to one do not carry over to the
        /// other.
        /// </summary>
        public static readonly System.Data.DataColumn ProcessingMethodScreeningSearchInAllSpectraLibrariesColumnObsolete;
        public static readonly System.Data.DataColumn ProcessingMethodScreeningRestrictWavelengthRangeColumnObsolete;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionMinimumPeakWidthColumnObsolete;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionConsiderVoidPeakColumnObsolete;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumnObsolete;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumnObsolete;
        public static readonly System.Data.DataColumn ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumnObsolete;
        /// <summary>
        /// XmlData and CompData appear together here and again under ReportDefinitionTable and
        /// DataPresentationLayoutTable. ItemQuery, Chromatogram, ElectronicReport,
        /// ElectronicInjectionReport and SystemSuitabilityTest declare an XmlData field without a
        /// CompData partner.
        /// </summary>
        public static readonly System.Data.DataTable InstrumentMethodTable;
        public static readonly System.Data.DataColumn InstrumentMethodIdColumn;
        public static readonly System.Data.DataColumn InstrumentMethodTitleColumn;
        /// <summary>
        /// Instrument and Server fields also appear under SequenceTable, and
        /// AssociatedInstrumentTable spells them InstrumentName and InstrumentServerName. All are
        /// separate objects.
        /// </summary>
        public static readonly System.Data.DataColumn InstrumentMethodInstrumentColumn;
        public static readonly System.Data.DataColumn InstrumentMethodServerColumn;
        public static readonly System.Data.DataColumn InstrumentMethodXmlDataColumn;
        public static readonly System.Data.DataColumn InstrumentMethodCompDataColumn;
        public static readonly System.Data.DataTable ReportDefinitionTable;
        public static readonly System.Data.DataColumn ReportDefinitionIdColumn;
        public static readonly System.Data.DataColumn ReportDefinitionXmlDataColumn;
        public static readonly System.Data.DataColumn ReportDefinitionCompDataColumn;
        public static readonly System.Data.DataTable SpectraLibraryTable;
        public static readonly System.Data.DataColumn SpectraLibraryIdColumn;
        public static readonly System.Data.DataColumn SpectraLibraryTitleColumn;
        /// <summary>
        /// Twenty column fields follow. XAxis, Step and SignalAxis each have a Min and Max pair.
        /// XAxis and SignalAxis also carry Unit and Quantity fields, while Step has neither.
        /// </summary>
        public static readonly System.Data.DataTable SpectrumTable;
        public static readonly System.Data.DataColumn SpectrumIdColumn;
        public static readonly System.Data.DataColumn SpectrumCommentColumn;
        public static readonly System.Data.DataColumn SpectrumSpectrumDataColumn;
        public static readonly System.Data.DataColumn SpectrumRetentionTimeColumn;
        public static readonly System.Data.DataColumn SpectrumTimeUnitColumn;
        public static readonly System.Data.DataColumn SpectrumXAxisMinColumn;
        public static readonly System.Data.DataColumn SpectrumXAxisMaxColumn;
        public static readonly System.Data.DataColumn SpectrumXAxisUnitColumn;
        public static readonly System.Data.DataColumn SpectrumXAxisQuantityColumn;
        public static readonly System.Data.DataColumn SpectrumStepMinColumn;
        public static readonly System.Data.DataColumn SpectrumStepMaxColumn;
        public static readonly System.Data.DataColumn SpectrumSignalAxisMinColumn;
        public static readonly System.Data.DataColumn SpectrumSignalAxisMaxColumn;
        public static readonly System.Data.DataColumn SpectrumSignalAxisUnitColumn;
        public static readonly System.Data.DataColumn SpectrumSignalAxisQuantityColumn;
        public static readonly System.Data.DataColumn SpectrumDetectorDeviceColumn;
        public static readonly System.Data.DataColumn SpectrumIntegrationTimeColumn;
        public static readonly System.Data.DataColumn SpectrumReferenceScanAxisValueColumn;
        public static readonly System.Data.DataColumn SpectrumReferenceBandwidthColumn;
        public static readonly System.Data.DataColumn SpectrumAdditionalMetadataColumn;
        public static readonly System.Data.DataTable LibrarySpectrumTable;
        public static readonly System.Data.DataColumn LibrarySpectrumIdColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumTitleColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumExtremumCountColumn;
        /// <summary>
        /// AcquisitionDate and ExtractDate each have a Utc sibling, with no separate time-zone
        /// offset field in this group.
        /// </summary>
        public static readonly System.Data.DataColumn LibrarySpectrumAcquisitionDateColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumAcquisitionDateUtcColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumExtractDateColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumExtractDateUtcColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumExtractUserColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumOriginalInjectionUrlColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumKovatsIndexColumn;
        /// <summary>
        /// This field is separate from ComponentRetentionIndexColumn, and
        /// LibrarySpectrumKovatsIndexColumn above is a third, unrelated field.
        /// </summary>
        public static readonly System.Data.DataColumn LibrarySpectrumRetentionIndexColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumDetectorSerialNoColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumInstrumentColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumInstrumentMethodNameColumn;
        public static readonly System.Data.DataColumn LibrarySpectrumSolventCompositionColumn;
        /// <summary>
        /// Twenty-three column fields follow. Several names repeat Signal because the group prefix
        /// is followed by a name that itself starts with Signal: SignalSignalAxis,
        /// SignalSignalLabel and SignalSignalCreator.
        /// </summary>
        public static readonly System.Data.DataTable SignalTable;
        public static readonly System.Data.DataColumn SignalIdColumn;
        public static readonly System.Data.DataColumn SignalMetaDataColumn;
        public static readonly System.Data.DataColumn SignalRawDataColumn;
        public static readonly System.Data.DataColumn SignalDataPointCountColumn;
        public static readonly System.Data.DataColumn SignalTimeAxisMinColumn;
        public static readonly System.Data.DataColumn SignalTimeAxisMaxColumn;
        /// <summary>
        /// The time axis here has Min, Max and Unit but no Quantity field, while the signal axis
        /// below has all four. SpectralFieldTable declares Quantity for its time axis too, so
        /// generic axis code cannot assume the same set of fields in every group.
        /// </summary>
        public static readonly System.Data.DataColumn SignalTimeAxisUnitColumn;
        public static readonly System.Data.DataColumn SignalSignalAxisMinColumn;
        public static readonly System.Data.DataColumn SignalSignalAxisMaxColumn;
        public static readonly System.Data.DataColumn SignalSignalAxisUnitColumn;
        public static readonly System.Data.DataColumn SignalSignalAxisQuantityColumn;
        public static readonly System.Data.DataColumn SignalSignalLabelColumn;
        public static readonly System.Data.DataColumn SignalIsEvaluatedColumn;
        public static readonly System.Data.DataColumn SignalIsContinuousColumn;
        public static readonly System.Data.DataColumn SignalIsFinishedColumn;
        public static readonly System.Data.DataColumn SignalDetectorDeviceColumn;
        public static readonly System.Data.DataColumn SignalDriverIdColumn;
        public static readonly System.Data.DataColumn SignalSignalCreatorColumn;
        public static readonly System.Data.DataColumn SignalLegacyDetectorRangeMaxColumn;
        public static readonly System.Data.DataColumn SignalLegacyFactorColumn;
        /// <summary>
        /// Four groups declare a file id with a file hash: Signal (named RawFileId and
        /// RawFileHash), AuditTrail, SpectralField and CustomRawItem. Each pair is its own set of
        /// objects.
        /// </summary>
        public static readonly System.Data.DataColumn SignalRawFileIdColumn;
        public static readonly System.Data.DataColumn SignalRawFileHashColumn;
        public static readonly System.Data.DataColumn SignalAdditionalDataColumn;
        public static readonly System.Data.DataTable ChromatogramTable;
        public static readonly System.Data.DataColumn ChromatogramIdColumn;
        public static readonly System.Data.DataColumn ChromatogramModifiedFlagsColumn;
        public static readonly System.Data.DataColumn ChromatogramXmlDataColumn;
        /// <summary>
        /// Eight column fields follow, with the same StartTime, StartTimeLocal and TimeZoneOffset
        /// endings as TransactionTable.
        /// </summary>
        public static readonly System.Data.DataTable AuditTrailTable;
        public static readonly System.Data.DataColumn AuditTrailIdColumn;
        public static readonly System.Data.DataColumn AuditTrailStartTimeColumn;
        public static readonly System.Data.DataColumn AuditTrailStartTimeLocalColumn;
        public static readonly System.Data.DataColumn AuditTrailTimeZoneOffsetColumn;
        public static readonly System.Data.DataColumn AuditTrailInstrumentColumn;
        public static readonly System.Data.DataColumn AuditTrailHighestSeverityColumn;
        public static readonly System.Data.DataColumn AuditTrailFileIdColumn;
        public static readonly System.Data.DataColumn AuditTrailFileHashColumn;
        public static readonly System.Data.DataTable AuditTrailBlockTable;
        public static readonly System.Data.DataColumn AuditTrailBlockIdColumn;
        /// <summary>
        /// StartOffset and NextOffset mirror the FirstIndex and NextIndex naming under
        /// FieldSpectraTable. That likeness is in the names only, and nothing here connects the two
        /// groups.
        /// </summary>
        public static readonly System.Data.DataColumn AuditTrailBlockStartOffsetColumn;
        public static readonly System.Data.DataColumn AuditTrailBlockNextOffsetColumn;
        public static readonly System.Data.DataColumn AuditTrailBlockDataColumn;
        /// <summary>
        /// Twenty-five column fields follow. The time, scan and signal axes each carry Min, Max,
        /// Unit and Quantity, and Step carries only Min and Max.
        /// </summary>
        public static readonly System.Data.DataTable SpectralFieldTable;
        public static readonly System.Data.DataColumn SpectralFieldIdColumn;
        public static readonly System.Data.DataColumn SpectralFieldMetaDataColumn;
        public static readonly System.Data.DataColumn SpectralFieldTimeAxisMinColumn;
        public static readonly System.Data.DataColumn SpectralFieldTimeAxisMaxColumn;
        public static readonly System.Data.DataColumn SpectralFieldTimeAxisUnitColumn;
        public static readonly System.Data.DataColumn SpectralFieldTimeAxisQuantityColumn;
        public static readonly System.Data.DataColumn SpectralFieldScanAxisMinColumn;
        public static readonly System.Data.DataColumn SpectralFieldScanAxisMaxColumn;
        public static readonly System.Data.DataColumn SpectralFieldScanAxisUnitColumn;
        public static readonly System.Data.DataColumn SpectralFieldScanAxisQuantityColumn;
        public static readonly System.Data.DataColumn SpectralFieldSignalAxisMinColumn;
        public static readonly System.Data.DataColumn SpectralFieldSignalAxisMaxColumn;
        public static readonly System.Data.DataColumn SpectralFieldSignalAxisUnitColumn;
        public static readonly System.Data.DataColumn SpectralFieldSignalAxisQuantityColumn;
        public static readonly System.Data.DataColumn SpectralFieldStepMinColumn;
        public static readonly System.Data.DataColumn SpectralFieldStepMaxColumn;
        public static readonly System.Data.DataColumn SpectralFieldDetectorDeviceColumn;
        public static readonly System.Data.DataColumn SpectralFieldDetectorTypeColumn;
        public static readonly System.Data.DataColumn SpectralFieldDriverIdColumn;
        public static readonly System.Data.DataColumn SpectralFieldRawSpectraKindColumn;
        public static readonly System.Data.DataColumn SpectralFieldIsFinishedColumn;
        public static readonly System.Data.DataColumn SpectralFieldIsTimeContinuousColumn;
        public static readonly System.Data.DataColumn SpectralFieldDetectorSerialNumberColumn;
        public static readonly System.Data.DataColumn SpectralFieldFileIdColumn;
        public static readonly System.Data.DataColumn SpectralFieldFileHashColumn;
        public static readonly System.Data.DataTable CustomRawItemTable;
        public static readonly System.Data.DataColumn CustomRawItemIdColumn;
        public static readonly System.Data.DataColumn CustomRawItemFileIdColumn;
        public static readonly System.Data.DataColumn CustomRawItemFileHashColumn;
        /// <summary>
        /// Six column fields follow. FieldSpectraFieldIdColumn is the group's first field, and
        /// there is no field named FieldSpectraIdColumn.
        /// </summary>
        public static readonly System.Data.DataTable FieldSpectraTable;
        public static readonly System.Data.DataColumn FieldSpectraFieldIdColumn;
        public static readonly System.Data.DataColumn FieldSpectraFirstIndexColumn;
        public static readonly System.Data.DataColumn FieldSpectraNextIndexColumn;
        public static readonly System.Data.DataColumn FieldSpectraRetentionTimesColumn;
        public static readonly System.Data.DataColumn FieldSpectraOffsetsColumn;
        public static readonly System.Data.DataColumn FieldSpectraDataColumn;
        /// <summary>
        /// Four column fields follow. The ProcedureSample fields are declared under SampleTable,
        /// not here.
        /// </summary>
        public static readonly System.Data.DataTable ProcedureTable;
        public static readonly System.Data.DataColumn ProcedureIdColumn;
        public static readonly System.Data.DataColumn ProcedureDescriptionColumn;
        public static readonly System.Data.DataColumn ProcedureTypeColumn;
        public static readonly System.Data.DataColumn ProcedureStateColumn;
        /// <summary>
        /// Nine column fields follow. The last one ends in ColumnObsolete and pairs with
        /// SequenceDefinitionPreferredDataPresentationLayoutColumn, holding a separate object.
        /// </summary>
        public static readonly System.Data.DataTable SequenceDefinitionTable;
        public static readonly System.Data.DataColumn SequenceDefinitionIdColumn;
        public static readonly System.Data.DataColumn SequenceDefinitionDescriptionColumn;
        public static readonly System.Data.DataColumn SequenceDefinitionSequenceLocationColumn;
        public static readonly System.Data.DataColumn SequenceDefinitionSequenceNameColumn;
        public static readonly System.Data.DataColumn SequenceDefinitionPreferredChannelColumn;
        public static readonly System.Data.DataColumn SequenceDefinitionPreferredReportDefinitionColumn;
        public static readonly System.Data.DataColumn SequenceDefinitionPreferredDataPresentationLayoutColumn;
        public static readonly System.Data.DataColumn SequenceDefinitionDesignatedSignatureStatesColumn;
        public static readonly System.Data.DataColumn SequenceDefinitionPreferredDataPresentationLayoutColumnObsolete;
        public static readonly System.Data.DataTable SequenceLayoutTable;
        public static readonly System.Data.DataColumn SequenceLayoutIdColumn;
        public static readonly System.Data.DataColumn SequenceLayoutMaxSamplesPerBracketColumn;
        public static readonly System.Data.DataColumn SequenceLayoutMaxBracketsColumn;
        /// <summary>
        /// This field's name does not end in Column like its neighbours, so a search on that suffix
        /// skips it.
        /// </summary>
        public static readonly System.Data.DataColumn SequenceLayoutNumberOfAlternatingBrackets;
        public static readonly System.Data.DataColumn SequenceLayoutUseBracketAfterSequenceHeaderColumn;
        public static readonly System.Data.DataTable AssociatedFileTable;
        public static readonly System.Data.DataColumn AssociatedFileIdColumn;
        public static readonly System.Data.DataColumn AssociatedFileShortcutPathColumn;
        public static readonly System.Data.DataColumn AssociatedFileContentColumn;
        public static readonly System.Data.DataTable DataPresentationLayoutTable;
        public static readonly System.Data.DataColumn DataPresentationLayoutIdColumn;
        public static readonly System.Data.DataColumn DataPresentationLayoutXmlDataColumn;
        public static readonly System.Data.DataColumn DataPresentationLayoutCompDataColumn;
        /// <summary>
        /// LastUpdateTransactionId and LastUpdateTransactionNumber repeat the pairing used in
        /// ItemTable, as separate objects.
        /// </summary>
        public static readonly System.Data.DataTable ElectronicReportTable;
        public static readonly System.Data.DataColumn ElectronicReportIdColumn;
        public static readonly System.Data.DataColumn ElectronicReportXmlDataColumn;
        public static readonly System.Data.DataColumn ElectronicReportLastUpdateTransactionIdColumn;
        public static readonly System.Data.DataColumn ElectronicReportLastUpdateTransactionNumberColumn;
        public static readonly System.Data.DataTable ElectronicInjectionReportTable;
        public static readonly System.Data.DataColumn ElectronicInjectionReportIdColumn;
        public static readonly System.Data.DataColumn ElectronicInjectionReportXmlDataColumn;
        public static readonly System.Data.DataColumn ElectronicInjectionReportSpreadsheetColumn;
        public static readonly System.Data.DataColumn ElectronicInjectionReportInjectionIdColumn;
        /// <summary>
        /// Twenty-three column fields follow, including four ManualC fields numbered 0 to 3.
        /// PeakGroupStartTimeColumn and PeakGroupEndTimeColumn are declared at the end of this
        /// group without the PeakIdentification prefix.
        /// </summary>
        public static readonly System.Data.DataTable PeakIdentificationTable;
        public static readonly System.Data.DataColumn PeakIdentificationIdColumn;
        public static readonly System.Data.DataColumn PeakIdentificationChannelColumn;
        public static readonly System.Data.DataColumn PeakIdentificationCommentColumn;
        public static readonly System.Data.DataColumn PeakIdentificationGroupColumn;
        public static readonly System.Data.DataColumn PeakIdentificationFactorColumn;
        public static readonly System.Data.DataColumn PeakIdentificationLinkedItemColumn;
        public static readonly System.Data.DataColumn PeakIdentificationDiscretePropertiesColumn;
        public static readonly System.Data.DataColumn PeakIdentificationIntegrationTypeColumn;
        public static readonly System.Data.DataColumn PeakIdentificationIntegrationOptionColumn;
        public static readonly System.Data.DataColumn PeakIdentificationExcludeIstdComponentsColumn;
        public static readonly System.Data.DataColumn PeakIdentificationCalibrationModeColumn;
        public static readonly System.Data.DataColumn PeakIdentificationCurveFitTypeColumn;
        public static readonly System.Data.DataColumn PeakIdentificationPolynomOrderColumn;
        public static readonly System.Data.DataColumn PeakIdentificationBaseFunctionColumn;
        public static readonly System.Data.DataColumn PeakIdentificationCalibrationWeightColumn;
        public static readonly System.Data.DataColumn PeakIdentificationCalibrationZeroTypeColumn;
        public static readonly System.Data.DataColumn PeakIdentificationAverageAllResponseValuesColumn;
        public static readonly System.Data.DataColumn PeakIdentificationManualC0Column;
        public static readonly System.Data.DataColumn PeakIdentificationManualC1Column;
        public static readonly System.Data.DataColumn PeakIdentificationManualC2Column;
        public static readonly System.Data.DataColumn PeakIdentificationManualC3Column;
        public static readonly System.Data.DataColumn PeakGroupStartTimeColumn;
        public static readonly System.Data.DataColumn PeakGroupEndTimeColumn;
        /// <summary>
        /// Forty-six column fields follow. Nine end in ColumnObsolete, and each has a twin without
        /// the suffix: NumberOfInjectionsForAverageValue plus the eight ReferenceSpectrum,
        /// CheckNumberOfRelativeExtrema and RelativeMaximumDeviation fields. The group ends with
        /// three ReadOnly-named fields.
        /// </summary>
        public static readonly System.Data.DataTable ComponentTable;
        public static readonly System.Data.DataColumn ComponentIdColumn;
        public static readonly System.Data.DataColumn ComponentLeftLimitColumn;
        public static readonly System.Data.DataColumn ComponentRightLimitColumn;
        public static readonly System.Data.DataColumn ComponentComponentTypeColumn;
        public static readonly System.Data.DataColumn ComponentRetentionIndexColumn;
        public static readonly System.Data.DataColumn ComponentConcentrationUnitColumn;
        public static readonly System.Data.DataColumn ComponentLowerConfidenceLimitColumn;
        public static readonly System.Data.DataColumn ComponentUpperConfidenceLimitColumn;
        public static readonly System.Data.DataColumn ComponentRetentionTimeColumn;
        public static readonly System.Data.DataColumn ComponentRetentionInterpretationColumn;
        public static readonly System.Data.DataColumn ComponentIsReferenceComponentColumn;
        public static readonly System.Data.DataColumn ComponentCheckBestHitsOnlyColumn;
        public static readonly System.Data.DataColumn ComponentCheckMassRatioColumn;
        public static readonly System.Data.DataColumn ComponentWindowWidthColumn;
        public static readonly System.Data.DataColumn ComponentWindowInterpretationColumn;
        public static readonly System.Data.DataColumn ComponentComponentMatchColumn;
        public static readonly System.Data.DataColumn ComponentPreviousRetentionEnabledColumn;
        public static readonly System.Data.DataColumn ComponentPreviousRetentionOptionColumn;
        public static readonly System.Data.DataColumn ComponentPreviousRetentionModeColumn;
        public static readonly System.Data.DataColumn ComponentNumberOfInjectionsForAverageValueColumn;
        public static readonly System.Data.DataColumn ComponentNumberOfInjectionsForAverageValueColumnObsolete;
        public static readonly System.Data.DataColumn ComponentStandardMethodTypeColumn;
        public static readonly System.Data.DataColumn ComponentInternalStandardTypeColumn;
        public static readonly System.Data.DataColumn ComponentIsIstdComponentColumn;
        public static readonly System.Data.DataColumn ComponentStandardMethodChannelColumn;
        public static readonly System.Data.DataColumn ComponentStandardMethodUseChannelColumn;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumMatchCriterionColumn;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumRestrictWavelengthRangeColumn;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumSpectrumDerivativeColumn;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumWavelengthRangeMinColumn;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumWavelengthRangeMaxColumn;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumThresholdColumn;
        public static readonly System.Data.DataColumn ComponentCheckNumberOfRelativeExtremaColumn;
        public static readonly System.Data.DataColumn ComponentRelativeMaximumDeviationColumn;
        /// <summary>
        /// These eight Obsolete fields come in the same order as the eight unsuffixed fields just
        /// above, from MatchCriterion through RelativeMaximumDeviation. Each is a different object
        /// from its twin.
        /// </summary>
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumMatchCriterionColumnObsolete;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumRestrictWavelengthRangeColumnObsolete;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumSpectrumDerivativeColumnObsolete;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumWavelengthRangeMinColumnObsolete;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumWavelengthRangeMaxColumnObsolete;
        public static readonly System.Data.DataColumn ComponentReferenceSpectrumThresholdColumnObsolete;
        public static readonly System.Data.DataColumn ComponentCheckNumberOfRelativeExtremaColumnObsolete;
        public static readonly System.Data.DataColumn ComponentRelativeMaximumDeviationColumnObsolete;
        public static readonly System.Data.DataColumn ComponentCheckedExtremaColumn;
        public static readonly System.Data.DataColumn ComponentCalibrationTypeReadOnlyColumn;
        public static readonly System.Data.DataColumn ComponentWindowReadOnlyColumn;
        public static readonly System.Data.DataColumn ComponentRetentionReadOnlyColumn;
        /// <summary>
        /// DetectionParameterName and DetectionParameterValue are declared as a pair.
        /// DetectionSettingSampleTypeColumn is separate from the SampleType fields under
        /// SampleTypeTable and SampleTable.
        /// </summary>
        public static readonly System.Data.DataTable DetectionSettingTable;
        public static readonly System.Data.DataColumn DetectionSettingIdColumn;
        public static readonly System.Data.DataColumn DetectionSettingRetentionTimeColumn;
        public static readonly System.Data.DataColumn DetectionSettingDetectionParameterNameColumn;
        public static readonly System.Data.DataColumn DetectionSettingDetectionParameterValueColumn;
        public static readonly System.Data.DataColumn DetectionSettingChannelColumn;
        public static readonly System.Data.DataColumn DetectionSettingSampleTypeColumn;
        public static readonly System.Data.DataTable AssociatedInstrumentTable;
        public static readonly System.Data.DataColumn AssociatedInstrumentIdColumn;
        public static readonly System.Data.DataColumn AssociatedInstrumentInstrumentNameColumn;
        public static readonly System.Data.DataColumn AssociatedInstrumentInstrumentServerNameColumn;
        /// <summary>
        /// Six column fields follow, and none is named CalibrationSettingIdColumn. Injection and
        /// DisabledComponent each have an Id and a CopiedId field, followed by DisabledChannel and
        /// ProcessingMethodId.
        /// </summary>
        public static readonly System.Data.DataTable CalibrationSettingTable;
        public static readonly System.Data.DataColumn CalibrationSettingInjectionIdColumn;
        public static readonly System.Data.DataColumn CalibrationSettingInjectionCopiedIdColumn;
        public static readonly System.Data.DataColumn CalibrationSettingDisabledComponentIdColumn;
        public static readonly System.Data.DataColumn CalibrationSettingDisabledComponentCopiedIdColumn;
        public static readonly System.Data.DataColumn CalibrationSettingDisabledChannelColumn;
        public static readonly System.Data.DataColumn CalibrationSettingProcessingMethodIdColumn;
        public static readonly System.Data.DataTable SystemSuitabilityTestTable;
        public static readonly System.Data.DataColumn SystemSuitabilityTestIdColumn;
        public static readonly System.Data.DataColumn SystemSuitabilityTestNameColumn;
        public static readonly System.Data.DataColumn SystemSuitabilityTestXmlDataColumn;
        /// <summary>
        /// Six column fields follow. LinkLinkUsageColumn and LinkLinkTypeColumn repeat the names of
        /// the LinkUsage and LinkType lookup groups near the top, but this class defines no
        /// relation between them.
        /// </summary>
        public static readonly System.Data.DataTable LinkTable;
        public static readonly System.Data.DataColumn LinkSourceIdColumn;
        public static readonly System.Data.DataColumn LinkTargetIdColumn;
        public static readonly System.Data.DataColumn LinkTargetUrlColumn;
        public static readonly System.Data.DataColumn LinkLinkUsageColumn;
        public static readonly System.Data.DataColumn LinkLinkTypeColumn;
        public static readonly System.Data.DataColumn LinkSequentialNumberColumn;
        /// <summary>
        /// Nine column fields follow. TypeCollection and MappingName also appear under
        /// CustomValueTable, as separate objects. TypeDefinitionTypeItemIdColumn differs from
        /// CustomValueValueItemIdColumn in its middle word.
        /// </summary>
        public static readonly System.Data.DataTable TypeDefinitionTable;
        public static readonly System.Data.DataColumn TypeDefinitionTypeItemIdColumn;
        public static readonly System.Data.DataColumn TypeDefinitionTypeCollectionColumn;
        public static readonly System.Data.DataColumn TypeDefinitionMappingNameColumn;
        public static readonly System.Data.DataColumn TypeDefinitionShortNameColumn;
        public static readonly System.Data.DataColumn TypeDefinitionLongNameColumn;
        public static readonly System.Data.DataColumn TypeDefinitionDataTypeColumn;
        public static readonly System.Data.DataColumn TypeDefinitionItemTypeColumn;
        public static readonly System.Data.DataColumn TypeDefinitionCustomFieldColumn;
        public static readonly System.Data.DataColumn TypeDefinitionDefinitionDataColumn;
        /// <summary>
        /// Seven column fields follow. NumericValue, StringValue and DateTimeValue are three
        /// separate value fields, declared alongside a DataType field.
        /// </summary>
        public static readonly System.Data.DataTable CustomValueTable;
        public static readonly System.Data.DataColumn CustomValueTypeCollectionColumn;
        public static readonly System.Data.DataColumn CustomValueMappingNameColumn;
        public static readonly System.Data.DataColumn CustomValueValueItemIdColumn;
        public static readonly System.Data.DataColumn CustomValueDataTypeColumn;
        public static readonly System.Data.DataColumn CustomValueNumericValueColumn;
        public static readonly System.Data.DataColumn CustomValueStringValueColumn;
        public static readonly System.Data.DataColumn CustomValueDateTimeValueColumn;
        /// <summary>
        /// Seven column fields follow. DetailsPairColumn, the last of them, has no ItemAuditTrail
        /// prefix.
        /// </summary>
        public static readonly System.Data.DataTable ItemAuditTrailTable;
        public static readonly System.Data.DataColumn ItemAuditTrailEntryIdColumn;
        public static readonly System.Data.DataColumn ItemAuditTrailTransactionNumberColumn;
        public static readonly System.Data.DataColumn ItemAuditTrailTransactionIdColumn;
        public static readonly System.Data.DataColumn ItemAuditTrailOperationColumn;
        public static readonly System.Data.DataColumn ItemAuditTrailDescriptionColumn;
        public static readonly System.Data.DataColumn ItemAuditTrailItemTypeColumn;
        public static readonly System.Data.DataColumn DetailsPairColumn;
        public static readonly System.Data.DataTable ItemAuditTrailItemTable;
        /// <summary>
        /// ItemAuditTrailItemEntryIdColumn differs from ItemAuditTrailEntryIdColumn above only by
        /// the word Item. ItemAuditTrailItemItemIdColumn has Item three times.
        /// </summary>
        public static readonly System.Data.DataColumn ItemAuditTrailItemEntryIdColumn;
        public static readonly System.Data.DataColumn ItemAuditTrailItemItemIdColumn;
        public static readonly System.Data.DataColumn ItemAuditTrailItemNumberColumn;
        public static readonly System.Data.DataColumn ItemAuditTrailItemRelativePathColumn;
        /// <summary>
        /// The column fields of this group begin AccessControl, not AccessControlEntry, so their
        /// prefix matches AccessControlTypeTable's fields more closely than this table's name.
        /// </summary>
        public static readonly System.Data.DataTable AccessControlEntryTable;
        public static readonly System.Data.DataColumn AccessControlItemIdColumn;
        public static readonly System.Data.DataColumn AccessControlIdentityIdColumn;
        public static readonly System.Data.DataColumn AccessControlRoleIdColumn;
        public static readonly System.Data.DataColumn AccessControlTypeColumn;
        /// <summary>
        /// Submit, Review and Approve each have a TransactionId, a UserName and a TransactionNumber
        /// field, declared in three separate runs rather than stage by stage.
        /// </summary>
        public static readonly System.Data.DataTable ElectronicSignatureTable;
        public static readonly System.Data.DataColumn ElectronicSignatureItemVersionIdColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureStatusColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureSubmitTransactionIdColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureReviewTransactionIdColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureApproveTransactionIdColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureSignedHashColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureSubmitUserNameColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureReviewUserNameColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureApproveUserNameColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureAdditionalUserDataColumn;
        /// <summary>
        /// Only the Approve stage has a TrailingBlanks field; Submit and Review have no
        /// counterpart.
        /// </summary>
        public static readonly System.Data.DataColumn ElectronicSignatureApproveUserNameTrailingBlanksColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureSubmitTransactionNumberColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureReviewTransactionNumberColumn;
        public static readonly System.Data.DataColumn ElectronicSignatureApproveTransactionNumberColumn;
    }
}
