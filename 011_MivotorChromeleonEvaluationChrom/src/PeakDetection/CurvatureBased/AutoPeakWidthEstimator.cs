using System;

using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    /// <summary>
    /// The algorithm automatically determines peak width estimates from the chromatogram signal. It takes into account
    /// different widths of individual peaks and their effect on resulting peak delimiters.
    /// The algorithm consists of two steps:
    /// 1) The chromatogram signal is split into so called runs - uninterrupted section of the signal where the slope of the signal is
    /// always decreasing or increasing. The points where the slopes switches from increasing to decreasing or vice versa are considered
    /// as candidates for peak widths (unlike first derivative based algorithms, which consider zero points of the first derivative
    /// as the candidates).
    /// 2) The peak width estimate is computed as weighted average of distances between the two candidates forming the individual runs.
    /// Longer plateaus of the signal (corresponding to longer runs) are more significantly reflected in the final peak width estimate than
    /// shorter runs representing (typically) noise. In addition, the estimate takes in consideration that larger peaks occur on larger intervals of
    /// chromatogram signals and that such intervals have less proximate slope switches than shorter runs.  
    /// Peak width estimates are independent of signal normalization (shifting or multiplying the chromatogram signal by an arbitrary constant).
    /// In addition, the implemented heuristics involves frequently occurring in practice cases where peich with or without smaller
    /// peaks in immediate proximity.
    /// </summary>
    public class AutoPeakWidthEstimator
    {
        /// <summary>
        /// The width intended to detect one peak only between two candidate points. If the step is too small the algorithm
        /// will detect wrong candidates due to noise. If the step is too large, than two peaks close to each other may
        /// not be detected as a single peak. For smaller peaks lag should be adjusted to larger values to prevent
        /// detecting none or just a few candidate points.
        /// </summary>
        public int Lag { get; set; }

        /// <summary>
        /// Two points are considered to be a candidate pair if the slopes at these points have different direction and
        /// the slopes of neighbor points are smaller in absolute values. The neighborhood is considered fixed width constant that is configured in this property.
        /// </summary>
        public int LocalOptimumNeighborhood { get; set; }

        public AutoPeakWidthEstimator()
        {
            LocalOptimumNeighborhood = Configuration.Instance.LocalMaximumSize;
            Lag = Configuration.Instance.Lag;
        }

        /// <summary>
        /// True when no slope within s-1 points on either side is larger after multiplying by sign;
        /// ties still count as optima.
        /// </summary>
        private static bool IsLocalOptimum(double[] slopes, int index, int s, double sign)
        {
            var val = sign * slopes[index];
            for (var i = 1; i < s; i++)
            {
                var idx = index + i;
                if ((idx < slopes.Length) && (sign * slopes[idx] > val))
                {
                    return false;
                }
                idx = index - i;
                if ((idx >= 0) && (sign * slopes[idx] > val))
                {
                    return false;
                }
            }
            return true;
        }

        private static double[] ComputeSlopes(IDataPointList points, int lag)
        {
            var count = points.Count;
            var slopes = new double[count];

            // The first lag entries stay 0 because they have no predecessor lag points back.
            for (var i = lag; i < count; i++)
            {
                var point = points[i];
                var prevPoint = points[i - lag];
                slopes[i] = (point.Y - prevPoint.Y)/(point.X - prevPoint.X);
            }
            return slopes;
        }

        /// <summary>
        /// Takes the leftmost peak in a set of peaks - a conglomeration of peaks, ordered by increasing x point coordinate.
        /// Following the sorting criterion, given such a set the algorithm takes the peak with the smallest point coordinate.
        /// </summary>
        /// <param name="sortedPeaks">Peaks sorted by increasing x point coordinate.</param>
        /// <returns>Index of the leftmost peak point in the peaks list.</returns>
        private static int GetSummationStartIndex(DataPointList sortedPeaks)
        {
            var bestIndex = 0;
            // A chord from the first to the last sorted x value, plotted against index; the point
            // furthest below it becomes the start.
            var line = new DataPointLine(new DataPoint(0, (sortedPeaks)[0].X), new DataPoint(sortedPeaks.Count-1, (sortedPeaks)[(sortedPeaks).Count - 1].X));
            var bestDominance = 0.0;
            for (var i = 0; i < sortedPeaks.Count; i++ )
            {
                // Only negative distances replace the start, so if no point lies below the chord
                // the start stays 0.
                var currentDominance = line.VerticalDistance(new DataPoint(i, sortedPeaks[i].X));
                if (currentDominance < bestDominance)
                {
                    bestDominance = currentDominance;
                    bestIndex = i;
                }
            }
            return bestIndex;
        }

        /// <summary>
        /// Computes mean of peak x point coordinates weighted by absolute values of the peak y point coordinates.
        /// </summary>
        /// <param name="peaks">A collection of peaks which are weighted.</param>
        private static double ComputeMeanXWeightedByY(DataPointList peaks, int startIndex, int endIndex)
        {
            var summator = 0.0;
            var weightSum = 0.0;
            for (var i = startIndex; i <= endIndex; i++)
            {
                var peak = peaks[i];
                var weight = Math.Abs(peak.Y);
                summator = summator + weight*peak.X;
                weightSum = weightSum + weight;
            }
            // With all weights zero the mean is 0, which makes the caller fall back to its default
            // width.
            if (weightSum > 0)
            {
                return summator/weightSum;
            }
            return 0;
        }

        private DataPointList ComputePeakEstimatesByMaxToMinOfSlopes(IDataPointList points)
        {
            var slopes = ComputeSlopes(points, Lag);
            var searchForMax = true;
            var start = 0;
            var peaks = new DataPointList();
            var count = points.Count;
            for (var i = Lag; i < count; i++)
            {
                if (searchForMax)
                {
                    if (IsLocalOptimum(slopes, i, LocalOptimumNeighborhood, +1))
                    {
                        start = i;
                        searchForMax = false;
                    }
                }
                else
                {
                    if (IsLocalOptimum(slopes, i, LocalOptimumNeighborhood, -1))
                    {
                        // A pair is recorded only when the slopes have opposite signs: x is the
                        // distance between them and y the drop in slope, used later as the weight.
                        if (slopes[i]*slopes[start] < 0)
                        {
                            var dx = points[i].X - points[start].X;
                            var dy = slopes[i] - slopes[start];
                            peaks.Add(new DataPoint(dx, dy));
                        }
                        searchForMax = true;
                    }
                }
            }
            return peaks;
        }

        /// <summary>
        /// Estimates width of a typical peak in a chromatogram signal by analyzing the structure of the signal.
        /// </summary>
        /// <param name="chromatogram">The chromatogram signal to estimate peak width from.</param>
        /// <returns>The peak width estimate.</returns>
        public double EstimatePeakWidth(IDataPointList chromatogram)
        {
            // Find points of steepest slopes for maxima and minima candidates.
            var peaks = ComputePeakEstimatesByMaxToMinOfSlopes(chromatogram);

            // The following code is not ideal in the sense that it does no take into account that the peaks may consist
            // of multiple peaks at the beginning and at the end. Such situations are not detected and the estimation is done 
            // throughout the range of all detected peaks. It does not occur very often in practice, so it is acceptable for now.

            // Sorted in increasing order by x coordinates. 
            peaks.QuickSort((p, q) => Math.Sign(p.X - q.X));

            if (peaks.Count > 0)
            {
                // The code detects the end points of the peak series - by taking the dominant peak from a series of peak 
                // as end points the detection heuristics is relatively stable and can be repeated satisfactory in two 
                // subsequent applications of the estimation.
                var start = GetSummationStartIndex(peaks);
                var end = peaks.Count-1;
                var estimate = ComputeMeanXWeightedByY(peaks, start, end);
                if (estimate > 0)
                    return estimate;
            }
            // Fallback: three times the mean sample spacing. Example: 0 to 10 min over 1000 points
            // gives 0.03 min.
            return (3 * (chromatogram[chromatogram.Count - 1].X - chromatogram[0].X))/ chromatogram.Count;
        }
    }
}
