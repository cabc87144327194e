using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions
{
    /// <summary>
    /// A calibration curve y = f(x) through the points of a calibration (x and y as the coordinate
    /// mapping of the calibration puts amount and response).
    /// </summary>
    public abstract class ModelFunction
    {
        private const int SearchSteps = 400;

        /// <summary>
        /// The X range of the points the function was fitted through: where an inverse is looked
        /// for first.
        /// </summary>
        internal double MinimumX { get; set; }

        internal double MaximumX { get; set; }

        /// <summary>
        /// The number of parameters the fit determined.
        /// </summary>
        public abstract int ParameterCount { get; }

        /// <summary>
        /// Whether confidence and prediction limits of the curve can be computed.
        /// </summary>
        public virtual bool CanEvaluateIntervalLimits
        {
            get { return false; }
        }

        /// <summary>
        /// The value of the curve at <paramref name="x"/>.
        /// </summary>
        public abstract double Evaluate(double x);

        /// <summary>
        /// The X where the curve takes the value <paramref name="y"/> (the one nearest to the fitted
        /// points where there are several); NaN where the curve never takes it.
        /// </summary>
        public virtual double EvaluateInverse(double y)
        {
            return Solve(Evaluate, y);
        }

        /// <summary>
        /// The limit of the given interval of the curve at <paramref name="x"/>, for the one-sided
        /// probability <paramref name="probability"/> (e.g. 0.95); NaN if the function has no limits.
        /// </summary>
        public virtual double EvaluateLimit(double x, IntervalType type, double probability, IntervalLimit limit)
        {
            return double.NaN;
        }

        /// <summary>
        /// The slope of the curve at <paramref name="x"/>.
        /// </summary>
        public virtual double Derivative(double x)
        {
            double h = Math.Max(Math.Abs(x), Math.Abs(MaximumX - MinimumX)) * 1e-6;
            if (h == 0)
                h = 1e-6;
            return (Evaluate(x + h) - Evaluate(x - h)) / (2 * h);
        }

        /// <summary>
        /// The X where <paramref name="f"/> takes the value <paramref name="y"/>, looked for in and
        /// around the range of the fitted points; of several, the one nearest to that range.
        /// </summary>
        internal double Solve(Func<double, double> f, double y)
        {
            double span = MaximumX - MinimumX;
            if (!(span > 0))
                span = Math.Max(Math.Abs(MaximumX), 1.0);
            double low = MinimumX - span;
            double high = MaximumX + 2 * span;
            var roots = new List<double>();
            double step = (high - low) / SearchSteps;
            double x0 = low;
            double g0 = f(x0) - y;
            for (int i = 1; i <= SearchSteps; i++)
            {
                double x1 = low + i * step;
                double g1 = f(x1) - y;
                if (g0 == 0)
                    roots.Add(x0);
                else if (!double.IsNaN(g0) && !double.IsNaN(g1) && Math.Sign(g0) != Math.Sign(g1) && g1 != 0)
                    roots.Add(Bisect(f, y, x0, x1));
                x0 = x1;
                g0 = g1;
            }
            if (g0 == 0)
                roots.Add(x0);
            double best = double.NaN;
            double bestDistance = double.PositiveInfinity;
            foreach (double root in roots)
            {
                double distance = root < MinimumX ? MinimumX - root : root > MaximumX ? root - MaximumX : 0.0;
                if (distance < bestDistance)
                {
                    best = root;
                    bestDistance = distance;
                }
            }
            return best;
        }

        private static double Bisect(Func<double, double> f, double y, double a, double b)
        {
            double ga = f(a) - y;
            for (int i = 0; i < 100; i++)
            {
                double m = (a + b) / 2;
                double gm = f(m) - y;
                if (gm == 0)
                    return m;
                if (Math.Sign(gm) == Math.Sign(ga))
                {
                    a = m;
                    ga = gm;
                }
                else
                {
                    b = m;
                }
            }
            return (a + b) / 2;
        }
    }
}
