using System;
using System.Globalization;
using System.Text;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Formats of report values: numbers by number formats such as "0.00" or "#,##0.0"; times by
    /// the presets "cm7:default", "cm7:D" (long date), "cm7:d" (short date) or by patterns of
    /// yyyy, yy, mm (month, or minutes after hh and before ss), dd, hh, ss and tzo (the offset
    /// from UTC).
    /// </summary>
    public static class FormatUtilities
    {
        /// <summary>The format of values shown as they come.</summary>
        public const string GeneralFormat = "General";

        /// <summary>The default format of times: date and time of the culture, with the offset.</summary>
        public const string DateTimeFormat = "cm7:default";

        /// <summary>The number format with the digits after the decimal point: 3 gives "0.000".</summary>
        public static string GetFormat(int digits)
        {
            return digits > 0 ? "0." + new string('0', digits) : "0";
        }

        /// <summary>
        /// The text of a value in a format (a text value; none or "General" for the value as it
        /// comes) and a locale (a culture name; none for the current culture). A number that is
        /// not a number (NaN) gives "n.a." or, with <paramref name="convertNaNIntoReportError"/>,
        /// raises a <see cref="FormulaEvaluationException"/>.
        /// </summary>
        public static string Format(ReportValue value, ReportValue format, ReportValue locale, bool convertNaNIntoReportError)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            if (value.IsError)
                throw new FormulaEvaluationException(value.Error.Message, value.Error);
            CultureInfo culture = GetCulture(locale);
            string formatText = format != null && !format.IsError ? format.ToString() : null;
            if (value.IsObject)
            {
                value = value.ObjectValue.GetDefaultValue();
                if (value == null || value.IsError || value.IsObject)
                    throw new FormulaEvaluationException("The value cannot be formatted.");
            }
            if (value.IsNumeric)
            {
                double number = value.NumericValue;
                if (double.IsNaN(number))
                {
                    if (convertNaNIntoReportError)
                        throw new FormulaEvaluationException("The value is not a number.");
                    return "n.a.";
                }
                if (IsGeneral(formatText))
                    return number.ToString(culture);
                return number.ToString(formatText, culture);
            }
            if (value.IsTime)
                return FormatWithTimeOffset(IsGeneral(formatText) ? DateTimeFormat : formatText, value.TimeValueAdv, false, culture);
            if (value.IsBoolean)
                return value.BooleanValue ? "true" : "false";
            return value.StringValue;
        }

        /// <summary>The time in a format, in the current culture.</summary>
        public static string Format(string format, ReportDateTimeOffset value, bool convertToLocalTime)
        {
            return FormatWithTimeOffset(format, value, convertToLocalTime);
        }

        /// <summary>
        /// The time in a format, in the current culture; with <paramref name="convertToLocalTime"/>
        /// in the zone of this computer, else in the zone the time was taken in. "tzo" writes the
        /// offset as +hh:mm, nothing when the offset is unknown.
        /// </summary>
        public static string FormatWithTimeOffset(string format, ReportDateTimeOffset value, bool convertToLocalTime)
        {
            return FormatWithTimeOffset(format, value, convertToLocalTime, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The value of a spreadsheet entry: a text starting with "=" is computed as a report
        /// formula without context (a number, a text, a truth value, or the error's message);
        /// other entries are returned as they are.
        /// </summary>
        public static object ComputeFormula(string entry)
        {
            if (entry == null || !entry.StartsWith("=", StringComparison.Ordinal))
                return entry;
            ReportValue value = new ReportFormula(entry.Substring(1)).ComputeResult(null);
            if (value.IsNumeric)
                return value.NumericValue;
            if (value.IsBoolean)
                return value.BooleanValue;
            if (value.IsTime)
                return value.TimeValue;
            return value.ToString();
        }

        private static bool IsGeneral(string format)
        {
            return string.IsNullOrEmpty(format) || string.Equals(format, GeneralFormat, StringComparison.OrdinalIgnoreCase);
        }

        private static CultureInfo GetCulture(ReportValue locale)
        {
            if (locale == null || !locale.IsString || string.IsNullOrEmpty(locale.StringValue))
                return CultureInfo.CurrentCulture;
            try
            {
                return CultureInfo.GetCultureInfo(locale.StringValue);
            }
            catch (CultureNotFoundException)
            {
                throw new FormulaEvaluationException(string.Format(CultureInfo.CurrentCulture, "Unknown locale '{0}'.", locale.StringValue));
            }
        }

        private static string FormatWithTimeOffset(string format, ReportDateTimeOffset value, bool convertToLocalTime, CultureInfo culture)
        {
            DateTimeOffset time = convertToLocalTime ? value.DateTimeOffset.ToLocalTime() : value.DateTimeOffset;
            string offset = value.IsUnknownTimeOffset && !convertToLocalTime ? string.Empty : FormatOffset(time.Offset);
            if (string.IsNullOrEmpty(format) || string.Equals(format, DateTimeFormat, StringComparison.OrdinalIgnoreCase))
                return Join(time.DateTime.ToString("G", culture), offset);
            if (string.Equals(format, "cm7:D", StringComparison.Ordinal))
                return time.DateTime.ToString("D", culture);
            if (string.Equals(format, "cm7:d", StringComparison.Ordinal))
                return time.DateTime.ToString("d", culture);
            return FormatPattern(format, time, offset, culture);
        }

        private static string Join(string text, string offset)
        {
            return offset.Length > 0 ? text + " " + offset : text;
        }

        private static string FormatOffset(TimeSpan offset)
        {
            string sign = offset < TimeSpan.Zero ? "-" : "+";
            TimeSpan length = offset.Duration();
            return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}", sign, length.Hours, length.Minutes);
        }

        private static string FormatPattern(string format, DateTimeOffset time, string offset, CultureInfo culture)
        {
            var builder = new StringBuilder();
            bool afterHour = false;
            int index = 0;
            while (index < format.Length)
            {
                char c = char.ToLowerInvariant(format[index]);
                int run = 1;
                while (index + run < format.Length && char.ToLowerInvariant(format[index + run]) == c)
                    run++;
                if (c == 't' && string.Compare(format, index, "tzo", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    builder.Append(offset);
                    index += 3;
                    continue;
                }
                switch (c)
                {
                    case 'y':
                        builder.Append(run <= 2 ? (time.Year % 100).ToString("00", culture) : time.Year.ToString("0000", culture));
                        break;
                    case 'd':
                        builder.Append(run == 1 ? time.Day.ToString(culture) : time.Day.ToString("00", culture));
                        break;
                    case 'h':
                        builder.Append(run == 1 ? time.Hour.ToString(culture) : time.Hour.ToString("00", culture));
                        afterHour = true;
                        break;
                    case 's':
                        builder.Append(run == 1 ? time.Second.ToString(culture) : time.Second.ToString("00", culture));
                        break;
                    case 'm':
                        bool minutes = afterHour || NextLetterIs(format, index + run, 's');
                        int number = minutes ? time.Minute : time.Month;
                        builder.Append(run == 1 ? number.ToString(culture) : number.ToString("00", culture));
                        afterHour = false;
                        break;
                    default:
                        builder.Append(format, index, run);
                        break;
                }
                index += run;
            }
            return builder.ToString();
        }

        private static bool NextLetterIs(string format, int index, char letter)
        {
            for (int i = index; i < format.Length; i++)
            {
                if (char.IsLetter(format[i]))
                    return char.ToLowerInvariant(format[i]) == letter;
            }
            return false;
        }
    }
}
