using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions;

namespace Mivotor.Chromeleon.Evaluation.Calibration
{
    /// <summary>
    /// How well a calibration curve fits its points: the weighted residuals of the points.
    /// </summary>
    public class ErrorStatistics
    {
        private ErrorStatistics()
        {
        }

        /// <summary>
        /// The weighted sum of squared residuals over the degrees of freedom.
        /// </summary>
        public double Variance { get; private set; }

        public double StandardDeviation
        {
            get { return Math.Sqrt(Variance); }
        }

        /// <summary>
        /// The standard deviation relative to the mean Y of the points.
        /// </summary>
        public double RelativeStandardDeviation { get; private set; }

        /// <summary>
        /// The standard deviation turned into X by the slope of the curve at the mean X, relative to
        /// the mean X (the coefficient of variation of the method).
        /// </summary>
        public double VarianceCoefficient { get; private set; }

        /// <summary>
        /// The coefficient of determination: the share of the variation of Y the curve explains.
        /// </summary>
        public double RSquared { get; private set; }

        /// <summary>
        /// The coefficient of determination adjusted for the number of parameters.
        /// </summary>
        public double AdjustedRSquared { get; private set; }

        internal static ErrorStatistics Compute(IList<ICalibrationPoint> points, ModelFunction function)
        {
            int degreesOfFreedom = points.Count - function.ParameterCount;
            double weights = points.Sum(p => p.Weight);
            double meanX = points.Sum(p => p.Weight * p.Point.X) / weights;
            double meanY = points.Sum(p => p.Weight * p.Point.Y) / weights;
            double residuals = points.Sum(p => p.Weight * Math.Pow(p.Point.Y - function.Evaluate(p.Point.X), 2));
            double total = points.Sum(p => p.Weight * Math.Pow(p.Point.Y - meanY, 2));
            var statistics = new ErrorStatistics();
            statistics.Variance = degreesOfFreedom > 0 ? residuals / degreesOfFreedom : double.NaN;
            statistics.RelativeStandardDeviation = statistics.StandardDeviation / meanY;
            statistics.VarianceCoefficient = statistics.StandardDeviation / Math.Abs(function.Derivative(meanX)) / meanX;
            statistics.RSquared = 1.0 - residuals / total;
            statistics.AdjustedRSquared = degreesOfFreedom > 0 ? 1.0 - (1.0 - statistics.RSquared) * (points.Count - 1) / degreesOfFreedom : double.NaN;
            return statistics;
        }
    }
}
