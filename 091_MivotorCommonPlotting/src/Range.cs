// Missing from the tree; written from its callers (020's gradient descriptions; 016 and 062 use it
// too): a closed interval of values, empty until it holds a value; ranges compare by their ends. Only the
// members the callers use.
using System;

namespace Mivotor.Common.Plotting
{
    public struct Range
    {
        private double m_Minimum;
        private double m_Maximum;
        private bool m_IsSet;

        /// <summary>
        /// The interval from the smaller to the larger of the two values.
        /// </summary>
        public Range(double value1, double value2)
        {
            m_Minimum = Math.Min(value1, value2);
            m_Maximum = Math.Max(value1, value2);
            m_IsSet = true;
        }

        /// <summary>
        /// The range that holds no value.
        /// </summary>
        public static Range Empty
        {
            get { return new Range(); }
        }

        public bool IsEmpty
        {
            get { return !m_IsSet; }
        }

        public double Minimum
        {
            get { return m_Minimum; }
        }

        public double Maximum
        {
            get { return m_Maximum; }
        }

        /// <summary>
        /// The distance between the range's ends; 0 for an empty range.
        /// </summary>
        public double AbsoluteExtent
        {
            get { return m_IsSet ? m_Maximum - m_Minimum : 0d; }
        }

        /// <summary>
        /// Two ranges are equal when both are empty or both hold the same ends.
        /// </summary>
        public static bool operator ==(Range first, Range second)
        {
            return first.m_IsSet == second.m_IsSet && (!first.m_IsSet || (first.m_Minimum == second.m_Minimum && first.m_Maximum == second.m_Maximum));
        }

        public static bool operator !=(Range first, Range second)
        {
            return !(first == second);
        }

        public override bool Equals(object obj)
        {
            return obj is Range && this == (Range)obj;
        }

        public override int GetHashCode()
        {
            return m_IsSet ? m_Minimum.GetHashCode() ^ m_Maximum.GetHashCode() : 0;
        }

        /// <summary>
        /// Widens the range so that it holds <paramref name="value"/>.
        /// </summary>
        public void ExpandToInclude(double value)
        {
            if (!m_IsSet)
            {
                this = new Range(value, value);
                return;
            }
            m_Minimum = Math.Min(m_Minimum, value);
            m_Maximum = Math.Max(m_Maximum, value);
        }
    }
}
