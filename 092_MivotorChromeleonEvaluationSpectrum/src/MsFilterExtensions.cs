using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// Reads an MS scan filter ("+ c ESI Full ms [100.00-500.00]", "+ p ESI Full ms2 508.20@cid35.00 [140.00-520.00]"):
    /// its scan type (the "ms", "ms2", .. token), its scan mass ranges (in brackets) and its precursor masses.
    /// </summary>
    public static class MsFilterExtensions
    {
        private static readonly Regex s_ScanType = new Regex(@"^ms\d*$", RegexOptions.IgnoreCase);
        private static readonly Regex s_Bracket = new Regex(@"\[([^\]]*)\]");
        private static readonly Regex s_Number = new Regex(@"\d+(?:\.\d+)?");
        private static readonly Regex s_Precursor = new Regex(@"^(\d+(?:\.\d+)?)@");

        /// <summary>
        /// Whether the scans of the filter hold the masses asked for: the mass ranges lie within the
        /// filter's scan ranges, and the product mass ranges each hold one of its precursor masses,
        /// widened by the mass tolerance (where enabled). With <paramref name="allRanges"/> every range
        /// must be held, else one suffices; no ranges ask nothing. Throws <see cref="DataException"/>
        /// for a filter without a scan type.
        /// </summary>
        public static bool FilterContainsMassRanges(this string filter, IEnumerable<IMsMassRange> massRanges,
            IEnumerable<IMsMassRange> productMassRanges, IMassTolerance tolerance, bool allRanges)
        {
            string[] tokens = (filter ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (!tokens.Any(token => s_ScanType.IsMatch(token)))
                throw new DataException(string.Format(CultureInfo.InvariantCulture, "The filter '{0}' has no scan type.", filter));

            var scanRanges = new List<Tuple<double, double>>();
            foreach (Match bracket in s_Bracket.Matches(filter))
            {
                foreach (string part in bracket.Groups[1].Value.Split(','))
                {
                    double[] numbers = s_Number.Matches(part).Cast<Match>().Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
                    if (numbers.Length >= 2)
                        scanRanges.Add(Tuple.Create(numbers[0], numbers[1]));
                    else if (numbers.Length == 1)
                        scanRanges.Add(Tuple.Create(numbers[0], numbers[0]));
                }
            }
            double[] precursors = tokens.Select(token => s_Precursor.Match(token)).Where(m => m.Success)
                .Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();

            // A filter that names no scan ranges takes any mass.
            bool scanned = Holds(massRanges, allRanges, range =>
                scanRanges.Count == 0 || scanRanges.Any(scan => scan.Item1 - Width(scan.Item1, tolerance) <= range.Low && range.High <= scan.Item2 + Width(scan.Item2, tolerance)));
            bool fragmented = Holds(productMassRanges, allRanges, range =>
                precursors.Any(mass => range.Low - Width(mass, tolerance) <= mass && mass <= range.High + Width(mass, tolerance)));
            return scanned && fragmented;
        }

        private static bool Holds(IEnumerable<IMsMassRange> ranges, bool allRanges, Func<IMsMassRange, bool> held)
        {
            List<IMsMassRange> list = ranges == null ? new List<IMsMassRange>() : ranges.Where(range => range != null).ToList();
            if (list.Count == 0)
                return true;
            return allRanges ? list.All(held) : list.Any(held);
        }

        /// <summary>The tolerance around a mass in mass units (none where the tolerance is off).</summary>
        private static double Width(double mass, IMassTolerance tolerance)
        {
            if (tolerance == null || !tolerance.IsEnabled || tolerance.Tolerance == null || !tolerance.Tolerance.Value.HasValue)
                return 0;
            double value = tolerance.Tolerance.Value.Value;
            switch (tolerance.Unit)
            {
                case MassToleranceUnit.MMU:
                    return value / 1000;
                case MassToleranceUnit.PPM:
                    return mass * value / 1e6;
                default:
                    return value;
            }
        }
    }
}
