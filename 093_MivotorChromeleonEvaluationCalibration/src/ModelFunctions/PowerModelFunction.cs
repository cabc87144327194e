using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions
{
    /// <summary>
    /// The curve y = a·x^b, fitted as a straight line through the logarithms of the points.
    /// </summary>
    public class PowerModelFunction : ModelFunction
    {
        private PowerModelFunction(double factor, double exponent)
        {
            Factor = factor;
            Exponent = exponent;
        }

        public double Factor { get; private set; }

        public double Exponent { get; private set; }

        public override int ParameterCount
        {
            get { return 2; }
        }

        /// <summary>
        /// The curve through the points with positive X and Y; null where they do not determine it.
        /// </summary>
        public static PowerModelFunction Fit(IList<ICalibrationPoint> points)
        {
            var logs = points.Where(p => p.Point.X > 0 && p.Point.Y > 0)
                .Select(p => new { X = Math.Log(p.Point.X), Y = Math.Log(p.Point.Y), W = p.Weight }).ToList();
            double weights = logs.Sum(p => p.W);
            if (logs.Count < 2 || !(weights > 0))
                return null;
            double meanX = logs.Sum(p => p.W * p.X) / weights;
            double meanY = logs.Sum(p => p.W * p.Y) / weights;
            double sxx = logs.Sum(p => p.W * (p.X - meanX) * (p.X - meanX));
            if (sxx <= 0)
                return null;
            double exponent = logs.Sum(p => p.W * (p.X - meanX) * (p.Y - meanY)) / sxx;
            return new PowerModelFunction(Math.Exp(meanY - exponent * meanX), exponent);
        }

        public override double Evaluate(double x)
        {
            return x < 0 ? double.NaN : Factor * Math.Pow(x, Exponent);
        }

        public override double EvaluateInverse(double y)
        {
            return y <= 0 || Exponent == 0 ? double.NaN : Math.Pow(y / Factor, 1.0 / Exponent);
        }
    }
}
