using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions
{
    /// <summary>
    /// The polyline through the points (the mean Y of points of equal X), continued beyond the
    /// outermost points along the first and the last segment.
    /// </summary>
    public class PointToPointModelFunction : ModelFunction
    {
        private readonly double[] m_X;
        private readonly double[] m_Y;

        private PointToPointModelFunction(double[] x, double[] y)
        {
            m_X = x;
            m_Y = y;
        }

        public override int ParameterCount
        {
            get { return m_X.Length; }
        }

        /// <summary>
        /// The polyline through the points; null where they have fewer than two X values.
        /// </summary>
        public static PointToPointModelFunction Fit(IList<ICalibrationPoint> points)
        {
            var nodes = points.GroupBy(p => p.Point.X).OrderBy(g => g.Key).Select(g => new { X = g.Key, Y = g.Average(p => p.Point.Y) }).ToList();
            if (nodes.Count < 2)
                return null;
            return new PointToPointModelFunction(nodes.Select(n => n.X).ToArray(), nodes.Select(n => n.Y).ToArray());
        }

        public override double Evaluate(double x)
        {
            int i = 1;
            while (i < m_X.Length - 1 && x > m_X[i])
                i++;
            return m_Y[i - 1] + (m_Y[i] - m_Y[i - 1]) * (x - m_X[i - 1]) / (m_X[i] - m_X[i - 1]);
        }
    }
}
