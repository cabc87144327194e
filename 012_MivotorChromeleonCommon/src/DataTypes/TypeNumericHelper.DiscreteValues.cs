using System;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    public static partial class TypeNumericHelper
    {
        /// <summary>
        /// The text of a named value of the type, written as the type writes its values with the
        /// format (the name shown for it, where the format uses names).
        /// </summary>
        public static string FormatDiscreteValue(ITypeNumeric type, IDiscreteValue<double> discreteValue, FormatInfo formatInfo)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (discreteValue == null)
            {
                throw new ArgumentNullException(nameof(discreteValue));
            }

            return type.Format(discreteValue.Value, formatInfo);
        }
    }
}
