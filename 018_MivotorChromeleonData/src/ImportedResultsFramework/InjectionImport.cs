using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.ImportFramework.ResultsObjectModel;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Opens the import of an injection's acquired data, as the import plug-ins call it.
    /// </summary>
    public static class InjectionImportExtensions
    {
        public static IInjectionImport CreateImportInterface(this IInjection injection)
        {
            return new Brimerel.ImportFramework.ImportedResultsFramework.InjectionImport(injection);
        }
    }
}

namespace Brimerel.ImportFramework.ImportedResultsFramework
{
    /// <summary>
    /// The import of one injection: an importer creates its signals under the injection, imports
    /// the results of their chromatograms (<see cref="CreateChromatogramResultSet"/>) and commits
    /// the import, which stores the committed results with the injection (their calibration
    /// results with its sequence) and marks the injection as run to its end.
    /// </summary>
    public class InjectionImport : IInjectionImport
    {
        private readonly IInjection m_Injection;
        private readonly List<IChromatogramImport> m_ResultSets = new List<IChromatogramImport>();
        private bool m_Disposed;

        public InjectionImport(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            m_Injection = injection;
        }

        public IChromatogramImport CreateChromatogramResultSet(IChromatogram ichrom, string importSourceType)
        {
            var resultSet = new ChromatogramImport(ichrom, importSourceType);
            m_ResultSets.Add(resultSet);
            return resultSet;
        }

        public void RemoveChromatogramResultsSet(IChromatogramImport ichrom)
        {
            m_ResultSets.Remove(ichrom);
        }

        /// <summary>Ends the import: the committed results are stored, the injection has been run to its end.</summary>
        public void Commit()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            var committed = m_ResultSets.OfType<ChromatogramImport>().Where(r => r.IsCommitted && !r.UsesChromeleonProcessing).ToList();
            if (committed.Count > 0)
            {
                var data = new InjectionImportData(m_Injection);
                committed.ForEach(r => data.AddChromatogramData(r.ChromData));
                data.Commit();
                StoreCalibrationResults(committed.SelectMany(r => r.CalibrationResults).ToList());
            }
            m_Injection.Status.Value = (double)InjectionStatus.Finished;
        }

        /// <summary>Adds the calibration results to those the sequence keeps (where peaks find them by their reference).</summary>
        private void StoreCalibrationResults(IList<IImportedCalibrationResult> calibrationResults)
        {
            var sequence = m_Injection.Sequence as DataItem;
            if (sequence == null || calibrationResults.Count == 0)
            {
                return;
            }
            var additionalData = sequence.BaseData.AdditionalItemData;
            var sequenceData = ImportedResultsHelper.DeserialiseSequenceResults(additionalData.GetImportedData()) ?? new SequenceImportData();
            foreach (var result in calibrationResults)
            {
                sequenceData.AddCalibrationResult(result);
            }
            additionalData.SetImportedData(ImportedResultsHelper.Serialize(sequenceData));
            sequence.SetChanged();
        }

        public void Dispose()
        {
            m_Disposed = true;
        }
    }
}
