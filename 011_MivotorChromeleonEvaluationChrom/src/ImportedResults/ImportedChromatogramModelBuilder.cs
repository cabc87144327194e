/*
 * Builds a chromatogram model from results imported in an existing format, instead of computing
 * those results from the signal. The import data is fetched from the model once and cached.
 * DetectPeaks turns that data into baselines and into peaks with primary results, riders, types
 * and additional values. It then rebuilds the manual component assignment list and shifts
 * everything by the imported delay time. InitChromatogramModel loads the chromatogram-level
 * imported values that GetTargetDelayTime reads to find that delay time. Peak matching only
 * reassigns components to existing peaks by position, and the validation and evaluation checks
 * always report success.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.RawData;
using System;
using System.Linq;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Brimerel.ImportFramework.ResultsObjectModel;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.ImportedResults
{

    /// <summary>
    /// Loads the primary results from an existing import format.
    /// </summary>
    internal class ImportedChromatogramModelBuilder : ChromatogramModelBuilder
    {
        /// <summary>
        /// The creator is used for every peak, both when peaks are loaded and when they are
        /// relabelled, so the constructor rejects null.
        /// </summary>
        private readonly IComponentAssignmentCreator m_ComponentAssignmentCreator;
        /// <summary>
        /// EnsureImportedResultsAreLoaded fills this field lazily and it is kept for the builder's
        /// lifetime. While it is null, each loader returns without touching the model.
        /// </summary>
        private IChromatogramImportData m_ImportedResults;

        public ImportedChromatogramModelBuilder(IComponentAssignmentCreator creator)
        {
            if (creator == null)
            {
                throw new ArgumentNullException("creator");
            }

            m_ComponentAssignmentCreator = creator;
        }

        /// <summary>
        /// Each imported baseline becomes one model baseline, built from its imported data points
        /// and added in import order.
        /// </summary>
        private void LoadBaselines(ChromatogramModel model)
        {
            if (m_ImportedResults == null)
            {
                return;
            }

            foreach (IImportedBaseline importedBaseline in m_ImportedResults.ChromResults.ImportedBaseline)
            {
                Baseline baseline = new Baseline(importedBaseline.ImportedDataPoints);
                model.Baselines.Add(baseline);
            }
        }

        /// <summary>
        /// Peaks with no imported description are skipped entirely. The remaining peaks are added
        /// in import order, and ComputePeakMatching relies on that order for its positional
        /// pairing.
        /// </summary>
        private void LoadPeaks(ChromatogramModel model)
        {
            if (m_ImportedResults == null)
            {
                return;
            }

            foreach (IImportedPeak pk in m_ImportedResults.ChromResults.PeakResults.Peaks)
            {
                Peak peak = new Peak();

                if (ReadPeakProperties(peak, pk, m_ComponentAssignmentCreator))
                {
                    ReadPeakRider(peak, pk);
                    AddAdditionalProperties(peak, pk, model);
                    SetPeakType(peak, pk);
                    AddPeakToModel(model, peak);
                }
            }
        }

        /// <summary>
        /// Copies the peak's own imported values first. If the peak names a calibration reference,
        /// it then adds the values of the first calibration result in the sequence's imported data
        /// whose reference tag matches. When the peak has no imported values, the method returns
        /// early, so calibration values are not added either.
        /// </summary>
        private static void AddAdditionalProperties(Peak peak, IImportedPeak pk, ChromatogramModel model)
        {
            var properties = ((IAdditionalValueCollection)pk).ImportedProperties;
            if (properties == null)
            {
                return;
            }

            foreach (var value in properties)
            {
                peak.AddAdditionalValue(value.Category, value.FormulaId, value.Value);
            }

            if (!string.IsNullOrEmpty(pk.PeakDescription.CalibrationReference))
            {
                // The sequence's imported data is a serialised string; an empty string, or one
                // that yields no calibration results, adds nothing.
                var data = ((DataItem)model.Chromatogram.Injection.Sequence).BaseData.AdditionalItemData.GetImportedData();

                if (!string.IsNullOrEmpty(data))
                {
                    var results = ImportedResultsHelper.DeserialiseSequenceResults(data);
                    if (results != null && results.CalibrationResults.Any())
                    {
                        // When several calibration results share the reference tag, only the first
                        // is used.
                        var calFileData = results.CalibrationResults.Where(cal => cal.ReferenceTag == pk.PeakDescription.CalibrationReference).ToArray();
                        if (calFileData.Any())
                        {
                            foreach (var value in calFileData.First().AdditionalData.ImportedProperties)
                            {
                                peak.AddAdditionalValue(value.Category, value.FormulaId, value.Value);
                            }
                        }
                    }
                }
            }
        }

        private static void SetPeakType(Peak peak, IImportedPeak pk)
        {
            peak.Type = pk.PeakDescription.Type;
        }

        /// <summary>
        /// Returns false and leaves the peak untouched when there is no description, and the caller
        /// then drops the peak.
        /// </summary>
        private static bool ReadPeakProperties(Peak peak, IImportedPeak ipk, IComponentAssignmentCreator creator)
        {
            IImportedPeakDescription desc = ipk.PeakDescription;

            if (desc == null)
            {
                return false;
            }

            peak.StartPoint = desc.StartPoint;
            peak.EndPoint = desc.EndPoint;

            // A missing total height or area becomes NaN rather than zero, so an absent value can
            // be told apart from a real zero.
            PrimaryResults results =
                new PrimaryResults
                {
                    TotalHeight = desc.TotalHeight.HasValue ? desc.TotalHeight.Value : double.NaN,
                    TotalArea = desc.TotalArea.HasValue ? desc.TotalArea.Value : double.NaN,
                    ApexPoint = desc.ApexPoint,
                    EndIntegrationPoint = desc.EndIntegration,
                    StartIntegrationPoint = desc.StartIntegration,
                    Left5PercentPoint = desc.Left5PercentPoint,
                    Right5PercentPoint = desc.Right5PercentPoint,
                    Left10PercentPoint = desc.Left10PercentPoint,
                    Right10PercentPoint = desc.Right10PercentPoint,
                    Left50PercentPoint = desc.Left50PercentPoint,
                    Right50PercentPoint = desc.Right50PercentPoint,
                    LeftTangentSlope = desc.LeftTangentSlope,
                    RightTangentSlope = desc.RightTangentSlope,
                    LeftTangentPoint = desc.LeftTangent,
                    RightTangentPoint = desc.RightTangent
                };

            peak.PrimaryResults = results;

            peak.ComponentAssignment = creator.CreateComponentAssignment(ipk);

            return true;
        }

        private static void AddPeakToModel(ChromatogramModel model, IPeak peak)
        {
            model.Peaks.Add(peak);
        }

        /// <summary>
        /// A rider is only created for a known rider type. If the type is unknown or there is no
        /// imported rider, the peak's rider baseline is left as it was.
        /// </summary>
        private static void ReadPeakRider(Peak peak, IImportedPeak pk)
        {
            IImportedRider rider = pk.ImportedRiderBaseline;
            if (rider == null)
            {
                return;
            }

            RiderBaselineType type = rider.Type;
            if (type != RiderBaselineType.UnknownEnumValue)
            {
                peak.RiderBaseline = new RiderBaseline(type, rider.StartPt, rider.StartSlope, rider.EndPt, rider.EndSlope);
            }
        }

        protected override void ApplyFrozenComponentAssignments(ChromatogramModel model)
        {
            // When importing only relabelling is possible yet
            ComputePeakMatching(model);
        }

        /// <summary>
        /// Loads the import data if needed and reassigns components. It then marks the assignments
        /// valid and rebuilds the manual list, even when there is no import data to relabel from.
        /// </summary>
        protected override void ComputePeakMatching(ChromatogramModel model)
        {
            EnsureImportedResultsAreLoaded(model);

            // relabel if needed - for example for imported dataaset
            if (m_ImportedResults != null)
            {
                // Positional relabelling: the i-th imported peak with a description is paired with
                // model.Peaks[i]; peaks without a description are skipped here as in LoadPeaks, so
                // the pairing follows the peaks that were added to the model.
                int i = 0;
                foreach (IImportedPeak pk in m_ImportedResults.ChromResults.PeakResults.Peaks)
                {
                    if (pk.PeakDescription == null)
                    {
                        continue;
                    }

                    ((Peak)model.Peaks[i]).ComponentAssignment = m_ComponentAssignmentCreator.CreateComponentAssignment(pk);

                    // Example: imported peaks A, B (without a description) and C pair with model
                    // peaks 0 and 1 as A to 0 and C to 1.
                    i++;
                }
            }

            model.ComponentAssignmentsAreValid = true;
            CreateManualComponentAssignmentListFromPeaks(model);
        }

        /// <summary>
        /// Peak detection is replaced by loading the imported peaks and baselines.
        /// </summary>
        protected override void DetectPeaks(ChromatogramModel model)
        {
            LoadImportedResults(model);
        }

        /// <summary>
        /// The delay time correction runs last because it shifts peaks, baselines and manual
        /// reference times, which must already be loaded.
        /// </summary>
        private void LoadImportedResults(ChromatogramModel model)
        {
            EnsureImportedResultsAreLoaded(model);

            model.PrimaryResultsAreValid = true;
            model.PeakListIsValid = true;
            model.ComponentAssignmentsAreValid = true;

            LoadBaselines(model);
            LoadPeaks(model);
            CreateManualComponentAssignmentListFromPeaks(model);

            // correct delay time values (reprocessing with changed delay time should not
            // do anything special and option to use cm6 import internally should yield
            // valid results - even with a different delaytime value then inside the cm6 import)
            CorrectDelayTime(model);
        }

        /// <summary>
        /// Chromatogram-level imported values are loaded only while the peak list is not yet valid.
        /// </summary>
        protected override void InitChromatogramModel(ChromatogramModel model)
        {
            if (!model.PeakListIsValid)
            {
                EnsureImportedResultsAreLoaded(model);
                LoadChromatogramValues(model);
            }

            var cachable = model.Chromatogram as ICacheableChromatogram;

            if (cachable != null)
            {
                // Don't waste RAM by caching AIE signals..
                cachable.IsCachingDisabled = true;
            }
        }

        /// <summary>
        /// Copies the import data's chromatogram-level values into a new collection that replaces
        /// the model's collection. If the import data or its values are absent, the model's
        /// existing collection is kept.
        /// </summary>
        private void LoadChromatogramValues(ChromatogramModel model)
        {
            if (m_ImportedResults == null)
            {
                return;
            }

            var importedValues = ((IAdditionalValueCollection)m_ImportedResults).ImportedProperties;

            if (importedValues == null)
            {
                return;
            }

            var properties = new AdditionalValueCollection();

            foreach (var value in importedValues)
            {
                properties.Add(value.Category, value.FormulaId, value.Value);
            }

            model.AdditionalChromatogramValues = properties;
        }

        /// <summary>
        /// When the target delay time is within epsilon of zero, nothing is shifted and DelayTime
        /// is not assigned, but DelayTimeIsValid is still set.
        /// </summary>
        private void CorrectDelayTime(ChromatogramModel model)
        {
            double targetDelayTime = GetTargetDelayTime(model);

            if (!Accuracy.IsEpsilonZero(targetDelayTime))
            {
                // All three collections receive the same offset, so reference times, peaks and
                // baselines stay aligned with each other.
                model.ManualComponentAssignments.AddTimeOffsetToAllReferenceTimes(targetDelayTime);
                model.Peaks.AddTimeOffsetToAllPeaks(targetDelayTime);
                model.Baselines.AddTimeOffsetToAllBaselines(targetDelayTime);

                model.DelayTime = targetDelayTime;
            }

            model.DelayTimeIsValid = true;
        }

        /// <summary>
        /// Prefers the imported "cm6DelayTime" value, but only when a chromatogram exists, results
        /// are not frozen and InitChromatogramModel has loaded the additional values. Otherwise the
        /// base builder decides.
        /// </summary>
        protected override double GetTargetDelayTime(ChromatogramModel model)
        {
            var chrom = model.Chromatogram;

            if (chrom != null && !model.HasFrozenResults && model.AdditionalChromatogramValues != null)
            {
                var value = model.AdditionalChromatogramValues.GetValue(ImportCategory.ImportSpecific, "cm6DelayTime");
                if (value != null)
                {
                    // The invariant culture makes stored text such as "0.25" read as 0.25 under
                    // any system locale.
                    return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            return base.GetTargetDelayTime(model);
        }

        private void EnsureImportedResultsAreLoaded(ChromatogramModel model)
        {
            if (m_ImportedResults == null)
            {
                m_ImportedResults = model.FindChromatogramImportData();
            }
        }

        protected override void ComputeInflectionPoints(ChromatogramModel model)
        {
            // inflection points are not available for imported results
        }

        /// <summary>
        /// Clears the list first, so repeated calls do not duplicate entries, and skips peaks that
        /// have no manual assignment. Every model peak is cast to Peak here.
        /// </summary>
        private static void CreateManualComponentAssignmentListFromPeaks(ChromatogramModel model)
        {
            model.ManualComponentAssignments.Clear();
            foreach (Peak peak in model.Peaks)
            {
                ManualComponentAssignment manualAssignment = peak.ComponentAssignment.ManualComponentAssignment;
                if (manualAssignment != null)
                {
                    model.ManualComponentAssignments.Add(manualAssignment);
                }
            }
        }

        public override bool ValidateModel(ChromatogramModel model)
        {
            // Always valid because we don't need to do anything
            return true;
        }

        /// <summary>
        /// Reports the model as evaluated unconditionally, in the same way ValidateModel always
        /// reports it valid.
        /// </summary>
        public override bool IsEvaluated(ChromatogramModel model)
        {
            return true;
        }
    }
}
