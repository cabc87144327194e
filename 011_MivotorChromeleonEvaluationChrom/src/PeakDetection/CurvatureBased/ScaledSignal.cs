/*
 * Multiplies a factor signal and a data signal point by point: At(t) returns Factor.At(t) *
 * Signal.At(t), computed on each call with no stored result. Both inputs are required and a null
 * throws. The double constructor wraps a constant in a StepSignal, so a factor of 5 and a signal
 * value of 0.002 give 0.01 at every time.
 */
using System;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    /// <summary>
    /// A double signal multiplying a buffered signal with a factor.
    /// </summary>
    public class ScaledSignal : ISignal<double>
    {
        readonly ISignal<double> m_Factor;
        readonly ISignal<double> m_Signal;

        public ISignal<double> Signal
        {
            get
            {
                return m_Signal;
            }
        }

        public ISignal<double> Factor
        {
            get
            {
                return m_Factor;
            }
        }

        public ScaledSignal(ISignal<double> factor, ISignal<double> signal)
        {
            if (factor == null)
            {
                throw new ArgumentNullException("factor");
            }
            if (signal == null)
            {
                throw new ArgumentNullException("signal");
            }

            m_Signal = signal;
            m_Factor = factor;
        }

        public ScaledSignal(double factor, ISignal<double> signal) :
            this(new StepSignal<double>(factor), signal)
        {
        }

        public double At(double time)
        {
            // Reads both inputs at the same time on every call.
            return m_Factor.At(time) * m_Signal.At(time);
        }

        public double DoubleAt(double time)
        {
            return At(time);
        }

        public override string ToString()
        {
            return string.Format("ScaledSignal({0} * {1})", m_Factor, m_Signal);
        }
    }
}
