namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Mivotor.Chromeleon.RawData;

    /// <summary>
    /// Reads and writes mass range texts such as "100.00-200.00;305.20": the ranges are separated by the
    /// list separator of the culture, a range is "low-high" or a single mass (a range of zero width), and
    /// every mass is written with the mass precision (number of decimals) the helper is made with.
    /// </summary>
    public class MassRangeHelper
    {
        private readonly int m_MassPrecision;

        public MassRangeHelper(int massPrecision)
        {
            m_MassPrecision = Math.Max(0, massPrecision);
        }

        /// <summary>The ranges in the current culture; an empty text for no ranges.</summary>
        public string ToLocalizedString(IEnumerable<IMassRange> massRanges)
        {
            return ToString(massRanges, CultureInfo.CurrentCulture);
        }

        /// <summary>The ranges in the current culture; an empty text for no ranges.</summary>
        public string ToLocalizedString(IEnumerable<IMsMassRange> massRanges)
        {
            return ToString(massRanges == null ? null : massRanges.Select(range => new MassRange(range.Low, range.High)), CultureInfo.CurrentCulture);
        }

        /// <summary>The ranges in the invariant culture (for names that must not depend on the user's culture).</summary>
        public string ToInvariantString(IEnumerable<IMassRange> massRanges)
        {
            return ToString(massRanges, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads the mass ranges of a text in the current culture.</summary>
        public ParseResult TryParse(string text, out List<MassRange> massRanges)
        {
            massRanges = new List<MassRange>();
            CultureInfo culture = CultureInfo.CurrentCulture;
            string decimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
            string[] items = (text ?? string.Empty).Split(new[] { culture.TextInfo.ListSeparator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items.Select(i => i.Trim()).Where(i => i.Length > 0))
            {
                string[] ends = item.Split('-');
                if (ends.Length > 2)
                {
                    return new ParseResult(ParseError.InvalidMassRange, "A mass range has more than two ends: " + item);
                }

                var masses = new double[ends.Length];
                for (int i = 0; i < ends.Length; i++)
                {
                    string end = ends[i].Trim();
                    if (!double.TryParse(end, NumberStyles.Float, culture, out masses[i]))
                    {
                        return new ParseResult(ParseError.NotANumber, "The mass is no number: " + end);
                    }

                    int separator = end.IndexOf(decimalSeparator, StringComparison.Ordinal);
                    if (separator >= 0 && end.Length - separator - decimalSeparator.Length > m_MassPrecision)
                    {
                        return new ParseResult(ParseError.InvalidMassPrecision, "The mass has more than " + m_MassPrecision + " decimals: " + end);
                    }
                }

                double low = masses[0];
                double high = masses[masses.Length - 1];
                if (low > high)
                {
                    return new ParseResult(ParseError.InvalidMassRange, "The low mass is above the high mass: " + item);
                }

                massRanges.Add(new MassRange(low, high));
            }

            if (massRanges.Count == 0)
            {
                return new ParseResult(ParseError.NoMassRange, "No mass range is given.");
            }

            return ParseResult.Successful;
        }

        private string ToString(IEnumerable<IMassRange> massRanges, CultureInfo culture)
        {
            if (massRanges == null)
            {
                return string.Empty;
            }

            string format = "F" + m_MassPrecision.ToString(CultureInfo.InvariantCulture);
            return string.Join(culture.TextInfo.ListSeparator, massRanges.Select(range => range.Low == range.High
                ? range.Low.ToString(format, culture)
                : range.Low.ToString(format, culture) + "-" + range.High.ToString(format, culture)));
        }
    }

    /// <summary>Mass range texts of the signals of an injection.</summary>
    public static class MassRangeLabelExtensions
    {
        /// <summary>
        /// The ranges in the current culture, with the mass precision of the injection: that of its
        /// processing method; without one (and with includeFilter) that of the first scan filter of
        /// its MS raw data; else the factory default.
        /// </summary>
        public static string GetLocalizedMassRangeLabel(this IEnumerable<IMassRange> massRanges, IInjection injection, bool includeFilter = true)
        {
            int massPrecision = MsFactorySettings.Default.MassPrecision;
            IProcessingMethod processingMethod = injection == null ? null : injection.TryGetProcessingMethod();
            if (processingMethod != null)
            {
                massPrecision = processingMethod.GetMassPrecision();
            }
            else if (includeFilter && injection != null && injection.MSRawItems != null && injection.MSRawItems.Count > 0
                && injection.MSRawItems[0].FileHeader != null && injection.MSRawItems[0].FileHeader.AutoFilters != null
                && injection.MSRawItems[0].FileHeader.AutoFilters.Count > 0)
            {
                massPrecision = injection.MSRawItems[0].FileHeader.AutoFilters[0].GetMassPrecision();
            }
            return new MassRangeHelper(massPrecision).ToLocalizedString(massRanges);
        }
    }
}
