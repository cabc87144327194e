/*
 * Keeps NaN and both infinities out of double parameters by throwing ArgumentException. Every
 * other value goes to the equal-types base conversion, which sends it unchanged and turns null
 * into DBNull.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Converter for <see cref="double"/> type.
    /// </summary>
    internal class CommandTypeDoubleConverter : CommandTypeEqualTypesConverter
    {
        #region constructors

        public CommandTypeDoubleConverter()
            : base(typeof(double))
        {
        }
        #endregion

        #region CommandTypeEqualTypesConverter overrides

        public override object ConvertToDatabase(object value)
        {
            if (value is double)
            {
                double doubleValue = (double)value;
                // The message is formatted with the three rejected values so that it lists them;
                // only boxed doubles are checked, and anything else goes straight to the base.
                if (double.IsInfinity(doubleValue) || double.IsNaN(doubleValue))
                {
                    string errorMessage =
                        string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidDoubleValue, double.NaN, double.PositiveInfinity, double.NegativeInfinity);
                    throw new ArgumentException(errorMessage);
                }
            }

            return base.ConvertToDatabase(value);
        }

        #endregion
    }
}
