using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions
{
    /// <summary>
    /// A polynomial of x (with or without the constant term) that gives the base function of y:
    /// B(y) = c0 + c1·x + c2·x² + ..., fitted by weighted least squares.
    /// </summary>
    public abstract class PolynomialModelFunction : ModelFunction
    {
        private readonly double[] m_Coefficients;
        private readonly bool m_HasOffset;
        private readonly CalibrationBaseFunction m_BaseFunction;
        private Matrix<double> m_InverseNormalMatrix;
        private double m_ResidualVariance;
        private int m_DegreesOfFreedom;

        /// <param name="coefficients">c0, c1, ... (c0 is 0 without the constant term).</param>
        protected PolynomialModelFunction(double[] coefficients, bool hasOffset, CalibrationBaseFunction baseFunction)
        {
            m_Coefficients = coefficients;
            m_HasOffset = hasOffset;
            m_BaseFunction = baseFunction;
        }

        /// <summary>
        /// The highest power of x.
        /// </summary>
        public int Order
        {
            get { return m_Coefficients.Length - 1; }
        }

        public CalibrationBaseFunction BaseFunction
        {
            get { return m_BaseFunction; }
        }

        public override int ParameterCount
        {
            get { return m_HasOffset ? m_Coefficients.Length : m_Coefficients.Length - 1; }
        }

        public override bool CanEvaluateIntervalLimits
        {
            get { return m_InverseNormalMatrix != null && m_DegreesOfFreedom > 0; }
        }

        /// <summary>
        /// The coefficient of x to the power <paramref name="order"/> (0 for a power the function lacks).
        /// </summary>
        public double GetCoefficientOfPolynomialTerm(int order)
        {
            return order >= 0 && order < m_Coefficients.Length ? m_Coefficients[order] : 0.0;
        }

        /// <summary>
        /// The coefficient at <paramref name="index"/> among the fitted ones: without the constant
        /// term, index 0 is the coefficient of x.
        /// </summary>
        public double GetCoefficientOfC0CorrectedIndex(int index)
        {
            return GetCoefficientOfPolynomialTerm(m_HasOffset ? index : index + 1);
        }

        public override double Evaluate(double x)
        {
            return InverseBase(Polynomial(x));
        }

        public override double EvaluateInverse(double y)
        {
            double v = Base(y);
            if (Order == 1 && m_Coefficients[1] != 0)
                return (v - m_Coefficients[0]) / m_Coefficients[1];
            return Solve(Polynomial, v);
        }

        public override double EvaluateLimit(double x, IntervalType type, double probability, IntervalLimit limit)
        {
            if (!CanEvaluateIntervalLimits)
                return double.NaN;
            Vector<double> g = Basis(x);
            double variance = m_ResidualVariance * g.DotProduct(m_InverseNormalMatrix * g);
            if (type == IntervalType.Prediction)
                variance += m_ResidualVariance;
            double t = StudentT.InvCDF(0.0, 1.0, m_DegreesOfFreedom, probability);
            double distance = t * Math.Sqrt(variance);
            return InverseBase(Polynomial(x) + (limit == IntervalLimit.Upper ? distance : -distance));
        }

        /// <summary>
        /// Fits the coefficients through the points (x, y, weight) and keeps what the limits of the
        /// curve need. Returns false where the points do not determine the coefficients.
        /// </summary>
        protected static bool TryFit(IList<ICalibrationPoint> points, int order, bool hasOffset, CalibrationBaseFunction baseFunction, out double[] coefficients, out Matrix<double> inverseNormalMatrix, out double residualVariance)
        {
            int first = hasOffset ? 0 : 1;
            int parameters = order + 1 - first;
            var design = Matrix<double>.Build.Dense(points.Count, parameters);
            var values = Vector<double>.Build.Dense(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                double root = Math.Sqrt(points[i].Weight);
                for (int j = 0; j < parameters; j++)
                    design[i, j] = root * Math.Pow(points[i].Point.X, j + first);
                values[i] = root * Base(baseFunction, points[i].Point.Y);
            }
            coefficients = new double[order + 1];
            inverseNormalMatrix = null;
            residualVariance = double.NaN;
            Vector<double> solution;
            try
            {
                var qr = design.QR();
                if (qr.R.Diagonal().Any(d => Math.Abs(d) <= 1e-12 * qr.R.Diagonal().AbsoluteMaximum()))
                    return false;
                solution = qr.Solve(values);
                inverseNormalMatrix = (design.TransposeThisAndMultiply(design)).Inverse();
            }
            catch (ArgumentException)
            {
                return false;
            }
            if (solution.Any(c => double.IsNaN(c) || double.IsInfinity(c)))
                return false;
            for (int j = 0; j < parameters; j++)
                coefficients[j + first] = solution[j];
            int degreesOfFreedom = points.Count - parameters;
            if (degreesOfFreedom > 0)
                residualVariance = (values - design * solution).DotProduct(values - design * solution) / degreesOfFreedom;
            return true;
        }

        protected void SetStatistics(Matrix<double> inverseNormalMatrix, double residualVariance, int pointCount)
        {
            m_InverseNormalMatrix = inverseNormalMatrix;
            m_ResidualVariance = residualVariance;
            m_DegreesOfFreedom = pointCount - ParameterCount;
        }

        /// <summary>
        /// The value of the base function of the calibration (NaN where it is not defined).
        /// </summary>
        internal static double Base(CalibrationBaseFunction baseFunction, double y)
        {
            switch (baseFunction)
            {
                case CalibrationBaseFunction.SquareRoot:
                    return y < 0 ? double.NaN : Math.Sqrt(y);
                case CalibrationBaseFunction.Square:
                    return y * y;
                case CalibrationBaseFunction.Logarithmic:
                    return y <= 0 ? double.NaN : Math.Log(y);
                default:
                    return y;
            }
        }

        private double Base(double y)
        {
            return Base(m_BaseFunction, y);
        }

        private double InverseBase(double v)
        {
            switch (m_BaseFunction)
            {
                case CalibrationBaseFunction.SquareRoot:
                    return v * v;
                case CalibrationBaseFunction.Square:
                    return v < 0 ? double.NaN : Math.Sqrt(v);
                case CalibrationBaseFunction.Logarithmic:
                    return Math.Exp(v);
                default:
                    return v;
            }
        }

        private double Polynomial(double x)
        {
            double value = 0.0;
            for (int k = m_Coefficients.Length - 1; k >= 0; k--)
                value = value * x + m_Coefficients[k];
            return value;
        }

        private Vector<double> Basis(double x)
        {
            int first = m_HasOffset ? 0 : 1;
            return Vector<double>.Build.Dense(m_Coefficients.Length - first, j => Math.Pow(x, j + first));
        }
    }

    /// <summary>
    /// The calibration curve of a polynomial: linear, quadratic, cubic or of the order the
    /// calibration gives, with or without offset.
    /// </summary>
    public class LinearModelFunction : PolynomialModelFunction
    {
        private LinearModelFunction(double[] coefficients, bool hasOffset, CalibrationBaseFunction baseFunction)
            : base(coefficients, hasOffset, baseFunction)
        {
        }

        /// <summary>
        /// The curve of coefficients given by hand.
        /// </summary>
        public static LinearModelFunction FromCoefficients(double[] coefficients, CalibrationBaseFunction baseFunction)
        {
            return new LinearModelFunction(coefficients, true, baseFunction);
        }

        /// <summary>
        /// The curve fitted through the points; null where they do not determine it.
        /// </summary>
        public static LinearModelFunction Fit(IList<ICalibrationPoint> points, int order, bool hasOffset, CalibrationBaseFunction baseFunction)
        {
            double[] coefficients;
            Matrix<double> inverseNormalMatrix;
            double residualVariance;
            if (!TryFit(points, order, hasOffset, baseFunction, out coefficients, out inverseNormalMatrix, out residualVariance))
                return null;
            var function = new LinearModelFunction(coefficients, hasOffset, baseFunction);
            function.SetStatistics(inverseNormalMatrix, residualVariance, points.Count);
            return function;
        }
    }

    /// <summary>
    /// The straight line of a standard addition: the response of a sample over the amount spiked
    /// into it. Its offset is the response of what the sample held before spiking.
    /// </summary>
    public class StandardAdditionModelFunction : PolynomialModelFunction
    {
        private StandardAdditionModelFunction(double[] coefficients, bool hasOffset)
            : base(coefficients, hasOffset, CalibrationBaseFunction.Identity)
        {
        }

        /// <summary>
        /// The line fitted through the points; null where they do not determine it.
        /// </summary>
        public static StandardAdditionModelFunction Fit(IList<ICalibrationPoint> points)
        {
            double[] coefficients;
            Matrix<double> inverseNormalMatrix;
            double residualVariance;
            if (!TryFit(points, 1, true, CalibrationBaseFunction.Identity, out coefficients, out inverseNormalMatrix, out residualVariance))
                return null;
            var function = new StandardAdditionModelFunction(coefficients, true);
            function.SetStatistics(inverseNormalMatrix, residualVariance, points.Count);
            return function;
        }

        /// <summary>
        /// The line of the same slope through the origin: the amount it gives for a response is all
        /// the sample holds, the spiked amount included.
        /// </summary>
        public StandardAdditionModelFunction GetWithoutOffset()
        {
            return new StandardAdditionModelFunction(new[] { 0.0, GetCoefficientOfPolynomialTerm(1) }, false)
            {
                MinimumX = MinimumX,
                MaximumX = MaximumX
            };
        }
    }
}
