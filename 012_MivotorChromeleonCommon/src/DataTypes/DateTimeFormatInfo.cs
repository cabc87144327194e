using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// How dates are written and read: the culture, and which parts of the date and time are shown.
    /// </summary>
    public class DateTimeFormatInfo : NumericFormatInfo
    {
        public DateTimeFormatInfo(CultureInfo culture)
            : base(culture, false)
        {
        }

        public DateTimeFormatInfo(DateTimeFormatInfo formatInfo)
            : base(formatInfo.Culture, formatInfo.UseUnits)
        {
            Options = formatInfo.Options;
        }

        /// <summary>The text of the current culture (the culture at the time of use), date and time.</summary>
        public static new DateTimeFormatInfo CurrentCultureFormat => new DateTimeFormatInfo(CultureInfo.CurrentCulture);

        public DateTimeFormatOptions Options { get; set; }

        /// <summary>The standard format of the culture for the parts shown (short date, long time, or both).</summary>
        public string Pattern
        {
            get
            {
                switch (Options)
                {
                    case DateTimeFormatOptions.DateOnly:
                        return "d";
                    case DateTimeFormatOptions.TimeOnly:
                        return "T";
                    default:
                        return "G";
                }
            }
        }

        /// <summary>The pattern of the format the date is written with; the general one where none is given.</summary>
        internal static string PatternOf(IFormatProvider formatInfo)
        {
            var dateTimeFormat = formatInfo as DateTimeFormatInfo;
            return dateTimeFormat == null ? "G" : dateTimeFormat.Pattern;
        }
    }
}
