// Stands in for the scan filter parsing of the vendor raw file library BrimerelFisher.CommonCore.Data
// (not served by any registry). A filter is the scan type text split into white-space tokens
// (e.g. "+ c ESI Full ms [100.00-500.00]"); a filter matches a scan type when each of its tokens is
// found there, case-insensitively, with the numbers in a token compared within the mass tolerance.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BrimerelFisher.CommonCore.Data;

namespace BrimerelFisher.CommonCore.Data.Business
{
    public class ScanDefinition
    {
        private static readonly Regex s_Number = new Regex(@"\d+(?:\.\d+)?");

        private readonly string[] m_Tokens;

        private ScanDefinition(string[] tokens)
        {
            m_Tokens = tokens;
        }

        /// <summary>Parses a filter; null gives null, an empty filter matches every scan.</summary>
        public static ScanDefinition FromString(string filter)
        {
            return filter == null ? null : new ScanDefinition(filter.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>The mass ranges of the filter, from its brackets ("[100.00-500.00, 600-700]"; a single mass is a range of its own).</summary>
        public ReadOnlyCollection<Range> Ranges
        {
            get
            {
                var ranges = new List<Range>();
                foreach (Match bracket in Regex.Matches(string.Join(" ", m_Tokens), @"\[([^\]]*)\]"))
                {
                    foreach (string part in bracket.Groups[1].Value.Split(','))
                    {
                        var numbers = s_Number.Matches(part).Cast<Match>().Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
                        if (numbers.Length == 1)
                            ranges.Add(new Range(numbers[0], numbers[0]));
                        else if (numbers.Length >= 2)
                            ranges.Add(new Range(numbers[0], numbers[1]));
                    }
                }
                return ranges.AsReadOnly();
            }
        }

        /// <summary>The precursor masses of an MSn filter: the tokens "mass@activationEnergy" (e.g. "508.20@cid35.00"), in order.</summary>
        public ReadOnlyCollection<PrecursorMass> Precursors
        {
            get
            {
                var precursors = new List<PrecursorMass>();
                foreach (string token in m_Tokens)
                {
                    var match = Regex.Match(token, @"^(\d+(?:\.\d+)?)@([a-zA-Z]*)(\d+(?:\.\d+)?)?$");
                    if (match.Success)
                        precursors.Add(new PrecursorMass(double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), match.Groups[2].Value,
                            match.Groups[3].Success ? double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) : 0));
                }
                return precursors.AsReadOnly();
            }
        }

        /// <summary>The polarity the filter names by a "+" or "-" token; Any when it names none.</summary>
        public Polarity Polarity
        {
            get
            {
                if (m_Tokens.Contains("+")) return Polarity.Positive;
                if (m_Tokens.Contains("-")) return Polarity.Negative;
                return Polarity.Any;
            }
        }

        public string[] ToTokens()
        {
            return (string[])m_Tokens.Clone();
        }

        /// <summary>Whether every token of this filter is found in <paramref name="other"/>.</summary>
        public bool Match(ScanDefinition other, MassOptions options)
        {
            return other != null && m_Tokens.All(token => other.m_Tokens.Any(o => TokenEquals(token, o, options)));
        }

        public bool MatchToScanType(string scanType)
        {
            return Match(FromString(scanType ?? string.Empty), null);
        }

        private static bool TokenEquals(string a, string b, MassOptions options)
        {
            if (!string.Equals(s_Number.Replace(a, "#"), s_Number.Replace(b, "#"), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var x = s_Number.Matches(a).Cast<Match>().Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
            var y = s_Number.Matches(b).Cast<Match>().Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
            for (int i = 0; i < x.Length; i++)
            {
                if (Math.Abs(x[i] - y[i]) > Tolerance(x[i], options)
                    && Math.Round(x[i], options == null ? 2 : options.Precision) != Math.Round(y[i], options == null ? 2 : options.Precision))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The tolerance in mass units around <paramref name="mass"/> (0 without options).</summary>
        internal static double Tolerance(double mass, MassOptions options)
        {
            if (options == null) return 0;
            switch (options.ToleranceUnits)
            {
                case ToleranceUnits.mmu: return options.Tolerance / 1000;
                case ToleranceUnits.ppm: return mass * options.Tolerance / 1e6;
                default: return options.Tolerance;
            }
        }
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>A precursor of an MSn scan: its mass, how it was activated and with which energy.</summary>
    public class PrecursorMass
    {
        public PrecursorMass(double mass, string activation, double energy)
        {
            Mass = mass;
            Activation = activation;
            ActivationEnergy = energy;
        }

        public double Mass { get; private set; }

        public string Activation { get; private set; }

        public double ActivationEnergy { get; private set; }
    }
}

namespace BrimerelFisher.Foundation.IO
{
    using BrimerelFisher.CommonCore.Data.Business;

    /// <summary>A scan filter as the file layer uses it to find scans.</summary>
    public class ScanFilter
    {
        private readonly ScanDefinition m_Definition;

        private ScanFilter(ScanDefinition definition)
        {
            m_Definition = definition;
        }

        public static ScanFilter FromString(string filter)
        {
            return new ScanFilter(ScanDefinition.FromString(filter ?? string.Empty));
        }

        internal bool Matches(string scanType)
        {
            return m_Definition.MatchToScanType(scanType);
        }
    }
}
