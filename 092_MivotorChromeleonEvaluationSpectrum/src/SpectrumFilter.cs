using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// Selects the spectra of a spectral field by their metadata ("Type=Emission; PMT=PMT1"): a spectrum
    /// passes when it has every item of the filter with the same value; an empty filter takes every spectrum.
    /// </summary>
    public class SpectrumFilter : ISpectrumFilter
    {
        private const char ItemSeparator = ';';
        private const char ValueSeparator = '=';

        public SpectrumFilter()
            : this(Enumerable.Empty<IMetadataItem>())
        {
        }

        /// <summary>A filter of the items (by short name; a later item of a name replaces an earlier one).</summary>
        public SpectrumFilter(IEnumerable<IMetadataItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            FilterItems = new Dictionary<string, IMetadataItem>(StringComparer.OrdinalIgnoreCase);
            foreach (IMetadataItem item in items)
            {
                FilterItems[item.ShortName] = item;
            }
        }

        /// <summary>The items a spectrum must have, by their short names.</summary>
        public IDictionary<string, IMetadataItem> FilterItems { get; private set; }

        /// <summary>The filter as text ("Name=Value; ..."), numbers written in the culture.</summary>
        public string Description(CultureInfo culture)
        {
            return string.Join(ItemSeparator + " ", FilterItems.Values.Select(item => item.ShortName + ValueSeparator + ValueText(item, culture)));
        }

        /// <summary>
        /// Reads a filter from its description; an empty text gives an empty filter. False (and a null
        /// filter) when a part has no name or no '='.
        /// </summary>
        public static bool TryParseDescription(string description, CultureInfo culture, out SpectrumFilter filter)
        {
            filter = null;
            var items = new List<IMetadataItem>();
            foreach (string part in (description ?? string.Empty).Split(ItemSeparator))
            {
                if (part.Trim().Length == 0)
                {
                    continue;
                }
                int separator = part.IndexOf(ValueSeparator);
                string name = separator < 0 ? string.Empty : part.Substring(0, separator).Trim();
                if (name.Length == 0)
                {
                    return false;
                }
                string value = part.Substring(separator + 1).Trim();
                double number;
                items.Add(double.TryParse(value, NumberStyles.Float, culture, out number)
                    ? new MetadataItem(name, name, number, 0, null)
                    : new MetadataItem(name, name, value));
            }
            filter = new SpectrumFilter(items);
            return true;
        }

        /// <summary>Whether the spectrum has every item of the filter with its value.</summary>
        public bool Matches(ISpectrum spectrum)
        {
            foreach (IMetadataItem item in FilterItems.Values)
            {
                var metadata = spectrum.AdditionalMetadata;
                IMetadataItem actual = metadata == null ? null
                    : metadata.Values.FirstOrDefault(candidate => string.Equals(candidate.ShortName, item.ShortName, StringComparison.OrdinalIgnoreCase));
                if (actual == null || !SameValue(item, actual))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool SameValue(IMetadataItem expected, IMetadataItem actual)
        {
            if (expected.NumericValue != null && actual.NumericValue != null)
            {
                return expected.NumericValue.Value == actual.NumericValue.Value;
            }
            return string.Equals(ValueText(expected, CultureInfo.InvariantCulture), ValueText(actual, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }

        private static string ValueText(IMetadataItem item, CultureInfo culture)
        {
            return item.NumericValue != null ? item.NumericValue.Value.ToString(culture) : item.StringValue ?? string.Empty;
        }
    }
}
