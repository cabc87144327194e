/*
 * Smooths a stream of detector points with a recursive filter whose kind comes from the device's
 * Filter value. Reset_IIR clears the history and zeroes the taps. CalculateCoefficientsForPass1
 * then fills the low taps from response time and data rate, CalculateCoefficientsForPass2 widens
 * them for filter 3, and each computed tap is also written to the device's coefficient lists.
 * Next_IIR combines the newest inputs and past outputs with those taps, primes its history from
 * the first point, and shifts the history by one slot after each output.
 */
namespace Mivotor.VWD3000
{ 
    using System;
    using Mivotor.VWD3000.Properties;
    
    /// <summary>
    /// Cascaded IIR smoothing of the detector signal. Taps a[0..5] and b[1..5] are applied to up to
    /// five past inputs and outputs. Pass 1 fills the low taps, and for filter 3 pass 2 cascades a
    /// second section into them (the device copy keeps that section in A[5..7] and B[6..7]). The
    /// history and coefficients are guarded by thisLock.
    /// </summary>
    internal class IIR_Filter
    {
        /// <summary>
        /// Supplies the Filter selection and the coefficient lists, which are read for filter -1
        /// and written for filters 1 to 3.
        /// </summary>
        private IFilterable m_device;
        /// <summary>
        /// Input history of 11 points with the newest at index 10; null until the first Next_IIR
        /// call after a reset, which primes it.
        /// </summary>
        private DoubleDataPoint[] m_iir_xa;
        /// <summary>
        /// Output history of 10 values with the newest at index 9.
        /// </summary>
        private double[] m_iir_ya;
        private double[] m_a;
        private double[] m_b;
        private object thisLock = new Object();

