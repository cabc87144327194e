/*
 * Holds a flat level, m_Offset, for the element's duration, and returns 0 whenever Validate
 * rejects the time given.
 */
using System;

namespace Mivotor.ChromatogramGenerator
{
    class ConstantValue : ChromatogramElement
    {
        double m_Offset;
        public ConstantValue(TimeSpan Duration, double Offset)
            :base(Duration)
        {
            m_Offset = Offset;
        }

        public override double GetValue(System.TimeSpan CurrentTime, ref bool bValid)
        {
            if (!Validate(CurrentTime, ref bValid))
            {
                return 0;
            }

            return m_Offset;
        }
    }
}
