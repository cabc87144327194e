/*
 * Runs curvature-based peak detection on a chromatogram model and returns a PeakDetectionResult.
 * CreateResult sets up each run: it picks a noise range (the user's range, or an automatic one
 * cached on the model), estimates noise on the raw signal and on the curvature, and builds the
 * thresholds as the curvature noise times configured factors. DetectPeaks then runs a fixed
 * sequence: void-volume treatment, low-curvature baselines that become forced baseline points,
 * curvature peak search, grouping, filtering and tangential skimming. After each change,
 * UpdatePeakDetection recomputes apexes, forces component peak types, alternates skimming with
 * merging of adjacent groups, and recomputes areas and heights. One TangentialBaselineEstimator
 * belongs to the detector; each result receives it, and DetectPeaks overwrites its LiftOff and
 * TouchDown on every run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6;
using Mivotor.Chromeleon.RawData;
using log4net;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    /// <summary>
    /// Plugs into ChromatogramModelBuilder by overriding DetectPeaks, ComputeInflectionPoints and
    /// ShowPeakDetectionExceptions. The public DetectPeaks overload can also be called directly
    /// with stored intermediate results.
    /// </summary>
    internal class PeakDetector : ChromatogramModelBuilder
    {
        public static readonly ILog Log = LogManager.GetLogger(typeof(PeakDetector));

        /// <summary>
        /// Tolerance in CanBeConnected: a valley whose vertical distance to the line joining the
        /// two groups is exactly zero still counts as connectable.
        /// </summary>
        const double Epsilon = 1e-12;
        /// <summary>
        /// A search rank at or below this value means automatic: the search range is then derived
        /// from the signal's duration instead of the rank.
        /// </summary>
        const double EpsilonSearchRank = 1e-12;
        /// <summary>
        /// With an automatic rank the search range is min(30, 30 * duration / 10). A duration of 5
        /// gives 15, while a duration of 20 is capped at 30.
        /// </summary>
        const double MaximumSearchRange = 30.0;
        const double MaximumDataPointRange = 10.0;
        /// <summary>
        /// The search range is divided by 100 before it reaches EstimateNoiseLevel, so a range of
        /// 15 is passed as 0.15.
        /// </summary>
        const double PercentFactor = 100.0;

        public Configuration Configuration { get; private set; }

        /// <summary>
        /// ExpandableObjectConverter lets a property grid expand the estimator and show its
        /// settings.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TangentialBaselineEstimator TangentialBaselineEstimator
        {
            get
            {
                return m_TangentialBaselineEstimator;
            }
        }
        /// <summary>
        /// Created once per detector and handed to every result by CreateResult. LiftOff and
        /// TouchDown are overwritten at the start of each DetectPeaks call.
        /// </summary>
        readonly TangentialBaselineEstimator m_TangentialBaselineEstimator
            = new TangentialBaselineEstimator();

        public PeakDetector(Configuration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            Configuration = configuration;
        }

        /// <summary>
        /// Estimates the noise level in a given range.
        /// </summary>
        static NoiseEstimation EstimateNoise(PeakDetectionResult result, IDataPointList points)
        {
            // With the out-of-range fix, both times are first clamped into the signal. The range
            // must then have distinct times and span at least three points (end - start >= 2).
            // Without the fix, any startIndex < endIndex is accepted: indices 4 and 5 pass there
            // but fail the fixed path. A rejected range yields a default NoiseEstimation.
            if (result.AlgorithmVersion.Contains(CobraFix.CM7_12957_OutOfRangeBaselineNoiseRange))
            {
                if (points.Count > 1)
                {
                    var startTime = DataPointListUtilities.ClampToPointList(points, result.NoiseDeterminationRangeStartTime);
                    var endTime = DataPointListUtilities.ClampToPointList(points, result.NoiseDeterminationRangeEndTime);
                    if (!startTime.EpsilonEquals(endTime))
                    {
                        var start = points.IndexAtOrAfter(startTime);
                        var end = points.IndexAtOrBefore(endTime);
                        if (end - start >= 2)
                        {
                            return NoiseEstimation.FromIndexRange(points, start, end);
                        }
                    }
                }
            }
            else
            {
                var startIndex = points.IndexAtOrAfter(result.NoiseDeterminationRangeStartTime);
                var endIndex = points.IndexAtOrBefore(result.NoiseDeterminationRangeEndTime);
                if (startIndex < endIndex)
                    return NoiseEstimation.FromIndexRange(points, startIndex, endIndex);
            }
            return new NoiseEstimation();
        }

        static void SetNoiseDeterminationRange(PeakDetectionResult result, IDataPointList noiseSignal, double startTime, double endTime)
        {
            // Reset first, so a rejected range leaves a zero-length range rather than the values
            // of an earlier run.
            result.NoiseDeterminationRangeStartTime = 0.0;
            result.NoiseDeterminationRangeEndTime = 0.0;
            if (noiseSignal.Count > 1)
            {
                // Taking the min and max keeps the range ordered even when the caller passes the
                // times in reverse.
                var clampedStart = noiseSignal.ClampToPointList(Math.Min(startTime, endTime));
                var clampedEnd = noiseSignal.ClampToPointList(Math.Max(startTime, endTime));
                var startIndex = noiseSignal.IndexAtOrAfter(clampedStart);
                var endIndex = noiseSignal.IndexAtOrBefore(clampedEnd);
                // The range is kept only when the indices are more than 2 apart, which means at
                // least four points. Start 10 with end 12 is rejected, and end 13 is accepted.
                // This is stricter than the >= 2 check in EstimateNoise.
                if ((startIndex >= 0)
                    && (endIndex < noiseSignal.Count)
                    && ((endIndex - startIndex) > 2))
                {
                    result.NoiseDeterminationRangeStartTime = clampedStart;
                    result.NoiseDeterminationRangeEndTime = clampedEnd;
                }
            }
        }

        static void SetNoiseDeterminationRange(PeakDetectionResult result, IDataPointList noiseSignal, double searchRank)
        {
            // A user-defined baseline noise range takes precedence. Only when it is absent is the
            // automatic range computed or taken from the model's cache.
            var range = result.DetectionParameterSignals.BaselineNoiseRange;
            if (range == null)
            {
                var cacheData = result.ChromatogramModel.CobraCacheData;
                var signalReader = result.ChromatogramModel.SignalReader;
                if (cacheData == null)
                {
                    cacheData = new CobraCacheData();
                    result.ChromatogramModel.CobraCacheData = cacheData;
                }
                // The automatic range is recomputed only if the cache entry does not match the
                // algorithm version, effective filter width, search rank and signal reader.
                if (!cacheData.IsAutoBaselineNoiseRangeValid(
                    result.AlgorithmVersion.Version, 
                    result.EffectiveSmoothingFilterWidth,
                    searchRank, 
                    signalReader))
                {
                    double searchRange = searchRank;
                    // Reads the first and last raw points to get the duration, so the raw signal
                    // must contain at least one point here.
                    if (searchRank <= EpsilonSearchRank)
                    {
                        var signal = result.RawSignal;
                        var dataPointRange = signal[signal.Count - 1].X - signal[0].X;
                        searchRange = Math.Min(MaximumSearchRange, MaximumSearchRange * dataPointRange / MaximumDataPointRange);
                    }
                    // The noise level comes first, and AutoBaselineDetection uses it to locate the
                    // quiet region. The region's start and end times are cached together with the
                    // noise level.
                    var noiseLevel = AutoBaselineDetection.EstimateNoiseLevel(noiseSignal, result.EffectiveSmoothingFilterWidth, searchRange / PercentFactor);
                    var autoBaseline = new AutoBaselineDetection(noiseSignal, noiseLevel);
                    cacheData.SetAutoBaselineNoiseRange(
                        result.AlgorithmVersion.Version, 
                        result.EffectiveSmoothingFilterWidth,
                        searchRank, 
                        signalReader, 
                        autoBaseline.StartTime, 
                        autoBaseline.EndTime,
                        noiseLevel);
                }
                // Read back from the cache whether it was just filled or reused. Missing start or
                // end times fall back to 0.0 and are then validated by the time-based overload.
                result.NoiseLevelUsedForSearch = cacheData.NoiseLevelUsedForSearch;
                SetNoiseDeterminationRange(
                    result,
                    noiseSignal,
                    cacheData.AutoBaselineNoiseRangeStart ?? 0.0, 
                    cacheData.AutoBaselineNoiseRangeEnd ?? 0.0);
            }
            else
            {
                SetNoiseDeterminationRange(result, noiseSignal, range.Item1, range.Item2);
            }
        }

        /// <summary>
        /// Generate an empty result from the parameters.
        /// </summary>
        PeakDetectionResult CreateResult(
                ChromatogramModel model,
                IList<ISmartDetectionSetting> detectionSettings,
                PeakDetectionIntermediateResults intermediateResults,
                bool dynamic = false)
        {
            // A fresh run computes noise and derivatives from scratch, while stored intermediate
            // results skip that work. Both paths then build the same threshold signals from
            // BaselineCurvatureNoiseEstimation.
            PeakDetectionResult result;
            if (intermediateResults == null)
            {
                result = new PeakDetectionResult(model, detectionSettings);
                // Order matters here. Derivative parameters are needed to build the source signal,
                // the noise range must be set before EstimateNoise reads it, and the signal noise
                // must be added before CreateDerivatives reads NoiseLevel.
                result.ComputeDerivativeParameters(Configuration);
                var sourceSignal = result.DerivativeParameters.CreateSourceSignal(result.RawSignal, dynamic);
                SetNoiseDeterminationRange(result, sourceSignal, Configuration.AutoNoiseSearchRank);
                var noiseEstimation = EstimateNoise(result, result.RawSignal);
                // Keyed at negative infinity so the estimated noise applies from the earliest time
                // onward.
                result.DetectionParameterSignals.SignalNoise.Add(
                    double.NegativeInfinity,
                    noiseEstimation.Range);
                result.Derivatives = result.DerivativeParameters.CreateDerivatives(
                    result.AlgorithmVersion,
                    result.RawSignal,
                    sourceSignal,
                    dynamic,
                    result.DetectionParameterSignals.NoiseLevel);
                // The curvature noise is measured over the same time range as the signal noise,
                // but on the curvature signal.
                result.BaselineCurvatureNoiseEstimation = EstimateNoise(result, result.Derivatives.Curvature);
            }
            else
            {
                result = new PeakDetectionResult(
                    model,
                    detectionSettings,
                    intermediateResults);
            }
            // The curvature noise becomes a constant signal, and both thresholds scale it by
            // configured factors. A noise range of 0.002 with a factor of 5 gives a threshold of
            // 0.01 at every time.
            result.DetectionParameterSignals.CurvatureNoise = new StepSignal<double>(result.BaselineCurvatureNoiseEstimation.Range);
            result.DetectionParameterSignals.BaselineThreshold = new ScaledSignal(Configuration.BaselineDetectionNoiseFactor, result.DetectionParameterSignals.CurvatureNoise);
            result.DetectionParameterSignals.PeakDetectionThreshold = new ScaledSignal(Configuration.PeakDetectionNoiseFactor, result.DetectionParameterSignals.CurvatureNoise);
            // Forced baseline points are taken from the settings here. BuildLowCurvatureBaseline
            // adds more later, and CanBeConnected refuses to bridge any of them.
            result.InitializeForcedBaselinePoints(detectionSettings);
            result.TangentialBaselineEstimator = m_TangentialBaselineEstimator;
            return result;
        }

        /// <summary>
        /// Groups are connectable only if they share a baseline type and the gap between them is
        /// short enough. The gap runs from the end of the first group's last main peak to the start
        /// of the second group's first main peak. It may be at most the wider of those two peaks
        /// times MinimumRelativePeakDelimiterDistance: widths 0.2 and 0.3 with a factor of 0.5
        /// allow a gap of 0.15. No forced baseline point may fall inside the gap, ends included.
        /// Finally, the valley must not fall more than Epsilon beyond the line from the first
        /// group's start to the second group's end.
        /// </summary>
        bool CanBeConnected(PeakDetectionResult pdResult, PeakGroup firstGroup, PeakGroup secondGroup, out DataPoint valley)
        {
            var result = false;
            // Callers read valley only when true is returned. It stays a default point when an
            // early check fails.
            valley = new DataPoint();
            if (firstGroup.BaselineType == secondGroup.BaselineType)
            {
                // Verify that the gap between two peak groups is small enough to consider 
                // connecting them:
                var firstPeak = firstGroup.LastMainPeak;
                var secondPeak = secondGroup.FirstMainPeak;
                var gapStartTime = firstPeak.EndPoint.X;
                var gapEndTime = secondPeak.StartPoint.X;
                var firstPeakWidth = gapStartTime - firstPeak.StartPoint.X;
                var secondPeakWidth = secondPeak.EndPoint.X - gapEndTime;
                var gapDuration = gapEndTime - gapStartTime;
                if (gapDuration.LessOrEqual(
                    (Math.Max(secondPeakWidth, firstPeakWidth)
                    * Configuration.MinimumRelativePeakDelimiterDistance)))
                {
                    if (!pdResult.ForcedBaselinePoints.Any(
                        time => gapStartTime.LessOrEqual(time) && time.LessOrEqual(gapEndTime)))
                    {
                        valley = GetValleyInTimeRange(pdResult, gapStartTime, gapEndTime);
                        // The wider valley search applies only when the groups could actually be
                        // merged: not valley-to-valley at the valley, both merge flags set, and
                        // the fix present.
                        if (!pdResult.DetectionParameterSignals.ValleyToValley.At(valley.X)
                            && firstGroup.CanBeMergedWithNextGroup
                            && secondGroup.CanBeMergedWithPreviousGroup
                            && pdResult.AlgorithmVersion.Contains(CobraFix.CM7_13256_SearchMinimumForPeakGroups))
                        {
                            valley = GetValleyForPeakGroups(pdResult, valley, firstGroup, secondGroup);
                        }
                        var line = new DataPointLine(firstGroup.StartPoint, secondGroup.EndPoint);
                        var height = line.VerticalDistance(valley);
                        result = (height > -Epsilon);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the minimum of the detection signal between the two times. If no minimum is found
        /// in that range, the point nearest startTime is used instead.
        /// </summary>
        static DataPoint GetValleyInTimeRange(PeakDetectionResult result, double startTime, double endTime)
        {
            var signal = result.Derivatives.Signal;
            int index;
            if (!signal.TryGetIndexOfMinimum(startTime, endTime, out index))
            {
                index = signal.IndexOfNearestPointAlongX(startTime);
            }
            return signal[index];
        }

        /// <summary>
        /// Widens the search only when the initial valley lies below both neighbouring apexes. Each
        /// bound moves from the valley toward its apex by BetweenPeaksMaximumRelativeSearchRange.
        /// With a factor of 0.5, apexes at 2.0 and 4.0 and a valley at 3.0, the search spans 2.5 to
        /// 3.5.
        /// </summary>
        DataPoint GetValleyForPeakGroups(PeakDetectionResult pdResult, DataPoint initial, PeakGroup firstGroup, PeakGroup secondGroup)
        {
            var firstPeak = firstGroup.LastMainPeak;
            var secondPeak = secondGroup.FirstMainPeak;
            if (initial.Y < firstPeak.ApexPoint.Y)
            {
                if (initial.Y < secondPeak.ApexPoint.Y)
                {
                    var commonFactor = Configuration.BetweenPeaksMaximumRelativeSearchRange;
                    var startTime = firstPeak.ApexPoint.X * commonFactor
                        + initial.X * (1 - commonFactor);
                    var endTime = secondPeak.ApexPoint.X * commonFactor
                        + initial.X * (1 - commonFactor);
                    // Riders clip the range so the new valley stays outside them: the start may
                    // not precede the end of any rider on the first peak, and the end may not
                    // follow the start of any rider on the second peak.
                    foreach (var rider in PeakListHelper.GetRiders(firstGroup, firstPeak))
                    {
                        startTime = Math.Max(startTime, rider.EndPoint.X);
                    }
                    foreach (var rider in PeakListHelper.GetRiders(secondGroup, secondPeak))
                    {
                        endTime = Math.Min(endTime, rider.StartPoint.X);
                    }
                    return GetValleyInTimeRange(pdResult, startTime, endTime);
                }
            }

            return initial;
        }

        /// <summary>
        /// Close the gaps between peak groups if possible.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if a gap has been closed, 
        /// <see langword="false"/> otherwise.
        /// </returns>
        bool CloseGapsBetweenPeakGroups(PeakDetectionResult result)
        {
            // Works on a snapshot so that merging inside the loop does not disturb the iteration.
            // Comparing counts afterwards tells whether any merge happened.
            var groups = new List<PeakGroup>(result.Groups);
            for (var i = 1; i < groups.Count; ++i)
            {
                var firstGroup = groups[i - 1];
                var secondGroup = groups[i];
                DataPoint valley;
                if (CanBeConnected(result, firstGroup, secondGroup, out valley))
                {
                    // Both groups are moved to meet at the valley even when they are not merged,
                    // for example when valley-to-valley applies or a merge flag is cleared. Such a
                    // boundary move alone makes the method return false.
                    firstGroup.EndPoint = valley;
                    secondGroup.StartPoint = valley;
                    if (!result.DetectionParameterSignals.ValleyToValley.At(valley.X)
                        && firstGroup.CanBeMergedWithNextGroup
                        && secondGroup.CanBeMergedWithPreviousGroup)
                    {
                        result.Groups.Merge(firstGroup, secondGroup);
                    }
                }
            }

            // Only merges count as progress. This keeps UpdatePeakDetection's loop from repeating
            // on boundary moves alone.
            return result.Groups.Count < groups.Count;
        }

        /// <summary>
        /// Force the start of the peak group of the given peak to be a baseline node.
        /// </summary>
        static void ForceStartIsBaselineNode(PeakDetectionResult result, Peak peak)
        {
            // Make sure the base line stops at the start of the peak.
            var group = result.Groups[peak];
            // After the split, the flag below tells CloseGapsBetweenPeakGroups not to merge the
            // boundary back.
            result.Groups.Split(group, peak.StartPoint.X);

            // Make sure the gap between the base line and the preceding one is not closed.
            group.CanBeMergedWithPreviousGroup = false;
        }

        /// <summary>
        /// Force the end of the peak group of the given peak to be a baseline node.
        /// </summary>
        static void ForceEndIsBaselineNode(PeakDetectionResult result, Peak peak)
        {
            // Make sure the base line stops at the end of the peak.
            var group = result.Groups[peak];
            // Mirrors ForceStartIsBaselineNode at the peak's end, using the next-group merge flag.
            result.Groups.Split(group, peak.EndPoint.X);

            // Make sure the gap between the base line and the following one is not closed.
            group.CanBeMergedWithNextGroup = false;
        }

        /// <summary>
        /// Force the start of the peak group of the given peak to be baseline free.
        /// </summary>
        void ForceStartIsBaselineFree(PeakDetectionResult result, Peak peak)
        {
            // Try to join the current group with the preceding one (if any).
            var group = result.Groups[peak];
            // Merges whenever CanBeConnected succeeds, without checking the merge flags or
            // valley-to-valley. The boundaries move to the valley only when the fix is present.
            var previous = result.Groups.GetPrevious(group);
            DataPoint valley;
            if (previous != null
                && CanBeConnected(result, previous, group, out valley))
            {
                if (result.AlgorithmVersion.Contains(CobraFix.CM7_13256_SearchMinimumForPeakGroups))
                {
                    previous.EndPoint = valley;
                    group.StartPoint = valley;
                }
                result.Groups.Merge(previous, group);
            }
        }

        /// <summary>
        /// Force the end of the peak group of the given peak to be baseline free.
        /// </summary>
        void ForceEndIsBaselineFree(PeakDetectionResult result, Peak peak)
        {
            // Try to join the current group with the successing one (if any).
            var group = result.Groups[peak];
            // Mirrors ForceStartIsBaselineFree with the following group.
            var next = result.Groups.GetNext(group);
            DataPoint valley;
            if (next != null
                && CanBeConnected(result, group, next, out valley))
            {
                if (result.AlgorithmVersion.Contains(CobraFix.CM7_13256_SearchMinimumForPeakGroups))
                {
                    group.EndPoint = valley;
                    next.StartPoint = valley;
                }
                result.Groups.Merge(group, next);
            }
        }

        /// <summary>
        /// Force the peak types based on the peak matching to the available components.
        /// </summary>
        void ForceMainPeakTypes(PeakDetectionResult result)
        {
            // Component assignments are invalidated first. They are recomputed by
            // ComputePeakMatching only when the processing method forces peak types, and only
            // non-rider peaks with an assigned component are constrained.
            result.ChromatogramModel.InvalidateComponentAssignments();
            if (result.ProcessingMethodForcesPeakTypes)
            {
                ComputePeakMatching(result.ChromatogramModel);
                foreach (Peak peak in result.Peaks)
                {
                    if (!peak.IsRider)
                    {
                        var assignment = peak.ComponentAssignment;
                        var component = assignment.AssignedComponent;
                        if (component != null)
                        {
                            var peakType = component.ComponentType;
                            switch (peakType)
                            {
                                case ComponentType.Main: // constraint is relativeBaselineFreeToBaselineFree
                                case ComponentType.Auto: // constraint is relativeSystemToSystem
                                    // There is no constraint for all the other peak types
                                    break;
                                // Node rules run before free rules, so the split is already in
                                // place when the merge with the neighbour is tried.
                                case ComponentType.BaselineMain:
                                    ForceStartIsBaselineNode(result, peak);
                                    ForceEndIsBaselineFree(result, peak);
                                    break;
                                case ComponentType.BaselineMainBaseline:
                                    ForceStartIsBaselineNode(result, peak);
                                    ForceEndIsBaselineNode(result, peak);
                                    break;
                                // RightBaselineNode and MainBaseline take the same actions.
                                case ComponentType.RightBaselineNode:
                                    ForceStartIsBaselineFree(result, peak);
                                    ForceEndIsBaselineNode(result, peak);
                                    break;
                                case ComponentType.MainBaseline:
                                    ForceStartIsBaselineFree(result, peak);
                                    ForceEndIsBaselineNode(result, peak);
                                    break;
                                // Any component type not listed throws, so a new enumeration value
                                // needs a case here.
                                default:
                                    throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(peakType);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A second update runs only if the first reports gaps in peaks. Orphaned riders are
        /// removed between the two updates, and the second update's result is ignored.
        /// </summary>
        void UpdatePeakDetectionAndDeleteOrphanedRiderPeaks(PeakDetectionResult result)
        {
            if (UpdatePeakDetection(result))
            {
                PeakFilter.RemoveOrphanedRiderPeaks(result);
                UpdatePeakDetection(result);
            }
        }

        /// <summary>
        /// Apexes are computed before forced types, because peak matching runs on the current
        /// peaks. Skimming and gap closing repeat while the previous pass merged at least one
        /// group. Areas and heights are computed only on the final grouping, and the return value
        /// is ComputePeakAreas' gaps flag.
        /// </summary>
        bool UpdatePeakDetection(PeakDetectionResult result)
        {
            ComputeApexPoints(result.ChromatogramModel);
            ForceMainPeakTypes(result);
            do
            {
                m_TangentialBaselineEstimator.SkimGroups(result);
            } while (CloseGapsBetweenPeakGroups(result));
            var hasGapsInPeaks = ComputePeakAreas(result.ChromatogramModel);
            ComputePeakHeights(result.ChromatogramModel);
            return hasGapsInPeaks;
        }

        [System.Diagnostics.Conditional("DEBUG")]
        static void DebugAssertPeaksDoNotSpanFixedBaselinePoints(PeakDetectionResult result)
        {
            foreach (var splitTime in result.ForcedBaselinePoints)
            {
                foreach (var peak in result.Peaks)
                {
                    var p = (Peak)peak;
                }
            }
        }

        /// <summary>
        /// Each low-curvature baseline contributes both of its end times as forced baseline points.
        /// Peak grouping and connection therefore treat those times as fixed baseline nodes.
        /// </summary>
        void BuildLowCurvatureBaseline(PeakDetectionResult result)
        {
            var detector = new LowCurvatureBaselineDetector();
            detector.TangentialEstimator = m_TangentialBaselineEstimator;
            var baselines = detector.Detect(result);
            foreach (var baseline in baselines.Baselines)
            {
                result.ForcedBaselinePoints.Add(baseline[0].X);
                result.ForcedBaselinePoints.Add(baseline[1].X);
            }
            result.LowCurvatureBaselines = baselines;
        }

        /// <summary>
        /// Both model and settings must be non-null. PrimaryResultsAreValid is true while the steps
        /// run and is set back to false at the end, together with invalidated component
        /// assignments.
        /// </summary>
        public PeakDetectionResult DetectPeaks(
            ChromatogramModel model,
            IList<ISmartDetectionSetting> detectionSettings,
            PeakDetectionIntermediateResults intermediateResults)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (detectionSettings == null)
            {
                throw new ArgumentNullException("detectionSettings");
            }
            var result = CreateResult(model, detectionSettings, intermediateResults);
            Log.DebugFormat("Curvature Based Detection for {0}", model.Chromatogram);
            model.PeakListIsValid = true;
            model.PrimaryResultsAreValid = true;
            // Copied onto the shared estimator before any skimming, so every SkimGroups call in
            // this run uses this result's sensitivity factors.
            m_TangentialBaselineEstimator.LiftOff = result.DetectionParameterSignals.FrontingSensitivityFactor;
            m_TangentialBaselineEstimator.TouchDown = result.DetectionParameterSignals.TailingSensitivityFactor;

            VoidVolumeTreatment.TreatVoidVolume(result);

            BuildLowCurvatureBaseline(result);

            // Peaks are grouped and shoulders removed before the first skim. Peaks are then pruned
            // with a data-point limit of 3 before the first full update. Riders are identified
            // only after the groups have baselines.
            var peaks = PeakByCurvatureEstimator.Detect(result);
            PeakGroupBuilder.GroupPeaks(result, peaks);
            PeakFilter.RemoveShoulders(result);
            m_TangentialBaselineEstimator.SkimGroups(result);
            PeakFilter.RemovePeaksWithoutEnoughDataPoints(result, 3);
            UpdatePeakDetection(result);
            RiderIdentification.IdentifyRider(result, TangentialBaselineEstimator);
            UpdatePeakDetectionAndDeleteOrphanedRiderPeaks(result);

            // Absolute filters repeat until a pass removes nothing, with an update after each
            // pass. Relative filters run once.
            while (PeakFilter.ApplyAbsoluteFilters(result))
            {
                UpdatePeakDetectionAndDeleteOrphanedRiderPeaks(result);
            }
            if (PeakFilter.ApplyRelativeFilters(result))
            {
                UpdatePeakDetectionAndDeleteOrphanedRiderPeaks(result);
            }
            PeakFilter.RemoveDontLabelNegativePeaks(result);
            // Detection is aligned to the raw data points only when the fix for detecting on the
            // original signal is absent.
            if (!result.AlgorithmVersion.Contains(CobraFix.SWFR_872_DetectOnOriginalSignal))
                ResamplingHelper.AlignDetectionWithDataPoints(result, result.RawSignal, result.RequiresResampling);
            CombineLockedBaselines(result);
            model.PrimaryResultsAreValid = false;
            model.InvalidateComponentAssignments();
            return result;
        }

        /// <summary>
        /// Joins consecutive locked-baseline groups whose baselines meet at the same height. The
        /// later group drops its own baseline and shares the earlier one, whose end moves to the
        /// later end. Baselines (0,1)-(2,1) and (2,1)-(3,1) become one baseline (0,1)-(3,1).
        /// Because the object is shared, a third matching group extends the same baseline again.
        /// Any non-locked group breaks the chain.
        /// </summary>
        private static void CombineLockedBaselines(PeakDetectionResult result)
        {
            PeakGroup lastGroup = null;
            foreach (var group in result.Groups)
            {
                if (DetectionParameterSignals.IsLockedBaselineType(group.BaselineType))
                {
                    if (lastGroup != null)
                    {
                        var lastBaseline = lastGroup.Baseline;
                        if (lastBaseline[1].Y.EpsilonEquals(group.Baseline[0].Y))
                        {
                            var newEnd = group.Baseline[1];
                            result.Baselines.Remove(group.Baseline);
                            group.Baseline = lastBaseline;
                            group.Baseline[1] = newEnd;
                        }
                    }
                    lastGroup = group;
                }
                else
                {
                    lastGroup = null;
                }
            }
        }

        /// <summary>
        /// Settings come from the model's processing method and are reduced to those matching the
        /// sample type and channel name.
        /// </summary>
        internal static IList<ISmartDetectionSetting> GetDetectionSettings(ChromatogramModel model)
        {
            var location = DetectionParametersLocation.GetLocation(model);
            var smartDetection = location.GetSmartDetection(model.ProcessingMethod);
            return smartDetection.SmartDetectionSettings.ReduceList(model.SampleType, model.ChannelName);
        }

        /// <summary>
        /// Does nothing without a chromatogram. The improved tangents are used when the fix is
        /// present; otherwise the classic routine runs with its version fixed to Classic72.
        /// </summary>
        protected override void ComputeInflectionPoints(ChromatogramModel model)
        {
            if (model.Chromatogram != null)
            {
                var version = AlgorithmVersion.GetCobraVersion(model.ProcessingMethod);
                if (version.Contains(CobraFix.CM7_17357_ImprovedPeakTangents))
                {
                    PeakTangents.ComputeForAllPeaks(model);
                }
                else
                {
                    var classicVersion = AlgorithmVersion.GetClassicVersion(KnownAlgorithmVersions.Classic72);
                    PeakDetectorClassic.ComputeInflectionPointsImplementation(model, classicVersion);
                }
            }
        }

        /// <summary>
        /// Runs the full detection with the model's own settings and keeps the outcome on the model
        /// as intermediate results.
        /// </summary>
        protected override void DetectPeaks(ChromatogramModel model)
        {
            var result = DetectPeaks(model, GetDetectionSettings(model), null);
            model.CobraIntermediateResults = new PeakDetectionIntermediateResults(result);
        }

        /// <summary>
        /// Returns the results cached on the model if there are any. Otherwise, and only for the
        /// Smart algorithm, it builds the result setup with dynamic set to true and treats the void
        /// volume, but detects no peaks, and caches that on the model. A null model or another
        /// algorithm gives null.
        /// </summary>
        public static PeakDetectionIntermediateResults GetIntermediateResults(ChromatogramModel model)
        {
            PeakDetectionIntermediateResults result = null;
            if (model != null)
            {
                result = model.CobraIntermediateResults;
                if (result == null)
                {
                    var location = DetectionParametersLocation.GetLocation(model);
                    if (location.Algorithm
                        == DetectionAlgorithmMode.Smart)
                    {
                        // Uses the shared Configuration.Instance, since no detector instance is
                        // available in this static path.
                        var detector = new PeakDetector(Configuration.Instance);
                        var detectionResult = detector.CreateResult(
                            model,
                            GetDetectionSettings(model),
                            null, true);
                        VoidVolumeTreatment.TreatVoidVolume(detectionResult);
                        result = new PeakDetectionIntermediateResults(detectionResult);
                        model.CobraIntermediateResults = result;
                    }
                }
            }
            return result;
        }

        public static PeakDetectionIntermediateResults GetIntermediateResults(IChromatogram ichromatogram)
        {
            // Only Chromatogram instances are handled; anything else gives null.
            var pdChromatogram = ichromatogram as Chromatogram;
            if (pdChromatogram != null)
            {
                pdChromatogram.UpdateModelIfRequired(); // To ensure computed signals are given.
                return GetIntermediateResults(pdChromatogram.Model);
            }
            return null;
        }

        protected override bool ShowPeakDetectionExceptions(ChromatogramModel model)
        {
            if (model == null || model.ProcessingMethod == null) return true; // default behav for unit tests
            // Detection exceptions are shown unless the Smart algorithm version is Initial.
            return model.ProcessingMethod.AlgorithmVersions[DetectionAlgorithmMode.Smart] != KnownAlgorithmVersions.Initial;
        }
    }
}
