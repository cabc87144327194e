/*
 * Produces a straight line from m_From toward m_To, scaled by GetRelativeTime, and returns 0 when
 * Validate rejects the time.
 */
using System;

namespace Mivotor.ChromatogramGenerator
{
    class Ramp:ChromatogramElement
    {
        double m_From = 10;
        double m_To = 20;

        public Ramp(TimeSpan Duration, double From, double To)
            : base (Duration)
        {
            m_From = From;
            m_To = To;
        }

        public override double GetValue(System.TimeSpan CurrentTime, ref bool bValid)
        {         
            if (!Validate(CurrentTime, ref bValid))
            {
                return 0;
            }

            // Example: From 4, To 5 and a relative time of 0.5 give 4 + 0.5 × 1 = 4.5.
            double Value =  m_From + GetRelativeTime(CurrentTime) * (m_To - m_From);
            return Value;
        }

    }
}
