using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.RawData;
using System;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming
{
    /// <summary>
    /// Factory to compute an <see cref="IDerivatives"/> instance based on a given DataPointListReader
    /// and (possibly user selected) parameters, slice size and sensitivity. This is necessary for the 
    /// interactive scenarios where the automatically detected values are not ideal, for instance 
    /// when skimming closely spaced peaks or refining manually corrected peak end points.
    /// </summary>
    public class InteractiveDerivatives : IDerivatives
    {
        #region 'Unspecified' for the LeftRightThresholdIndex

        /// <summary>
        /// Sentinel for "no split index": slope is then the mean of left and right slopes for every
        /// point.
        /// </summary>
        private const int UnspecifiedIndex = -1;

        #endregion

        #region 'MaximumNumberOfConsensusPoints' for smoothing slope

        /// <summary>
        /// Caps how many points Consensus walks from the index, so one score costs at most 26
        /// evaluations, and far points count only while still within Slice.
        /// </summary>
        private int MaximumNumberOfConsensusPoints = 25;

        #endregion

        #region Backing fields

        private readonly YFuncDataPointList m_Smoothed;
        private readonly YFuncDataPointList m_Slope;
        private readonly YFuncDataPointList m_Curvature;

        /// <summary>
        /// The cache holds one index per side. Index 0 matches the default field value, but the
        /// null check on the cached tuple keeps index 0 from hitting an empty cache.
        /// </summary>
        private int m_LeftSlopeCacheIndex;
        private Tuple<double, double> m_CachedLeftSlopeEstimate;
        private int m_RightSlopeCacheIndex;
        private Tuple<double, double> m_CachedRightSlopeEstimate;

        #endregion

        #region Constructor

        /// <summary>
        /// Slice and sensitivity must be strictly positive: Consensus divides by Sensitivity, and a
        /// zero Slice would stop every slope walk at once.
        /// </summary>
        public InteractiveDerivatives(IDataPointList signal, double slice, double sensitivity, int leftRightThresholdIndex = UnspecifiedIndex)
        {
            if (signal == null)
                throw new ArgumentNullException("signal");

            if (slice <= 0)
                throw new ArgumentException(string.Format(Resources.ErrorPositiveParameterValueExpected, "slice"), "slice");

            if (sensitivity <= 0)
                throw new ArgumentException(string.Format(Resources.ErrorPositiveParameterValueExpected, "sensitivity"), "sensitivity");

            Signal = signal;
            Slice = slice;
            Sensitivity = sensitivity;
            LeftRightThresholdIndex = leftRightThresholdIndex;

            // Each derived list takes values from an index function over the same points, so
            // smoothed, slope and curvature share the signal's indexing.
            m_Smoothed = new YFuncDataPointList(signal, ComputeSmoothed);
            m_Slope = new YFuncDataPointList(signal, ComputeSlope);
            m_Curvature = new YFuncDataPointList(signal, ComputeCurvature);
        }

        #endregion

        #region CreateFromPeak

        /// <summary>
        /// Tries to fit parameters to an existing peak. The MaximalSliceSize is based off the 
        /// /DetAlgorithm definitions of peak detection box size, and the Minimum Slope to Ignore 
        /// is the height of the given peak times a margin factor. The width of the area considered 
        /// when calculating slopes is then determined by moving away from the peak until the signal 
        /// slope becomes significantly less than the minimal slope (MSI) or until the MSS threshold
        /// is violated. The values where this occurs serve as the left and right thresholds for the 
        /// computation.
        /// 
        /// When a left-right threshold time is given (in addition to the chromatogram and peak), 
        /// the left and right slopes are computed separately. When no explicit threshold is 
        /// provided, they are merged into a single consensus.
        /// </summary>
        public static InteractiveDerivatives Fit(IChromatogram chromatogram, IPeak peak, double? leftRightThresholdTime = null)
        {
            if (chromatogram == null)
                throw new ArgumentNullException("chromatogram");

            if (peak == null)
                throw new ArgumentNullException("peak");

            // Falls back to peak-based sizes for algorithms with no known box size, so Fit never
            // fails for lack of detection settings.
            Tuple<double, double> boxSize;
            if (!TryGetBoxSizeForDetectionAlgorithm(chromatogram, peak, out boxSize))
                boxSize = GetBoxSizeForPeak(peak);

            var signal = chromatogram.SignalReader;

            // Without a threshold time, ComputeSlope averages both sides; with one, points before
            // the nearest index use the left slope and the rest use the right slope.
            var threshold = UnspecifiedIndex;
            if (leftRightThresholdTime != null)
                threshold = signal.IndexOfNearestPointAlongX(leftRightThresholdTime.Value);

            return new InteractiveDerivatives(signal, boxSize.Item1, boxSize.Item2, threshold);
        }

        #region Support functions

        private static bool TryGetBoxSizeForDetectionAlgorithm(IChromatogram chm, IPeak peak, out Tuple<double, double> size)
        {
            // The cast requires the concrete Chromatogram type; any other IChromatogram
            // implementation throws InvalidCastException here.
            var settings = ((Chromatogram)chm).DetectionSettings;

            switch (settings.Algorithm)
            {
                case DetectionAlgorithmMode.Classic:
                    size = GetCm6BoxSize(chm, peak.ApexPoint.X);
                    return true;

                case DetectionAlgorithmMode.Smart:
                    size = GetCobraBoxSize(chm);
                    return true;

                case DetectionAlgorithmMode.Genesis:
                case DetectionAlgorithmMode.ICIS:
                default:
                    // The size is a placeholder; the false return tells the caller to use
                    // GetBoxSizeForPeak instead.
                    size = Tuple.Create(0.0, 0.0);
                    return false;
            }
        }

        private static Tuple<double, double> GetCm6BoxSize(IChromatogram chm, double time)
        {
            var m = ((Chromatogram)chm).Model;
            var version = AlgorithmVersion.GetClassicVersion(m.ProcessingMethod);

            var classic = new global::Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6.PeakDetect(m, version);
            return classic.GetFilterBoxSize(time);
        }

        private static Tuple<double, double> GetCobraBoxSize(IChromatogram chm)
        {
            var m = ((Chromatogram)chm).Model;
            var intermediates = PeakDetector.GetIntermediateResults(m);

            var slice = intermediates.EffectiveSmoothingFilterWidth;

            var noise = NoiseEstimation.FromTimeRange(
                chm.SignalReader,
                intermediates.NoiseDeterminationRangeStartTime,
                intermediates.NoiseDeterminationRangeEndTime,
                NoiseEstimationWeighting.Uniform);

            // Sensitivity is the noise range, so a vertical distance of one noise range gives
            // Gaussian weight exp(-1) ≈ 0.37 in Consensus.
            var sensitivity = noise.Range;

            return Tuple.Create(slice, sensitivity);
        }

        /// <summary>
        /// Example: width 2.0 min and height 500 give slice 0.2 min and sensitivity 10. A peak
        /// without a width is treated as width 1.0, giving slice 0.1.
        /// </summary>
        private static Tuple<double, double> GetBoxSizeForPeak(IPeak peak)
        {
            var width = peak.GetWidth(0.5) ?? 1.0;
            var slice = width * 0.1;

            var height = peak.Height;
            // A zero-height peak gives zero sensitivity, which skips the constructor's positivity
            // check only if the caller uses these values without it. The constructor will throw.
            var sensitivity = height * 0.02;

            return Tuple.Create(slice, sensitivity);
        }

        #endregion

        #endregion

        #region Signal / derivatives

        public IDataPointList Signal
        {
            get;
            private set;
        }

        public IDataPointList Smoothed
        {
            get
            {
                return m_Smoothed;
            }
        }

        public IDataPointList Slope
        {
            get
            {
                return m_Slope;
            }
        }

        public IDataPointList Curvature
        {
            get
            {
                return m_Curvature;
            }
        }

        #endregion

        #region BoxSize / sensitivity

        public double Slice
        {
            get;
            private set;
        }

        public double Sensitivity
        {
            get;
            private set;
        }

        public int LeftRightThresholdIndex
        {
            get;
            private set;
        }

        #endregion

        #region IDerivatives implementation

        /// <summary>
        /// Implements the left-sided slope computation, that is
        /// d smoothed(t) / dt computed for times (tLeft, tMid],
        /// where tMid is the raw time at the given index,
        /// and tLeft is determined by moving to the left until
        /// reaching a threshold.
        /// </summary>
        public double GetLeftSlope(int index)
        {
            return GetLeftSlopeEstimate(index).Item1;
        }

        /// <summary>
        /// Same as <see cref="GetLeftSlope(int)"/>, but additionally yields the 'consensus' value.
        /// </summary>
        public Tuple<double, double> GetLeftSlopeEstimate(int index)
        {
            // Only the last queried index is cached per side. Curvature and slope both ask for the
            // same index in turn, so the second call is free.
            if (index == m_LeftSlopeCacheIndex && (m_CachedLeftSlopeEstimate != null))
                return m_CachedLeftSlopeEstimate;

            var midpoint = Signal[index];
            // The first point has no left neighbour, so slope and consensus are both reported as
            // zero.
            if (index == 0)
                return Tuple.Create(0.0, 0.0);

            // The walk starts from the two-point secant. Each new point is tested against the best
            // line so far, not against the latest fit.
            var line = new DataPointLine(Signal[index - 1], midpoint);

            var initialSlope = line;
            var leftIndex = index - 1;

            var sumOfVerticalDistancesCutoff = 0.0;
            var fitter = new IncrementalLineFitter();
            // The midpoint is always in the fit and anchors the resulting line, so every fitted
            // line passes through the point at index.
            fitter.Add(1.0, midpoint);

            while (leftIndex >= 0)
            {
                var potentialLeftPoint = Signal[leftIndex];
                var verticalDist = initialSlope.VerticalDistance(potentialLeftPoint);

                // The walk stops at the first point off the current best line by more than
                // Sensitivity or farther than Slice in time. Points beyond it are never
                // considered.
                if (verticalDist > Sensitivity || Math.Abs(potentialLeftPoint.X - midpoint.X) > Slice)
                    break;

                fitter.Add(1.0, potentialLeftPoint);
                line = fitter.ToLine(midpoint);

                var consensus = Consensus(line, midpoint, index, -1);
                // The fit grows with every accepted point, but only a fit that raises the
                // consensus replaces the reported line. When no fit beats zero, the secant slope
                // is returned with consensus 0.
                if (consensus > sumOfVerticalDistancesCutoff)
                {
                    sumOfVerticalDistancesCutoff = consensus;
                    initialSlope = line;
                }
                
                leftIndex--;
            }

            m_LeftSlopeCacheIndex = index;
            return m_CachedLeftSlopeEstimate = Tuple.Create(initialSlope.Slope, sumOfVerticalDistancesCutoff);
        }

        /// <summary>
        /// Weighted least-squares fit, built up point by point. Each weight is squared before use,
        /// so Add(1.0, p) gives an unweighted fit.
        /// </summary>
        private class IncrementalLineFitter
        {
            private double WSum { get; set; }
            private double XSum { get; set; }
            private double X2Sum { get; set; }
            private double YSum { get; set; }
            private double XySum { get; set; }

            public void Add(double weight, DataPoint pt)
            {
                var w2 = weight * weight;
                WSum += w2;
                XSum += w2 * pt.X;
                YSum += w2 * pt.Y;
                X2Sum += w2 * pt.X * pt.X;
                XySum += w2 * pt.X * pt.Y;
            }

            private double Slope
            {
                get
                {
                    var nom = XySum * WSum - XSum * YSum;
                    var denom = WSum * X2Sum - XSum * XSum;
                    // If all x values are the same, or there is a single point, the denominator
                    // vanishes and a slope of 0 is returned instead of dividing by zero.
                    if (Math.Abs(denom) < 1e-12)
                        return 0;
                    return nom / denom;
                }
            }

            internal DataPointLine ToLine(DataPoint pt)
            {
                // Builds the line through pt with the fitted slope. Only the slope comes from the
                // fit; the intercept is forced through pt.
                return new DataPointLine(pt, new DataPoint(pt.X + 1, pt.Y + Slope));
            }
        }

        /// <summary>
        /// Implements the right-sided slope computation, that is
        /// (smoothed(t_2) - smoothed(t_1)) / (t_2 - t_1) computed for times t_1 &lt; t_2 ending with t_1 &lt;= tMid &lt; t_2,
        /// where tMid is the raw time at the given index, and tRight is determined by moving toward 
        /// higher indices until reaching a threshold.
        /// </summary>
        public double GetRightSlope(int index)
        {
            return GetRightSlopeEstimate(index).Item1;
        }

        /// <summary>
        /// Same as <see cref="GetRightSlope(int)"/>, but additionally yields an 'consensus' value in addition to the slope.
        /// </summary>
        public Tuple<double, double> GetRightSlopeEstimate(int index)
        {
            if (index == m_RightSlopeCacheIndex && (m_CachedRightSlopeEstimate != null))
                return m_CachedRightSlopeEstimate;

            var midpoint = Signal[index];
            // The last point has no right neighbour, so slope and consensus are zero, as at index
            // 0 on the left.
            if (index + 1 >= Signal.Count)
                return Tuple.Create(0.0, 0.0);

            var line = new DataPointLine(midpoint, Signal[index + 1]);
            
            var initialSlope = line;
            var rightIndex = index + 1;

            var sumOfVerticalDistancesCutoff = 0.0;
            var fitter = new IncrementalLineFitter();
            fitter.Add(1.0, midpoint);

            while (rightIndex < Signal.Count)
            {
                var potentialRightPoint = Signal[rightIndex];
                var verticalDist = initialSlope.VerticalDistance(potentialRightPoint);

                if (verticalDist > Sensitivity || Math.Abs(potentialRightPoint.X - midpoint.X) > Slice)
                    break;
                
                fitter.Add(1.0, potentialRightPoint);
                line = fitter.ToLine(midpoint);

                var consensus = Consensus(line, midpoint, index, 1);
                if (consensus > sumOfVerticalDistancesCutoff)
                {
                    sumOfVerticalDistancesCutoff = consensus;
                    initialSlope = line;
                }

                rightIndex++;
            }

            m_RightSlopeCacheIndex = index;
            return m_CachedRightSlopeEstimate = Tuple.Create(initialSlope.Slope, sumOfVerticalDistancesCutoff);
        }
        
        /// <summary>
        /// The consensus used for curvature highlighting uses tail subset (e.g. extremities of possible included signal)
        /// whereas line fitting is carried out on full subsets.
        /// </summary>
        private double Consensus(DataPointLine line, DataPoint start, int index, int step)
        {
            // Sums Gaussian weights exp(-(d/Sensitivity)^2) from index outward in direction step.
            // Example: distances 0 and Sensitivity give 1 + 0.37 = 1.37. Higher means more points
            // lie close to the line.
            var sumOfVerticalDistancesCutoff = 0.0;
            
            var first = index;
            var lowerBound = Math.Max(0, index - MaximumNumberOfConsensusPoints);
            var upperBound = Math.Min(Signal.Count - 1, index + MaximumNumberOfConsensusPoints);
            var invSensitivity = 1.0 / Sensitivity;
            
            // The bounds keep the walk inside the signal and within MaximumNumberOfConsensusPoints
            // of index; the Slice check limits it further by time.
            while (first >= lowerBound && first <= upperBound)
            {
                var pt = Signal[first];
                if (Math.Abs(pt.X - start.X) > Slice)
                    break;
                
                var normalized = line.VerticalDistance(pt) * invSensitivity;
                var weight = Math.Exp(-normalized*normalized); // Gaussian weight
                sumOfVerticalDistancesCutoff += weight;

                first += step;
            }

            return sumOfVerticalDistancesCutoff;
        }

        private double ComputeCurvature(int arg)
        {
            // Curvature is the jump between the right and left one-sided slopes, positive where
            // the signal bends upward.
            return GetRightSlope(arg) - GetLeftSlope(arg);
        }

        private double ComputeSlope(int arg)
        {
            if (LeftRightThresholdIndex == UnspecifiedIndex)
                return (GetLeftSlope(arg) + GetRightSlope(arg)) / 2;

            if (arg < LeftRightThresholdIndex)
                return GetLeftSlope(arg);

            else
                return GetRightSlope(arg);
        }

        private double ComputeSmoothed(int arg)
        {
            return Signal[arg].Y;
        }

        #endregion

        #region Fit rider range

        /// <summary>
        /// Fits an exponential baseline to the given range of points if possible after having determined 
        /// the auto-detection parameters of the peak. The given time range may indicate a peak-in-peak shoulder
        /// or an alternative baseline skimming of an existing peak; it does not need to match existing peaks.
        /// </summary>
        /// <param name="startTime">Start time of the desired exponential range.</param>
        /// <param name="endTime">End time of the desired exponential range.</param>
        public IRiderBaseline FitExponentialRiderBaselineToTimeRange(double startTime, double endTime)
        {
            if (Signal.Count == 0)
                return null;

            // Times must lie within the signal's time span and be strictly increasing, or no
            // baseline is returned.
            if (startTime >= endTime || startTime < Signal[0].X || endTime > Signal[Signal.Count - 1].X)
                return null;

            var startIndex = Signal.IndexAtOrBefore(startTime);
            var endIndex = Signal.IndexAtOrAfter(endTime);

            return FitExponentialRiderBaselineToIndexRange(startIndex, endIndex).Item1;
        }
        
        public IRiderBaseline MoveStartPointOfExponentialRiderBaseline(IRiderBaseline baseline, double newStartTime)
        {
            if (baseline == null)
                throw new ArgumentNullException("baseline");
            
            return FitExponentialRiderBaselineToTimeRange(newStartTime, baseline.EndPoint.X);
        }

        public IRiderBaseline MoveEndPointOfExponentialRiderBaseline(IRiderBaseline baseline, double newEndTime)
        {
            if (baseline == null)
                throw new ArgumentNullException("baseline");
            
            return FitExponentialRiderBaselineToTimeRange(baseline.StartPoint.X, newEndTime);
        }

        /// <summary>
        /// Returns the rider baseline together with a consensus score indication.
        /// </summary>
        internal Tuple<RiderBaseline, double> FitExponentialRiderBaselineToIndexRange(int startIndex, int endIndex)
        {
            // startIndex must be at least 1 and endIndex at most Count-1 so that each side slope
            // has a neighbour to work from. Invalid ranges score 0, so searches never prefer them.
            if (startIndex >= endIndex || startIndex <= 0 || endIndex >= Signal.Count)
                return Tuple.Create((RiderBaseline) null, 0.0);
            
            var left = GetLeftSlopeEstimate(startIndex);
            var right = GetRightSlopeEstimate(endIndex);
            
            var baseline = new RiderBaseline(RiderBaselineType.Exponential, Signal[startIndex], left.Item1, Signal[endIndex], right.Item1);
            if (!baseline.IsValid)
                return Tuple.Create((RiderBaseline) null, 0.0);

            // The score is the sum of both side consensus values; higher scores mean the end
            // slopes fit more of the local signal.
            return Tuple.Create(baseline, left.Item2 + right.Item2);
        }

        #endregion
    }
}
