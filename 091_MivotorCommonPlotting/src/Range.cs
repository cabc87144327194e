// Missing from the tree; written from its callers (020's gradient descriptions; 016 and 062 use it
// too): a closed interval of values, empty until it holds a value. Only the members the callers use.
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
