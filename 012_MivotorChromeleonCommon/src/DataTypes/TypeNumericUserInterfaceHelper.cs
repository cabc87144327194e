// Written from the callers in 039 (the sequence wizard's default rack): how an editor shows the values of a numeric
// type; beside the named values it lists the whole numbers of the type's range.
using System;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    public class TypeNumericUserInterfaceHelper : TypeUserInterfaceHelper
    {
        private readonly ITypeNumeric m_Type;

        public TypeNumericUserInterfaceHelper(ITypeNumeric type)
            : base(type)
        {
            m_Type = type;
        }

        /// <summary>
        /// The named values of the type, written with the format; with <paramref name="listRange"/> and a range, then the
        /// whole numbers of the range from its minimum, at most <paramref name="maximumCount"/> of them.
        /// </summary>
        public IChoiceCollection GetChoiceList(IFormatProvider formatInfo, int maximumCount, bool listRange)
        {
            var choices = new ChoiceCollection();
            foreach (string choice in GetChoiceList(formatInfo))
                choices.Add(choice);
            IRange<double> range = m_Type.Range;
            if (listRange && range != null)
            {
                double first = Math.Ceiling(range.Minimum);
                for (int index = 0; index < maximumCount && first + index <= range.Maximum; index++)
                    choices.Add(m_Type.Format(first + index, formatInfo));
            }
            return choices;
        }
    }
}