        public IIR_Filter(IFilterable device)
        {
            m_device = device;
            Reset_IIR();
        }
        /// <summary>
        /// Drops the history so the next point primes it again, and replaces the taps with fresh
        /// zero arrays; until a coefficient pass runs, any non-zero filter outputs 0.
        /// </summary>
        internal void Reset_IIR()
        {
            lock( thisLock )
            {
                m_iir_xa = null;
                m_iir_ya = null;
                m_a = new double[11];
                m_b = new double[10];
            }
        }
        /// <summary>
        /// Leaves the taps unchanged when the response time is zero, the filter is unset, or the
        /// filter is 0.
        /// </summary>
        internal void CalculateCoefficientsForPass1(double ResponseTimeS, double DataCollectionRateHz)
        {
            int i;
            int j;
            double U;
            double U2;

            if (ResponseTimeS == 0)
                return;
            // Clamps the response time to at least two sample periods; for example, at 10 Hz a 0.1
            // s request gives 0.1 * 10 = 1 < 2, so it becomes 0.2 s.
            if ((ResponseTimeS * DataCollectionRateHz) < 2)
                ResponseTimeS = 2 / DataCollectionRateHz;
            double SlewTime = 1 / DataCollectionRateHz;

            int? filter = Device.Filter;
            if (!filter.HasValue)
                return;
            switch (filter.Value)
            {
                case 0:
                    return;
                // Copies device-held coefficients into the local taps, A[0..10] and B[0..9]; every
                // one of those entries must hold a value or the inner .Value access throws.
                case -1:
                    for (i = 0; i < m_a.Length; i++)
                        m_a[i] = Device.IirCoefficientsA[i].Value.Value;
                    for (j = 0; j < m_b.Length; j++)
                        m_b[j] = Device.IirCoefficientsB[j].Value.Value;
                    break;
                // First-order low-pass with T the sample period and tau the response time: a0 = 1
                // - exp(-2.2 T/tau) and b1 = exp(-2.2 T/tau), so a0 + b1 = 1 and a constant input
                // passes unchanged. For example, T = 0.1 s and tau = 1 s give b1 = exp(-0.22) ≈
                // 0.8025 and a0 ≈ 0.1975.
                case 1:
                    m_a[0] = 1 - Math.Exp(-2.2 * SlewTime / ResponseTimeS);
                    m_b[1] = Math.Exp(-2.2 * SlewTime / ResponseTimeS);
                    Device.IirCoefficientsA[0].Update( m_a[0]);
                    Device.IirCoefficientsA[1].Update(0.0);
                    Device.IirCoefficientsA[2].Update(0.0);
                    Device.IirCoefficientsA[3].Update(0.0);
                    Device.IirCoefficientsA[4].Update(0.0);
                    Device.IirCoefficientsA[5].Update(0.0);
                    Device.IirCoefficientsA[6].Update(0.0);
                    Device.IirCoefficientsA[7].Update(0.0);
                    Device.IirCoefficientsA[8].Update (0.0);
                    Device.IirCoefficientsA[9].Update (0.0);
                    Device.IirCoefficientsA[10].Update (0.0);
                    Device.IirCoefficientsB[1].Update(m_b[1]);
                    Device.IirCoefficientsB[2].Update(0.0);
                    Device.IirCoefficientsB[3].Update(0.0);
                    Device.IirCoefficientsB[4].Update(0.0);
                    Device.IirCoefficientsB[5].Update(0.0);
                    Device.IirCoefficientsB[6].Update(0.0);
                    Device.IirCoefficientsB[7].Update(0.0);
                    Device.IirCoefficientsB[8].Update(0.0);
                    Device.IirCoefficientsB[9].Update(0.0);
                    Device.IirCoefficientsB[10].Update(0.0);
                    break;
                // Second-order section with U = tan(0.522 T/tau): the numerator taps are a0, 2a0,
                // a0 over the shared term D = 1 + 4.2076U + 11.4878U². The DC gain
                // (a0+a1+a2)/(1-b1-b2) works out to 4·11.4878U²/D divided by the same value, which
                // is 1.
                case 2:
                    U = Math.Tan(0.522 
                        * SlewTime / ResponseTimeS);
                    m_a[0] = 11.4878004768712 * U * U / (1 
                        + 4.2075787943592555 * U + 11.4878004768712 * U * U);
                    m_a[1] = 2 * m_a[0];
                    m_a[2] = m_a[0];
                    m_b[1] = 2 * (1 - 11.4878004768712
                        * U * U) / (1 + 4.2075787943592555
                        * U + 11.4878004768712 * U * U);
                    m_b[2] = - (1 - 4.2075787943592555
                        * U + 11.4878004768712 * U * U) / (1 
                        + 4.2075787943592555
                        * U + 11.4878004768712 * U * U);
                    Device.IirCoefficientsA[0].Update(m_a[0]);
                    Device.IirCoefficientsA[1].Update(m_a[1]);
                    Device.IirCoefficientsA[2].Update(m_a[2]);
                    Device.IirCoefficientsA[3].Update(0.0);
                    Device.IirCoefficientsA[4].Update(0.0);
                    Device.IirCoefficientsB[1].Update(m_b[1]);
                    Device.IirCoefficientsB[2].Update(m_b[2]);
                    Device.IirCoefficientsB[3].Update(0.0);
                    Device.IirCoefficientsB[4].Update(0.0);
                    Device.IirCoefficientsB[5].Update(0.0);
                    break;
                // Uses the same formula as filter 2; this section is the first stage, which pass 2
                // multiplies with its own.
                case 3:
                    U2 = Math.Tan(0.522 
                        * SlewTime / ResponseTimeS);
                    m_a[0] = 11.4878004768712 * U2 * U2 / (1 
                        + 4.2075787943592555 * U2 + 11.4878004768712 * U2 * U2);
                    m_a[1] = 2 * m_a[0];
                    m_a[2] = m_a[0];
                    m_b[1] = 2 * (1 - 11.4878004768712
                        * U2 * U2) / (1
                        + 4.2075787943592555
                        * U2 + 11.4878004768712 * U2 * U2);
                    m_b[2] = -(1 - 4.2075787943592555
                        * U2 + 11.4878004768712 * U2 * U2) / (1
                        + 4.2075787943592555
                        * U2 + 11.4878004768712 * U2 * U2);
                    Device.IirCoefficientsA[0].Update(m_a[0]);
                    Device.IirCoefficientsA[1].Update(m_a[1]);
                    Device.IirCoefficientsA[2].Update(m_a[2]);
                    Device.IirCoefficientsA[3].Update(0.0);
                    Device.IirCoefficientsA[4].Update(0.0);
                    Device.IirCoefficientsB[1].Update(m_b[1]);
                    Device.IirCoefficientsB[2].Update(m_b[2]);
                    Device.IirCoefficientsB[3].Update(0.0);
                    Device.IirCoefficientsB[4].Update(0.0);
                    Device.IirCoefficientsB[5].Update(0.0);
                    break;
                // Any filter value outside -1 to 3 throws.
                default:
                    throw new ArgumentException(Resources.ae_nextIIR_improperFilterValue);
            }
        }
        
