using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions
{
    /// <summary>
    /// The straight line through the origin whose slope is the mean of the calibration factors
    /// (y / x) of the points, with the statistics of those factors.
    /// </summary>
    public class AverageCalibrationFunction : ModelFunction
    {
        private AverageCalibrationFunction(double factor, double standardDeviation)
        {
            Factor = factor;
            StandardDeviation = standardDeviation;
        }

        /// <summary>
        /// The mean calibration factor.
        /// </summary>
        public double Factor { get; private set; }

        /// <summary>
        /// The standard deviation of the calibration factors.
        /// </summary>
        public double StandardDeviation { get; private set; }

        public double Variance
        {
            get { return StandardDeviation * StandardDeviation; }
        }

        /// <summary>
        /// The standard deviation of the factors relative to their mean.
        /// </summary>
        public double RelativeStandardDeviation
        {
            get { return StandardDeviation / Factor; }
        }

        /// <summary>
        /// The relative standard deviation of the factors in percent.
        /// </summary>
        public double VarianceCoefficient
        {
            get { return 100.0 * RelativeStandardDeviation; }
        }

        public override int ParameterCount
        {
            get { return 1; }
        }

        /// <summary>
        /// The function of the points with an X other than 0; null where there are none.
        /// </summary>
        public static AverageCalibrationFunction Fit(IList<ICalibrationPoint> points)
        {
            var factors = points.Where(p => p.Point.X != 0).Select(p => p.Point.Y / p.Point.X).ToList();
            if (factors.Count == 0)
                return null;
            double mean = factors.Average();
            double deviation = factors.Count > 1 ? Math.Sqrt(factors.Sum(f => (f - mean) * (f - mean)) / (factors.Count - 1)) : double.NaN;
            return new AverageCalibrationFunction(mean, deviation);
        }

        public override double Evaluate(double x)
        {
            return Factor * x;
        }

        public override double EvaluateInverse(double y)
        {
            return Factor == 0 ? double.NaN : y / Factor;
        }
    }
}
