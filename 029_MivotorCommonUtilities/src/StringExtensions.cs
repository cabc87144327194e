using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// General-purpose string extensions.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>Whether the text is null or empty.</summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Format is up to 7 digits, 2 digits and 1 check digit, separated by hyphens, for example
        /// 7732-18-5.
        /// </summary>
        static readonly Regex s_CasIdValidator = new Regex(@"^\d{1,7}-\d{2}-\d$");
        /// <summary>
        /// Rejects control characters and the characters listed in the class, and reserved device
        /// names such as CON or COM1 with or without an extension, plus names starting with a dot.
        /// </summary>
        static readonly Regex s_FileNameValidator = new Regex(@"^(?!^(PRN|AUX|CLOCK\$|NUL|CON|COM\d|LPT\d|\..*)(\..+)?$)[^\x00-\x1f\\?*:\"";|/]+$");

        /// <summary>
        /// Determines whether <paramref name="value"/> is a valid XPath selector.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if <paramref name="value"/> is a valid XPath selector; otherwise, <c>false</c>.</returns>
        public static bool IsValidXPath(this string value)
        {        
            try
            {
                // Compiling the expression against an empty document only checks syntax; nothing
                // is evaluated.
                var xmlDocument = new XmlDocument();
                var iterator = xmlDocument.CreateNavigator();
                iterator.Select(value);
            }
            catch (XPathException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether the specified string contains a value.
        /// </summary>
        /// <param name="toSearch">To search.</param>
        /// <param name="value">The value.</param>
        /// <param name="comparison">The comparison.</param>
        /// <returns><c>true</c> if contains the specified value; otherwise, <c>false</c>.</returns>
        public static bool Contains(this string toSearch, string value, StringComparison comparison)
        {
            if (toSearch == null)
            {
                throw new ArgumentNullException("toSearch");
            }
            // A null value is left to IndexOf.
            return toSearch.IndexOf(value, comparison) >= 0;
        }

        /// <summary>
        /// Determines whether <paramref name="toSearch"/> contains entire <paramref name="word"/> delimited by non-word characters, compared using <paramref name="comparison"/>.
        /// </summary>
        /// <param name="toSearch">To search.</param>
        /// <param name="word">The value.</param>
        /// <param name="comparison">The comparison.</param>
        /// <returns>
        /// 	<c>true</c> if <paramref name="toSearch"/> contains <paramref name="word"/> as a whole word; otherwise, <c>false</c>.
        /// </returns>
        public static bool ContainsWord(this string toSearch, string word, StringComparison comparison)
        {
            if (toSearch == null)
            {
                throw new ArgumentNullException("toSearch");
            }
            // A null or empty word never matches.
            if (!string.IsNullOrEmpty(word))
            {
                int index = 0;
                // Search resumes after each rejected hit so every occurrence is tested, for
                // example "cat" in "concat cat" fails at 3 and succeeds at 7.
                while ((index = toSearch.IndexOf(word, index, comparison)) != -1)
                {
                    // Both neighbours must be delimiters; positions outside the string count as
                    // delimiters.
                    if (IsWordDelimiter(toSearch, index - 1)
                        && IsWordDelimiter(toSearch, index + word.Length))
                    {
                        return true;
                    }
                    // Skipping the whole word can miss an overlapping occurrence that starts
                    // inside it.
                    index += word.Length;
                }
            }
            return false;
        }

        private static bool IsWordDelimiter(string text, int index)
        {
            if (index < 0
                || index >= text.Length)
            {
                return true;
            }
            var c = text[index];
            // Letters, digits and underscore form words, matching the regex \w idea.
            return !(char.IsLetterOrDigit(c) || c == '_');
        }

        /// <summary>
        /// Splits on whitespace and packs words into lines of at most maxCharsPerLine characters;
        /// the original whitespace is not kept.
        /// </summary>
        public static IEnumerable<string> WrapLines(this string text, int maxCharsPerLine)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (maxCharsPerLine <= 0)
            {
                throw new ArgumentException();
            }
            var separatorArray = new[] { ' ', '\t', '\n', '\r' };

            // Runs of whitespace collapse, so empty or blank text yields no lines.
            var candidates = text.Split(separatorArray, StringSplitOptions.RemoveEmptyEntries);

            string outputLine = string.Empty;
            foreach (var word in candidates)
            {
                // If too long, need to emit first.
                if (outputLine.Length + word.Length + 1 > maxCharsPerLine)
                {
                    // It's possible that a single word can be longer than the max chars per line.
                    // In this case, we blindly split the word.
                    // This should be a rare event that we should not worry about.
                    if (!string.IsNullOrEmpty(outputLine))
                    {
                        yield return outputLine;
                    }

                    // An overlong word is cut into chunks of exactly maxCharsPerLine; for example
                    // a 25-character word with limit 10 gives 10, 10 and 5, and the 5 carries on
                    // as the current line.
                    var current = word;
                    while (current.Length > maxCharsPerLine)
                    {
                        yield return current.Substring(0, maxCharsPerLine);
                        current = current.Substring(maxCharsPerLine);
                    }
                    outputLine = current;
                }
                else
                {
                    if (string.IsNullOrEmpty(outputLine))
                    {
                        outputLine = word;
                    }
                    else
                    {
                        outputLine += " " + word;
                    }
                }
            }
            if (!string.IsNullOrEmpty(outputLine))
            {
                yield return outputLine;
            }
        }

        /// <summary>
        /// Converts a wildcard pattern (using '*' and '?') to a regular expression matching the whole string.
        /// </summary>
        /// <param name="wildcardPattern">The wildcard pattern.</param>
        /// <returns>The equivalent regular expression.</returns>
        public static Regex WildcardToRegex(this string wildcardPattern)
        {
            // Convert a wildcard pattern to .Net Regex Language.
            const string fullStringMatchPattern = "^{0}$";
            // Escaping first makes every other character literal; only the escaped * and ? are
            // then turned into .* and . ; the result is anchored to the whole string.
            var parser = new Regex(fullStringMatchPattern.Replace("{0}",
                                    Regex.Escape(wildcardPattern)
                                         .Replace(@"\*", ".*")
                                         .Replace(@"\?", ".")));
            return parser;
        }

        /// <summary>
        /// Determines whether the given text is a valid CAS ID.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the given text is a valid CAS ID; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidCasId(this string value)
        {
            // Start from the character to the left of the check digit.
            // Multiply the last digit by 1, the next one by 2, the next one by 3, and so on, skipping hyphens.
            // For example, the sum for the CAS Number 103-54-0 is: 4 x 1 + 5 x 2 + 3 x 3 + 0 x 4 + 1 x 5 = 30.
            // The number is valid if the sum modulo 10 equals the check digit.
            if (!string.IsNullOrEmpty(value))
            {
                // see if it's the right format.
                var match = s_CasIdValidator.Match(value);
                // The regex guarantees only ASCII digits and hyphens, so int.Parse below cannot
                // fail.
                if (match.Success)
                {
                    int total = 0;
                    int multiplier = 0;
                    // Starts left of the check digit, skipping the check digit and its hyphen.
                    for (int i = value.Length - 3; i >= 0; i--)
                    {
                        if (value[i] == '-')
                        {
                            continue;
                        }
                        multiplier++;
                        total += multiplier * int.Parse(value.Substring(i, 1), CultureInfo.InvariantCulture);
                    }
                    total = total % 10;
                    int check = int.Parse(value.Substring(value.Length - 1, 1));
                    return total == check;
                }
                return false;
            }
            // Null or empty counts as valid, so an optional field passes; callers that require a
            // value must check it separately.
            return true;
        }

        /// <summary>
        /// Determines whether the given text is a valid file name.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///     <c>true</c> if the given text is a valid file name; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidFileName(this string value)
        {
            return !string.IsNullOrEmpty(value) && s_FileNameValidator.IsMatch(value);
        }

        /// <summary>
        /// Returns a <see cref="System.Guid"/> implicitly derived from the hash of a given string.
        /// </summary>
        /// <remarks>
        ///    The MD5 hash is computed over the bytes of the string in the system's default encoding.
        ///    Two identical strings will produce identical hashes, and thus identical GUIDs.
        /// </remarks>
        /// <param name="value">The string to convert to a <see cref="System.Guid"/> effectively
        /// a "deterministic" hash value.
        /// </param>
        /// <returns>A new GUID from the hash of the string <paramref name="value"/>.</returns>
        public static Guid ToGuid(this string value)
        {
            using (var md5 = MD5.Create())
            {
                // Encoding.Default depends on the machine code page, so the same string can give
                // different GUIDs on different machines; ToComparableGuid uses UTF-8 to avoid
                // this.
                var hash = md5.ComputeHash(Encoding.Default.GetBytes(value));
                // An MD5 hash is 16 bytes, exactly what the Guid constructor needs.
                return new Guid(hash);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.Guid"/> derived from the MD5 hash of the UTF-8 bytes of a given string.
        /// </summary>
        /// <param name="value">The string to hash.</param>
        /// <returns>
        ///     A <see cref="System.Guid"/> built from the hash of <paramref name="value"/>.
        /// </returns>
        public static Guid ToComparableGuid(this string value)
        {
            using (var md5 = MD5.Create())
            {
                // UTF-8 gives the same bytes everywhere, so the GUID is stable across machines.
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
                return new Guid(hash);
            }
        }

        /// <summary>
        /// Splits the given string using <paramref name="delimiter"/> as the splitting point.
        /// Fields starting with a double quote are kept together until a field ends with a double quote.
        /// </summary>
        /// <param name="text">The input.</param>
        /// <param name="delimiter">The delimiter.</param>
        /// <param name="options">The options.</param>
        /// <returns>The resulting strings.</returns>
        public static IEnumerable<string> DelimitedSplit(this string text, char delimiter, StringSplitOptions options)
        {
            return DelimitedSplit(text, delimiter.ToString(), options);
        }

        /// <summary>
        /// Splits the given string using <paramref name="delimiter"/> as the splitting point.
        /// Fields starting with a double quote are kept together until a field ends with a double quote.
        /// </summary>
        /// <param name="text">The input.</param>
        /// <param name="delimiter">The delimiter.</param>
        /// <param name="options">The options.</param>
        /// <returns>The resulting strings.</returns>
        public static IEnumerable<string> DelimitedSplit(this string text, string delimiter, StringSplitOptions options)
        {
            // Splits plainly first, then rejoins pieces belonging to a quoted field.
            var fields = text.Split(new[] { delimiter }, options);

            //saves making more than once
            var unifiedField = new StringBuilder(text.Length);

            foreach (var astring in fields)
            {
                // Quotes are kept in the output, for example a,"b,c",d gives a, "b,c" and d.
                unifiedField.Append(astring);
                //unified field case
                if (unifiedField.Length > 0 && unifiedField[0] == '\"' && unifiedField[unifiedField.Length - 1] != '\"')
                {
                    // Reinserts the delimiter the split removed, since the field is still inside
                    // quotes.
                    unifiedField.Append(delimiter);
                    continue;
                }
                //last empty case
                if (options != StringSplitOptions.None && unifiedField.Length <= 0)
                    continue;

                yield return unifiedField.ToString();
                unifiedField.Clear();
            }

            // An unterminated quoted field remains; drop the trailing delimiter.
            if (unifiedField.Length > 0)
            {
                // An unterminated quoted field ends with an extra delimiter from the joining step;
                // trimming drops it, and any delimiter characters at the end of the data too.
                var value = ((unifiedField[0] == '"') ? unifiedField.ToString().TrimEnd(delimiter.ToCharArray()) : unifiedField.ToString());
                yield return value;
            }
        }


        /// <summary>
        /// Compresses a string using Gzip.
        /// </summary>
        /// <param name="text">The text to compress.</param>
        /// <returns>The compressed string as a Base-64 encoded string.</returns>
        public static string Compress(this string text)
        {
            return Compress(text, Encoding.UTF8);
        }

        /// <summary>
        /// Compresses a string using Gzip.
        /// </summary>
        /// <param name="text">The text to compress.</param>
        /// <param name="encoding">The encoding associated with the <paramref name="text"/>.</param>
        /// <returns>The compressed string as a Base-64 encoded string.</returns>
        public static string Compress(this string text, Encoding encoding)
        {
            // The same encoding must be passed to Decompress or the text will not round-trip.
            byte[] originalBytes = encoding.GetBytes(text);
            using (var originalStream = new MemoryStream(originalBytes))
            {
                using (var compressedStream = new MemoryStream())
                {
                    // The gzip stream must be disposed before reading the buffer so the final
                    // block and footer are written.
                    using (var zipStream = new GZipStream(compressedStream, CompressionMode.Compress))
                    {
                        originalStream.CopyTo(zipStream);
                    }

                    // ToArray still works after the wrapping gzip stream closed the memory stream.
                    var compressedBytes = compressedStream.ToArray();
                    return Convert.ToBase64String(compressedBytes);
                }
            }
        }

        /// <summary>
        /// Decompresses a Gzip compressed string.
        /// </summary>
        /// <param name="text">The text to decompress.</param>
        /// <returns>The decompressed string.</returns>
        public static string Decompress(this string text)
        {
            return Decompress(text, Encoding.UTF8);
        }

        /// <summary>
        /// Decompresses a Gzip compressed string.
        /// </summary>
        /// <param name="text">The text to decompress.</param>
        /// <param name="encoding">The encoding associated with the original <paramref name="text"/>.</param>
        /// <returns>The decompressed string.</returns>
        public static string Decompress(this string text, Encoding encoding)
        {
            // Throws FormatException for text that is not Base64, and the gzip stream throws for
            // data that is not gzip.
            var compressedBytes = Convert.FromBase64String(text);
            using (var compressedStream = new MemoryStream(compressedBytes))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    using (var zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
                    {
                        zipStream.CopyTo(decompressedStream);
                    }

                    var decompressedBytes = decompressedStream.ToArray();
                    return encoding.GetString(decompressedBytes);
                }
            }
        }

        /// <summary>
        /// Compares the current string to the specified string using Windows Natural Sort Order.
        /// Null values are treated as empty strings.
        /// </summary>
        /// <param name="x">The x value being compared.</param>
        /// <param name="y">The string to compare with this instance.</param>
        /// <returns>A signed number indicating the relative values of
        /// this instance and strB.
        ///   <para>Return Value Description </para><para>Less than zero This instance
        /// precedes value in the sort order.</para><para>Zero This instance occurs in
        /// the same position in the sort order as strB.</para><para>Greater than zero
        /// This instance follows strB in the sort order.</para></returns>
        public static int NaturalCompare(this string x, string y)
        {
            try
            {
                // StrCmpLogicalW compares digit runs as numbers, so "file2" sorts before "file10".
                return NativeMethods.StrCmpLogicalW(x??string.Empty, y??string.Empty);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                // No shell library (Mono outside Windows): the same order is computed here.
                return CompareLogical(x ?? string.Empty, y ?? string.Empty);
            }
        }

        /// <summary>Digit runs compare as numbers, other characters as text without regard to case.</summary>
        private static int CompareLogical(string x, string y)
        {
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                int result;
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i, startY = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string numberX = x.Substring(startX, i - startX).TrimStart('0');
                    string numberY = y.Substring(startY, j - startY).TrimStart('0');
                    result = numberX.Length != numberY.Length ? numberX.Length.CompareTo(numberY.Length) : string.CompareOrdinal(numberX, numberY);
                }
                else
                {
                    result = string.Compare(x, i++, y, j++, 1, StringComparison.CurrentCultureIgnoreCase);
                }
                if (result != 0)
                    return Math.Sign(result);
            }
            return Math.Sign((x.Length - i).CompareTo(y.Length - j));
        }
    }
}
