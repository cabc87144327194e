/*
 * Maps a processing method between database rows and its in-memory data, building on a cache-item
 * mapper base. The constructor registers sub-mappers for components, detection settings, smart
 * detection settings, unidentified peak groups and system suitability tests, and binds table
 * columns to dotted property paths on the method. LoadData runs the base load with the data's load
 * mode switched on, then queries the calibration-setting rows valid at the item's version and
 * turns them into per-injection caches of disabled channels per component. SetItemData applies a
 * fetched row in a fixed order: algorithm-related additional data first, then the bound columns,
 * then the appearance XML, while SetLinks adds screening libraries and the fixed injection
 * sequence. Many members branch on the present schema version to choose columns, the title source
 * and whether the suitability-test mapper takes part.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Linq;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Server;

    /// <summary>
    /// Mapper to save and load a processing method
    /// </summary>
    internal class ProcessingMethodMapper : CacheItemMapper
    {
        /// <summary>
        /// The value in the component level column for every component
        /// </summary>
        public const int AllComponents = 0;

        /// <summary>
        /// The value in the channel column for every channel in older databases
        /// </summary>
        public const string AllChannelsPreV634 = "";

        /// <summary>
        /// The value in the channel column for every channel in newer databases
        /// </summary>
        public const string AllChannels = "?";

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingMethodMapper"/> class.
        /// </summary>
        /// <param name="connectionAdapter">The connection adapter.</param>
        public ProcessingMethodMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IProcessingMethod))
        {
            // The base constructor has already been given the adapter by the time this check runs,
            // so the check guards the sub-mapper construction below rather than the base call.
            if (connectionAdapter == null)
            {
                throw new ArgumentNullException("connectionAdapter");
            }

            // All five sub-mappers share this mapper's adapter; the suitability-test mapper added
            // last is dropped again by AvailableItemMappers on schemas that predate its table.
            this.SimpleItemMappers.Add(new ComponentMapper(connectionAdapter));
            this.SimpleItemMappers.Add(new DetectionSettingMapper(connectionAdapter));
            this.SimpleItemMappers.Add(new SmartDetectionSettingMapper(connectionAdapter));
            this.SimpleItemMappers.Add(new UnidentifiedPeakGroupMapper(connectionAdapter));
            this.SimpleItemMappers.Add(new SystemSuitabilityTestMapperBase(connectionAdapter));

            // Each binding pairs one column with a dotted property path on the processing method;
            // the version comment column carries the title here.
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.VersionCommentColumn, "Title.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodMatrixBlankSubtractionEnabledColumn, "MatrixBlankSubtractionEnabled"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodRetentionTimeDeterminationColumn, "RetentionTimeDetermination"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodDetectionAlgorithmColumn, "AlgorithmMode"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodBlankRunSubtractionModeColumn, "BlankRunSubtraction.SubtractionMode"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodInjectVolumeColumn, "AmountInterpretation.InjectVolume"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodReferenceInjectVolumeTypeColumn, "AmountInterpretation.ReferenceInjectVolumeType"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodDeadTimeColumn, "DelayTimeSettings.DeadTime.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSecondDetectorColumn, "DelayTimeSettings.SecondDetector.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSecondDetectorDelaytimeColumn, "DelayTimeSettings.SecondDetectorDelayTime.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodThirdDetectorColumn, "DelayTimeSettings.ThirdDetector.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodThirdDetectorDelaytimeColumn, "DelayTimeSettings.ThirdDetectorDelayTime.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodCalibrationModeColumn, "GlobalCalibrationSettings.CalibrationMode"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodCurveFittingColumn, "GlobalCalibrationSettings.CurveFitting"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSeparateCalibrationColumn, "GlobalCalibrationSettings.SeparateCalibration"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningThresholdColumn, "SpectraLibraryScreening.SpectraMatchConditions.Threshold.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningMatchCriterionColumn, "SpectraLibraryScreening.SpectraMatchConditions.MatchCriterion"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningRestrictWavelengthRangeColumn, "SpectraLibraryScreening.SpectraMatchConditions.RestrictWavelengthRange"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningSpectrumDerivativeColumn, "SpectraLibraryScreening.SpectraMatchConditions.SpectrumDerivative"));
            // A range binding ties two columns, a minimum and a maximum, to a single range
            // property instead of one column to one value.
            this.ColumnBindings.Add(new NumericRangeBinding(DatabaseSchema.ProcessingMethodScreeningWavelengthRangeMinColumn, DatabaseSchema.ProcessingMethodScreeningWavelengthRangeMaxColumn, "SpectraLibraryScreening.SpectraMatchConditions.WavelengthRange"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVBackgroundSubtractionModeColumn, "UVSettings.BackgroundSubtractionMode"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVPeakSpectrumBunchColumn, "UVSettings.PeakSpectrumBunch.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVLeftRegionBunchColumn, "UVSettings.LeftRegionBunch.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVRightRegionBunchColumn, "UVSettings.RightRegionBunch.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVPeakPurityLimitColumn, "UVSettings.UVSpectraCompareDefaults.PeakPurityLimit.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVMatchCriterionColumn, "UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.MatchCriterion"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVRestrictWavelengthRangeColumn, "UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.RestrictWavelengthRange"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVSpectrumDerivativeColumn, "UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.SpectrumDerivative"));
            this.ColumnBindings.Add(new NumericRangeBinding(DatabaseSchema.ProcessingMethodUVFirstRangeMinColumn, DatabaseSchema.ProcessingMethodUVFirstRangeMaxColumn, "UVSettings.FirstRange"));
            this.ColumnBindings.Add(new NumericRangeBinding(DatabaseSchema.ProcessingMethodUVSecondRangeMinColumn, DatabaseSchema.ProcessingMethodUVSecondRangeMaxColumn, "UVSettings.SecondRange"));
            this.ColumnBindings.Add(new NumericRangeBinding(DatabaseSchema.ProcessingMethodUVWavelengthRangeMinColumn, DatabaseSchema.ProcessingMethodUVWavelengthRangeMaxColumn, "UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.WavelengthRange"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionMinimumPeakWidthColumn, "SmartDetection.CobraSmoothingWidth.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionConsiderVoidPeakColumn, "SmartDetection.ConsiderVoidPeak.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumn, "SmartDetection.BaselineNoiseRange.StartTime.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumn, "SmartDetection.BaselineNoiseRange.EndTime.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumn, "SmartDetection.BaselineNoiseRange.AutoRange"));

            // Every column from here on binds a property path already bound above, so the title
            // column and the obsolete screening and smart-detection columns feed the same settings
            // as their current counterparts.
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodTitleColumn, "Title.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningRestrictWavelengthRangeColumnObsolete, "SpectraLibraryScreening.SpectraMatchConditions.RestrictWavelengthRange"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionMinimumPeakWidthColumnObsolete, "SmartDetection.CobraSmoothingWidth.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionConsiderVoidPeakColumnObsolete, "SmartDetection.ConsiderVoidPeak.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumnObsolete, "SmartDetection.BaselineNoiseRange.StartTime.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumnObsolete, "SmartDetection.BaselineNoiseRange.EndTime.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumnObsolete, "SmartDetection.BaselineNoiseRange.AutoRange"));
        }

        /// <summary>
        /// Gets the available item mappers.
        /// </summary>
        /// <value>The available item mappers.</value>
        protected override System.Collections.Generic.IEnumerable<SimpleItemMapper> AvailableItemMappers
        {
            // Yields the base list unchanged on current schemas; the filtered sequence is lazy, so
            // it is evaluated each time a caller enumerates it.
            get
            {
                // filter out the SST mapper for databases that have no SST table
                if (this.ConnectionAdapter.PresentSchemaVersion < Mivotor.Chromeleon.Data.Common.SchemaVersions.VersionWithSstTable)
                {
                    // The comparison is on the exact runtime type, so it removes the instance
                    // registered in the constructor but would keep any subclass of that mapper.
                    return System.Linq.Enumerable.Where(base.AvailableItemMappers, mapper => mapper.GetType() != typeof(SystemSuitabilityTestMapperBase));
                }
                return base.AvailableItemMappers;
            }
        }

        /// <summary>
        /// Loads the data specified in the data parameter.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        public override void LoadData(IDataItem item)
        {
            // Checked before the cast below, so a null item raises ArgumentNullException rather
            // than a NullReferenceException.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The direct cast throws InvalidCastException for any item that is not a
            // ProcessingMethod.
            ProcessingMethodData itemData = ((ProcessingMethod)item).Data;

            try
            {
                // Load mode stays on for the base load and the calibration load together, and the
                // finally block switches it off even when either one throws.
                itemData.LoadDataMode = true;
                // The base load fills the bound columns and sub-mapper data; SetItemData and
                // SetLinks in this class are the overrides it reaches.
                base.LoadData(item);

                // we have to load the calibration conditions after the basic loading crated 
                // appropriate fields and storage for our conditions extracted from the database
                this.LoadCalibration(item);
            }
            finally
            {
                itemData.LoadDataMode = false;
            }
        }

        /// <summary>
        /// Determines whether the mapper has column bindings defined.
        /// </summary>
        /// <value><c>true</c> if the mapper has any columns that need to be mapped to data members;
        /// otherwise <c>false</c>.</value>
        protected override bool HasFields
        {
            get
            {
                // Always true because the constructor registers column bindings unconditionally.
                return true;
            }
        }

        /// <summary>
        /// Returns the default predefined fields.
        /// </summary>
        /// <returns>A list of key, value pairs containing information about
        /// the name of the field and the corresponding FieldCollection.</returns>
        protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, IFieldCollection>> GetDefaultFieldCollections()
        {
            // Supplies the original default field collections under the same keys that
            // GetFieldCollections yields for live data, so defaults and loaded data can be matched
            // by key.
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("Components.FieldCollection", ComponentList.OriginalDefaultFieldCollection);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("UnidentifiedPeakGroups.FieldCollection", UnidentifiedPeakGroupList.OriginalDefaultFieldCollection);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("DetectionSettings.FieldCollection", DetectionSettingList.OriginalDefaultFieldCollection);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("SmartDetectionSettings.FieldCollection", SmartDetectionSettingList.OriginalDefaultFieldCollection);
            // For samples the defaults come from SampleDefaults, while the live counterpart below
            // is the method's injection fields.
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("Samples.FieldCollection", SampleDefaults.OriginalPropertyFields);
        }

        /// <summary>
        /// Returns field collections for a given data object.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>A list of key, value pairs containing information about
        /// the name of the field and the corresponding FieldCollection.</returns>
        protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, IFieldCollection>> GetFieldCollections(object data)
        {
            // Because this is an iterator, the null and type checks run only when enumeration
            // starts, not when the method is called.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            ProcessingMethodData pmData = data as ProcessingMethodData;
            if (pmData == null)
            {
                // Any object other than ProcessingMethodData is rejected with the shared
                // unexpected-parameter message naming the expected type.
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
            }

            // Yields nine keyed collections, four more than the defaults: custom field
            // collections, the concentration level collection and the sample custom fields have no
            // entry in GetDefaultFieldCollections.
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("Components.FieldCollection", pmData.Components.FieldCollection);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("UnidentifiedPeakGroups.FieldCollection", pmData.UnidentifiedPeakGroups.FieldCollection);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("DetectionSettings.FieldCollection", pmData.DetectionSettings.FieldCollection);
            // Smart detection settings are taken from the legacy settings of the method's
            // SmartDetection, which needs the cast to the concrete type.
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("SmartDetectionSettings.FieldCollection", ((SmartDetection)pmData.SmartDetection).LegacySmartDetectionSettings.FieldCollection);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("Components.CustomFieldCollection", pmData.Components.CustomFieldCollection);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("UnidentifiedPeakGroups.CustomFieldCollection", pmData.UnidentifiedPeakGroups.CustomFieldCollection);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("Components.ConcentrationLevelCollection", pmData.Components.ConcentrationLevelCollection);
            // The key Samples.FieldCollection is also the one handed to the date-time field mapper
            // in CreateFieldDataMapper.
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("Samples.FieldCollection", pmData.InjectionFields);
            yield return new System.Collections.Generic.KeyValuePair<string, IFieldCollection>("Samples.CustomFieldCollection", pmData.InjectionCustomFields);
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="data">The data object.</param>
        /// <param name="resultRow">The result of the select command.</param>
        /// <exception cref="System.ArgumentNullException">
        /// data
        /// or
        /// resultRow
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// data
        /// </exception>
        protected override void SetItemData(object data, System.Collections.Generic.IDictionary<System.Data.DataColumn, object> resultRow)
        {
            // Both arguments are checked before any row value is read.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (resultRow == null)
            {
                throw new ArgumentNullException("resultRow");
            }

            ProcessingMethodData pmData = data as ProcessingMethodData;
            if (pmData == null)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
            }

            // The owning processing method is passed on when creating additional data; it is null
            // if the owner does not implement IProcessingMethod.
            IProcessingMethod pm = pmData.Item as IProcessingMethod;

            // we need the additional data first, because some values in the pm depend on it
            if ((this.PresentSchemaVersion >= SchemaVersions.VersionWithProcessingMethodAdditionalData) &&
                (pmData.StoredTypeVersion >= SchemaVersions.VersionWithProcessingMethodAdditionalData))
            {
                // Both versions must reach the threshold: on a current database an item stored
                // with an older type version takes the default branch below, because its row is
                // not expected to hold this column.
                var serializedAdditionalData = (byte[])resultRow[DatabaseSchema.ProcessingMethodAdditionalDataColumn];
                // The raw blob is kept even when it is null, so the data always reflects what the
                // row held.
                pmData.AdditionalDataBlob = serializedAdditionalData;
                if (serializedAdditionalData != null)
                {
                    if (pmData.AdditionalData == null)
                    {
                        // With no existing additional data a new object is built from the blob;
                        // otherwise the blob is read into the existing object so references to it
                        // stay valid.
                        pmData.AdditionalData = ProcessingMethodMapperHelper.ExtractAdditionalData(pm, serializedAdditionalData);
                    }
                    else
                    {
                        ProcessingMethodMapperHelper.ExtractAdditionalData(serializedAdditionalData, pmData.AdditionalData);
                    }
                }
                else
                {
                    if (pmData.AdditionalData == null)
                    {
                        // A row with no blob still gets algorithm versions, here the 7.2 set,
                        // either on a new object or on the existing one.
                        pmData.AdditionalData = new ProcessingMethodAdditionalData(pm, ProcessingMethodAdditionalDataCreationFlags.Apply72AlgorithmVersions);
                    }
                    else
                    {
                        // no data in the database, but have to prefetch this as some settings depend on it
                        pmData.AdditionalData.AlgorithmVersions.Apply72AlgorithmVersions();

                        // Applying versions to existing data must not count as a user change, so
                        // the dirty flag is cleared straight after.
                        pmData.AdditionalData.IsDirty = false;
                    }
                }

                // Set only in this branch; the older-data branch below leaves the flag untouched.
                pmData.AdditionalDataLoadedFromDb = true;
            }
            else
            {
                // we are reading a file that is too old to contain algorithm version specific settings ... we use default values
                if (pmData.AdditionalData == null)
                {
                    // Data too old for the additional-data column starts from the initial
                    // algorithm versions rather than the 7.2 set used above.
                    pmData.AdditionalData = new ProcessingMethodAdditionalData(pm, ProcessingMethodAdditionalDataCreationFlags.ApplyInitialAlgorithmVersions);
                }
                else
                {
                    pmData.AdditionalData.AlgorithmVersions.ApplyInitialVersion();
                }

                // Defaults made up here are neither dirty nor due to be written back, and
                // UpdateAdditionalDataBlob then rebuilds the blob from them.
                pmData.AdditionalData.IsDirty = false;
                pmData.AdditionalData.IsSerializationToDatabaseRequired = false;
                pmData.UpdateAdditionalDataBlob();
            }
           
            // Runs only after additional data is in place, which the existing note above gives as
            // the reason for the order.
            base.SetItemData(data, resultRow);
            // The appearance column is always part of DataColumns, so it is read on every schema.
            string appearance = (string)resultRow[DatabaseSchema.ProcessingMethodAppearanceColumn];
            // An empty appearance string leaves Appearance null and returns without parsing.
            if (appearance == string.Empty)
            {
                pmData.Appearance = null;
                return;
            }

            var document = new System.Xml.XmlDocument();
            // With no resolver, LoadXml resolves no external resources such as DTDs referenced by
            // the stored text.
            document.XmlResolver = null;
            // Non-empty text that is not well-formed XML makes LoadXml throw XmlException, which
            // propagates out of SetItemData.
            document.LoadXml(appearance);
            pmData.Appearance = document;
        }

        /// <summary>
        /// Determines whether the mapper loads or sets links to other items.
        /// </summary>
        /// <value><c>true</c> if the mapper can set links to items; otherwise <c>false</c>.</value>
        protected override bool IsLinkSource
        {
            get
            {
                // Returning true makes this mapper a link source, so SetLinks below takes part in
                // loading.
                return true;
            }
        }
        
        /// <summary>
        /// Sets the links specified in the data parameter.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="links">The links.</param>
        /// <param name="dataSource">The data source.</param>
        protected override void SetLinks(ItemData data, System.Collections.Generic.IDictionary<Mivotor.Chromeleon.Data.Common.LinkUsage, System.Collections.Generic.IList<Mivotor.Chromeleon.Data.Common.ItemLinkTransferData>> links, IDataSource dataSource)
        {
            // Base links are applied first; the two settings below are then filled from specific
            // link usages.
            base.SetLinks(data, links, dataSource);

            ProcessingMethodData pmData = data as ProcessingMethodData;

            // only set those if they still have sane default values ... otherwise we somehow overwrote it already via the contained ProcessingMethodAdditionalData
            if (pmData.SpectraLibraryScreening.LibraryReferences.Count == 0)
            {
                foreach (var targetLink in ItemLinkHelper.GetCheckedLinks(links, Mivotor.Chromeleon.Data.Common.LinkUsage.CDSScreeningLibraryDataLink, ItemLinkHelper.UrlLinkTypes))
                {
                    // Target URLs may be relative or absolute here, and each reference is created
                    // with true as its second argument.
                    var libReference = new ScreeningLibraryReference(new Uri(targetLink.TargetUrl, UriKind.RelativeOrAbsolute), true);
                    // A reference is skipped when an existing one matches it by case-insensitive
                    // invariant string comparison, so repeated links do not add duplicates.
                    if (!pmData.SpectraLibraryScreening.LibraryReferences.Any(li =>
                        string.Equals(li.Url.ToString(), libReference.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        pmData.SpectraLibraryScreening.LibraryReferences.Add(libReference);
                    }
                }
            }

            // Only a strong link of the fixed-injection-sequence usage is considered; without one
            // the setting is left unchanged.
            var injSequence = ItemLinkHelper.GetCheckedLink(links, Mivotor.Chromeleon.Data.Common.LinkUsage.FixedInjectionSequenceLink, Mivotor.Chromeleon.Data.Common.LinkType.Strong);
            if (injSequence != null)
            {
                // The single-argument Uri constructor accepts only absolute URIs, so this target
                // URL must be absolute, unlike the library URLs above.
                pmData.GlobalCalibrationSettings.FixedInjectionSequence = new Uri(injSequence.TargetUrl);
            }
        }

        /// <summary>
        /// Gets the data columns.
        /// </summary>
        /// <value>The data columns.</value>
        protected override System.Collections.Generic.IEnumerable<System.Data.DataColumn> DataColumns
        {
            get
            {
                // The appearance and screening compare restriction columns are added on every
                // schema, on top of the base columns.
                var columns = new System.Collections.Generic.List<System.Data.DataColumn>(base.DataColumns)
                {
                    DatabaseSchema.ProcessingMethodAppearanceColumn, 
                    DatabaseSchema.ProcessingMethodScreeningCompareRestrictionsColumn,
                };

                // Uses the same threshold that SetItemData checks before reading this column from
                // the row.
                if (this.PresentSchemaVersion >= SchemaVersions.VersionWithProcessingMethodAdditionalData)
                {
                    columns.Add(DatabaseSchema.ProcessingMethodAdditionalDataColumn);                    
                }

                return columns;
            }
        }

        /// <summary>
        /// Supplys the mapper with prefetched data
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="resultRow">The prefetched data.</param>
        /// <exception cref="System.ArgumentNullException">
        /// item
        /// or
        /// resultRow
        /// </exception>
        public override void SetPrefetchedData(IDataItem item, System.Collections.Generic.IDictionary<System.Data.DataColumn, object> resultRow)
        {
            // Both arguments are checked before the base call consumes them.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (resultRow == null)
            {
                throw new ArgumentNullException("resultRow");
            }

            // The base prefetch runs first; a missing prefetched-data object then ends the method
            // without setting a title.
            base.SetPrefetchedData(item, resultRow);

            var processingMethod = item as ProcessingMethod;
            ProcessingMethodPreFetchedData prefetchedData = processingMethod.ProcessingMethodPreFetchedData;
            if (prefetchedData == null)
            {
                return;
            }

            string title;
            // Databases with the general comment keep the title in the version comment column,
            // older ones in the title column; GetOptionalPreFetchedDataColumns adds that column
            // only for the older case.
            if (this.ConnectionAdapter.PresentSchemaVersion >= SchemaVersions.VersionWithGeneralComment)
            {
                // Each branch passes the column and the expected string type to CheckResultColumn
                // before casting the value.
                Server.CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionCommentColumn, typeof(string));
                title = (string)resultRow[DatabaseSchema.VersionCommentColumn];
            }
            else
            {
                Server.CommandManager.CheckResultColumn(resultRow, DatabaseSchema.ProcessingMethodTitleColumn, typeof(string));
                title = (string)resultRow[DatabaseSchema.ProcessingMethodTitleColumn];
            }

            // The title is written through the typed title wrapper's Value rather than stored
            // directly.
            prefetchedData.TypedTitle.Value = title;
        }

        /// <summary>
        /// Restores Id link relationships for copied or moved within the same database.
        /// </summary>
        /// <param name="item">The copied item</param>
        public override void FixCopiedIdReferences(IDataItem item)
        {  
            // Base references are fixed first; then the calibration restores its own copied-id
            // references.
            base.FixCopiedIdReferences(item);

            var processingMethod = item as IProcessingMethod;
            // The method's calibration is cast to the concrete Calibration type to reach its own
            // FixCopiedIdReferences.
            var calibration = processingMethod.Calibration as Calibration;
            calibration.FixCopiedIdReferences();
        }

        /// <summary>
        /// Returns columns that should be prefetched but are not required so that a failure of
        /// the prefetching will not cause failure of anything else.
        /// </summary>
        /// <returns>The optional columns whose prefetching should be attempted.</returns>
        protected override System.Collections.Generic.IEnumerable<System.Data.DataColumn> GetOptionalPreFetchedDataColumns()
        {
            // Base optional columns come first, then the title column on older schemas, which
            // SetPrefetchedData reads in that case.
            foreach (var column in this.GetOptionalPreFetchedDataColumnsBase())
            {
                yield return column;
            }

            // databases without the general comment keep the title in its own column
            if (this.ConnectionAdapter.PresentSchemaVersion < SchemaVersions.VersionWithGeneralComment)
            {
                yield return DatabaseSchema.ProcessingMethodTitleColumn;
            }
        }

        /// <summary>
        /// Gets the optional pre fetched data columns base.
        /// </summary>
        /// <returns></returns>
        private System.Collections.Generic.IEnumerable<System.Data.DataColumn> GetOptionalPreFetchedDataColumnsBase()
        {
            // Wraps the base implementation in an ordinary private method so the iterator above
            // can call it.
            return base.GetOptionalPreFetchedDataColumns();
        }

        /// <summary>
        /// Creates a field data mapper.
        /// </summary>
        /// <returns>A field data mapper.</returns>
        protected override FieldDataMapper CreateFieldDataMapper()
        {
            // Uses a date-time compatible field mapper for the InjectTime field of the
            // Samples.FieldCollection key yielded by GetFieldCollections.
            return new CompatibleDateTimeFieldDataMapper("Samples.FieldCollection", "InjectTime", this);
        }

        /// <summary>
        /// Loads the calibration.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentException">item</exception>
        private void LoadCalibration(IDataItem item)
        {
            // Uses the same cast as LoadData, so only ProcessingMethod items reach this point.
            ProcessingMethodData data = ((ProcessingMethod)item).Data;
            if (data == null)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
            }

            // The query reads injection, disabled component and disabled channel per row, plus the
            // copied-id columns on schemas that have them.
            System.Collections.Generic.List<Server.QueryExpression> columnExpressions = new System.Collections.Generic.List<Server.QueryExpression>();
            System.Collections.Generic.List<System.Data.DataColumn> columns = 
                new System.Collections.Generic.List<System.Data.DataColumn>()
                {
                    DatabaseSchema.CalibrationSettingInjectionIdColumn,
                    DatabaseSchema.CalibrationSettingDisabledComponentIdColumn,
                    DatabaseSchema.CalibrationSettingDisabledChannelColumn,
                    DatabaseSchema.ProcessingMethodIdColumn
                };

            // On schemas with copied ids the Guid columns are selected as well; older schemas
            // rebuild them from relative ids below.
            if (this.PresentSchemaVersion >= Data.Common.SchemaVersions.VersionWithCopiedId)
            {
                columns.Add(DatabaseSchema.CalibrationSettingInjectionCopiedIdColumn);
                columns.Add(DatabaseSchema.CalibrationSettingDisabledComponentCopiedIdColumn);
            }

            int index = 0;
            // The filter indices run 0, 1, 2; index is not incremented after the last expression,
            // which is the final one added.
            columnExpressions.Add(new Server.ColumnEqualsValueExpression(this.ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, item.Id, index++));
            // Selects only rows valid at this item's version: created at or before its transaction
            // number and invalidated after it. Example: at version 50 a row created at 40 and
            // invalidated at 60 is kept, while a row invalidated at 50 is not.
            columnExpressions.Add(new Server.ColumnOperatorValueExpression(this.ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, item.VersionTransactionNumber, "<=", index++));
            columnExpressions.Add(new Server.ColumnOperatorValueExpression(this.ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, item.VersionTransactionNumber, ">", index));

            // No order columns are passed, so rows arrive in whatever order the select returns
            // them.
            var calibrationDataSet = this.CommandManager.Select(columnExpressions, columns, new System.Collections.Generic.List<Server.OrderColumn>());

            // A null result leaves the calibration's condition cache as it was.
            if (calibrationDataSet != null)
            {
                // Conditions are keyed by the injection copied id in the calibration's condition
                // cache.
                var calibration = data.Calibration as ISupportCalibrationConditionCache;
                foreach (var row in calibrationDataSet)
                {
                    Guid injectionCopiedId;
                    if (this.PresentSchemaVersion >= Data.Common.SchemaVersions.VersionWithCopiedId)
                    {
                        // On current schemas the Guid is read directly; older schemas derive it
                        // from the relative injection id through CopiedIdConversions.
                        injectionCopiedId = (Guid)row[DatabaseSchema.CalibrationSettingInjectionCopiedIdColumn];
                    }
                    else
                    {
                        var relativeInjectionId = (int)row[DatabaseSchema.CalibrationSettingInjectionIdColumn];
                        injectionCopiedId = Data.Common.CopiedIdConversions.RelativeId2CopiedId(relativeInjectionId);
                    }

                    // The relative component id is read on every schema because zero selects the
                    // all-components restriction below, matching AllComponents.
                    int relativeComponentId = (int)row[DatabaseSchema.CalibrationSettingDisabledComponentIdColumn];
                    Guid componentCopiedId;
                    if (this.PresentSchemaVersion >= Data.Common.SchemaVersions.VersionWithCopiedId)
                    {
                        componentCopiedId = (Guid)row[DatabaseSchema.CalibrationSettingDisabledComponentCopiedIdColumn];
                    }
                    else
                    {
                        // On older schemas a relative id of zero maps to Guid.Empty instead of
                        // being converted.
                        if (relativeComponentId == 0)
                        {
                            componentCopiedId = Guid.Empty;
                        }
                        else
                        {
                            componentCopiedId = Data.Common.CopiedIdConversions.RelativeId2CopiedId(relativeComponentId);
                        }
                    }

                    string channel = (string)row[DatabaseSchema.CalibrationSettingDisabledChannelColumn];
                    ICalibrationConditionCache condition;
                    // Rows of the same injection share one condition cache, created on the first
                    // such row.
                    if (!calibration.ConditionCache.ContainsKey(injectionCopiedId))
                    {
                        condition = new CalibrationConditionCache();
                        calibration.ConditionCache.Add(injectionCopiedId, condition);
                    }
                    else
                    {
                        condition = calibration.ConditionCache[injectionCopiedId];
                    }

                    IChannelRestriction restriction;
                    IComponentRestrictionCache restrictionCache;
                    if (relativeComponentId == 0)
                    {
                        // Zero uses the shared All restriction cache as its key; any other id gets
                        // a new cache, which is matched against existing keys by the dictionary
                        // lookup below.
                        restrictionCache = ComponentRestrictionCache.All;
                    }
                    else
                    {
                        restrictionCache = new ComponentRestrictionCache(componentCopiedId, relativeComponentId);
                    }

                    // Each component key holds one channel restriction, created disabled-false on
                    // its first row and extended by later rows.
                    if (!condition.DisabledChannelsPerComponent.ContainsKey(restrictionCache))
                    {
                        restriction = new ChannelRestriction(false);
                        condition.DisabledChannelsPerComponent.Add(restrictionCache, restriction);
                    }
                    else
                    {
                        restriction = condition.DisabledChannelsPerComponent[restrictionCache];
                    }

                    // Either all-channels marker sets the flag; any other value is added to the
                    // list. Example: rows for the same injection and component with channels "A"
                    // and "?" give one restriction with "A" in ChannelList and AllChannels true.
                    if (string.Equals(channel, AllChannels) || string.Equals(channel, AllChannelsPreV634))
                    {
                        restriction.AllChannels = true;
                    }
                    else
                    {
                        restriction.ChannelList.Add(channel);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the data type identifying unknown extensions to custom field collections
        /// </summary>
        protected override Type ExtensibleDataUnknownType 
        {
            get
            {
                // Unknown extensions to custom field collections are treated as custom formula
                // data.
                return typeof(CustomFormulasExtensibleItemData);
            }
        }
    }
}
