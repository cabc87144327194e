using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.Calibration
{
    /// <summary>
    /// The weighted means and the correlation of the X and Y of calibration points.
    /// </summary>
    public class PointStatistics
    {
        private PointStatistics()
        {
        }

        public int Count { get; private set; }

        public double SumOfWeights { get; private set; }

        public double MeanX { get; private set; }

        public double MeanY { get; private set; }

        /// <summary>
        /// The weighted (Pearson) correlation coefficient of X and Y.
        /// </summary>
        public double CorrelationCoefficient { get; private set; }

        /// <param name="points">The points.</param>
        /// <param name="skipDisabled">Whether points left out of the fit are left out here too.</param>
        public static PointStatistics Analyze<T>(IEnumerable<T> points, bool skipDisabled) where T : ICalibrationPoint
        {
            var used = points.Where(p => !skipDisabled || p.State != CalibrationPointState.Disabled).ToList();
            var statistics = new PointStatistics { Count = used.Count, SumOfWeights = used.Sum(p => p.Weight) };
            if (!(statistics.SumOfWeights > 0))
            {
                statistics.MeanX = statistics.MeanY = statistics.CorrelationCoefficient = double.NaN;
                return statistics;
            }
            double w = statistics.SumOfWeights;
            double meanX = used.Sum(p => p.Weight * p.Point.X) / w;
            double meanY = used.Sum(p => p.Weight * p.Point.Y) / w;
            double sxx = used.Sum(p => p.Weight * (p.Point.X - meanX) * (p.Point.X - meanX));
            double syy = used.Sum(p => p.Weight * (p.Point.Y - meanY) * (p.Point.Y - meanY));
            double sxy = used.Sum(p => p.Weight * (p.Point.X - meanX) * (p.Point.Y - meanY));
            statistics.MeanX = meanX;
            statistics.MeanY = meanY;
            statistics.CorrelationCoefficient = sxy / Math.Sqrt(sxx * syy);
            return statistics;
        }
    }
}
