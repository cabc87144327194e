/*
 * Evaluates a polynomial in the time since the element began, in milliseconds, with coefficient i
 * multiplying x to the power i.
 */
using System;

namespace Mivotor.ChromatogramGenerator
{
    class Polynomial: ChromatogramElement
    {
        private Array m_Coeffs;

        public Polynomial(TimeSpan Duration, Array Coeffs)
            :this(Duration, Coeffs, false)
        {

        }

        public Polynomial(TimeSpan Duration, Array Coeffs, bool bIsWaterDip)
            : base(Duration, bIsWaterDip)
        {
            m_Coeffs = Coeffs;
        }

        public override double GetValue(System.TimeSpan CurrentTime, ref bool bValid)
        {
            if (!Validate(CurrentTime, ref bValid))
            {
                return 0;
            }

            // No coefficients marks the sample invalid and returns 0.
            if (m_Coeffs == null || m_Coeffs.GetLength(0) == 0)
            {
                bValid = false;
                return 0;
            }

            double Value = (double)m_Coeffs.GetValue(0);

            double x = CurrentTime.TotalMilliseconds;
            // Powers are built by repeated multiplication; coefficients {1, 2, 3} at x = 10 ms
            // give 1 + 20 + 300 = 321. Each entry must be a boxed double or the cast throws.
            double xExp = 1;
            for (int Exp = 1; Exp < m_Coeffs.GetLength(0); Exp++) 
            {
                xExp *= x;
                Value += (double)m_Coeffs.GetValue(Exp) * xExp;
            }

            return Value;
        }
    }
}
