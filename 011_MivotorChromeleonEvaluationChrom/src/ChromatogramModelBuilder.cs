/*
 * Builds and refreshes a chromatogram model's peak detection results in stages: peak list, primary
 * peak results, component assignments, and area and height corrections. `Rebuild` first brings
 * prerequisite chromatograms of the same channel up to date (retention time standards or earlier
 * injections), then calls `RebuildOnly`. `RebuildOnly` tries the chromatogram cache, gets a signal
 * reader corrected for delay time and blank run, and recomputes only the stages whose validity
 * flags on the model are cleared. Each recomputed stage registers a cache write, and the current
 * dependency hashes are stored at the end. `CreateInstance` chooses the concrete builder from the
 * processing method, the channel and whether results are frozen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;
using Mivotor.Common.Utilities.Memoization;
using IComponent = Mivotor.Chromeleon.Data.IComponent;
using log4net;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    /// Abstract builder for <see cref="ChromatogramModel"/>s.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class contains all the peaks detection related functionality of a chromatogram.
    /// </para>
    /// <para>
    /// A chromatogram's peak detection starts after the chromatogram has been activated. The activation
    /// is triggered by the runtime if the chromatogram is referenced by another chromatogram's elution order table.
    /// For all other cases the quantification requests the chromatogram's peaks.
    /// </para>
    /// <para>
    /// During peak detection a peak list is retrieved from the raw signal channel using a class that
    /// has to be been set in derived classes of this class.
    /// After a peak list is available, all primary calibration unrelated results of a peak detection are computed:
    /// <list type="bullet">
    /// <item><description>Apex Points</description></item>
    /// <item><description>Start/End time of inflection points</description></item>
    /// <item><description>Peak Area</description></item>
    /// <item><description>Peak Height</description></item>
    /// <item><description>Half-height points</description></item>
    /// <item><description>Peak tailing</description></item>
    /// <item><description>Retention based results</description></item>
    /// <item><description>Retention Index results</description></item>
    /// <item><description>Rho</description></item>
    /// </list>
    /// </para>
    /// </remarks>
    [ContractClass(typeof(ChromatogramModelBuilderContracts))]
    internal abstract class ChromatogramModelBuilder : IChromatogramModelBuilder
    {
        /// <summary>
        /// Shared logger for all builder instances; it records debug traces of each stage, peak
        /// detection warnings and cache load errors.
        /// </summary>
        private static readonly log4net.ILog s_Log = LogManager.GetLogger(typeof(ChromatogramModelBuilder));

        /// <summary>
        /// Fills the model's peaks and baselines from the signal. `RebuildOnly` calls it only while
        /// the peak list flag is cleared, and catches any exception it throws.
        /// </summary>
        protected abstract void DetectPeaks(ChromatogramModel model);

        /// <summary>
        /// Called as the last computation in `ComputePrimaryResults`, after the apex points, areas,
        /// heights, relative height points and peak classification.
        /// </summary>
        protected abstract void ComputeInflectionPoints(ChromatogramModel model);

        /// <summary>
        /// Manual assignments are applied before matching, so the matcher gets only the components
        /// that are still unassigned. Every peak left without a valid assignment then gets an
        /// explicit `ComponentAssignment(false)`, and the model flag is set so `RebuildOnly` skips
        /// this stage until it is invalidated again.
        /// </summary>
        protected virtual void ComputePeakMatching(ChromatogramModel model)
        {
            s_Log.DebugFormat(CultureInfo.CurrentCulture, "Compute Peak Matching of {0}", model);
            // Passing false here and in the second call below gives the same call as both ends of
            // the matching step. The call must run before `GetNotAssignedComponents` so that
            // component list is current.
            model.ManualComponentAssignments.AssignToPeaks(model.Peaks, false);

            IList<IComponent> notAssignedComponents =
              model.ManualComponentAssignments.GetNotAssignedComponents(model.ProcessingMethod, model.Channel);

            PeakMatcher peakMatcher = new PeakMatcher(notAssignedComponents);
            peakMatcher.Match(model.Chromatogram, model.Peaks);

            // Set new ComponentAssignments
            model.ManualComponentAssignments.AssignToPeaks(model.Peaks, false);

            foreach (Peak peak in model.Peaks)
            {
                if (!peak.HasValidComponentAssignment)
                {
                    peak.ComponentAssignment = new ComponentAssignment(false);
                }
            }

            model.ComponentAssignmentsAreValid = true;
        }

        /// <summary>
        /// This is the only place in this file that creates a `PrimaryResults` for a peak. The
        /// height, area and relative height methods read `peak.PrimaryResults` without a null
        /// check, so this must run first, as `ComputePrimaryResults` does.
        /// </summary>
        protected virtual void ComputeApexPoints(ChromatogramModel model)
        {
            foreach (Peak peak in model.Peaks)
            {
                if (!peak.HasValidPrimaryResults)
                {
                    peak.PrimaryResults = new PrimaryResults();
                }

                PrimaryResults primResults = peak.PrimaryResults;
                primResults.ApexPoint = peak.ComputeApexPoint();

                // Extremal value is the one at apex point
                primResults.TimeOfExtremalSignalValue = primResults.ApexPoint.X;
            }
        }

        /// <summary>
        /// Stores each peak's total height. It relies on `PrimaryResults` having been created by
        /// `ComputeApexPoints`.
        /// </summary>
        protected virtual void ComputePeakHeights(ChromatogramModel model)
        {
            foreach (Peak peak in model.Peaks)
            {
                PrimaryResults primResults = peak.PrimaryResults;
                primResults.TotalHeight = peak.ComputeHeight();
            }
        }

        /// <summary>
        /// Returns true when at least one rider peak had no main peak, so its area could not be
        /// subtracted.
        /// </summary>
        protected virtual bool ComputePeakAreas(ChromatogramModel model)
        {
            // First pass: every peak gets its full area between its start and end times. The limit
            // and matrix corrections are reset because they depend on the new total and are
            // computed later in `ComputeAreaAndHeightCorrections`.
            foreach (Peak peak in model.Peaks)
            {
                PrimaryResults primResults = peak.PrimaryResults;
                primResults.TotalArea = peak.ForcedComputeArea(peak.StartPoint.X, peak.EndPoint.X);
                primResults.LeftLimitArea = null;
                primResults.RightLimitArea = null;
                primResults.MatrixArea = null;
            }

            bool riderAreaExtractionFailed = false;

            // Second pass, run only after all totals are set, so a subtraction is never
            // overwritten by a later total. For example, a main peak total of 100 with a rider
            // whose Area is 20 ends with a total of 80. A main peak with several riders loses the
            // area of each rider.
            foreach (Peak peak in model.Peaks)
            {
                if (peak.IsRider)
                {
                    var mainPeak = (Peak) model.GetMainPeak(peak);
                    if (mainPeak != null)
                    {
                        mainPeak.PrimaryResults.TotalArea -= peak.Area;
                    }
                    else
                    {
                        // rider area correction failed
                        riderAreaExtractionFailed = true;
                    }
                }
            }

            return riderAreaExtractionFailed;
        }

        /// <summary>
        /// The three fractions (5%, 10% and 50% of height) give six returned points: the left side
        /// first, then the right side, in the same order. So index 2 is the left 50% point and
        /// index 5 is the right 50% point.
        /// </summary>
        protected virtual void ComputeRelativeHeightPoints(ChromatogramModel model)
        {
            var relativeHeightPoints = new[] { 0.05, 0.1, 0.5 };

            foreach (Peak peak in model.Peaks)
            {
                // Riders are skipped unless they use the unresolved peak width extension. Their
                // previous relative height points are left untouched.
                if (!peak.IsRider || peak.UseUnresolvedPeakWidthDeterminationExtension)
                {
                    // Peaks with a height within 1e-12 of zero are skipped, since fractions of a
                    // zero height give no meaningful crossing points.
                    if (Math.Abs(peak.Height) > 1e-12)
                    {
                        DataPoint?[] points = peak.ComputeRelativeHeightPoints(relativeHeightPoints);
                        PrimaryResults primResults = peak.PrimaryResults;
                        primResults.Left5PercentPoint = points[0];
                        primResults.Left10PercentPoint = points[1];
                        primResults.Left50PercentPoint = points[2];
                        primResults.Right5PercentPoint = points[3];
                        primResults.Right10PercentPoint = points[4];
                        primResults.Right50PercentPoint = points[5];
                    }
                }
            }
        }

        /// <summary>
        /// The order matters: apex points create the `PrimaryResults`, then areas, heights and
        /// relative height points fill them, then classification and inflection points run on the
        /// finished values. The flag is set only after all steps succeed.
        /// </summary>
        protected virtual void ComputePrimaryResults(ChromatogramModel model)
        {
            s_Log.DebugFormat(CultureInfo.CurrentCulture, "Compute Primary Results of {0}", model);
            ComputeApexPoints(model);
            ComputePeakAreas(model);
            ComputePeakHeights(model);
            ComputeRelativeHeightPoints(model);
            PeakClassificator.ClassifyPeaks(model);
            ComputeInflectionPoints(model);
            model.PrimaryResultsAreValid = true;
        }

        /// <summary>
        /// For each peak with an assigned component, removes the parts of the peak outside the
        /// component's left and right limits, both measured from the apex. For example, apex 5.0
        /// with a left limit of 0.5 gives an area start of 4.5. If the peak starts at 4.2, the area
        /// from 4.2 to 4.5 becomes `LeftLimitArea`, and the integration start point is interpolated
        /// from the raw signal at 4.5.
        /// </summary>
        private static void ComputeLeftAndRightLimitAreas(ChromatogramModel model)
        {
            ISignalReader rawSignalReader = model.SignalReader;
            
            foreach (Peak peak in model.Peaks)
            {
                IComponent comp = peak.AssignedComponent;
                if (comp != null)
                {
                    PrimaryResults primRes = peak.PrimaryResults;
                    double apexPointX = peak.ApexPoint.X;
                    // A missing limit value counts as 0, and a limit of 0 or less disables the
                    // correction for that side.
                    double lage = comp.LeftLimit.Value.GetValueOrDefault(0);
                    if (lage > 0)
                    {
                        double areaStart = apexPointX - lage;
                        double minStartValue = peak.StartPoint.X;
                        // When the limit lies at or before the peak start, no left correction is
                        // stored, and the field stays null from the earlier clear.
                        if (areaStart > minStartValue)
                        {
                            primRes.LeftLimitArea = peak.ForcedComputeArea(minStartValue, areaStart);
                            primRes.StartIntegrationPoint = LinearInterpolation.InterpolateAt(areaStart, rawSignalReader);
                        }
                    }

                    double rage = comp.RightLimit.Value.GetValueOrDefault(0);
                    if (rage > 0)
                    {
                        // For example, apex 5.0 with a right limit of 0.3 gives an area end of
                        // 5.3. For a peak ending at 5.6, the area from 5.3 to 5.6 becomes
                        // `RightLimitArea`, and the end integration point is interpolated at 5.3.
                        double areaEnd = apexPointX + rage;
                        double maxEndValue = peak.EndPoint.X;
                        if (areaEnd < maxEndValue)
                        {
                            primRes.RightLimitArea = peak.ForcedComputeArea(areaEnd, maxEndValue);
                            primRes.EndIntegrationPoint = LinearInterpolation.InterpolateAt(areaEnd, rawSignalReader);
                        }
                    }
                }
            }
        }

        private static void ComputeMatrixAreasAndHeights(ChromatogramModel model)
        {
            MatrixCorrection.Apply(model);
        }

        /// <summary>
        /// Skipped for frozen or imported results, which keep whatever corrections they carry.
        /// Otherwise the corrections are cleared first. The limit step sets a value only when its
        /// condition holds, so without the clear, values from an earlier run could survive.
        /// </summary>
        private static void ComputeAreaAndHeightCorrections(ChromatogramModel model)
        {
            if (!model.HasFrozenResults && !model.UsesImportedResults)
            {
                ClearAreaAndHeightCorrections(model);
                ComputeLeftAndRightLimitAreas(model);
                ComputeMatrixAreasAndHeights(model);
            }
        }

        private static void ClearAreaAndHeightCorrections(ChromatogramModel model)
        {
            foreach (Peak peak in model.Peaks)
            {
                PrimaryResults primRes = peak.PrimaryResults;
                primRes.LeftLimitArea = null;
                primRes.RightLimitArea = null;
                primRes.MatrixArea = null;
                primRes.MatrixHeight = null;
            }
        }

        /// <summary>
        /// True when any component of the processing method uses a previous retention that is not
        /// interpreted as a retention time standard. A missing processing method means nothing is
        /// required.
        /// </summary>
        private static bool AreValidPreviousChromatogramsRequired(ChromatogramModel model)
        {
            var pm = model.ProcessingMethod;
            if (pm != null)
            {
                return pm.Components.Any(
                  c => c.PreviousRetention.Enabled &&
                       c.Retention.Interpretation != RetentionInterpretation.RetentionTimeStandard);
            }

            return false;
        }

        /// <summary>
        /// True when any component's retention is interpreted as a retention time standard.
        /// `Rebuild` refuses a method that needs this together with previous retention.
        /// </summary>
        private static bool AreValidRetentionTimeStandardChromatogramsRequired(ChromatogramModel model)
        {
            var pm = model.ProcessingMethod;
            if (pm != null)
            {
                return pm.Components.Any(c => c.Retention.Interpretation == RetentionInterpretation.RetentionTimeStandard);
            }

            return false;
        }

        /// <summary>
        /// Brings every model of the same channel, from the first injection of the list up to and
        /// including this one, to a valid state in list order. Earlier models are thus updated
        /// before the later ones that may refer to them. All updates share one in-memory evaluation
        /// cache and one raw file operation scope.
        /// </summary>
        private static void UpdatePreviousChromatogramsUpTo(ChromatogramModel model)
        {
            if (model.Chromatogram != null && model.ProcessingMethod != null)
            {
                using (new EvaluationCacheScope(new InMemoryEvaluationCache()))
                {
                    var connectedChromatogramModels =
                      GetChromatogramModelsBeforeAndIncluding(model);

                    using (new RawFileOperationScope())
                    {
                        foreach (ChromatogramModel validatedModel in connectedChromatogramModels)
                        {
                            if (!validatedModel.IsValid)
                            {
                                validatedModel.Chromatogram.UpdateThisModelOnly();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A retention time standard injection updates only itself. Any other injection updates the
        /// standard chromatograms of the same channel in its injection list, each only if its model
        /// is invalid.
        /// </summary>
        private static void UpdateRetentionTimeStandardChromatograms(ChromatogramModel model)
        {
            if (model.Chromatogram != null && model.ProcessingMethod != null)
            {
                if (model.Chromatogram.Injection.IsRetentionTimeStandard)
                {
                    if (!model.IsValid)
                    {
                        model.Chromatogram.UpdateThisModelOnly();
                    }
                }
                else
                {
                    var connectedChromatogramModels = GetRetentionTimeStandardChromatogramModels(model);
                    using (new RawFileOperationScope())
                    {
                        foreach (ChromatogramModel validatedModel in connectedChromatogramModels)
                        {
                            if (!validatedModel.IsValid)
                            {
                                validatedModel.Chromatogram.UpdateThisModelOnly();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the injection list in order and collects the models for the current channel,
        /// stopping right after the given model. If the model is never met, all models of that
        /// channel are returned. Injections without a chromatogram for the channel are skipped.
        /// </summary>
        private static IEnumerable<ChromatogramModel> GetChromatogramModelsBeforeAndIncluding(ChromatogramModel model)
        {
            var injections = model.Chromatogram.Injection.ContainingList.OfType<IInjection>().ToList();
            var chromatogramModels = new List<ChromatogramModel>(injections.Count);

            var currentChannel = model.Channel;
            foreach (var injection in injections)
            {
                var chromatogram = injection.TryGetChromatogram(currentChannel);
                if (chromatogram != null)
                {
                    // Assumes every chromatogram from `TryGetChromatogram` is a concrete
                    // `Chromatogram`, since the model is taken from that type.
                    ChromatogramModel chromatogramModel = ((Chromatogram) chromatogram).Model;
                    chromatogramModels.Add(chromatogramModel);
                    if (chromatogramModel == model)
                    {
                        return chromatogramModels;
                    }
                }
            }

            return chromatogramModels;
        }

        /// <summary>
        /// Collects the models of every retention time standard injection in the list that has a
        /// chromatogram for the same channel. The result may include the given model if it is
        /// itself a standard.
        /// </summary>
        private static IEnumerable<ChromatogramModel> GetRetentionTimeStandardChromatogramModels(ChromatogramModel model)
        {
            var injections = model.Chromatogram.Injection.ContainingList.OfType<IInjection>().ToList();
            var chromatogramModels = new List<ChromatogramModel>(injections.Count);

            var currentChannel = model.Channel;
            foreach (var injection in injections)
            {
                if (injection.IsRetentionTimeStandard)
                {
                    var chromatogram = injection.TryGetChromatogram(currentChannel);
                    if (chromatogram != null)
                    {
                        ChromatogramModel chromatogramModel = ((Chromatogram) chromatogram).Model;
                        chromatogramModels.Add(chromatogramModel);
                    }
                }
            }

            return chromatogramModels;
        }

        /// <summary>
        /// Frozen assignments are applied with true as the second argument. As in peak matching,
        /// peaks left without a valid assignment get `ComponentAssignment(false)`, and the stage is
        /// then marked valid.
        /// </summary>
        protected virtual void ApplyFrozenComponentAssignments(ChromatogramModel model)
        {
            model.FrozenComponentAssignments.AssignToPeaks(model.Peaks, true);
            foreach (Peak peak in model.Peaks)
            {
                if (!peak.HasValidComponentAssignment)
                {
                    peak.ComponentAssignment = new ComponentAssignment(false);
                }
            }

            model.ComponentAssignmentsAreValid = true;
        }

        /// <summary>
        /// Chooses the update path from the processing method's retention settings. Standards
        /// required: the standards are updated first, then this model. Previous retention required:
        /// all models up to this one are updated. Otherwise only this model is rebuilt.
        /// </summary>
        public void Rebuild(ChromatogramModel model)
        {
            bool isRetentionTimeStandardRequired = AreValidRetentionTimeStandardChromatogramsRequired(model);
            bool isPreviousRetentionTimeRequired = AreValidPreviousChromatogramsRequired(model);

            // A method that requires both retention time standards and previous retention is
            // rejected before any model is touched.
            if (isRetentionTimeStandardRequired)
            {
                if (isPreviousRetentionTimeRequired)
                {
                    throw new NotSupportedException(Resources.NotSupported_RetentionStandardAndPreviousRetentionMix);
                }
            }

            // For a retention time standard injection, `UpdateRetentionTimeStandardChromatograms`
            // has already updated the model itself, so `RebuildOnly` is called only for other
            // injections.
            if (isRetentionTimeStandardRequired)
            {
                UpdateRetentionTimeStandardChromatograms(model);

                // prevent re-entrant building
                if (!model.Chromatogram.Injection.IsRetentionTimeStandard)
                {
                    RebuildOnly(model);
                }
            }
            else
            {
                if (isPreviousRetentionTimeRequired)
                {
                    // This model is the last entry of the list walked there, so it is updated too
                    // if it is invalid.
                    UpdatePreviousChromatogramsUpTo(model);

                    // no rebuild needed: UpdatePreviousChromatogramsUpTo calls RebuildOnly while rebuilding.
                    return;
                }

                RebuildOnly(model);
            }
        }

        /// <summary>
        /// Returns the model's signal reader, adjusted to the target delay time, and keeps the
        /// model's peaks, baselines and validity flags in step with it. It returns null, and clears
        /// both validity flags, when the model has no reader.
        /// </summary>
        private ChromatogramSignalReader GetDelayTimeCorrectedChromatogramReader(ChromatogramModel model)
        {
            ChromatogramSignalReader reader = model.ChromatogramSignalReader;

            if (reader != null)
            {
                ApplyBlankRunCorrectionOffsets(model, reader);

                double targetDelayTime = GetTargetDelayTime(model);
                // For example, a stored delay time of 0.2 and a target of 0.5 give an offset of
                // -0.3. Peaks, baselines and manual reference times are then shifted by -0.3.
                var timeOffset = model.DelayTime - targetDelayTime;

                bool needsReinitializeOfComputedData = false;
                if (!Accuracy.IsEpsilonZero(timeOffset))
                {
                    reader = reader.WithDelayTime(targetDelayTime);
                    // The adjusted reader replaces the model's reader, so later calls compare
                    // against the new delay time.
                    model.ChromatogramSignalReader = reader;

                    // if the delay time has been changed, then the computation artifacts of all
                    // the models along the dependency chain are invalid.
                    // if the models are not upto date, they need to be updated with the new delay time.
                    // the peakedit and the results to be computed afterwards only see non updated models,
                    // because they do not have access to the updating mechanism for the dependency chain.
                    // This code makes sure that the peakedit and the results database will see results that
                    // are in sync with the current delay time. Otherwise the user would see results with peak positions
                    // that are not in sync with the peak position in the signal window.
                    if (!model.DelayTimeIsValid)
                    {
                        if (model.PeakListIsValid)
                        {
                            // the peak list needs updates.
                            if (!model.HasFrozenResults)
                            {
                                // Frozen results keep their stored peak positions. For those peaks
                                // only the recomputation and cache registration below take place.
                                model.Peaks.AddTimeOffsetToAllPeaks(timeOffset);
                                model.Baselines.AddTimeOffsetToAllBaselines(timeOffset);
                            }

                            needsReinitializeOfComputedData = true;
                            ChromatogramCacheManager.RegisterCacheWriteIfCacheableChromatogram(model);
                        }

                        // Manual reference times are shifted even when the peak list is not valid,
                        // because the next peak matching uses them.
                        model.ManualComponentAssignments.AddTimeOffsetToAllReferenceTimes(timeOffset);
                    }
                }

                // A changed blank run injection time also invalidates data computed from the old
                // signal, but only when a peak list exists to be recomputed.
                if (model.PeakListIsValid)
                {
                    if (model.BlankRunInjectionTime != reader.BlankRunInjectionTime)
                    {
                        needsReinitializeOfComputedData = true;
                        ChromatogramCacheManager.RegisterCacheWriteIfCacheableChromatogram(model);
                    }
                }

                // The target values are stored and marked valid before the optional realignment.
                // This happens also when no shift was needed.
                model.DelayTime = targetDelayTime;
                model.DelayTimeIsValid = true;
                model.BlankRunInjectionTime = reader.BlankRunInjectionTime;
                model.BlankRunInjectionTimeIsValid = true;

                if (needsReinitializeOfComputedData)
                {
                    ChromatogramSignalAligner.Align(reader, model);
                }
            }
            else
            {
                model.DelayTimeIsValid = false;
                model.BlankRunInjectionTimeIsValid = false;
            }

            return reader;
        }

        /// <summary>
        /// Prepares only the delay-time and blank-run corrected signal reader. No peak detection or
        /// results stage runs.
        /// </summary>
        public void RebuildSignalReader(ChromatogramModel model)
        {
            InitChromatogramModel(model);
            GetDelayTimeCorrectedChromatogramReader(model);
        }

        /// <summary>
        /// Runs the full stage pipeline for this model alone. `IsPeakDetectionInProgress` guards
        /// against re-entry and is reset in the finally block, even when a stage throws.
        /// </summary>
        public void RebuildOnly(ChromatogramModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (model.IsPeakDetectionInProgress)
            {
                throw new InvalidOperationException(Resources.ErrorReentrantPeakDetection);
            }

            model.IsPeakDetectionInProgress = true;

            try
            {
                DisableCacheForFutureAlgorithmVersion(model);

                InitChromatogramModel(model);

                // try to use cache
                if (TryLoadFromCache(model) && model.IsValid)
                {
                    UpdateDependencyHashes(model);
                    return;
                }

                using (new RawFileOperationScope())
                {
                    // ensure time reference knows about delay time of model
                    var reader = GetDelayTimeCorrectedChromatogramReader(model);
                    // A missing reader keeps an existing non-persistent error as the thrown
                    // exception. Otherwise it reports a persistent missing-signal error.
                    if (reader == null)
                    {
                        // signal is not there
                        if (model.Error != null && !(model.Error is PersistentException))
                        {
                            // don't change error situation
                            throw model.Error;
                        }

                        throw new PersistentException(Resources.ErrorMissingRawSignal);
                    }

                    if (reader.Count == 0)
                    {
                        // An empty signal that is finished cannot gain data, so the error is
                        // persistent. An unfinished one is reported as transient, because data
                        // points may still arrive.
                        if (reader.IsFinished)
                        {
                            throw new PersistentException(Resources.ErrorMissingDataPoints);
                        }

                        throw new TransientChromatogramException(Resources.ErrorMissingDataPoints);
                    }

                    // A new peak list makes earlier primary results and `CobraIntermediateResults`
                    // stale, so both are cleared before detection.
                    if (!model.PeakListIsValid)
                    {
                        // signal has changed -> invalidate peaks/baselines
                        model.PrimaryResultsAreValid = false;
                        model.CobraIntermediateResults = null;

                        try
                        {
                            DetectPeaks(model);
                            ChromatogramCacheManager.RegisterCacheWriteIfCacheableChromatogram(model);
                        }
                        catch (Exception e)
                        {
                            model.CobraIntermediateResults = null;
                            model.ClearPeaksAndBaselines();

                            // invoke virtual method
                            if (ShowPeakDetectionExceptions(model))
                            {
                                model.Error = e;
                            }

                            s_Log.WarnFormat(
                              CultureInfo.CurrentCulture,
                              "error during peak detection of {0}",
                              e.Message);

                            // After a failed detection the model keeps empty peaks and baselines
                            // and is marked as having a valid peak list. The following stages then
                            // run on the empty list.
                            model.PeakListIsValid = true;
                        }
                    }
                    else
                    {
                        s_Log.DebugFormat(CultureInfo.CurrentCulture, "PeakList is up to date");
                    }

                    // Alignment runs on every pass, whether or not peaks were detected just now.
                    ChromatogramSignalAligner.Align(reader, model);

                    if (!model.PrimaryResultsAreValid)
                    {
                        // Component assignments depend on the primary results, so they are
                        // invalidated before those are recomputed. This forces the matching stage
                        // below to run too.
                        model.InvalidateComponentAssignments();
                        ComputePrimaryResults(model);
                        ChromatogramCacheManager.RegisterCacheWriteIfCacheableChromatogram(model);
                    }
                    else
                    {
                        s_Log.DebugFormat(CultureInfo.CurrentCulture, "Primary Results are up to date");
                    }

                    if (!model.ComponentAssignmentsAreValid)
                    {
                        // Frozen results reapply their stored assignments instead of matching
                        // components anew.
                        if (model.HasFrozenResults)
                        {
                            ApplyFrozenComponentAssignments(model);
                        }
                        else
                        {
                            ComputePeakMatching(model);
                        }

                        ChromatogramCacheManager.RegisterCacheWriteIfCacheableChromatogram(model);
                    }
                    else
                    {
                        s_Log.DebugFormat(CultureInfo.CurrentCulture, "Peak Matching is up to date");
                    }

                    ComputeAreaAndHeightCorrections(model);

                    UpdateDependencyHashes(model);
                }
            }
            finally
            {
                model.IsPeakDetectionInProgress = false;
            }
        }

        /// <summary>
        /// Disables caching when the processing method asks for a newer version of the detection
        /// algorithm than the latest known one. The `|=` only ever sets the flag and never clears
        /// one set earlier.
        /// </summary>
        private static void DisableCacheForFutureAlgorithmVersion(ChromatogramModel model)
        {
            var cacheableChromatogram = model.Chromatogram as ICacheableChromatogram;
            if (cacheableChromatogram != null
                && !cacheableChromatogram.IsCachingDisabled && model.ProcessingMethod != null)
            {
                var detectionAlgorithm = DetectionParametersLocation.GetLocation(model).Algorithm;
                bool cachingDisabled =
                  model.ProcessingMethod.AlgorithmVersions[detectionAlgorithm] >
                  KnownAlgorithmVersions.GetLatest(detectionAlgorithm);
                
                cacheableChromatogram.IsCachingDisabled |= cachingDisabled;
            }
        }

        /// <summary>
        /// Same guard and preparation as `RebuildOnly`, but without signal access or detection. It
        /// returns true only when the cache gives a fully valid model.
        /// </summary>
        internal bool BuildFromCacheOnly(ChromatogramModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            using (new InitializationScope(model.Chromatogram))
            {
                if (model.IsPeakDetectionInProgress)
                {
                    throw new InvalidOperationException(Resources.ErrorReentrantPeakDetection);
                }

                model.IsPeakDetectionInProgress = true;

                try
                {
                    DisableCacheForFutureAlgorithmVersion(model);

                    InitChromatogramModel(model);

                    if (TryLoadFromCache(model) && model.IsValid)
                    {
                        UpdateDependencyHashes(model);
                        return true;
                    }
                }
                finally
                {
                    model.IsPeakDetectionInProgress = false;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true when cached data was copied into the model, even if some stages were
        /// invalidated afterwards. Callers check `model.IsValid` separately. Each outcome is
        /// counted in the sequence's cache statistics.
        /// </summary>
        private bool TryLoadFromCache(ChromatogramModel model)
        {
            var cacheableChromatogram = model.Chromatogram as ICacheableChromatogram;
            if (cacheableChromatogram == null)
            {
                return false;
            }

            if (cacheableChromatogram.IsCachingDisabled)
            {
                return false;
            }

            var cacheStats = ChromatogramCacheManager.GetStatistics(cacheableChromatogram.AssociatedSequence);
            cacheStats.NumberOfTries++;

            using (var cachedData = ChromatogramCacheManager.GetCachedData(cacheableChromatogram))
            {
                if (cachedData == null)
                {
                    cacheStats.NumberOfMissingCacheData++;
                    return false;
                }

                try
                {
                    DependencyHash cachedPeakListVersion = cachedData.PeakListHash;

                    // The current hashes are computed with the version stored in the cache, so
                    // both sides of the comparison use the same hash algorithm.
                    var peakListHashSet =
                      cacheableChromatogram.ComputeDependencyHashes(cachedPeakListVersion.Version);

                    // An outdated or uncomputable peak list rejects the whole cache entry. Its
                    // `CobraCacheData` is still taken over when the model has none yet.
                    if (peakListHashSet == null || peakListHashSet.PeakListHash != cachedPeakListVersion)
                    {
                        if (model.CobraCacheData == null)
                        {
                            model.CobraCacheData = cachedData.CobraCacheData;
                        }

                        cacheStats.NumberOfOutdatedPeakLists++;
                        return false;
                    }

                    // check completed: cache can be used
                    cachedData.CopyTo(model);
                    model.CobraIntermediateResults = null;
                    model.IsValid = true;

                    // We could check here wether the cached model is valid
                    // for all aspects of the peak detection configuration.
                    // Since no interaction is intended with this builder class, we assume
                    // always a valid setup:
                    // Only minor parameters are expected to be changed:
                    // In that case, we expect that we only invalidate the peak list
                    // and maybe the peak matching.
                    // If major parameters like the detection algorithm is changed,
                    // the cached model will have a different version hash for it's peak list
                    // and then the cache won't be used at all.

                    DependencyHash primaryResultsHash = cachedData.PrimaryResultsHash;
                    if (primaryResultsHash != peakListHashSet.PrimaryResultsHash)
                    {
                        cacheStats.NumberOfOutdatedPrimaryResults++;
                        model.InvalidatePrimaryResults();
                    }

                    DependencyHash componentMatchHash = cachedData.ComponentMatchHash;
                    if (componentMatchHash != peakListHashSet.ComponentMatchHash)
                    {
                        cacheStats.NumberOfOutdatedComponentMatchResults++;
                        model.InvalidateComponentAssignments();
                    }

                    // The pending cache write is removed after loading, since the model now
                    // matches the cache. Stages recomputed later register a new write.
                    ChromatogramCacheManager.UnregisterCacheWrite(cacheableChromatogram);
                    if (model.IsValid)
                    {
                        cacheStats.NumberOfHits++;
                    }

                    // The loaded delay time and blank run time are checked against the current
                    // targets. A mismatch clears the flag, so the next reader preparation shifts
                    // or realigns the cached peaks.
                    model.DelayTimeIsValid = Accuracy.EpsilonEquals(GetTargetDelayTime(model), model.DelayTime);
                    model.BlankRunInjectionTimeIsValid = Equals(GetTargetBlankRunInjectionTime(model), model.BlankRunInjectionTime);

                    return true;
                }
                catch (Exception exception)
                {
                    s_Log.ErrorFormat("can't load chromatogram {0} from cache", model.Chromatogram);
                    s_Log.Error("detailed error", exception);
                    model.ClearComputedData();
                    return false;
                }
            }
        }

        /// <summary>
        /// After the local hash initialisation, all dependency hashes are recomputed at the maximum
        /// algorithm version when an injection binding with a processing method binding and a hash
        /// provider exists. Each current hash is stored and its matching "Next" hash is reset to
        /// empty.
        /// </summary>
        private static void UpdateDependencyHashes(ChromatogramModel model)
        {
            Chromatogram chromatogram = (Chromatogram) model.Chromatogram;
            if (chromatogram != null)
            {
                chromatogram.InitDependencyHashesKeepCacheRegistration();
                
                if (chromatogram.ChangeListeningContext.BindingToInjection is { ProcessingMethodBinding: {} bindingProcessingMethodBinding }
                    && bindingProcessingMethodBinding.DependencyHashProvider is { } dependencyHashProvider)
                {
                    DependencyHashSet tmp = dependencyHashProvider.ComputeAllDependencyHashes(chromatogram,
                                                                                              DependencyHashProvider.
                                                                                                MaximumHashAlgorithmVersion);
                    chromatogram.DelayTimeDependencyHash = tmp.DelayTimeHash;
                    chromatogram.NextDelayTimeDependencyHash = DependencyHash.Empty;
                    chromatogram.BlankRunSubtractionDependencyHash = tmp.BlankRunHash;
                    chromatogram.NextBlankRunSubtractionDependencyHash = DependencyHash.Empty;
                    chromatogram.PeakListDependencyHash = tmp.PeakListHash;
                    chromatogram.NextPeakListDependencyHash = DependencyHash.Empty;
                    chromatogram.ComponentMatchDependencyHash = tmp.ComponentMatchHash;
                    chromatogram.NextComponentMatchDependencyHash = DependencyHash.Empty;
                    chromatogram.PrimaryResultsDependencyHash = tmp.PrimaryResultsHash;
                    chromatogram.NextPrimaryResultsDependencyHash = DependencyHash.Empty;
                }
            }
        }

        /// <summary>
        /// Prepares the reader and marks the model valid without detecting peaks, for chromatograms
        /// that are not evaluated.
        /// </summary>
        public void RebuildNotEvaluated(ChromatogramModel model)
        {
            InitChromatogramModel(model);
            GetDelayTimeCorrectedChromatogramReader(model);
            model.IsValid = true;
        }

        /// <summary>
        /// When a derived builder returns false, detection failures are only logged and do not set
        /// `model.Error`.
        /// </summary>
        protected virtual bool ShowPeakDetectionExceptions(ChromatogramModel model)
        {
            return true;
        }

        /// <summary>
        /// Hook called before the cache lookup in `RebuildOnly` and `BuildFromCacheOnly`, and
        /// before reader preparation. The base version does nothing.
        /// </summary>
        protected virtual void InitChromatogramModel(ChromatogramModel model)
        {            
        }

        /// <summary>
        /// Reapplies the stored baseline offsets only for a manipulated model that is not frozen,
        /// has offsets, and whose stored blank run injection time differs from the reader's.
        /// </summary>
        private static void ApplyBlankRunCorrectionOffsets(ChromatogramModel model, ChromatogramSignalReader signalReader)
        {
            bool canRecalculateExistingChromatograms = !model.HasFrozenResults
                                                       && model.BaselineOffsets != null
                                                       && model.Manipulated;

            if (canRecalculateExistingChromatograms)
            {
                bool isBlankRunInjectionTimeValid = model.BlankRunInjectionTime != signalReader.BlankRunInjectionTime;
                if (isBlankRunInjectionTimeValid)
                {
                    // Recalculate areas and heights considering BlankRunSubtraction
                    model.BaselineOffsets.ApplyTo(model);
                }
            }
        }

        /// <summary>
        /// Frozen results keep their stored delay time. Otherwise the processing method gives it
        /// for the chromatogram's signal, and without a method or chromatogram it is 0.0.
        /// </summary>
        protected virtual double GetTargetDelayTime(ChromatogramModel model)
        {
            if (model.HasFrozenResults)
            {
                return model.DelayTime;
            }

            // for recalculations, consider later dated modifications
            var pm = model.ProcessingMethod;
            if (pm != null)
            {
                IChromatogram chromatogram = model.Chromatogram;
                if (chromatogram != null)
                {
                    return pm.GetDelayTime(chromatogram.Signal);
                }
            }

            return 0.0;
        }

        /// <summary>
        /// Frozen results keep their stored time. Otherwise it is the injection time of the blank
        /// run injection found for the processing method, or null when there is none.
        /// </summary>
        private static System.DateTimeOffset? GetTargetBlankRunInjectionTime(ChromatogramModel model)
        {
            if (model.HasFrozenResults)
            {
                return model.BlankRunInjectionTime;
            }

            // for recalculations, consider later dated modifications
            var pm = model.ProcessingMethod;
            if (pm != null)
            {
                var blankInjection = ChromatogramHelper.GetBlankRunInjection(model.Chromatogram, pm);
                if (blankInjection != null)
                {
                    return blankInjection.InjectTime.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates an instance of a <see cref="ChromatogramModelBuilder" />
        /// </summary>
        /// <param name="model">The <see cref="ChromatogramModel"/> to use the builder for.</param>
        /// <returns>The instance of <see cref="ChromatogramModelBuilder"/>.</returns>
        public static IChromatogramModelBuilder CreateInstance(ChromatogramModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // The checks run in a fixed order. A TIC channel with integration inhibited gets the
            // empty builder even when its results are frozen. A missing method or frozen results
            // then use the classic detector, before the placeholder and algorithm checks.
            var pm = model.ProcessingMethod;
            if (pm != null && pm.MsSettings.InhibitIntegrationForTic && IsTicChannel(model.Channel))
            {
                return new EmptyChromatogramModelBuilder();
            }

            if (pm == null || model.HasFrozenResults)
            {
                // no detection parameters are at hand -> use classic algorithm
                return new PeakDetectorClassic();
            }

            if (IsMsQuantitationPlaceholder(model.Channel))
            {
                // no builder needed; peak will be copied by quantitation
                return new EmptyChromatogramModelBuilder();
            }

            var detectionParameters = DetectionParametersLocation.GetLocation(model);
            // Any algorithm value without a case here raises a not-supported exception, rather
            // than falling back to a default detector.
            switch (detectionParameters.Algorithm)
            {
                case DetectionAlgorithmMode.Classic:

                    return new PeakDetectorClassic();

                case DetectionAlgorithmMode.Smart:

                    return
                      new PeakDetection.CurvatureBased.PeakDetector(
                        PeakDetection.CurvatureBased.Configuration.Instance);

                case DetectionAlgorithmMode.ICIS:
                    return new PeakDetection.BrimerelFisherCommonCore.PeakDetector(detectionParameters.GetIcisDetection(pm));

                case DetectionAlgorithmMode.Genesis:
                    return new PeakDetection.BrimerelFisherCommonCore.PeakDetector(detectionParameters.GetGenesisDetection(pm));

                default:
                    throw EnumHelper.NotSupportedEnumerationValueException(detectionParameters.Algorithm);
            }
        }

        /// <summary>
        /// All four conditions must hold: MS extraction parameters exist, the trace type is total
        /// ion, and the channel name equals "TIC" in an ordinal comparison that ignores case.
        /// </summary>
        public static bool IsTicChannel(IChannel channel)
        {
            return channel != null 
                   && channel.MSSignalExtractionParameters != null 
                   && channel.MSSignalExtractionParameters.TraceType == MSTraceType.TotalIon
                   && String.Equals(channel.ChannelName, "TIC", StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Checks wether the specified channel is a temporary channel created by suppression handling.
        /// Once the corresponding chromatograms are evaluated, their results are then copied to the
        /// original channel; the signals are not needed anymore.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns><b>true</b> if the specified channel is of type MS_Quantitation and is not copied from another channel</returns>
        private static bool IsMsQuantitationPlaceholder(IChannel channel)
        {
            // The name is compared ignoring case. A channel with that name counts as a placeholder
            // only when `ComponentCopiedId` has no value.
            if (channel != null)
            {
                if (String.Equals(channel.ChannelName, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase))
                {
                    return !channel.ComponentCopiedId.HasValue;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Returns false and records an error for two cases: a fixed calibration injection without
        /// frozen results, or frozen results whose peak list or primary results are not valid. In
        /// both cases the model is marked valid together with the error.
        /// </summary>
        public virtual bool ValidateModel(ChromatogramModel model)
        {
            if (model.IsUsedAsFixedCalibrationInjection && !model.HasFrozenResults)
            {
                // error condition - no calibration possible without peaks
                // make error persistent
                model.Error = new InvalidOperationException(Resources.ErrorFixedCalibrationInjectionsMustHaveFrozenResults);
                model.IsValid = true;
                return false;
            }

            if (model.HasFrozenResults)
            {
                if (!model.PeakListIsValid || !model.PrimaryResultsAreValid)
                {
                    model.Error = new InvalidOperationException(Resources.ErrorIncompleteFrozenChromatogram);
                    model.IsValid = true;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Evaluation depends only on whether the model reports itself as integratable.
        /// </summary>
        public virtual bool IsEvaluated(ChromatogramModel model)
        {
            return model.IsIntegratable();
        }
    }
}
