/*
 * Computes a baseline drift that grows linearly with chromatographic time, m_Value per m_Time; for
 * Drift(10, 1 minute) at 90 s, 90000 / 60000 × 10 gives 15.
 */
using System;

namespace Mivotor.ChromatogramGenerator
{
    class Drift
    {
        private double m_Value;
        private TimeSpan m_Time;

        public Drift(double Value, TimeSpan Time)
        {
            m_Value = Value;
            m_Time = Time;
        }

        /// <summary>
        /// Gets Drift value
        /// </summary>
        /// <param name="CurrentTime">Current chromatographic time</param>
        /// <returns></returns>
        public double GetValue(TimeSpan CurrentTime)
        {
            if (m_Value == 0)
            {
                return 0;
            }

            // A zero period returns 0 instead of dividing by zero.
            if (m_Time.TotalMilliseconds == 0)
            {
                return 0;
            }

            double Drift = ((CurrentTime.TotalMilliseconds / m_Time.TotalMilliseconds) * m_Value);
            return Drift;
        }
    }
}
