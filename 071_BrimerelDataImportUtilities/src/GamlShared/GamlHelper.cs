/*
 * Static helpers that both GamlFile.Load and the public file-level queries use. ReadRoot checks
 * that the XML root is GAML, and Children picks direct children by local name. Parameters builds a
 * dictionary of normalised names from which Find and TryGetNumber take the first non-empty match
 * from a priority list. Values decodes base64 binary data into doubles. Normalize is applied to
 * parameter names, sample type text and unit text alike, so every match is made against lowercase
 * letters and digits only. Each public method loads and parses the file again on every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Data;

namespace Brimerel.DataImport.GamlShared
{
    /// <summary>
    /// Reading GAML files: the sample information and collection date of their first experiment,
    /// and the values of their x and y data. Elements are matched by local name, so files with and
    /// without the GAML namespace are read alike; parameter names are matched without regard to
    /// case, blanks and underscores (AIA's "sample_name" and "Sample Name" alike).
    /// </summary>
    public static class GamlHelper
    {
        /// <summary>
        /// These candidate lists are in priority order and already normalised, because Find looks
        /// them up directly against keys that Normalize produced.
        /// </summary>
        internal static readonly string[] SampleNameNames = { "samplename", "sample" };
        internal static readonly string[] PositionNames = { "autosamplerposition", "sampleposition", "position", "vial" };
        internal static readonly string[] SampleTypeNames = { "sampletype", "type" };
        internal static readonly string[] InjectVolumeNames = { "sampleinjectionvolume", "injectionvolume", "injectvolume" };
        internal static readonly string[] CommentNames = { "sampleidcomments", "comment", "comments" };

        /// <summary>Sets the date to the collection date (UTC) of the file's first experiment that has one.</summary>
        public static void GetDateTime(FileInfo file, ref DateTime dateTime)
        {
            foreach (XElement experiment in Children(ReadRoot(file), "experiment"))
            {
                DateTimeOffset collected;
                if (TryGetCollectDate(experiment, out collected))
                {
                    // The offset is applied in the conversion, so a time given as 10:00+02:00
                    // comes back as 08:00 UTC.
                    dateTime = collected.UtcDateTime;
                    return;
                }
            }
        }

        /// <summary>The sample name, position and type of the file's first experiment (null where missing).</summary>
        public static void GetAdditionalInfo(FileInfo file, out string sampleName, out string samplePosition, out string sampleType)
        {
            // All three outputs start as null so that a file with no experiment still assigns
            // every out parameter.
            sampleName = null;
            samplePosition = null;
            sampleType = null;
            // Only the first experiment is looked at, even when the file holds several.
            XElement experiment = Children(ReadRoot(file), "experiment").FirstOrDefault();
            if (experiment != null)
                GetAdditionalInfo(experiment, out sampleName, out samplePosition, out sampleType);
        }

        internal static void GetAdditionalInfo(XElement experiment, out string sampleName, out string samplePosition, out string sampleType)
        {
            var parameters = Parameters(experiment);
            sampleName = Find(parameters, SampleNameNames);
            samplePosition = Find(parameters, PositionNames);
            sampleType = Find(parameters, SampleTypeNames);
        }

        internal static XElement ReadRoot(FileInfo file)
        {
            XElement root;
            try
            {
                // Only XmlException is wrapped below; errors from opening the file pass through
                // unchanged.
                root = XDocument.Load(file.FullName).Root;
            }
            catch (XmlException e)
            {
                throw new InvalidDataException(string.Format(CultureInfo.CurrentCulture, "{0} is not a GAML file: {1}", file.Name, e.Message), e);
            }
            // Only the root's local name is compared, so a GAML root is accepted with or without a
            // namespace.
            if (root == null || root.Name.LocalName != "GAML")
                throw new InvalidDataException(string.Format(CultureInfo.CurrentCulture, "{0} is not a GAML file.", file.Name));
            return root;
        }

        internal static IEnumerable<XElement> Children(XElement element, string localName)
        {
            // Only direct children are searched, and the namespace is ignored.
            return element.Elements().Where(child => child.Name.LocalName == localName);
        }

        /// <summary>The element's parameters by their normalized name; the first of a name counts.</summary>
        internal static Dictionary<string, string> Parameters(XElement element)
        {
            var parameters = new Dictionary<string, string>();
            foreach (XElement parameter in Children(element, "parameter"))
            {
                // The key comes from the name attribute, else the label. "Sample_Name" normalises
                // to "samplename", and a parameter with neither attribute gets an empty key and is
                // skipped.
                string key = Normalize((string)parameter.Attribute("name") ?? (string)parameter.Attribute("label"));
                // The first parameter with a given normalised name wins, and later duplicates are
                // ignored. Values are stored trimmed.
                if (key.Length > 0 && !parameters.ContainsKey(key))
                    parameters.Add(key, parameter.Value.Trim());
            }
            return parameters;
        }

        internal static string Find(Dictionary<string, string> parameters, IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                string value;
                // An empty value moves on to the next candidate, so an empty "samplename" and a
                // "sample" of "A1" give "A1". The result is null when no candidate has a value.
                if (parameters.TryGetValue(name, out value) && value.Length > 0)
                    return value;
            }
            return null;
        }

        internal static bool TryGetNumber(Dictionary<string, string> parameters, IEnumerable<string> names, out double number)
        {
            string text = Find(parameters, names);
            number = 0;
            // Parsing uses the invariant culture, so "5.0 uL" gives 5 and "5,0" fails. The number
            // is 0 whenever the result is false.
            return text != null && double.TryParse(text.Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        internal static bool TryGetCollectDate(XElement experiment, out DateTimeOffset collected)
        {
            // Only the first collectdate child is read; a missing or blank one returns false.
            XElement date = Children(experiment, "collectdate").FirstOrDefault();
            collected = default(DateTimeOffset);
            if (date == null || string.IsNullOrWhiteSpace(date.Value))
                return false;
            try
            {
                // XmlConvert expects the XML Schema dateTime form. A FormatException returns
                // false, which only leaves the inject time unset.
                collected = XmlConvert.ToDateTimeOffset(date.Value.Trim());
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>Injection types by the sample type text (AIA's "standard", "blank", "control", ...).</summary>
        internal static SampleType ToSampleType(string text)
        {
            // After normalising, "Calibration Standard" matches "calibrationstandard". Null text
            // becomes an empty string and maps to Unknown.
            switch (Normalize(text))
            {
                case "standard":
                case "calibration":
                case "calibrationstandard":
                    return SampleType.Standard;
                case "blank":
                    return SampleType.Blank;
                case "control":
                case "qc":
                case "validation":
                    return SampleType.Validation;
                case "matrix":
                    return SampleType.Matrix;
                case "spiked":
                    return SampleType.Spiked;
                case "unspiked":
                    return SampleType.Unspiked;
                default:
                    return SampleType.Unknown;
            }
        }

        /// <summary>The factor that turns x values of the unit into minutes (1 for other units).</summary>
        internal static double MinutesPer(string units)
        {
            // "Seconds" and "sec" both give 1/60, so 90 s becomes 1.5 min. Any unit not listed,
            // including a missing one or "min", gives 1, so the values are kept as they are.
            switch (Normalize(units))
            {
                case "seconds":
                case "second":
                case "sec":
                case "s":
                    return 1.0 / 60.0;
                case "hours":
                case "hour":
                case "h":
                    return 60.0;
                case "milliseconds":
                case "ms":
                    return 1.0 / 60000.0;
                default:
                    return 1.0;
            }
        }

        /// <summary>The numbers of the element's values child (base64, as its format and byte order say).</summary>
        internal static double[] Values(XElement element)
        {
            // With no values child the result is an empty array, from which AddSignals builds no
            // points.
            XElement values = Children(element, "values").FirstOrDefault();
            if (values == null)
                return new double[0];
            byte[] bytes = Convert.FromBase64String(values.Value.Trim());
            // A missing format is treated as FLOAT32. Upper-casing lets the switch below match any
            // case.
            string format = ((string)values.Attribute("format") ?? "FLOAT32").ToUpperInvariant();
            // "MOTOROLA" or "BIG" in any case means big-endian; any other value, or none, is read
            // as little-endian.
            bool bigEndian = string.Equals((string)values.Attribute("byteorder"), "MOTOROLA", StringComparison.OrdinalIgnoreCase)
                             || string.Equals((string)values.Attribute("byteorder"), "BIG", StringComparison.OrdinalIgnoreCase);
            // FLOAT64 takes 8 bytes per value; INT32 and every other format take 4.
            int size = format == "FLOAT64" ? 8 : 4;
            // Trailing bytes that do not fill a whole value are dropped, so 10 bytes of FLOAT32
            // give 2 numbers.
            var numbers = new double[bytes.Length / size];
            for (int i = 0; i < numbers.Length; i++)
            {
                var item = new byte[size];
                Array.Copy(bytes, i * size, item, 0, size);
                // Each value's bytes are reversed only when the file's byte order differs from
                // this machine's.
                if (bigEndian == BitConverter.IsLittleEndian)
                    Array.Reverse(item);
                switch (format)
                {
                    case "FLOAT64":
                        numbers[i] = BitConverter.ToDouble(item, 0);
                        break;
                    case "INT32":
                        numbers[i] = BitConverter.ToInt32(item, 0);
                        break;
                    // Any format other than FLOAT64 or INT32 is read as a 32-bit float.
                    default:
                        numbers[i] = BitConverter.ToSingle(item, 0);
                        break;
                }
            }
            return numbers;
        }

        private static string Normalize(string text)
        {
            // Keeps only letters and digits, lowercased; null gives an empty string.
            return new string((text ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
        }
    }
}
