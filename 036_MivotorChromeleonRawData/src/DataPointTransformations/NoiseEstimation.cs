// Written for the build: the noise of a stretch of signal as the chromatogram evaluation (011) measures it.
using System;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.DataPointTransformations
{
    /// <summary>What the deviations of a noise estimation are taken from.</summary>
    public enum NoiseEstimationWeighting
    {
        /// <summary>The straight line fitted to the points, every point weighing the same (the signal's drift is not noise).</summary>
        Uniform,

        /// <summary>The mean of the points (a constant level).</summary>
        Constant,

        // The names the report variables use for the straight line fit, every point weighing one.
        One = Uniform,
        Negligible = Uniform,
        RangeDividedByArea = Uniform
    }

    /// <summary>
    /// The noise of a stretch of points: the largest deviations above and below a fitted level and the
    /// difference between them (peak to peak).
    /// </summary>
    public class NoiseEstimation
    {
        /// <summary>No points: no noise.</summary>
        public NoiseEstimation()
        {
        }

        /// <summary>A noise of the given deviations around the line intercept + slope * x.</summary>
        public NoiseEstimation(double min, double max, double slope, double intercept)
        {
            Min = min;
            Max = max;
            Slope = slope;
            Intercept = intercept;
        }

        /// <summary>The slope of the fitted level (the drift); 0 for a constant level.</summary>
        public double Slope { get; private set; }

        /// <summary>The fitted level at x = 0.</summary>
        public double Intercept { get; private set; }

        /// <summary>The fitted level at x.</summary>
        public double GetPrediction(double x)
        {
            return Intercept + Slope * x;
        }

        /// <summary>The largest deviation above the fitted level.</summary>
        public double Max { get; private set; }

        /// <summary>The largest deviation below the fitted level (zero or negative).</summary>
        public double Min { get; private set; }

        public double XOfMax { get; private set; }

        public double XOfMin { get; private set; }

        /// <summary>The peak-to-peak noise, Max - Min.</summary>
        public double Range
        {
            get { return Max - Min; }
        }

        /// <summary>The number of points the estimation was made of.</summary>
        public int Count { get; private set; }

        public static NoiseEstimation FromIndexRange(IDataPointList points, int startIndex, int endIndex)
        {
            return FromIndexRange(points, startIndex, endIndex, NoiseEstimationWeighting.Uniform);
        }

        /// <summary>The noise of the points from startIndex to endIndex (both included, clamped to the list).</summary>
        public static NoiseEstimation FromIndexRange(IDataPointList points, int startIndex, int endIndex, NoiseEstimationWeighting weighting)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            int first = Math.Max(0, Math.Min(startIndex, endIndex));
            int last = Math.Min(points.Count - 1, Math.Max(startIndex, endIndex));
            var result = new NoiseEstimation();
            if (first > last)
            {
                return result;
            }

            int count = last - first + 1;
            double sumX = 0, sumY = 0;
            for (int i = first; i <= last; i++)
            {
                sumX += points[i].X;
                sumY += points[i].Y;
            }
            double meanX = sumX / count;
            double meanY = sumY / count;
            double slope = 0;
            if (weighting == NoiseEstimationWeighting.Uniform)
            {
                double sxx = 0, sxy = 0;
                for (int i = first; i <= last; i++)
                {
                    double dx = points[i].X - meanX;
                    sxx += dx * dx;
                    sxy += dx * (points[i].Y - meanY);
                }
                slope = sxx > 0 ? sxy / sxx : 0;
            }

            result.Count = count;
            result.Slope = slope;
            result.Intercept = meanY - slope * meanX;
            result.XOfMax = result.XOfMin = points[first].X;
            for (int i = first; i <= last; i++)
            {
                double deviation = points[i].Y - (meanY + slope * (points[i].X - meanX));
                if (deviation > result.Max)
                {
                    result.Max = deviation;
                    result.XOfMax = points[i].X;
                }
                if (deviation < result.Min)
                {
                    result.Min = deviation;
                    result.XOfMin = points[i].X;
                }
            }
            return result;
        }

        /// <summary>The noise of the points between the two times (in either order).</summary>
        public static NoiseEstimation FromTimeRange(IDataPointList points, double startTime, double endTime, NoiseEstimationWeighting weighting)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            int first = DataPointListUtilities.FirstIndexAtOrAfter(points, Math.Min(startTime, endTime));
            int last = DataPointListUtilities.FirstIndexAtOrAfter(points, Math.Max(startTime, endTime));
            if (last >= points.Count || points[last].X > Math.Max(startTime, endTime))
            {
                last--;
            }
            return FromIndexRange(points, first, last, weighting);
        }
    }
}
