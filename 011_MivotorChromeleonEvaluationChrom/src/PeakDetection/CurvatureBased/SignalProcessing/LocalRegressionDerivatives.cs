/*
 * Smooths a signal and estimates its first and second derivative at each point by fitting a
 * Gaussian-weighted quadratic to the neighbouring points. Smoothed, Slope and Curvature are each
 * created on first access over Signal, with one of the three compute methods as the per-index
 * function. Each of those methods calls MoveToIndex, which does the fit and leaves all three
 * results in the m_Last fields, and then returns one of them.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing
{
    public class LocalRegressionDerivatives : IDerivatives
    {
        /// <summary>
        /// Threshold below which a spread term from the fit counts as zero, so the fit falls back
        /// to the raw point.
        /// </summary>
        const double Epsilon = 1e-12;

        /// <summary>
        /// Results of the most recent MoveToIndex call, read straight after it by the compute
        /// methods.
        /// </summary>
        private double m_LastSlope;
        private double m_LastCurvature;
        private double m_LastSmoothed;
        private int    m_LastIndex = -1;

        /// <summary>
        /// Built lazily by the property getters; null until first accessed.
        /// </summary>
        private YFuncDataPointList m_Smoothed;
        private YFuncDataPointList m_Slope;
        private YFuncDataPointList m_Curvature;

        /// <summary>
        /// Signal of input
        /// </summary>
        /// <value>Signal of input <see cref="IDataPointList"/></value>
        public IDataPointList Signal { get; private set; }
        /// <summary>
        /// Smoothed signal
        /// </summary>
        /// <value>Smoothed signal <see cref="IDataPointList"/></value>
        public IDataPointList Smoothed
        {
            get 
            { 
                if (m_Smoothed == null)
                {
                  m_Smoothed = new YFuncDataPointList(Signal, ComputeSmoothed);
                }
                return m_Smoothed;
            }
        }
        /// <summary>
        /// Signal slope
        /// </summary>
        /// <value>Slope <see cref="IDataPointList"/></value>
        public IDataPointList Slope
        {
            get
            {
                if (m_Slope == null)
                {
                    m_Slope = new YFuncDataPointList(Signal, ComputeSlope);
                }
                return m_Slope;
            }
        }
        /// <summary>
        /// Signal curvature
        /// </summary>
        /// <value>Curvature <see cref="IDataPointList"/></value>
        public IDataPointList Curvature
        {
            get
            {
                if (m_Curvature == null)
                {
                    m_Curvature = new YFuncDataPointList(Signal, ComputeCurvature);
                }
                return m_Curvature;
            }
        }

        /// <summary>
        /// Width of the smoothing window
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">
        /// The source signal for the derivatives.
        /// </param>
        /// <param name="width">Width of the smoothing window</param>
        public LocalRegressionDerivatives(
            IDataPointList source,
            double width
            )
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // A width of zero is accepted; the neighbours then get weight exp(-infinity) = 0.
            if (width < 0.0)
            {
                throw new ArgumentException(Resources.ErrorMustBeGreaterOrEqualZero, "width");
            }
            this.Signal = source;
            this.Width = width;
        }

        /// <summary>
        /// Move to desired index
        /// </summary>
        private void MoveToIndex(int index)
        {
            if (index != m_LastIndex)
            {
                // Half the window width is the unit used to scale distances from the centre point.
                var h = this.Width / 2.0d;
                var pc = this.Signal[index];

                // move the datapoint to zero-center for numeric precicion
                var xc = pc.X;

                // The centre point enters with weight 1 and offset 0, so it adds only to n1 and
                // y0.
                var n1 = 1.0d;
                var x1 = 0.0d;
                var x2 = 0.0d;
                var x3 = 0.0d;
                var x4 = 0.0d;
                var x5 = 0.0d;
                var y0 = pc.Y;
                var yx = 0.0d;
                var yx2 = 0.0d;

                // Walks outward from index, first to the left (s = -1), then to the right (s =
                // +1).
                for (int s = -1; s <= 1; s += 2)
                {
                    var i = index + s;
                    while (i >= 0 && i < this.Signal.Count)
                    {
                        var pxy = this.Signal[i];

                        // normalize coordinates to center at one standard deviation width
                        var x = Math.Abs(pxy.X - pc.X) / h;

                        // The direct neighbours are always taken, even outside the window; farther
                        // points stop the walk once they lie more than h away. With Width 2 (h =
                        // 1), a point 0.5 away gives x = 0.5 and weight exp(-0.03125), about
                        // 0.969.
                        if (x > 1.0d && Math.Abs(i - index) > 1)
                        {
                            break;
                        }

                        // apply Gausian weighting window
                        var w = Math.Exp(-(x * x) / 8.0);

                        // Offsets are measured from the centre point's X, so at the centre the
                        // quadratic's value is its constant term, its slope is b and its second
                        // derivative is 2c.
                        var xc1 = pxy.X - xc;
                        var xc2 = xc1 * xc1;
                        var xc3 = xc2 * xc1;
                        var xc4 = xc3 * xc1;

                        // compute polynomial regression parameters
                        n1 += w * 1.0d;

                        x1 += w * xc1;
                        x2 += w * xc2;
                        x3 += w * xc2;
                        x4 += w * xc3;
                        x5 += w * xc4;

                        var y = pxy.Y;

                        y0 += w * y;
                        yx += w * xc1 * y;
                        yx2 += w * xc2 * y;

                        i += s;
                    }
                }

                // Fallback when the fit is degenerate: the raw Y, zero slope and zero curvature. A
                // single-point signal ends up here, because with no neighbours sxxc is 0.
                m_LastSmoothed = pc.Y;
                m_LastSlope = 0.0;
                m_LastCurvature = 0.0;


                var j = (Math.Sqrt(n1));
                var xbar = x1 / j;
                var x2bar = x2 / j;
                var sxxc = Math.Sqrt(x3 - (xbar * xbar));

                // Each spread term is checked before it is used as a divisor.
                if (Math.Abs(sxxc) > Epsilon)
                {
                    var sycxx = (x4 - (xbar * x2bar)) / sxxc;
                    var sxxcxx = Math.Sqrt(x5 - (x2bar * x2bar) - (sycxx * sycxx));

                    if (Math.Abs(sxxcxx) > Epsilon)
                    {
                        // polynomial regression test
                        var yb = y0 / j;
                        var sycy = ((yx - yb * xbar) / sxxc);
                        var sycxy = ((yx2 - (yb * x2bar) - (sycy * sycxx)) / sxxcxx);

                        // the coefficients of the a + bx + cx^2 polynomial
                        var c = sycxy / sxxcxx;
                        var b = (sycy - c * sycxx) / sxxc;
                        var ax = (yb - b * xbar - c * x2bar) / j;

                        m_LastSmoothed = ax;
                        m_LastSlope = b;
                        // Curvature is the second derivative 2c of a + bx + cx².
                        m_LastCurvature = 2.0 * c;
                    }
                }
            }
        }


        /// <summary>
        /// Each compute method runs the fit for its index and returns one of its three results.
        /// </summary>
        private double ComputeSmoothed(int index)
        {
            MoveToIndex(index);
            return m_LastSmoothed;
        }

        private double ComputeSlope(int index)
        {
            MoveToIndex(index);
            return m_LastSlope;
        }

        private double ComputeCurvature(int index)
        {
            MoveToIndex(index);
            return m_LastCurvature;
        }
    }
}