        /// <summary>
        /// Only filter 3 has a second section here; other known filter values leave its
        /// coefficients as they are. It must run once, right after pass 1, because it cascades onto
        /// the section that pass 1 has just written.
        /// </summary>
        internal void CalculateCoefficientsForPass2(double ResponseTimeS, double DataCollectionRateHz)
        {

            double U;
            if (ResponseTimeS == 0)
                return;
            // Applies the same clamp as pass 1, so both sections are designed for the same
            // effective response time.
            if ((ResponseTimeS * DataCollectionRateHz) < 2)
                ResponseTimeS = 2 / DataCollectionRateHz;
            double SlewTime = 1 / DataCollectionRateHz;
            int? filter = Device.Filter;
            if (!filter.HasValue)
                return;
            switch (filter.Value)
            {
                // Values -1 to 2 leave the taps alone; with -1 the copied device taps stay exactly
                // as loaded.
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    // This cascades the section with pass 1 locally into m_a[0..4] and m_b[1..4],
                    // so the filter runs both sections. The device copy keeps pass 1 in A[0..4] and
                    // this section in A[5..7].
                    U = Math.Tan(0.522 
                        * SlewTime / ResponseTimeS);
                    // The second stage swaps in 9.1401 and 5.7924 for 11.4878 and 4.2076; its DC
                    // gain is also 1, so the cascade keeps the level of a constant input.
                    double a0 = 9.14013089027793 * U * U / (1 
                        + 5.7924212056407445 * U + 9.14013089027793 * U * U);
                    double a1 = 2 * a0;
                    double a2 = a0;
                    double b1 = 2 * (1 - 9.14013089027793
                        * U * U) / (1 + 5.7924212056407445
                        * U + 9.14013089027793 * U * U);
                    double b2 = - (1 - 5.7924212056407445
                        * U + 9.14013089027793 * U * U) / (1 + 5.7924212056407445
                        * U + 9.14013089027793 * U * U);
                    // Snapshots the pass-1 taps before overwriting them, because every new tap is
                    // built from the old ones.
                    double p0 = m_a[0], p1 = m_a[1], p2 = m_a[2], q1 = m_b[1], q2 = m_b[2];
                    // The numerator taps are the convolution of (p0, p1, p2) with (a0, a1, a2),
                    // which gives five taps.
                    m_a[0] = p0 * a0;
                    m_a[1] = p0 * a1 + p1 * a0;
                    m_a[2] = p0 * a2 + p1 * a1 + p2 * a0;
                    m_a[3] = p1 * a2 + p2 * a1;
                    m_a[4] = p2 * a2;
                    // Each section's denominator has the form 1 - q1 z^-1 - q2 z^-2. The product
                    // is 1 - (q1+b1)z^-1 - (q2+b2-q1·b1)z^-2 + (q1·b2+q2·b1)z^-3 + q2·b2 z^-4, so
                    // the stored feedback taps carry these signs.
                    m_b[1] = q1 + b1;
                    m_b[2] = q2 + b2 - q1 * b1;
                    m_b[3] = -(q1 * b2 + q2 * b1);
                    m_b[4] = -(q2 * b2);
                    Device.IirCoefficientsA[5].Update(a0);
                    Device.IirCoefficientsA[6].Update(a1);
                    Device.IirCoefficientsA[7].Update(a2);
                    Device.IirCoefficientsA[8].Update(0.0);
                    Device.IirCoefficientsA[9].Update(0.0);
                    Device.IirCoefficientsA[10].Update(0.0);
                    Device.IirCoefficientsB[6].Update( b1);
                    Device.IirCoefficientsB[7].Update( b2);
                    Device.IirCoefficientsB[8].Update(0.0);
                    Device.IirCoefficientsB[9].Update(0.0);
                    Device.IirCoefficientsB[10].Update(0.0);
                    break;
                default:
                    throw new ArgumentException(Resources.ae_nextIIR_improperFilterValue);
            }
        }

        /// <summary>
        /// Always returns true, and yOut carries the input's retention with the filtered value.
        /// Filter 0 hands the input point straight through without touching the history.
        /// </summary>
        internal bool Next_IIR(DoubleDataPoint xIn, out DoubleDataPoint yOut)
        {
            yOut = null;
            int i;
            int j;
            double value;
            int k;
            int m;

            // An unset Filter compares unequal to 0, so it takes the filtering path with whatever
            // taps are loaded.
            if (Device.Filter == 0)
            {
                yOut = xIn;
                return true;
            }
            lock (thisLock)
            {
                // On the first point after a reset, fills both histories with that point so the
                // filter starts settled at its level instead of ramping up from zero. Because a0 +
                // b1 = 1 for filter 1, and the taps sum to 1 for filters 2 and 3, the first output
                // equals the input.
                if (m_iir_xa == null)
                {
                    m_iir_xa = new DoubleDataPoint[11];
                    m_iir_ya = new double[10];
                    for (i = 0; i < (11 - 1); i++)
                        m_iir_xa[i] = xIn;
                    for (j = 0; j < 10; j++)
                        m_iir_ya[j] = xIn.Data;
                }
                m_iir_xa[10] = xIn;
                // Computes y[n] = a0·x[n] + … + a5·x[n-5] + b1·y[n-1] + … + b5·y[n-5]; m_b[0] and
                // the older slots xa[0..4] and ya[0..4] are never read.
                value = m_a[0]  * m_iir_xa[10].Data + m_a[1] * m_iir_xa[9].Data + m_a[2] * m_iir_xa[8].Data + m_a[3] * m_iir_xa[7].Data + m_a[4]
                        * m_iir_xa[6].Data + m_a[5] * m_iir_xa[5].Data + m_b[1] * m_iir_ya[9] + m_b[2] * m_iir_ya[8] + m_b[3] * m_iir_ya[7] + m_b[4]
                        * m_iir_ya[6] + m_b[5] * m_iir_ya[5];
                yOut = new DoubleDataPoint(xIn.Retention, value);
                // Shifts both histories one slot toward index 0, so at the next call this input
                // becomes x[n-1] and this output becomes y[n-1].
                for (k = 0; k < (11 - 1); k++)
                    m_iir_xa[k] = m_iir_xa[k + 1];
                for (m = 0; m < (10 - 1); m++)
                    m_iir_ya[m] = m_iir_ya[m + 1];
                m_iir_ya[9] = value;
            }
            return true;
        }
        private IFilterable Device
        {
            get
            {
                return this.m_device;
            }
        }
    }
}
