/*
 * Splits free description text into name/value metadata items. Two regexes are built once: one
 * finds name markers (an identifier followed by ':' or '='), the other recognises a number with an
 * optional unit. Each value runs from the end of one kept marker to the start of the next, or to
 * the end of the text, and is trimmed. A value that the second regex matches in full becomes a
 * numeric item with its decimal places. Any other value becomes a string item, with surrounding
 * quotes removed or whitespace trimmed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Parses description text from Chromeleon 6 and saves it into a list of <see cref="Metadata"/>.
    /// </summary>
    internal class MetadataTextParser
    {
        private const string NameId = "name";

        private const string QuoteStringId = "quotedString";

        private const string NumberId = "number";

        private const string UnitId = "unit";

        private readonly Regex m_AssignmentRegex;

        private readonly Regex m_NumericUnitRegex;

        public MetadataTextParser()
        {
            string quotedName = NewGroup(QuoteStringId, "\"[^\"]*\"");
            string nameRegex = NewGroup(NameId, @"[a-zA-Z_]\w*");
            string assignnmentChar = "(:|=)";
            string optSpace = @"\s*";
            // The quoted-string alternative consumes a whole quoted span, so an identifier
            // followed by a colon inside quotes is never taken as a name. For `Note: "a: b"` only
            // "Note:" yields a name.
            m_AssignmentRegex = new Regex(quotedName + "|" + nameRegex + optSpace + assignnmentChar);

            string number = NewGroup(NumberId, "[-+]?[0-9]*\\.?[0-9]+([eE][-+]?[0-9]+)?");
            string unit = NewGroup(UnitId, "[a-zA-Z0-9\\^/]+");
            // The unit is optional and may hold letters, digits, '^' and '/'. For "1.5 mL/min" the
            // number group is "1.5" and the unit group is "mL/min".
            m_NumericUnitRegex = new Regex(number + optSpace + unit + "?");
        }

        private static string NewGroup(string id, string regex)
        {
            return string.Format(CultureInfo.InvariantCulture, "(?<{0}>{1})", id, regex);
        }

        public List<IMetadataItem> Parse(string text)
        {
            var items = new List<IMetadataItem>();
            if (!string.IsNullOrEmpty(text))
            {
                Match[] matches = GetAssignmentMatches(text);
                items.AddRange(ToMetadataItems(text, matches));
            }

            return items;
        }

        private Match[] GetAssignmentMatches(string text)
        {
            MatchCollection matches = m_AssignmentRegex.Matches(text);
            // Quoted-string matches have an empty name group and are dropped here. Their text
            // therefore stays inside the previous name's value.
            return matches.OfType<Match>()
                .Where(m => m.Success)
                .Where(m => !string.IsNullOrEmpty(m.Groups[NameId].Value))
                .ToArray();
        }

        private IEnumerable<IMetadataItem> ToMetadataItems(string text, Match[] matches)
        {
            for (int i = 0; i < matches.Length; ++i)
            {
                string name = GetGroupValue(matches[i], NameId);
                string value = GetValue(text, matches, i);
                yield return CreateMetadataItem(name, value);
            }
        }

        private static string GetGroupValue(Match match, string id)
        {
            return match.Groups[id].ToString();
        }

        private static string GetValue(string text, Match[] matches, int i)
        {
            Match match = matches[i];
            int valueStart = match.Index + match.Length;
            int valueEnd = GetEndOfValue(text, matches, i);
            // Worked example for "Flow: 1.5 mL, Temp=30". The first match is "Flow:" (index 0,
            // length 5) and the next starts at 14, so valueStart is 5 and valueEnd is 13. The
            // substring " 1.5 mL, " loses its leading space, and TrimEnd then gives "1.5 mL".
            string valueFull = text.Substring(valueStart, valueEnd - valueStart + 1).TrimStart(' ');
            string valueCut = valueFull.TrimEnd(' ', ',', ';', ':', '=', '\t', '\r', '\n');

            return valueCut;
        }

        private static int GetEndOfValue(string text, Match[] matches, int matchIndex)
        {
            if (matchIndex + 1 >= matches.Length)
            {
                // The end index is inclusive, so the last value reaches the final character.
                return text.Length - 1;
            }

            return matches[matchIndex + 1].Index - 1;
        }

        /// <summary>
        /// Creates a MetadataItem for name and value.
        /// Numeric values will be recognized as double.
        /// </summary>
        private MetadataItem CreateMetadataItem(string name, string value)
        {
            double numericValue;
            string unit;
            if (TryParseNumeric(value, out numericValue, out unit))
            {
                return CreateNumericMetadataItem(name, value, unit, numericValue);
            }

            return CreateStringMetadataItem(name, value);
        }

        private bool TryParseNumeric(string value, out double numericValue, out string unit)
        {
            numericValue = 0;
            unit = null;
            bool succeeded = false;

            Match match = m_NumericUnitRegex.Match(value);
            // Requiring the match to span the whole value keeps "1.5 mL extra" as a string item.
            // An empty value never matches, because a digit is required, so it becomes an empty
            // string item.
            if (match.Success && match.Length == value.Length)
            {
                string number = match.Groups[NumberId].Value;
                bool wasParsed = double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out numericValue);
                if (wasParsed)
                {
                    unit = match.Groups[UnitId].Value;
                    succeeded = true;
                }
            }

            return succeeded;
        }

        private static MetadataItem CreateNumericMetadataItem(string name, string value, string unit, double numericValue)
        {
            int decimalPlaces = GetNumberOfDecimalPlaces(value);
            return new MetadataItem(name, name, numericValue, decimalPlaces, unit);
        }

        public static int GetNumberOfDecimalPlaces(string value)
        {
            int decimalPlaces = 0;
            // Caps the count at 16 decimal places.
            const int maxDecimalPlaces = 16; // >=7 needed for PAC, >=288 is also supported by windows format text, so we took 16

            int dotIndex = value.IndexOf(".", StringComparison.Ordinal);
            if (dotIndex != -1)
            {
                int startDecimalDigits = dotIndex + 1;

                // Counts only the digits after the first '.', stopping at an exponent, a space or
                // a unit. For "1.250e3" the result is 3, for "12" it is 0, and for "5." it is 0.
                int endDecimalDigits = LastIndexBeforeExponentOrEnd(value, dotIndex);

                int nCharacters = endDecimalDigits - startDecimalDigits + 1;
                decimalPlaces = Math.Min(maxDecimalPlaces, nCharacters);
            }

            return decimalPlaces;
        }

        private static int LastIndexBeforeExponentOrEnd(string value, int searchStart)
        {
            int index = searchStart + 1;
            while (index < value.Length && char.IsDigit(value[index]))
            {
                index++;
            }

            return index - 1;
        }

        private static MetadataItem CreateStringMetadataItem(string name, string value)
        {
            return new MetadataItem(name, name, GetUnquotedOrTrimmed(value));
        }

        public static string GetUnquotedOrTrimmed(string value)
        {
            // A single '"' is too short to count as quoted. A quoted value keeps its inner
            // whitespace, and only unquoted values are trimmed.
            bool quotedString = value.Length > 1 && value.StartsWith("\"", StringComparison.Ordinal) && value.EndsWith("\"", StringComparison.Ordinal);
            if (quotedString)
            {
                value = value.Substring(1, value.Length - 2);
            }
            else
            {
                value = value.Trim();
            }

            return value;
        }
    }
}
