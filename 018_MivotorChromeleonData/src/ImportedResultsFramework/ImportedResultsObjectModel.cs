/*
 * Defines the data-contract classes that hold imported results in memory and store them as XML
 * text on injections and sequences. ChromatogramImportData owns an ImportedChromResults
 * (baselines, numbered peaks, groups, value metadata) plus calibration results.
 * InjectionImportData gathers these per chromatogram; on commit it serializes itself into the
 * injection's additional item data and marks the injection changed. SequenceImportData holds a
 * sequence's calibration results, and ImportedResultsHelper reads both back and finds a
 * component's calibration result through the peak's calibration reference or through the peak
 * name. DataContractSerializer runs neither constructors nor field initializers, so every
 * list-backed member guards against a null field after deserialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Brimerel.ImportFramework.ResultsObjectModel
{
    /// <summary>One imported value (category, formula id, value) as it is stored.</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    [KnownType(typeof(DataPoint))]
    public class ImportedValue : IAdditionalValue
    {
        [DataMember] public ImportCategory Category { get; set; }
        [DataMember] public string FormulaId { get; set; }
        /// <summary>
        /// Declared as object, so the serializer records the runtime type. DataPoint is declared as
        /// a known type above; primitive values are known to the serializer already.
        /// </summary>
        [DataMember] public object Value { get; set; }
    }

    /// <summary>Imported values kept by category and formula id (a value added again under the same key replaces it).</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public abstract class ImportedValues : IAdditionalValueCollection
    {
        /// <summary>
        /// Stored under the element name Values. The field may be null after deserialization, so
        /// every member reaches it through the Values property.
        /// </summary>
        [DataMember(Name = "Values")] private List<ImportedValue> m_Values = new List<ImportedValue>();

        private List<ImportedValue> Values
        {
            get { return m_Values ?? (m_Values = new List<ImportedValue>()); }
        }

        public void Add(ImportCategory category, string formulaId, object value)
        {
            // An existing entry with the same category and formula id (ordinal, case-sensitive) is
            // removed first. Adding "Area" = 1.0 and then "Area" = 2.0 in one category leaves one
            // entry holding 2.0, now at the end of the list.
            Values.RemoveAll(v => v.Category == category && string.Equals(v.FormulaId, formulaId, StringComparison.Ordinal));
            Values.Add(new ImportedValue { Category = category, FormulaId = formulaId, Value = value });
        }

        public object GetValue(ImportCategory category, string formulaId)
        {
            // Returns null both for a missing key and for a key stored with a null value.
            var value = Values.FirstOrDefault(v => v.Category == category && string.Equals(v.FormulaId, formulaId, StringComparison.Ordinal));
            return value == null ? null : value.Value;
        }

        public IEnumerable<IAdditionalValue> GetValues(ImportCategory category)
        {
            // ImportCategory.Any selects every value. The result is a copied list, so values added
            // later do not appear in it.
            return Values.Where(v => category == ImportCategory.Any || v.Category == category).Cast<IAdditionalValue>().ToList();
        }

        public IEnumerable<IAdditionalValue> ImportedProperties
        {
            get { return Values.Cast<IAdditionalValue>().ToList(); }
        }
    }

    /// <summary>
    /// A stored copy of a rider baseline's type, end points and slopes; it does not evaluate the
    /// curve itself.
    /// </summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedRider : IImportedRider
    {
        [DataMember] public RiderBaselineType Type { get; set; }
        [DataMember] public DataPoint StartPt { get; set; }
        [DataMember] public DataPoint EndPt { get; set; }
        [DataMember] public double StartSlope { get; set; }
        [DataMember] public double EndSlope { get; set; }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedBaseline : IImportedBaseline
    {
        /// <summary>
        /// Stored under the element name Points and may be null after deserialization, so callers
        /// go through ImportedDataPoints.
        /// </summary>
        [DataMember(Name = "Points")] private List<DataPoint> m_Points = new List<DataPoint>();

        public List<DataPoint> ImportedDataPoints
        {
            get { return m_Points ?? (m_Points = new List<DataPoint>()); }
        }

        public DataPoint GetFirstDataPoint()
        {
            // Throws InvalidOperationException on an empty baseline; RemoveBaseline checks the
            // count before it calls these two.
            return ImportedDataPoints.First();
        }

        public DataPoint GetLastDataPoint()
        {
            return ImportedDataPoints.Last();
        }

        /// <summary>At least two points in ascending time.</summary>
        public bool IsValid()
        {
            var points = ImportedDataPoints;
            if (points.Count < 2)
            {
                return false;
            }
            for (int i = 1; i < points.Count; i++)
            {
                // The negated comparison rejects equal times and also NaN, since every comparison
                // with NaN is false. Example: X values 0, 1, 1 fail at i = 2.
                if (!(points[i].X > points[i - 1].X))
                {
                    return false;
                }
            }
            return true;
        }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedLibrarySearchResult : IImportedLibrarySearchResult
    {
        [DataMember] public double MatchId { get; set; }
        [DataMember] public double? NormalizationFactor { get; set; }
        [DataMember] public string LibNameId { get; set; }
        [DataMember] public string SpectrumTitle { get; set; }
        [DataMember] public string SpectrumCommentId { get; set; }
        [DataMember] public int? SpectrumExtremumCount { get; set; }
        [DataMember] public DateTimeOffset? SpectrumExtractDate { get; set; }
        [DataMember] public DateTimeOffset? SpectrumAcquisitionDate { get; set; }
        [DataMember] public string SpectrumExtractUser { get; set; }
        [DataMember] public double? SpectrumRetentionIndex { get; set; }
        [DataMember] public string SpectrumDetectorSerialNumber { get; set; }
        [DataMember] public string Instrument { get; set; }
        [DataMember] public string InstrumentMethodName { get; set; }
        [DataMember] public string SolventComposition { get; set; }
    }

    /// <summary>An imported peak: its delimiters, results, type, name or manual assignment, and its imported values.</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedPeakDescription : ImportedValues, IImportedPeakDescription
    {
        /// <summary>
        /// May be null after deserialization; AddLibrarySearchResult creates it when needed, and
        /// the getter reads an empty list without creating one.
        /// </summary>
        [DataMember(Name = "LibrarySearchResults")] private List<ImportedLibrarySearchResult> m_LibrarySearchResults = new List<ImportedLibrarySearchResult>();

        /// <summary>
        /// The start and end points have private setters, so the delimiters are fixed at creation.
        /// ImportedPeakResults.IsValid requires the start time to be before the end time.
        /// </summary>
        public ImportedPeakDescription(DataPoint startPoint, DataPoint endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        [DataMember] public DataPoint StartPoint { get; private set; }
        [DataMember] public DataPoint EndPoint { get; private set; }
        [DataMember] public DataPoint ApexPoint { get; set; }
        [DataMember] public double? TotalHeight { get; set; }
        [DataMember] public double? TotalArea { get; set; }
        [DataMember] public DataPoint? Left5PercentPoint { get; set; }
        [DataMember] public DataPoint? Right5PercentPoint { get; set; }
        [DataMember] public DataPoint? Left10PercentPoint { get; set; }
        [DataMember] public DataPoint? Right10PercentPoint { get; set; }
        [DataMember] public DataPoint? Left50PercentPoint { get; set; }
        [DataMember] public DataPoint? Right50PercentPoint { get; set; }
        [DataMember] public double? LeftTangentSlope { get; set; }
        [DataMember] public double? RightTangentSlope { get; set; }
        [DataMember] public DataPoint? LeftTangent { get; set; }
        [DataMember] public DataPoint? RightTangent { get; set; }
        [DataMember] public DataPoint? StartIntegration { get; set; }
        [DataMember] public DataPoint? EndIntegration { get; set; }
        [DataMember] public PeakTypes Type { get; set; }
        [DataMember] public string PeakName { get; set; }
        /// <summary>
        /// Set only together with ManualReferenceTime, through ManuallyAssignComponent.
        /// </summary>
        [DataMember] public string ManualComponentName { get; private set; }
        [DataMember] public double? ManualReferenceTime { get; private set; }
        [DataMember] public string CalibrationReference { get; set; }

        /// <summary>The rider baseline of a rider peak (the imported peak keeps its shape, <see cref="ImportedPeak.ImportedRiderBaseline"/>).</summary>
        [IgnoreDataMember]
        public IRiderBaseline RiderBaseline { get; set; }

        public void ManuallyAssignComponent(string name, double referenceTime)
        {
            ManualComponentName = name;
            ManualReferenceTime = referenceTime;
        }

        public IImportedLibrarySearchResult CreateLibrarySearchHitResult()
        {
            return new ImportedLibrarySearchResult();
        }

        public void AddLibrarySearchResult(IImportedLibrarySearchResult result)
        {
            // Only ImportedLibrarySearchResult instances, such as those from
            // CreateLibrarySearchHitResult, can be stored in the serializable list; any other
            // implementation is rejected.
            var imported = result as ImportedLibrarySearchResult;
            if (imported == null)
            {
                throw new ArgumentException("The result was not created by this peak description.", "result");
            }
            (m_LibrarySearchResults ?? (m_LibrarySearchResults = new List<ImportedLibrarySearchResult>())).Add(imported);
        }

        public IEnumerable<IImportedLibrarySearchResult> LibrarySearchResults
        {
            get { return (m_LibrarySearchResults ?? new List<ImportedLibrarySearchResult>()).Cast<IImportedLibrarySearchResult>(); }
        }
    }

    /// <summary>An imported peak in the peak list: its number, description and rider baseline; its values are the description's.</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedPeak : IImportedPeak, IAdditionalValueCollection
    {
        /// <summary>
        /// Stored under the element names Description and Rider. The peak's own values live in the
        /// description.
        /// </summary>
        [DataMember(Name = "Description")] private ImportedPeakDescription m_Description;
        [DataMember(Name = "Rider")] private ImportedRider m_Rider;

        [DataMember] public int PeakNumber { get; set; }

        public IImportedPeakDescription PeakDescription
        {
            get { return m_Description; }
            // The cast means a description of any other implementation throws InvalidCastException
            // here, so every stored peak holds an ImportedPeakDescription.
            set { m_Description = (ImportedPeakDescription)value; }
        }

        public IImportedRider ImportedRiderBaseline
        {
            get { return m_Rider; }
            // Copies the given rider into a new ImportedRider, so later changes to the source do
            // not reach the peak; null clears it.
            set { m_Rider = value == null ? null : new ImportedRider { Type = value.Type, StartPt = value.StartPt, EndPt = value.EndPt, StartSlope = value.StartSlope, EndSlope = value.EndSlope }; }
        }

        public bool IsRider()
        {
            // A rider of the unknown type, such as the one made by the parameterless
            // CreateRiderBaseline, counts as no rider.
            return m_Rider != null && m_Rider.Type != RiderBaselineType.UnknownEnumValue;
        }

        public void Add(ImportCategory category, string formulaId, object value)
        {
            // Values are kept on the description, so a peak and its description share one value
            // list.
            m_Description.Add(category, formulaId, value);
        }

        public object GetValue(ImportCategory category, string formulaId)
        {
            return m_Description.GetValue(category, formulaId);
        }

        public IEnumerable<IAdditionalValue> GetValues(ImportCategory category)
        {
            return m_Description.GetValues(category);
        }

        public IEnumerable<IAdditionalValue> ImportedProperties
        {
            get { return m_Description.ImportedProperties; }
        }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedPeakResults : IImportedPeakResults
    {
        [DataMember(Name = "Peaks")] private List<ImportedPeak> m_Peaks = new List<ImportedPeak>();

        private List<ImportedPeak> PeakList
        {
            get { return m_Peaks ?? (m_Peaks = new List<ImportedPeak>()); }
        }

        public IEnumerable<IImportedPeak> Peaks
        {
            get { return PeakList.Cast<IImportedPeak>(); }
        }

        public void AddPeak(IImportedPeak result)
        {
            // Only ImportedPeak instances are stored. Another implementation is copied field by
            // field, and the PeakDescription setter's cast still requires its description to be an
            // ImportedPeakDescription.
            var peak = result as ImportedPeak;
            if (peak == null)
            {
                if (result == null)
                {
                    throw new ArgumentNullException("result");
                }
                peak = new ImportedPeak { PeakNumber = result.PeakNumber, PeakDescription = result.PeakDescription, ImportedRiderBaseline = result.ImportedRiderBaseline };
            }
            PeakList.Add(peak);
        }

        public void AddPeaks(IEnumerable<IImportedPeak> importedPeaks)
        {
            foreach (var peak in importedPeaks)
            {
                AddPeak(peak);
            }
        }

        /// <summary>Every peak has a description that starts before it ends.</summary>
        public bool IsValid()
        {
            // An empty list is valid. One peak without a description, or whose start time is not
            // before its end time, makes the whole list invalid.
            return PeakList.All(p => p.PeakDescription != null && p.PeakDescription.StartPoint.X < p.PeakDescription.EndPoint.X);
        }

        public void RemovePeak(IImportedPeakDescription description)
        {
            // Matches by reference, so only peaks holding this very description object are
            // removed, including every peak that shares it.
            PeakList.RemoveAll(p => ReferenceEquals(p.PeakDescription, description));
        }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedGroup : IImportedGroup
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string CalibrationReference { get; set; }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedGroups : IImportedGroups
    {
        [DataMember(Name = "Groups")] private List<ImportedGroup> m_Groups = new List<ImportedGroup>();

        public IEnumerable<IImportedGroup> Groups
        {
            get { return (m_Groups ?? new List<ImportedGroup>()).Cast<IImportedGroup>(); }
        }

        public void AddGroup(IImportedGroup result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }
            (m_Groups ?? (m_Groups = new List<ImportedGroup>())).Add(new ImportedGroup { Name = result.Name, CalibrationReference = result.CalibrationReference });
        }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedChromResults : IImportedChromResults
    {
        [DataMember(Name = "Baselines")] private List<ImportedBaseline> m_Baselines = new List<ImportedBaseline>();
        [DataMember(Name = "PeakResults")] private ImportedPeakResults m_PeakResults = new ImportedPeakResults();
        [DataMember(Name = "Groups")] private ImportedGroups m_Groups = new ImportedGroups();
        [DataMember(Name = "MetaData")] private List<ImportedValueMetaData> m_MetaData = new List<ImportedValueMetaData>();

        private List<ImportedBaseline> Baselines
        {
            get { return m_Baselines ?? (m_Baselines = new List<ImportedBaseline>()); }
        }

        /// <summary>The descriptions of the imported values; what an importer adds to them is stored with the results.</summary>
        public IAdditionalValueMetaDataCollection AdditionalMetaData
        {
            // Each call wraps the same stored list in a new view, so additions through any view
            // are kept with the results and serialized.
            get { return new MetaDataCollection(m_MetaData ?? (m_MetaData = new List<ImportedValueMetaData>())); }
        }

        private sealed class MetaDataCollection : IAdditionalValueMetaDataCollection
        {
            private readonly List<ImportedValueMetaData> m_List;

            public MetaDataCollection(List<ImportedValueMetaData> list)
            {
                m_List = list;
            }

            public IEnumerable<IAdditionalValueMetaData> MetaData
            {
                get { return m_List.Cast<IAdditionalValueMetaData>().ToList(); }
            }

            public void Add(IAdditionalValueMetaData metaData)
            {
                if (metaData == null)
                {
                    throw new ArgumentNullException("metaData");
                }
                // Copies every field into an ImportedValueMetaData so the stored list holds only
                // serializable instances; CmArguments keeps the same array reference.
                m_List.Add(new ImportedValueMetaData
                {
                    Category = metaData.Category,
                    FormulaId = metaData.FormulaId,
                    VariableName = metaData.VariableName,
                    VariableHeader = metaData.VariableHeader,
                    Unit = metaData.Unit,
                    Format = metaData.Format,
                    DataType = metaData.DataType,
                    CmFormulaId = metaData.CmFormulaId,
                    CmArguments = metaData.CmArguments,
                    ParamQualTypeName = metaData.ParamQualTypeName,
                    EditorQualTypeName = metaData.EditorQualTypeName,
                    MinParamCount = metaData.MinParamCount,
                    MaxParamCount = metaData.MaxParamCount,
                });
            }
        }

        public IEnumerable<IImportedBaseline> ImportedBaseline
        {
            get { return Baselines.Cast<IImportedBaseline>(); }
        }

        public IImportedPeakResults PeakResults
        {
            get { return m_PeakResults ?? (m_PeakResults = new ImportedPeakResults()); }
        }

        public IImportedGroups GroupResults
        {
            get { return m_Groups ?? (m_Groups = new ImportedGroups()); }
        }

        public void AddBaseline(DataPoint startPoint, DataPoint endPoint)
        {
            // A two-point baseline; RemoveBaseline(start, end) removes it again by its first and
            // last points.
            AddBaseline(new[] { startPoint, endPoint });
        }

        public void AddBaseline(IEnumerable<DataPoint> points)
        {
            var baseline = new ImportedBaseline();
            // The points are copied into the baseline's own list now, so a lazy sequence is
            // enumerated once, here.
            baseline.ImportedDataPoints.AddRange(points);
            Baselines.Add(baseline);
        }

        public void RemoveBaseline(DataPoint startTime, DataPoint endTime)
        {
            // Removes every baseline whose first and last points equal the given ones, whatever
            // lies between. Empty baselines are skipped, so First and Last cannot throw.
            Baselines.RemoveAll(b => b.ImportedDataPoints.Count > 0 && b.GetFirstDataPoint() == startTime && b.GetLastDataPoint() == endTime);
        }

        public void RemoveBaseline(IEnumerable<DataPoint> points)
        {
            // Built once so the argument is not enumerated again for each baseline. Only baselines
            // with exactly these points, in this order, are removed.
            var list = points.ToList();
            Baselines.RemoveAll(b => b.ImportedDataPoints.SequenceEqual(list));
        }

        /// <summary>Every baseline is valid and the peaks are.</summary>
        public bool ValidatePeaksAndBaselines()
        {
            // With no baselines and no peaks the results count as valid.
            return Baselines.All(b => b.IsValid()) && PeakResults.IsValid();
        }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedValueMetaData : IAdditionalValueMetaData
    {
        [DataMember] public ImportCategory Category { get; set; }
        [DataMember] public string FormulaId { get; set; }
        [DataMember] public string VariableName { get; set; }
        [DataMember] public string VariableHeader { get; set; }
        [DataMember] public string Unit { get; set; }
        [DataMember] public string Format { get; set; }
        [DataMember] public DataType DataType { get; set; }
        [DataMember] public string CmFormulaId { get; set; }
        [DataMember] public string[] CmArguments { get; set; }
        [DataMember] public string ParamQualTypeName { get; set; }
        [DataMember] public string EditorQualTypeName { get; set; }
        [DataMember] public int MinParamCount { get; set; }
        [DataMember] public int MaxParamCount { get; set; }
    }

    /// <summary>The imported results of one chromatogram (identified by its URI): peaks, baselines, groups and values.</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ChromatogramImportData : ImportedValues, IChromatogramImportData
    {
        /// <summary>
        /// Stored under the element name Results; the ChromResults getter creates a new one if
        /// deserialization left it null.
        /// </summary>
        [DataMember(Name = "Results")] private ImportedChromResults m_Results = new ImportedChromResults();
        /// <summary>
        /// Calibration results added through AddCalibrationResult; only ImportedCalibrationResult
        /// instances get in.
        /// </summary>
        [DataMember(Name = "CalibrationResults")] private List<ImportedCalibrationResult> m_CalibrationResults = new List<ImportedCalibrationResult>();

        public ChromatogramImportData(Uri chromatogramUri)
        {
            ChromUri = chromatogramUri;
        }

        [DataMember] public string ImporterVersion { get; set; }
        [DataMember] public string FrameworkVersion { get; set; }
        [DataMember] public Uri ChromUri { get; set; }

        /// <summary>Whether the data has been committed (checked or not).</summary>
        public bool IsCommitted { get; private set; }

        public IImportedChromResults ChromResults
        {
            get { return m_Results ?? (m_Results = new ImportedChromResults()); }
        }

        private ImportedChromResults Results
        {
            get { return (ImportedChromResults)ChromResults; }
        }

        public IAdditionalValueMetaDataCollection AdditionalValueMetaData
        {
            get { return ChromResults.AdditionalMetaData; }
        }

        public void AddBaseline(IEnumerable<DataPoint> points)
        {
            ChromResults.AddBaseline(points);
        }

        public void AddBaseline(DataPoint startTime, DataPoint endTime)
        {
            ChromResults.AddBaseline(startTime, endTime);
        }

        public void AddPeak(IImportedPeakDescription description)
        {
            AddPeaks(new[] { description });
        }

        /// <summary>Adds the peaks numbered on from the peaks already there; a rider keeps its rider baseline's shape.</summary>
        public void AddPeaks(IEnumerable<IImportedPeakDescription> descriptions)
        {
            // Numbering continues from the current count, starting at 0. With three peaks present,
            // the next descriptions get numbers 3, 4 and so on.
            int number = ChromResults.PeakResults.Peaks.Count();
            foreach (var description in descriptions)
            {
                IImportedRider rider = null;
                var riderBaseline = description.RiderBaseline;
                // The rider's shape is copied now, so later changes to the description's
                // RiderBaseline do not reach the stored peak.
                if (riderBaseline != null)
                {
                    rider = new ImportedRider
                    {
                        Type = riderBaseline.BaselineType,
                        StartPt = riderBaseline.StartPoint,
                        EndPt = riderBaseline.EndPoint,
                        StartSlope = riderBaseline.StartSlope,
                        EndSlope = riderBaseline.EndSlope,
                    };
                }
                // The PeakDescription setter casts, so a description of another implementation
                // throws here.
                ChromResults.PeakResults.AddPeak(new ImportedPeak { PeakNumber = number++, PeakDescription = description, ImportedRiderBaseline = rider });
            }
        }

        public void RemoveBaseline(IEnumerable<DataPoint> points)
        {
            ChromResults.RemoveBaseline(points);
        }

        public void RemoveBaseline(DataPoint startTime, DataPoint endTime)
        {
            ChromResults.RemoveBaseline(startTime, endTime);
        }

        public void RemovePeak(IImportedPeakDescription description)
        {
            ChromResults.PeakResults.RemovePeak(description);
        }

        public void AddGroup(string name, string calibrationReference)
        {
            ChromResults.GroupResults.AddGroup(new ImportedGroup { Name = name, CalibrationReference = calibrationReference });
        }

        public string AddCalibrationResult(IImportedCalibrationResult result)
        {
            var calibration = result as ImportedCalibrationResult;
            if (calibration == null)
            {
                throw new ArgumentException("The calibration result was not created by this framework.", "result");
            }
            (m_CalibrationResults ?? (m_CalibrationResults = new List<ImportedCalibrationResult>())).Add(calibration);
            // The returned tag is the value that peaks and groups use as their calibration
            // reference.
            return calibration.ReferenceTag;
        }

        /// <summary>Commits the data after checking its peaks and baselines; throws InvalidOperationException for invalid data.</summary>
        public void Commit()
        {
            if (!ChromResults.ValidatePeaksAndBaselines())
            {
                throw new InvalidOperationException("The imported peaks or baselines are not valid.");
            }
            // Reached only when validation passed; CommitWithoutValidation sets the flag without
            // the check.
            IsCommitted = true;
        }

        /// <summary>Commits the data as it is (the importer has checked it).</summary>
        public void CommitWithoutValidation()
        {
            IsCommitted = true;
        }
    }

    /// <summary>The imported results of an injection: the data of its chromatograms, stored with the injection.</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class InjectionImportData : IInjectionImportData
    {
        /// <summary>
        /// One entry per chromatogram, in the order added. Duplicates are not checked.
        /// </summary>
        [DataMember(Name = "Chromatograms")] private List<ChromatogramImportData> m_Chromatograms = new List<ChromatogramImportData>();

        /// <summary>
        /// Not stored. After deserialization it is null until SetInjection restores it, which
        /// DeserialiseInjectionResults does.
        /// </summary>
        [IgnoreDataMember] private IInjection m_Injection;

        public InjectionImportData(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            m_Injection = injection;
        }

        private List<ChromatogramImportData> ChromatogramList
        {
            get { return m_Chromatograms ?? (m_Chromatograms = new List<ChromatogramImportData>()); }
        }

        public IEnumerable<IChromatogramImportData> Chromatograms
        {
            get { return ChromatogramList.Cast<IChromatogramImportData>(); }
        }

        public void AddChromatogramData(IChromatogramImportData data)
        {
            var chromatogramData = data as ChromatogramImportData;
            if (chromatogramData == null)
            {
                throw new ArgumentException("The chromatogram data was not created by this framework.", "data");
            }
            ChromatogramList.Add(chromatogramData);
        }

        public void RemoveChromatogramData(IChromatogramImportData data)
        {
            // Removes the first matching entry. An object of another type becomes null and matches
            // nothing, because AddChromatogramData never stores null.
            ChromatogramList.Remove(data as ChromatogramImportData);
        }

        /// <summary>Stores the results with the injection, whose sequence then displays imported results.</summary>
        public void Commit()
        {
            // The injection is updated first; the sequence flag is set only when the injection's
            // sequence is a Sequence instance.
            CommitInjection();
            var sequence = m_Injection.Sequence as Sequence;
            if (sequence != null)
            {
                sequence.DisplayingImportedResults = true;
            }
        }

        /// <summary>Stores the results with the injection.</summary>
        public void CommitInjection()
        {
            // The cast requires the injection to be a DataItem. The whole object graph, every
            // chromatogram included, is serialized to text and handed to the additional item data,
            // and then the item is marked changed.
            var item = (DataItem)m_Injection;
            item.BaseData.AdditionalItemData.SetImportedData(ImportedResultsHelper.Serialize(this));
            item.SetChanged();
        }

        internal void SetInjection(IInjection injection)
        {
            m_Injection = injection;
        }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedCalibrationAxis : IImportedCalibrationAxis
    {
        [DataMember] public string Label { get; set; }
        [DataMember] public string Unit { get; set; }
        [DataMember] public string Quantity { get; set; }
        [DataMember] public double Min { get; set; }
        [DataMember] public double Max { get; set; }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedCalibrationPoint : IImportedCalibrationPoint
    {
        [DataMember] public DataPoint Point { get; set; }
        [DataMember] public double Weighting { get; set; }
    }

    /// <summary>Calibration points measured together (a group or a level).</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedCalibrationPointSet : IImportedGroupCalibrationPoint, IImportedLevelCalibrationPoint
    {
        /// <summary>
        /// One class serves both group and level points, so both lists of ImportedCalibrationResult
        /// hold the same type.
        /// </summary>
        [DataMember(Name = "Points")] private List<ImportedCalibrationPoint> m_Points = new List<ImportedCalibrationPoint>();

        public void AddPoint(DataPoint pt, double weighting)
        {
            (m_Points ?? (m_Points = new List<ImportedCalibrationPoint>())).Add(new ImportedCalibrationPoint { Point = pt, Weighting = weighting });
        }

        public IEnumerable<IImportedCalibrationPoint> Points
        {
            get { return (m_Points ?? new List<ImportedCalibrationPoint>()).Cast<IImportedCalibrationPoint>(); }
        }
    }

    /// <summary>An imported calibration curve: fit, coefficients, axes and points, with its imported values.</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedCalibrationResult : IImportedCalibrationResult
    {
        [DataMember(Name = "AdditionalData")] private ImportedCalibrationValues m_AdditionalData = new ImportedCalibrationValues();
        [DataMember(Name = "XAxis")] private ImportedCalibrationAxis m_XAxis = new ImportedCalibrationAxis();
        [DataMember(Name = "YAxis")] private ImportedCalibrationAxis m_YAxis = new ImportedCalibrationAxis();
        [DataMember(Name = "DirectPoints")] private List<ImportedCalibrationPoint> m_DirectPoints = new List<ImportedCalibrationPoint>();
        [DataMember(Name = "GroupPoints")] private List<ImportedCalibrationPointSet> m_GroupPoints = new List<ImportedCalibrationPointSet>();
        [DataMember(Name = "LevelPoints")] private List<ImportedCalibrationPointSet> m_LevelPoints = new List<ImportedCalibrationPointSet>();

        public ImportedCalibrationResult()
        {
            // Each new result gets a tag of 32 hex digits (format N, no hyphens). A deserialized
            // result keeps its stored tag because the serializer does not run this constructor.
            ReferenceTag = Guid.NewGuid().ToString("N");
        }

        public IAdditionalValueCollection AdditionalData
        {
            get { return m_AdditionalData ?? (m_AdditionalData = new ImportedCalibrationValues()); }
        }

        [DataMember] public CurveFitType FitType { get; set; }
        [DataMember] public double StandardError { get; set; }
        [DataMember] public bool ForceZero { get; set; }
        [DataMember] public bool LogLinear { get; set; }
        [DataMember] public double Coeff0 { get; set; }
        [DataMember] public double Coeff1 { get; set; }
        [DataMember] public double Coeff2 { get; set; }
        [DataMember] public double Coeff3 { get; set; }
        [DataMember] public double Coeff4 { get; set; }
        [DataMember] public double Coeff5 { get; set; }
        [DataMember] public double Coeff6 { get; set; }
        [DataMember] public int Order { get; set; }
        /// <summary>
        /// The private setter is still filled by the serializer, so the tag survives storage.
        /// </summary>
        [DataMember] public string ReferenceTag { get; private set; }
        [DataMember] public string PeakName { get; set; }
        [DataMember] public CalibrationPointsUsed PointSetUsed { get; set; }

        public IImportedCalibrationAxis XAxis
        {
            get { return m_XAxis ?? (m_XAxis = new ImportedCalibrationAxis()); }
        }

        public IImportedCalibrationAxis YAxis
        {
            get { return m_YAxis ?? (m_YAxis = new ImportedCalibrationAxis()); }
        }

        public IEnumerable<IImportedCalibrationPoint> DirectPoints
        {
            get { return (m_DirectPoints ?? new List<ImportedCalibrationPoint>()).Cast<IImportedCalibrationPoint>(); }
        }

        public IEnumerable<IImportedGroupCalibrationPoint> GroupPoints
        {
            get { return (m_GroupPoints ?? new List<ImportedCalibrationPointSet>()).Cast<IImportedGroupCalibrationPoint>(); }
        }

        public IEnumerable<IImportedLevelCalibrationPoint> LevelPoints
        {
            get { return (m_LevelPoints ?? new List<ImportedCalibrationPointSet>()).Cast<IImportedLevelCalibrationPoint>(); }
        }

        public void AddDirectCalibrationPoint(DataPoint pt, double weighting)
        {
            (m_DirectPoints ?? (m_DirectPoints = new List<ImportedCalibrationPoint>())).Add(new ImportedCalibrationPoint { Point = pt, Weighting = weighting });
        }

        /// <summary>
        /// Returns the set already in the list, so points added to it afterwards are stored with
        /// this result; AddLevelCalibrationPoint works the same way.
        /// </summary>
        public IImportedGroupCalibrationPoint AddGroupCalibrationPoint()
        {
            var set = new ImportedCalibrationPointSet();
            (m_GroupPoints ?? (m_GroupPoints = new List<ImportedCalibrationPointSet>())).Add(set);
            return set;
        }

        public IImportedLevelCalibrationPoint AddLevelCalibrationPoint()
        {
            var set = new ImportedCalibrationPointSet();
            (m_LevelPoints ?? (m_LevelPoints = new List<ImportedCalibrationPointSet>())).Add(set);
            return set;
        }
    }

    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class ImportedCalibrationValues : ImportedValues
    {
    }

    /// <summary>The imported results of a sequence: its calibration results, stored with the sequence.</summary>
    [DataContract(Namespace = ImportedResultsHelper.XmlNamespace)]
    public class SequenceImportData
    {
        [DataMember(Name = "CalibrationResults")] private List<ImportedCalibrationResult> m_CalibrationResults = new List<ImportedCalibrationResult>();

        public IEnumerable<IImportedCalibrationResult> CalibrationResults
        {
            get { return (m_CalibrationResults ?? new List<ImportedCalibrationResult>()).Cast<IImportedCalibrationResult>(); }
        }

        public void AddCalibrationResult(IImportedCalibrationResult result)
        {
            var calibration = result as ImportedCalibrationResult;
            if (calibration == null)
            {
                throw new ArgumentException("The calibration result was not created by this framework.", "result");
            }
            (m_CalibrationResults ?? (m_CalibrationResults = new List<ImportedCalibrationResult>())).Add(calibration);
        }
    }

    public static partial class ImportedResultsHelper
    {
        internal const string XmlNamespace = "urn:imported-results";

        /// <summary>The imported results stored with the injection; null when it has none.</summary>
        public static InjectionImportData DeserialiseInjectionResults(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            var data = ((DataItem)injection).BaseData.AdditionalItemData;
            // Missing data, or data while IsCm6ImportPending is set, gives null without any
            // attempt to read it.
            if (data == null || data.IsCm6ImportPending)
            {
                return null;
            }
            var result = Deserialize<InjectionImportData>(data.GetImportedData());
            if (result != null)
            {
                // Restores the injection reference that is not stored, so Commit and
                // CommitInjection work on loaded data.
                result.SetInjection(injection);
            }
            return result;
        }

        /// <summary>
        /// The imported calibration result of a component (the calibration results are stored with the sequence):
        /// the one the imported peak of that name on the chromatogram's channel refers to, else the one of the
        /// component's name; null when there is none.
        /// </summary>
        public static IImportedCalibrationResult GetCalibrationResult(IInjection injection, IPeakIdentification identification, IChromatogram chromatogram)
        {
            // Any missing input gives null instead of an exception.
            if (injection == null || identification == null || injection.Sequence == null)
            {
                return null;
            }
            // Calibration results live with the sequence and peaks with the injection; both are
            // deserialized again on each call.
            var results = DeserialiseSequenceResults(((DataItem)injection.Sequence).BaseData.AdditionalItemData.GetImportedData());
            if (results == null)
            {
                return null;
            }
            string name = identification.Name.Value;
            string reference = null;
            var injectionData = DeserialiseInjectionResults(injection);
            if (injectionData != null)
            {
                // Without a channel every chromatogram is searched. With one, a chromatogram
                // matches when its last URI segment, with %20 turned back into spaces, starts with
                // the channel name and a dot: "Ch%201.abc" becomes "Ch 1.abc" and matches channel
                // "Ch 1".
                string channelName = chromatogram != null && chromatogram.Channel != null ? chromatogram.Channel.ChannelName : null;
                // The first peak with the component's name and a non-empty calibration reference
                // wins, in chromatogram order and then peak order.
                reference = injectionData.Chromatograms
                    .Where(c => channelName == null || (c.ChromUri != null && c.ChromUri.Segments.Last().Replace("%20", " ").StartsWith(channelName + ".", StringComparison.Ordinal)))
                    .SelectMany(c => c.ChromResults.PeakResults.Peaks)
                    .Where(p => p.PeakDescription != null && p.PeakDescription.PeakName == name && !string.IsNullOrEmpty(p.PeakDescription.CalibrationReference))
                    .Select(p => p.PeakDescription.CalibrationReference)
                    .FirstOrDefault();
            }
            // With a reference, only the result with that tag is taken, and no match gives null
            // with no fallback. Without a reference, the first result whose PeakName equals the
            // component name is taken.
            return reference != null
                ? results.CalibrationResults.FirstOrDefault(c => c.ReferenceTag == reference)
                : results.CalibrationResults.FirstOrDefault(c => c.PeakName == name);
        }

        /// <summary>The imported results of a sequence from their stored text; null for none.</summary>
        public static SequenceImportData DeserialiseSequenceResults(string data)
        {
            return Deserialize<SequenceImportData>(data);
        }

        /// <summary>The text the results are stored as.</summary>
        public static string Serialize<T>(T data)
        {
            // Writing into a StringWriter makes the XML declaration name UTF-16 as its encoding,
            // whatever later happens to the text.
            var serializer = new DataContractSerializer(typeof(T));
            using (var writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            {
                // The XmlWriter is disposed before the text is read so that everything it buffered
                // is flushed into the StringWriter.
                using (var xml = XmlWriter.Create(writer))
                {
                    serializer.WriteObject(xml, data);
                }
                return writer.ToString();
            }
        }

        private static T Deserialize<T>(string data) where T : class
        {
            // Null or empty text means no stored results and gives null; malformed XML throws from
            // the serializer instead.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            var serializer = new DataContractSerializer(typeof(T));
            using (var reader = XmlReader.Create(new StringReader(data)))
            {
                return (T)serializer.ReadObject(reader);
            }
        }
    }
}
