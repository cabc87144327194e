/*
 * Maps a Chromeleon 6 sample, reached through the CM6 SDK, onto an injection item: LoadData reads
 * the sample's binary record field by field, LoadData with a category either imports chromatograms
 * or resets cache data, and LoadChildren adds virtual spectral-field children. The nested usage
 * class scans the spectra libraries in the injection's sequence for spectra whose raw ID matches
 * the injection and collects their detector types. CM6 lookups go through the current
 * BulkCacheScope, keyed by the parent item, so sibling injections loaded in one scope reuse peak
 * tables, column types and library lists. The CM6 COM objects each method opens are released
 * before it returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using CM6SDKLib;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Aspects;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using log4net;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    [LogAtDebugLevelBeforeAndAfter]
    internal class InjectionMapper : BaseChromeleon6Mapper
    {
        /// <summary>
        /// Collects the detector types of library spectra that belong to one injection. The
        /// constructor sets Mapper and RawId before it searches, because the library lookup needs
        /// Mapper and the spectrum filter needs RawId. It relies on an active
        /// BulkCacheScope.CurrentScope, which LoadChildren provides.
        /// </summary>
        private class SpectralFieldsInLibrariesUsage
        {
            public Set<DetectorType> UsedFieldTypes { get; private set; }

            private bool HasAll
            {
                get
                {
                    // Two is the number of detector types GetFieldName can name (Fluorescence and
                    // Absorbance), so reaching it means the remaining library spectra cannot add anything.
                    return UsedFieldTypes.Count == 2;
                }
            }

            private string RawId { get; set; }

            private InjectionMapper Mapper { get; set; }

            public SpectralFieldsInLibrariesUsage(
                InjectionMapper mapper,
                IInjection injection)
            {
                Mapper = mapper;
                UsedFieldTypes = new Set<DetectorType>();
                RawId = GetRawId(injection);
                SearchSpectralFieldsInLibraries(injection);
            }


            private void SearchSpectralFieldsInLibraries(IInjection cm7Injection)
            {
                // Cached per parent item, so every injection of one sequence shares a single
                // library enumeration within the scope.
                IEnumerable<CmSpecLib> spectraLibs = BulkCacheScope.CurrentScope.GetOrCreateEnumerable(
                    cm7Injection.Parent,
                    "GetCm6SpectraLibrariesInAssociatedSequence",
                    () => GetCm6SpectraLibrariesInAssociatedSequence(cm7Injection));

                SearchSpectralFieldsInLibraries(spectraLibs);
            }

            /// <summary>
            /// Returns an empty list when the injection has no sequence. Otherwise every child of
            /// type CmDirSpecLib under the sequence's CM6 location is opened as a library; only the
            /// sequence location is released here.
            /// </summary>
            private IEnumerable<CmSpecLib> GetCm6SpectraLibrariesInAssociatedSequence(IInjection cm7Injection)
            {
                var result = new List<CmSpecLib>();

                ISequence cm7Sequence = cm7Injection.GetSequence();
                if (cm7Sequence != null)
                {
                    CmObjLocation cm6Sequence = Mapper.GetObjLocation(cm7Sequence);

                    foreach (CmObjLocationDto child in CmObjLocationDto.GetChildrenOf(cm6Sequence))
                    {
                        if (child.Type == CmDirType.CmDirSpecLib)
                        {
                            result.Add(child.ToCmObjLocation().SpecLib());
                        }
                    }
                    SafeReleaseComObject(cm6Sequence);
                }

                return result;
            }

            private void SearchSpectralFieldsInLibraries(IEnumerable<CmSpecLib> cm6SpectraLibraries)
            {
                // An injection with no raw ID cannot match any spectrum, so no library is opened
                // and UsedFieldTypes stays empty.
                if (!String.IsNullOrEmpty(RawId))
                {
                    foreach (CmSpecLib cm6SpectrumLib in cm6SpectraLibraries)
                    {
                        SearchSpectralFieldsInLibrary(cm6SpectrumLib);
                    }
                }
            }

            private void SearchSpectralFieldsInLibrary(CmSpecLib specLib)
            {
                foreach (CmLibSpectrum cm6LibSpectrum in ChildrenOf(specLib))
                {
                    if (IsAssociatedWithInjection(cm6LibSpectrum))
                    {
                        AnalyzeSpectrumName(cm6LibSpectrum.Name);
                        // The break only leaves the current library; the loop in the caller still
                        // moves on to the next library.
                        if (HasAll)
                        {
                            break;
                        }
                    }
                }
            }

            private bool IsAssociatedWithInjection(CmLibSpectrum libSpectrum)
            {
                return String.Equals(RawId, libSpectrum.SampleRawID);
            }

            private void AnalyzeSpectrumName(string name)
            {
                // Names that give Undeterminable are ignored; since UsedFieldTypes is a set, a
                // type seen in several spectra is kept once.
                DetectorType fieldType = LibraryToSpectralFieldMapper.GetSpectralFieldType(name);
                if (fieldType != DetectorType.Undeterminable)
                {
                    UsedFieldTypes.Add(fieldType);
                }
            }
        }
        
        /// <summary>
        /// Receives the Cm6PerformanceTimer timings from concentration levels, custom fields and
        /// the spectral-field search.
        /// </summary>
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(
            LogNames.PerformanceName(typeof (InjectionMapper)));

        /// <summary>
        /// Custom fields with this mapping name take the CM6 sample's Ident instead of a
        /// user-defined column value.
        /// </summary>
        public const string SampleIDCustomFieldMappingName = "cm6_sample_id";

        /// <summary>
        /// Used only by the "ImportedCm6Data" category and must be assigned before that category is
        /// loaded.
        /// </summary>
        public static IImportCm6Chromatograms Cm6ChromatogramImporter { get; set; }

        /// <summary>
        /// Translates the CM6 sample status read in LoadData; the constructor registers four
        /// entries, with both Skipped and Outstanding giving InjectionStatus.Skipped.
        /// </summary>
        private readonly EnumerationMapping<CM6SDKLib.CmSampleStatus, InjectionStatus> m_SampleStatus = 
            new EnumerationMapping<CM6SDKLib.CmSampleStatus, InjectionStatus>("sample.Status");

        private readonly SampleTypeMapper m_SampleTypeMapper = new SampleTypeMapper();

        public InjectionMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IInjection))
        {
            m_SampleStatus[CM6SDKLib.CmSampleStatus.CmsampleRunning] = InjectionStatus.Running;
            m_SampleStatus[CM6SDKLib.CmSampleStatus.CmsampleCompleted] = InjectionStatus.Completed;
            m_SampleStatus[CM6SDKLib.CmSampleStatus.CmsampleSkipped] = InjectionStatus.Skipped;
            m_SampleStatus[CM6SDKLib.CmSampleStatus.CmsampleOutstanding] = InjectionStatus.Skipped;
        }

        public override void LoadData(IDataItem item)
        {
            using (new BulkCacheScope())
            {
                IParentItem scope = item.Parent;
                var injection = (Injection) item;
                SampleData data = injection.Data;
                // The sample directory location and the sample object opened here are released at
                // the end of the scope.
                CM6SDKLib.CmObjLocation cm6SampleDirectory = GetObjLocation(item);
                CM6SDKLib.CmSample cm6Sample = cm6SampleDirectory.SampleData();
                // The reads below consume the binary record in order, so each read must stay at
                // its position; moving, adding or removing one shifts every later field.
                var reader = new BinaryDataReader(cm6Sample.GetSampleDataInBinaryFormat());

                // The first Int32 is the CM6 sample type; it is mapped to a Chromeleon 7 type here
                // but only stored in data.Type near the end.
                var type = m_SampleTypeMapper.GetChromeleon7SampleType(reader.ReadInt32());

                data.Comment.Set(reader.ReadString());
                InitializeCreationAndUpdateTime(data);
                data.DilutionFactor.SetAndAdjustRange(reader.ReadDouble());
                data.Identification.Set(reader.ReadString());
                data.InjectTime.Set(reader.ReadDateTime().ToNullable());
                data.InjectVolume.SetAndAdjustRange(reader.ReadDouble());
                data.InstrumentMethodName.Set(reader.ReadString());
                data.IstdAmount.SetAndAdjustRange(reader.ReadDouble());
                data.Position.Set(reader.ReadString());
                data.Guid.Set(reader.ReadString());
               
                // This must come before MapConcentrationLevels, whose peak-table cache key
                // includes the ProcessingMethodName it sets.
                MapProcessingMethodName(reader.ReadString(), item, data);
                MapCustomFieldValues(cm6SampleDirectory, cm6Sample, scope, data);
                // Only calibration, standard and system suitability standard samples get a
                // concentration level; for other types the field is left as it was.
                if (type == SampleType.Calibration || type == SampleType.Standard || type == SampleType.SystemSuitabilityStandard)
                    MapConcentrationLevels(cm6SampleDirectory, cm6Sample, scope, data);
                data.ReplicateId.Set(reader.ReadString());
                data.SpikeGroup.Set(reader.ReadString());
                // The status Int32 is cast to the CM6 enum and translated through m_SampleStatus.
                data.Status.Value = (int)(m_SampleStatus[(CM6SDKLib.CmSampleStatus)reader.ReadInt32()]);
                data.Type.Value = (int) type;
                // Flags the injection so its chromatograms are imported later through the
                // "ImportedCm6Data" category.
                data.AdditionalItemData.IsCm6ImportPending = true;
                data.Weight.SetAndAdjustRange(reader.ReadDouble());

                SafeReleaseComObject(cm6Sample);
                SafeReleaseComObject(cm6SampleDirectory);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Don't care.")]
        public override void LoadData(IDataItem item, string category)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (category == null) throw new ArgumentNullException("category");

            // Categories other than the two below are ignored without error.
            switch (category)
            {
                case "ImportedCm6Data":
                    LoadImportedCm6Data(item);
                    break;

                case "CacheData":
                    LoadCacheData(item);
                    break;
            }
        }

        private static void LoadCacheData(IDataItem item)
        {
            var injection = (Injection) item;
            SampleData data = injection.Data;
            // No cache data is read from CM6; the strong reference is set to null.
            data.CacheData.SetStrongReferenceTo(null);
        }

        private void LoadImportedCm6Data(IDataItem item)
        {
            var injection = (Injection) item;
            SampleData _ = injection.Data;
            using (new BulkCacheScope())
            {
                CM6SDKLib.CmObjLocation cm6SampleDirectory = GetObjLocation(item);
                CM6SDKLib.CmSample cm6Sample = cm6SampleDirectory.SampleData();

                // Opens the sample's CM6 location and hands the sample to the static importer
                // inside its own bulk cache scope.
                Cm6ChromatogramImporter.ImportAllChromatograms(injection, cm6Sample);

                SafeReleaseComObject(cm6Sample);
                SafeReleaseComObject(cm6SampleDirectory);
            }
        }

        private static void MapConcentrationLevels(CM6SDKLib.CmObjLocation cm6SampleDirectory, CM6SDKLib.CmSample cm6Sample,
            IDataItem scope, SampleData sampleData)
        {
            using (new Cm6PerformanceTimer("MapConcentrationLevels", string.Empty, s_PerformanceLog))
            {
                // Cached under the parent and the pair ("PeakTable", method name), so samples
                // sharing a processing method read the peak table once. GetCmPeakTable returns the
                // peak table first, so FirstOrDefault gives it, or null when the sample has no
                // associated processing method.
                CM6SDKLib.CmPeakTable cm6PeakTable =
                    BulkCacheScope.CurrentScope.GetOrCreateEnumerable(scope, Tuple.Create("PeakTable", sampleData.ProcessingMethodName), () => GetCmPeakTable(cm6Sample))
                        .FirstOrDefault() as CM6SDKLib.CmPeakTable;

                if (cm6PeakTable != null)
                {
                    // An index of -1 means no amount column matches this sample, and the
                    // concentration level is then left unset; any other index is turned into a
                    // level name by MappingHelper.
                    int index = cm6PeakTable.FindMatchingAmountColumnIndex(cm6SampleDirectory);
                    if (index != -1)
                        sampleData.ConcentrationLevel.Set(MappingHelper.GetCm7ConcentrationLevelName(index));
                }
            }
        }

        /// <summary>
        /// The array holds the peak table followed by its QntFile object, or is empty when no
        /// processing method is linked to the sample.
        /// </summary>
        private static object[] GetCmPeakTable(CM6SDKLib.CmSample cm6Sample)
        {
            CM6SDKLib.CmObjLocation cm6ProcessingMethodLocation = cm6Sample.GetObjLocationOfAssociatedProcessingMethod();
            if (cm6ProcessingMethodLocation != null)
            {
                CM6SDKLib.CmQntFile cm6ProcessingMethod = cm6ProcessingMethodLocation.QntFile();
                return new object[] {cm6ProcessingMethod.PeakTable, cm6ProcessingMethod};
            }
            return new object[0];
        }

        private static void MapCustomFieldValues(CM6SDKLib.CmObjLocation cm6SampleDirectory, CM6SDKLib.CmSample cm6Sample, IDataItem scope, SampleData sampleData)
        {
            using (new Cm6PerformanceTimer("MapCustomFieldValues", string.Empty, s_PerformanceLog))
            {
            // The column-type dictionary is built at most once per call and only when a field
            // other than the sample ID needs it; it is also cached per parent item under
            // "ColumnTypes".
            Dictionary<string, CM6SDKLib.CmUserDefColType> cm6ColumnTypes = null;
            foreach (ICustomFieldValue customFieldValue in sampleData.CustomFieldValues)
            {
                string mappingName = customFieldValue.CustomField.MappingName;
                if (mappingName.Equals(SampleIDCustomFieldMappingName))
                {
                    ((IStringValue)customFieldValue.Value).Value = cm6Sample.Ident;
                }
                else
                {
                    object cm6ValueObject = cm6Sample.get_UserDefColValue(mappingName);
                    if (cm6ColumnTypes == null)
                        cm6ColumnTypes =
                            BulkCacheScope.CurrentScope.GetOrCreateNonComObject(scope, "ColumnTypes", () => GetCm6TypeOfUserDefinedColumnDictionary(cm6SampleDirectory.DataSource, sampleData));
                    // The dictionary is built from the same custom field list, with an entry for
                    // every mapping name except cm6_sample_id, which this branch never sees.
                    CM6SDKLib.CmUserDefColType type = cm6ColumnTypes[mappingName];

                    MappingHelper.SetCustomFieldValue(customFieldValue, cm6ValueObject, type);
                }
                }
            }
        }

        private static Dictionary<string, CM6SDKLib.CmUserDefColType> GetCm6TypeOfUserDefinedColumnDictionary(CM6SDKLib.CmDataSource dataSource, SampleData sampleData)
        {
            // The capacity is the field count; a mapping name that occurs twice is written twice,
            // and the later lookup keeps the last value.
            var cm6TypeDictionary = new Dictionary<string, CM6SDKLib.CmUserDefColType>(sampleData.CustomFieldValues.Count);
            foreach (ICustomFieldValue customFieldValue in sampleData.CustomFieldValues)
            {
                var mappingName = customFieldValue.CustomField.MappingName;
                // read the real Type always by mappingName e.g. Injection Volume -> 1, not by customFieldValue.CustomField.Name -> CM6 1, 
                // otherwise translation breaks 
                if (!mappingName.Equals(SampleIDCustomFieldMappingName))
                {
                    CM6SDKLib.CmUserDefColType cm6Type = dataSource
                        .get_UserDefColProperties(mappingName)
                        .Type;
                    cm6TypeDictionary[mappingName] = cm6Type;
                }
            }

            return cm6TypeDictionary;
        }

        private static void MapProcessingMethodName(string processingMethodName,
            IDataItem item,
            SampleData sampleData)
        {
            // An empty name leaves ProcessingMethodName unset and writes no warning.
            if (!String.IsNullOrEmpty(processingMethodName))
            {
                ISequence sequence = MappingHelper.GetSequence(item);
                // The name is kept only when the injection's sequence has a processing method of
                // that name; otherwise a warning is logged and the field stays unset.
                if (sequence != null && sequence.ProcessingMethods.TryGetValue(processingMethodName, out var dummy))
                {
                    sampleData.ProcessingMethodName.Set(processingMethodName);
                }
                else
                {
                    ImportLog.Write(new LogEntry(ImportIssue.Unknown, Severity.Warn)
                    {
                        Item = item,
                        Message = String.Format(CultureInfo.CurrentCulture, Properties.Resources.CM6_ERR_MissingProcessingMethod, processingMethodName)
                    });
                }
            }
        }

        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem item)
        {
            // Starts from the children the base mapper finds, so the virtual spectral fields are
            // appended after them.
            List<DataItemInfo> result = new List<DataItemInfo>(base.LoadChildren(item));
            using (new BulkCacheScope())
            {
                using (new Cm6PerformanceTimer("LoadChildren/SpectralFields", item, s_PerformanceLog))
                {
                    var fieldsInLibraries = new SpectralFieldsInLibrariesUsage(this, (IInjection)item);
                    // Relative IDs already in use by the real children; each new virtual field
                    // reserves its own ID too, so with both detector types found the second field
                    // cannot reuse the first one's ID.
                    List<Int32> reservedIds = GetReservedIds(result);
                    foreach (DetectorType type in fieldsInLibraries.UsedFieldTypes)
                    {
                        DataItemInfo spectralField = CreateVirtualSpectralField(item, reservedIds, type);
                        if (spectralField != null)
                        {
                            result.Add(spectralField);
                        }
                    }
                }
            }
            return result;
        }

        private DataItemInfo CreateVirtualSpectralField(IParentItem item, List<Int32> reservedIds, DetectorType type)
        {
            // Only Fluorescence and Absorbance have field names; any other type gives null here
            // and no child is created.
            string fieldName = GetFieldName(type);
            DataItemInfo result = null;
            if (!string.IsNullOrEmpty(fieldName))
            {
                var objLocation = CreateLibraryToSpectralFieldObjLocation(item, type);
                // The GUID is looked up or created for this location and serves as both
                // identifiers of the new item.
                Guid objLocationGuid = ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(objLocation);
                int relativeId = RelativeIdGenerator.CreateRelativeId(objLocationGuid, reservedIds);
                reservedIds.Add(relativeId);
                result = new DataItemInfo(objLocationGuid, objLocationGuid, ItemTypes.LibraryToSpectralField, fieldName, item.Id, relativeId, ParentChildRelationType.Virtual);
            }

            return result;
        }

        /// <summary>
        /// The virtual location combines the sequence's CM6 moniker, the injection's internal
        /// relative ID and the detector type; the sequence COM location is released once its
        /// moniker has been read.
        /// </summary>
        private LibraryToSpectralFieldObjLocation CreateLibraryToSpectralFieldObjLocation(IParentItem injection, DetectorType type)
        {
            ISequence sequence = injection.GetSequence();
            CM6SDKLib.CmObjLocation sequenceLocation = GetObjLocation(sequence);
            var internalInjection = injection as DataItem;
            var result = new LibraryToSpectralFieldObjLocation(sequenceLocation.Moniker, internalInjection.RelativeIdInternal, type);
            SafeReleaseComObject(sequenceLocation);
            return result;
        }

        private static string GetFieldName(DetectorType fieldType)
        {
            switch (fieldType)
            {
                case DetectorType.Fluorescence:
                    return Properties.Resources.FLD_FIELD_NAME;
                case DetectorType.Absorbance:
                    return Properties.Resources.VWD_FIELD_NAME;
                default:
                    return null;
            }
        }
    }
}
