/*
 * Collects what an importer reports for one chromatogram and passes almost every call on to a
 * ChromatogramImportData created from the chromatogram's URI. Peaks, baselines, groups and value
 * metadata go straight into that data object. Calibration results are added there and are also
 * kept in a local list, which CalibrationResults exposes. Commit validates through the data object
 * and only then marks the import committed, so a failed check leaves IsCommitted false.
 * ImportedRiderBaseline, also defined here, is a cubic Hermite curve between two points with given
 * end slopes.
 */
using System;
using System.Collections.Generic;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Brimerel.ImportFramework.ResultsObjectModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Brimerel.ImportFramework.ImportedResultsFramework
{
    /// <summary>
    /// The import of a chromatogram's results (<see cref="InjectionImport.CreateChromatogramResultSet"/>):
    /// peaks, baselines, groups, values and calibration results gathered in a
    /// <see cref="ChromatogramImportData"/>; once committed, the injection's import stores them.
    /// </summary>
    public class ChromatogramImport : IChromatogramImport
    {
        /// <summary>
        /// Holds all collected results. ChromData returns this same instance, so changes made
        /// through either path reach the same data.
        /// </summary>
        private readonly ChromatogramImportData m_Data;
        /// <summary>
        /// The same calibration result objects that AddCalibrationResult also registers in m_Data,
        /// in the order they were added.
        /// </summary>
        private readonly List<IImportedCalibrationResult> m_CalibrationResults = new List<IImportedCalibrationResult>();

        public ChromatogramImport(IChromatogram chromatogram, string importSourceType)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            // Only the chromatogram's URL is kept; the chromatogram object is not referenced after
            // construction.
            m_Data = new ChromatogramImportData(chromatogram.Url);
            ImportSourceType = importSourceType;
        }

        /// <summary>The name of the import source (the importer's data system).</summary>
        public string ImportSourceType { get; private set; }

        /// <summary>Whether the results were committed and are to be stored.</summary>
        public bool IsCommitted { get; private set; }

        /// <summary>Whether the data system evaluates the chromatogram itself (the results are not stored).</summary>
        public bool UsesChromeleonProcessing { get; private set; }

        /// <summary>The calibration results added, which the sequence keeps.</summary>
        public IEnumerable<IImportedCalibrationResult> CalibrationResults
        {
            get { return m_CalibrationResults; }
        }

        public IChromatogramImportData ChromData
        {
            get { return m_Data; }
        }

        public IRiderBaseline CreateRiderBaseline()
        {
            // A placeholder rider with the unknown type and zero points and slopes;
            // ImportedPeak.IsRider treats a rider of this type as no rider.
            return new ImportedRiderBaseline(RiderBaselineType.UnknownEnumValue, default(DataPoint), 0, default(DataPoint), 0);
        }

        public IRiderBaseline CreateRiderBaseline(DataPoint start, DataPoint end)
        {
            // Both slopes are the chord slope, so the cubic reduces to a straight line. For
            // example, from (1, 2) to (3, 6) the slope is 2 at both ends. Equal times give slope 0
            // instead of a division by zero.
            double slope = end.X == start.X ? 0 : (end.Y - start.Y) / (end.X - start.X);
            return new ImportedRiderBaseline(RiderBaselineType.Tangential, start, slope, end, slope);
        }

        public IRiderBaseline CreateRiderBaseline(RiderBaselineType type, DataPoint start, double startSlope, DataPoint end, double endSlope)
        {
            return new ImportedRiderBaseline(type, start, startSlope, end, endSlope);
        }

        public IImportedPeakDescription CreatePeakDescription(DataPoint start, DataPoint end)
        {
            return new ImportedPeakDescription(start, end);
        }

        public IImportedCalibrationResult CreateCalibrationResult()
        {
            return new ImportedCalibrationResult();
        }

        /// <summary>Checks the peaks and baselines (InvalidOperationException where they are not valid) and commits them.</summary>
        public void Commit()
        {
            // Validation throws before the flag is set, so an invalid import stays uncommitted.
            m_Data.Commit();
            IsCommitted = true;
        }

        public void Fail(Exception ex)
        {
            // Only clears the committed flag; the collected peaks, baselines and calibration
            // results stay in place.
            IsCommitted = false;
        }

        public void UseChromeleonProcessing(bool bUse)
        {
            UsesChromeleonProcessing = bUse;
        }

        public void Dispose()
        {
        }

        public void AddBaseline(IEnumerable<DataPoint> points)
        {
            m_Data.AddBaseline(points);
        }

        public void AddBaseline(DataPoint startTime, DataPoint endTime)
        {
            m_Data.AddBaseline(startTime, endTime);
        }

        public void AddPeak(IImportedPeakDescription description)
        {
            m_Data.AddPeak(description);
        }

        public void RemoveBaseline(IEnumerable<DataPoint> points)
        {
            m_Data.RemoveBaseline(points);
        }

        public void RemoveBaseline(DataPoint startTime, DataPoint endTime)
        {
            m_Data.RemoveBaseline(startTime, endTime);
        }

        public void RemovePeak(IImportedPeakDescription description)
        {
            m_Data.RemovePeak(description);
        }

        public IAdditionalValueMetaDataCollection AdditionalValueMetaData
        {
            get { return m_Data.AdditionalValueMetaData; }
        }

        public string ImporterVersion
        {
            get { return m_Data.ImporterVersion; }
            set { m_Data.ImporterVersion = value; }
        }

        public string FrameworkVersion
        {
            get { return m_Data.FrameworkVersion; }
            set { m_Data.FrameworkVersion = value; }
        }

        public Uri ChromUri
        {
            get { return m_Data.ChromUri; }
            set { m_Data.ChromUri = value; }
        }

        public IImportedChromResults ChromResults
        {
            get { return m_Data.ChromResults; }
        }

        public void AddGroup(string name, string calibrationReference)
        {
            m_Data.AddGroup(name, calibrationReference);
        }

        public string AddCalibrationResult(IImportedCalibrationResult result)
        {
            // The returned string is the result's ReferenceTag, which peak descriptions and groups
            // name as their calibration reference.
            string reference = m_Data.AddCalibrationResult(result);
            m_CalibrationResults.Add(result);
            return reference;
        }
    }

    /// <summary>
    /// An imported rider baseline: from its start to its end point, leaving and reaching them with the
    /// given slopes (a cubic; a straight line where both slopes are the chord's).
    /// </summary>
    public class ImportedRiderBaseline : IRiderBaseline
    {
        public ImportedRiderBaseline(RiderBaselineType type, DataPoint start, double startSlope, DataPoint end, double endSlope)
        {
            BaselineType = type;
            StartPoint = start;
            StartSlope = startSlope;
            EndPoint = end;
            EndSlope = endSlope;
        }

        public RiderBaselineType BaselineType { get; private set; }

        public DataPoint StartPoint { get; private set; }

        public DataPoint EndPoint { get; private set; }

        public double StartSlope { get; private set; }

        public double EndSlope { get; private set; }

        public double SignalValue(double x)
        {
            // Hermite interpolation on t, which runs from 0 at the start point to 1 at the end
            // point. The slopes are multiplied by the width because they are per unit of x.
            // Example: start (0, 0), end (2, 4), both slopes 2; at x = 1, t = 0.5 and the four
            // terms give 0 + 0.5 + 2 − 0.5 = 2, the straight line's value.
            double width = EndPoint.X - StartPoint.X;
            // A zero-width baseline is a single point, so its start value is returned for every x.
            if (width == 0)
            {
                return StartPoint.Y;
            }
            double t = (x - StartPoint.X) / width;
            double t2 = t * t;
            double t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * StartPoint.Y + (t3 - 2 * t2 + t) * width * StartSlope
                   + (-2 * t3 + 3 * t2) * EndPoint.Y + (t3 - t2) * width * EndSlope;
        }

        /// <summary>The area under the baseline (Simpson's rule, exact for the cubic).</summary>
        public double GetArea(double startTime, double endTime)
        {
            // Example for that line: from 0 to 2 this gives 2/6 × (0 + 4 × 2 + 4) = 4. Outside the
            // start and end points the cubic is extrapolated, and a reversed interval gives a
            // negative area.
            return (endTime - startTime) / 6 * (SignalValue(startTime) + 4 * SignalValue((startTime + endTime) / 2) + SignalValue(endTime));
        }
    }
}
