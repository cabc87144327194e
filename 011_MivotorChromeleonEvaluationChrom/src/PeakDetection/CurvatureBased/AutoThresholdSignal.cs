using System;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    /// <summary>
    /// A minimum height or area of the Smart detection that follows the signal noise: at each time the
    /// larger of the given minimum and the noise times the signal-to-noise ratio (for an area, times the
    /// peak width: the minimum peak width, at least the absolute minimum peak width).
    /// </summary>
    public class AutoThresholdSignal : ISignal<double>
    {
        private readonly ISignal<double> m_Noise;
        private readonly ISignal<double> m_SignalToNoiseRatio;
        private readonly ISignal<double> m_Minimum;
        private readonly ISignal<double> m_MinimumPeakWidth;

        /// <param name="noise">The signal noise (peak to peak).</param>
        /// <param name="signalToNoiseRatio">The minimum signal-to-noise ratio.</param>
        /// <param name="minimum">The minimum set by the detection parameters.</param>
        /// <param name="minimumPeakWidth">The minimum peak width of an area threshold; null for a height threshold.</param>
        public AutoThresholdSignal(ISignal<double> noise, ISignal<double> signalToNoiseRatio, ISignal<double> minimum, ISignal<double> minimumPeakWidth)
        {
            if (noise == null)
            {
                throw new ArgumentNullException("noise");
            }
            if (signalToNoiseRatio == null)
            {
                throw new ArgumentNullException("signalToNoiseRatio");
            }
            if (minimum == null)
            {
                throw new ArgumentNullException("minimum");
            }
            m_Noise = noise;
            m_SignalToNoiseRatio = signalToNoiseRatio;
            m_Minimum = minimum;
            m_MinimumPeakWidth = minimumPeakWidth;
        }

        /// <summary>The width below which no peak width counts in an area threshold (the effective smoothing filter width).</summary>
        public double AbsoluteMinimumPeakWidth { get; set; }

        public double At(double time)
        {
            double noiseThreshold = m_Noise.At(time) * m_SignalToNoiseRatio.At(time);
            if (m_MinimumPeakWidth != null)
            {
                noiseThreshold *= Math.Max(m_MinimumPeakWidth.At(time), AbsoluteMinimumPeakWidth);
            }
            return Math.Max(m_Minimum.At(time), noiseThreshold);
        }

        public double DoubleAt(double time)
        {
            return At(time);
        }
    }
}
