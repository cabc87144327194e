using System.Globalization;
using System.Text;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities
{
    /// <summary>
    /// Number formats ("0.00", "#,##0.0") as stored (invariant: '.' decimal point, ',' thousands
    /// separator) and as shown to the user (the separators of the current culture). Quoted text,
    /// escaped characters and the time formats ("cm7:...") are left as they are.
    /// </summary>
    public static class NumberFormatExtensions
    {
        /// <summary>The stored format in the form of the current culture.</summary>
        public static string ToLocalizedFormat(this string format)
        {
            NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
            return Swap(format, ".", ",", info.NumberDecimalSeparator, info.NumberGroupSeparator);
        }

        /// <summary>The format shown in the current culture's form as it is stored.</summary>
        public static string ToInvariantFormat(this string format)
        {
            NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
            return Swap(format, info.NumberDecimalSeparator, info.NumberGroupSeparator, ".", ",");
        }

        private static string Swap(string format, string fromDecimal, string fromGroup, string toDecimal, string toGroup)
        {
            if (string.IsNullOrEmpty(format) || format.StartsWith("cm7:") || (fromDecimal == toDecimal && fromGroup == toGroup))
                return format;
            var result = new StringBuilder(format.Length);
            bool quoted = false;
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '\\' && i + 1 < format.Length)
                {
                    result.Append(c).Append(format[++i]);
                    continue;
                }
                else if (!quoted && string.CompareOrdinal(format, i, fromDecimal, 0, fromDecimal.Length) == 0)
                {
                    result.Append(toDecimal);
                    i += fromDecimal.Length - 1;
                    continue;
                }
                else if (!quoted && string.CompareOrdinal(format, i, fromGroup, 0, fromGroup.Length) == 0)
                {
                    result.Append(toGroup);
                    i += fromGroup.Length - 1;
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
