// Written from the callers in 034 (the eWorkflow list's procedure types): the text a string type shows for a value.
using System;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    public static class TypeStringExtensions
    {
        /// <summary>
        /// The text shown for a value of the type: for one of its named (discrete) values the name, localized
        /// by the values' localization service unless the format is culture invariant; any other value as it is.
        /// </summary>
        public static string ToString(this ITypeString type, string value, IFormatProvider formatInfo)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            IDiscreteValue<string> discreteValue = type.DiscreteValues == null ? null : type.DiscreteValues.Find(value);
            if (discreteValue == null)
                return value;
            FormatInfo format = FormatInfo.From(formatInfo);
            return format.CultureInvariant ? discreteValue.Name : type.DiscreteValues.GetDisplayName(discreteValue);
        }
    }
}
