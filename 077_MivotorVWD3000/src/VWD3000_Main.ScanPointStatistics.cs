/*
 * Turns raw detector readings into averaged, offset-corrected values and keeps running per-band
 * statistics for them; it also sends queued commands. CalculateAbsorption is a pure helper. It
 * subtracts offsets that grow linearly with integration time from a measurement sum and a
 * reference sum, then returns the base-10 log of their ratio. StoreScanPoint first appends each
 * raw point to CurrentScan. It then corrects and averages the point and folds it into count, sum,
 * max, min and average properties for fixed wavelength bands, so those properties accumulate over
 * all calls. ProcessSendQueue empties m_SendQueue through Driver.Comm.Send.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.VWD3000
{
    internal partial class VWD3000_Main
    {
        /// <summary>
        /// N must be nonzero, because M / N is integer division and throws DivideByZeroException
        /// when N is 0.
        /// </summary>
        internal static double CalculateAbsorption(int intTime500us, uint M,
            uint R, uint N, int Dm1, int Dr1, int Deltam, int Deltar, int delta,
            int f)
        {
            // Integer division drops the remainder, so intTime500us values of 10 and 11 both give
            // i = 5.
            int i = intTime500us / 2;

            // Each offset is linear in i: i = 1 gives exactly Dm1, and i = 5 gives Dm1 + 0.04 *
            // Deltam.
            double Dm = Dm1 + 0.01 * Deltam * (i - 1);
            double Dr = Dr1 + 0.01 * Deltar * (i - 1);

            // M / N is uint division, so the quotient is truncated before f scales it. For
            // example, M = 1000, N = 3 and f = 2 give 333*2 = 666, not 666.67.
            double Fm = f * (M / N);

            double Dl = 0;

            // The extra term starts only above 400000 and is zero at that threshold, so it rises
            // without a jump. For example, f = 2 and M / N = 250000 give Fm = 500000 and Dl =
            // (5000 - 4000) * delta / 100000 = 0.01 * delta.
            if (Fm > 400000)
            {
                Dl = (0.01 * Fm - 4000) * (delta / 100000.0);
            }

            // Multiplying uint N by a double promotes the whole expression to double, so the
            // subtractions cannot wrap around as uint would. A zero denominator makes T infinite,
            // or NaN when the numerator is zero too.
            double T = (R - N * Dr) / (M - N * (Dm + Dl));

            // Positive infinity is the result whenever T is not greater than zero, and a NaN T
            // also ends here because the comparison is false.
            double A = double.PositiveInfinity;

            // Common rule: if AU is equal to zero or negative then log10 can not
            // be calculated.
            if (T > 0)
            {
                // Math.Log with base 10 gives 2 for T = 100 and a negative value for T between 0
                // and 1.
                A = Math.Log(T, 10);
            }

            return A;
        }

        /// <summary>
        /// The point is recorded raw first, then corrected and averaged, and finally added to the
        /// band statistics, which keep growing across calls.
        /// </summary>
        internal void StoreScanPoint(double wvlNm, int intTime500us,
            uint measmDataSum, uint refDataSum, uint nofSamples)
        {
            // CurrentScan receives the uncorrected sums and the original sample count, before any
            // offset subtraction or scaling.
            CurrentScan.Add(wvlNm, intTime500us, measmDataSum, refDataSum,
                nofSamples);

            // The per-sample offsets follow the same i derivation and linear model as
            // CalculateAbsorption, but take their values from the DC properties.
            int i = intTime500us / 2;

            double measmFlow = DCMeasm.Value + 0.01 * DCSlopeMeasm.Value * (i - 1);
            double refFlow = DCRef.Value + 0.01 * DCSlopeRef.Value * (i - 1);

            // The input values are sums over nofSamples readings, so the per-sample offsets are
            // scaled to match. For example, an offset of 5 with 20 samples removes 100 from the
            // sum.
            measmFlow *= nofSamples;
            refFlow *= nofSamples;

            // The arithmetic is done in double, so a sum smaller than its offset gives a negative
            // value, not a wrapped uint. If nofSamples is 0, the divisions that follow give
            // infinity or NaN without throwing.
            double M = measmDataSum - measmFlow;
            double R = refDataSum - refFlow;

            // calculate the average for the single wavelength point
            M /= nofSamples;
            R /= nofSamples;

            // Only the measurement average is rescaled by 100 / FlowCell(wvlNm); the reference
            // average R stays unscaled.
            M = M * 100 / FlowCell(wvlNm);
            // Bands are half-open, [low, high). A wavelength below 190 or at 900 and above updates
            // no band, and is only kept in CurrentScan.
            if (190 <= wvlNm && wvlNm < 210)
            {
                m_prop_190_210_Measm_Num++;

                m_prop_190_210_Measm.Update(m_prop_190_210_Measm.Value + M);

                if (M > m_prop_190_210_Measm_Max.Value)
                {
                    m_prop_190_210_Measm_Max.Update(M);
                }
                // A minimum of 0 counts as not yet set, so the first value in a band seeds it and
                // later values only replace it when smaller.
                if (0 == m_prop_190_210_Measm_Min.Value)
                {
                    m_prop_190_210_Measm_Min.Update(M);
                }
                if (M < m_prop_190_210_Measm_Min.Value)
                {
                    m_prop_190_210_Measm_Min.Update(M);
                }

                // The average is recomputed on every point as sum / count. Two points of 100 and
                // 80 give a count of 2, a sum of 180 and an average of 90.
                m_prop_190_210_Measm_Avg.Update(m_prop_190_210_Measm.Value /
                    m_prop_190_210_Measm_Num);
            }
            if (210 <= wvlNm && wvlNm < 250)
            {
                m_prop_210_250_Measm_Num++;

                m_prop_210_250_Measm.Update(m_prop_210_250_Measm.Value + M);

                if (M > m_prop_210_250_Measm_Max.Value)
                {
                    m_prop_210_250_Measm_Max.Update(M);
                }
                if (0 == m_prop_210_250_Measm_Min.Value)
                {
                    m_prop_210_250_Measm_Min.Update(M);
                }
                if (M < m_prop_210_250_Measm_Min.Value)
                {
                    m_prop_210_250_Measm_Min.Update(M);
                }

                m_prop_210_250_Measm_Avg.Update(m_prop_210_250_Measm.Value /
                    m_prop_210_250_Measm_Num);
            }
            if (250 <= wvlNm && wvlNm < 300)
            {
                m_prop_250_300_Measm_Num++;

                m_prop_250_300_Measm.Update(m_prop_250_300_Measm.Value + M);

                if (M > m_prop_250_300_Measm_Max.Value)
                {
                    m_prop_250_300_Measm_Max.Update(M);
                }
                if (0 == m_prop_250_300_Measm_Min.Value)
                {
                    m_prop_250_300_Measm_Min.Update(M);
                }
                if (M < m_prop_250_300_Measm_Min.Value)
                {
                    m_prop_250_300_Measm_Min.Update(M);
                }

                m_prop_250_300_Measm_Avg.Update(m_prop_250_300_Measm.Value /
                    m_prop_250_300_Measm_Num);
            }
            if (300 <= wvlNm && wvlNm < 600)
            {
                m_prop_300_600_Measm_Num++;

                m_prop_300_600_Measm.Update(m_prop_300_600_Measm.Value + M);

                if (M > m_prop_300_600_Measm_Max.Value)
                {
                    m_prop_300_600_Measm_Max.Update(M);
                }
                if (0 == m_prop_300_600_Measm_Min.Value)
                {
                    m_prop_300_600_Measm_Min.Update(M);
                }
                if (M < m_prop_300_600_Measm_Min.Value)
                {
                    m_prop_300_600_Measm_Min.Update(M);
                }

                m_prop_300_600_Measm_Avg.Update(m_prop_300_600_Measm.Value /
                    m_prop_300_600_Measm_Num);
            }

            // This band overlaps 300–600, so a point at 450 nm updates both sets of statistics.
            if (400 <= wvlNm && wvlNm < 500)
            {
                m_prop_400_500_Measm_Num++;

                m_prop_400_500_Measm.Update(m_prop_400_500_Measm.Value + M);

                if (M > m_prop_400_500_Measm_Max.Value)
                {
                    m_prop_400_500_Measm_Max.Update(M);
                }
                if (0 == m_prop_400_500_Measm_Min.Value)
                {
                    m_prop_400_500_Measm_Min.Update(M);
                }
                if (M < m_prop_400_500_Measm_Min.Value)
                {
                    m_prop_400_500_Measm_Min.Update(M);
                }

                m_prop_400_500_Measm_Avg.Update(m_prop_400_500_Measm.Value /
                    m_prop_400_500_Measm_Num);
            }
            // For 500 ≤ wvlNm < 600 this band overlaps 300–600, so such points are counted twice
            // across bands.
            if (500 <= wvlNm && wvlNm < 900)
            {
                m_prop_500_900_Measm_Num++;

                m_prop_500_900_Measm.Update(m_prop_500_900_Measm.Value + M);

                if (M > m_prop_500_900_Measm_Max.Value)
                {
                    m_prop_500_900_Measm_Max.Update(M);
                }
                if (0 == m_prop_500_900_Measm_Min.Value)
                {
                    m_prop_500_900_Measm_Min.Update(M);
                }
                if (M < m_prop_500_900_Measm_Min.Value)
                {
                    m_prop_500_900_Measm_Min.Update(M);
                }

                m_prop_500_900_Measm_Avg.Update(m_prop_500_900_Measm.Value /
                    m_prop_500_900_Measm_Num);
            }

            // The reference blocks repeat the same bands and the same min/max/average rules, but
            // apply them to R.
            if (190 <= wvlNm && wvlNm < 210)
            {
                m_prop_190_210_Ref_Num++;

                m_prop_190_210_Ref.Update(m_prop_190_210_Ref.Value + R);

                if (R > m_prop_190_210_Ref_Max.Value)
                {
                    m_prop_190_210_Ref_Max.Update(R);
                }
                if (0 == m_prop_190_210_Ref_Min.Value)
                {
                    m_prop_190_210_Ref_Min.Update(R);
                }
                if (R < m_prop_190_210_Ref_Min.Value)
                {
                    m_prop_190_210_Ref_Min.Update(R);
                }

                m_prop_190_210_Ref_Avg.Update(m_prop_190_210_Ref.Value /
                    m_prop_190_210_Ref_Num);
            }
            if (210 <= wvlNm && wvlNm < 250)
            {
                m_prop_210_250_Ref_Num++;

                m_prop_210_250_Ref.Update(m_prop_210_250_Ref.Value + R);

                if (R > m_prop_210_250_Ref_Max.Value)
                {
                    m_prop_210_250_Ref_Max.Update(R);
                }
                if (0 == m_prop_210_250_Ref_Min.Value)
                {
                    m_prop_210_250_Ref_Min.Update(R);
                }
                if (R < m_prop_210_250_Ref_Min.Value)
                {
                    m_prop_210_250_Ref_Min.Update(R);
                }

                m_prop_210_250_Ref_Avg.Update(m_prop_210_250_Ref.Value /
                    m_prop_210_250_Ref_Num);
            }
            if (250 <= wvlNm && wvlNm < 300)
            {
                m_prop_250_300_Ref_Num++;

                m_prop_250_300_Ref.Update(m_prop_250_300_Ref.Value + R);

                if (R > m_prop_250_300_Ref_Max.Value)
                {
                    m_prop_250_300_Ref_Max.Update(R);
                }
                if (0 == m_prop_250_300_Ref_Min.Value)
                {
                    m_prop_250_300_Ref_Min.Update(R);
                }
                if (R < m_prop_250_300_Ref_Min.Value)
                {
                    m_prop_250_300_Ref_Min.Update(R);
                }

                m_prop_250_300_Ref_Avg.Update(m_prop_250_300_Ref.Value /
                    m_prop_250_300_Ref_Num);
            }
            if (300 <= wvlNm && wvlNm < 600)
            {
                m_prop_300_600_Ref_Num++;

                m_prop_300_600_Ref.Update(m_prop_300_600_Ref.Value + R);

                if (R > m_prop_300_600_Ref_Max.Value)
                {
                    m_prop_300_600_Ref_Max.Update(R);
                }
                if (0 == m_prop_300_600_Ref_Min.Value)
                {
                    m_prop_300_600_Ref_Min.Update(R);
                }
                if (R < m_prop_300_600_Ref_Min.Value)
                {
                    m_prop_300_600_Ref_Min.Update(R);
                }

                m_prop_300_600_Ref_Avg.Update(m_prop_300_600_Ref.Value /
                    m_prop_300_600_Ref_Num);
            }

            if (400 <= wvlNm && wvlNm < 500)
            {
                m_prop_400_500_Ref_Num++;

                m_prop_400_500_Ref.Update(m_prop_400_500_Ref.Value + R);

                if (R > m_prop_400_500_Ref_Max.Value)
                {
                    m_prop_400_500_Ref_Max.Update(R);
                }
                if (0 == m_prop_400_500_Ref_Min.Value)
                {
                    m_prop_400_500_Ref_Min.Update(R);
                }
                if (R < m_prop_400_500_Ref_Min.Value)
                {
                    m_prop_400_500_Ref_Min.Update(R);
                }

                m_prop_400_500_Ref_Avg.Update(m_prop_400_500_Ref.Value /
                    m_prop_400_500_Ref_Num);
            }
            if (500 <= wvlNm && wvlNm < 900)
            {
                m_prop_500_900_Ref_Num++;

                m_prop_500_900_Ref.Update(m_prop_500_900_Ref.Value + R);

                if (R > m_prop_500_900_Ref_Max.Value)
                {
                    m_prop_500_900_Ref_Max.Update(R);
                }
                if (0 == m_prop_500_900_Ref_Min.Value)
                {
                    m_prop_500_900_Ref_Min.Update(R);
                }
                if (R < m_prop_500_900_Ref_Min.Value)
                {
                    m_prop_500_900_Ref_Min.Update(R);
                }

                m_prop_500_900_Ref_Avg.Update(m_prop_500_900_Ref.Value /
                    m_prop_500_900_Ref_Num);
            }
        }

        /// <summary>
        /// Every call drains the queue, sending each task through Driver.Comm.Send in first-in,
        /// first-out order.
        /// </summary>
        internal void ProcessSendQueue()
        {
            // Count is checked again on every pass, so the loop stops only when the queue is
            // empty. A null queue makes the method return at once.
            while (m_SendQueue != null && m_SendQueue.Count > 0)
            {
                object o = m_SendQueue.Dequeue();

                // Each dequeued object is tested against the three task types in turn, and only
                // the ones that match are sent. An object of any other type is removed from the
                // queue without being sent.
                SendTask_S sendTask_S = o as SendTask_S;
                if (sendTask_S != null)
                {
                    Driver.Comm.Send(sendTask_S.ID);
                }
                SendTask_SI sendTask_SI = o as SendTask_SI;
                if (sendTask_SI != null)
                {
                    Driver.Comm.Send(sendTask_SI.ID, sendTask_SI.Value);
                }
                SendTask_SS sendTask_SS = o as SendTask_SS;
                if (sendTask_SS != null)
                {
                    Driver.Comm.Send(sendTask_SS.ID, sendTask_SS.Value);
                }
            }
        }
    }
}
