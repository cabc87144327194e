// Stands in for the mass simulation of the MS vendor's element library (namespace
// BrimerelFisher.CommonCore.Element.Simulation, not served by any registry), which the report's calculated
// mass (062) asks for the most abundant m/z of an ion. Only the members the caller names. The simulation is
// this stand-in's own: the isotope peaks of the ion (isotopologues gathered by nucleon number at their mean
// mass), the charges carried by protons or by the given adduct; the adduct concentration sets the share of
// the charges the adduct carries (the rest are protons), so that the ions of each carrier mix are weighed by
// their binomial share. The most abundant mass is the m/z of the highest peak of all ions together.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.CommonCore.Element.Simulation
{
    /// <summary>How many of an ion's charges the adduct carries.</summary>
    public enum Concentration
    {
        /// <summary>One charge is carried by the adduct, the others by protons.</summary>
        One,
        /// <summary>A quarter of the charges, by their binomial share.</summary>
        Low,
        /// <summary>Three quarters of the charges, by their binomial share.</summary>
        High,
        /// <summary>All charges are carried by the adduct.</summary>
        HundredPercent
    }

    /// <summary>The isotope pattern of an ion of a chemical formula or peptide and its most abundant m/z.</summary>
    public class MassSimulator
    {
        private const double ElectronMass = 0.00054857990946;

        // Mass and abundance of the stable isotopes of the elements.
        private static readonly Dictionary<string, double[][]> s_Isotopes = new Dictionary<string, double[][]>
        {
            { "H", new[] { new[] { 1.00782503207, 0.999885 }, new[] { 2.0141017778, 0.000115 } } },
            { "Li", new[] { new[] { 6.015122795, 0.0759 }, new[] { 7.01600455, 0.9241 } } },
            { "C", new[] { new[] { 12.0, 0.9893 }, new[] { 13.0033548378, 0.0107 } } },
            { "N", new[] { new[] { 14.0030740048, 0.99636 }, new[] { 15.0001088982, 0.00364 } } },
            { "O", new[] { new[] { 15.99491461956, 0.99757 }, new[] { 16.99913170, 0.00038 }, new[] { 17.9991610, 0.00205 } } },
            { "F", new[] { new[] { 18.99840322, 1.0 } } },
            { "Na", new[] { new[] { 22.9897692809, 1.0 } } },
            { "Si", new[] { new[] { 27.9769265325, 0.92223 }, new[] { 28.976494700, 0.04685 }, new[] { 29.97377017, 0.03092 } } },
            { "P", new[] { new[] { 30.97376163, 1.0 } } },
            { "S", new[] { new[] { 31.97207100, 0.9499 }, new[] { 32.97145876, 0.0075 }, new[] { 33.96786690, 0.0425 }, new[] { 35.96708076, 0.0001 } } },
            { "Cl", new[] { new[] { 34.96885268, 0.7576 }, new[] { 36.96590259, 0.2424 } } },
            { "K", new[] { new[] { 38.96370668, 0.932581 }, new[] { 39.96399848, 0.000117 }, new[] { 40.96182576, 0.067302 } } },
            { "Se", new[] { new[] { 73.9224764, 0.0089 }, new[] { 75.9192136, 0.0937 }, new[] { 76.9199140, 0.0763 }, new[] { 77.9173091, 0.2377 }, new[] { 79.9165213, 0.4961 }, new[] { 81.9166994, 0.0873 } } },
            { "Br", new[] { new[] { 78.9183371, 0.5069 }, new[] { 80.9162906, 0.4931 } } },
            { "I", new[] { new[] { 126.904473, 1.0 } } },
        };

        // Elemental composition (C, H, N, O, S) of the amino acid residues.
        private static readonly Dictionary<char, int[]> s_Residues = new Dictionary<char, int[]>
        {
            { 'G', new[] { 2, 3, 1, 1, 0 } }, { 'A', new[] { 3, 5, 1, 1, 0 } }, { 'S', new[] { 3, 5, 1, 2, 0 } },
            { 'P', new[] { 5, 7, 1, 1, 0 } }, { 'V', new[] { 5, 9, 1, 1, 0 } }, { 'T', new[] { 4, 7, 1, 2, 0 } },
            { 'C', new[] { 3, 5, 1, 1, 1 } }, { 'L', new[] { 6, 11, 1, 1, 0 } }, { 'I', new[] { 6, 11, 1, 1, 0 } },
            { 'N', new[] { 4, 6, 2, 2, 0 } }, { 'D', new[] { 4, 5, 1, 3, 0 } }, { 'Q', new[] { 5, 8, 2, 2, 0 } },
            { 'K', new[] { 6, 12, 2, 1, 0 } }, { 'E', new[] { 5, 7, 1, 3, 0 } }, { 'M', new[] { 5, 9, 1, 1, 1 } },
            { 'H', new[] { 6, 7, 3, 1, 0 } }, { 'F', new[] { 9, 9, 1, 1, 0 } }, { 'R', new[] { 6, 12, 4, 1, 0 } },
            { 'Y', new[] { 9, 9, 1, 2, 0 } }, { 'W', new[] { 11, 10, 2, 1, 0 } },
        };

        private readonly string m_Formula;
        private readonly bool m_IsPeptide;
        private readonly Polarity m_Polarity;
        private readonly int m_Charge;
        private readonly string m_Adduct;
        private readonly Concentration m_Concentration;

        /// <param name="formula">Chemical formula ("C6H12O6") or peptide sequence in one-letter codes.</param>
        /// <param name="isPeptide">Whether <paramref name="formula"/> is a peptide sequence.</param>
        /// <param name="polarity">Positive ions take on their charge carriers, negative ions lose protons (or take on the adduct anion).</param>
        /// <param name="charge">Number of charges (its sign is ignored); 0 gives the neutral mass.</param>
        /// <param name="adduct">Formula of the charge carrier other than the proton ("Na", "K", "NH4"); empty for protons only.</param>
        /// <param name="concentration">The share of the charges the adduct carries.</param>
        public MassSimulator(string formula, bool isPeptide, Polarity polarity, int charge, string adduct, Concentration concentration)
        {
            m_Formula = formula;
            m_IsPeptide = isPeptide;
            m_Polarity = polarity;
            m_Charge = Math.Abs(charge);
            m_Adduct = adduct == null ? string.Empty : adduct.Trim();
            m_Concentration = concentration;
        }

        /// <summary>The m/z of the highest isotope peak of the simulated ions (NaN before a successful <see cref="Simulate"/>).</summary>
        public double MostAbundantMass { get; private set; } = double.NaN;

        /// <summary>Simulates the ions; false for a formula, sequence or adduct that cannot be read.</summary>
        public bool Simulate()
        {
            MostAbundantMass = double.NaN;
            Dictionary<string, int> molecule;
            Dictionary<string, int> adduct = null;
            if (!TryComposition(m_Formula, m_IsPeptide, out molecule) ||
                (m_Adduct.Length > 0 && !TryComposition(m_Adduct, false, out adduct)))
            {
                return false;
            }
            if (molecule.Keys.Any(element => !s_Isotopes.ContainsKey(element)) ||
                (adduct != null && adduct.Keys.Any(element => !s_Isotopes.ContainsKey(element))))
            {
                return false;
            }

            // Peaks of all ions by nominal mass: abundance and abundance-weighted mass.
            var peaks = new SortedDictionary<int, double[]>();
            bool negative = m_Polarity == Polarity.Negative;
            for (int adducts = 0; adducts <= m_Charge; adducts++)
            {
                double share = Share(adduct == null ? 0 : adducts, adduct == null ? 0 : m_Charge);
                if (adduct == null && adducts > 0 || share <= 0)
                {
                    continue;
                }
                var ion = new Dictionary<string, int>(molecule);
                int protons = m_Charge - adducts;
                Add(ion, "H", negative ? -protons : protons);
                if (adduct != null)
                {
                    foreach (var element in adduct)
                    {
                        Add(ion, element.Key, element.Value * adducts);
                    }
                }
                if (ion.Values.Any(count => count < 0))
                {
                    return false;
                }
                double electrons = negative ? m_Charge : -m_Charge;
                foreach (var peak in Pattern(ion))
                {
                    double mass = peak[1] / peak[0] + electrons * ElectronMass;
                    int nominal = (int)Math.Round(mass);
                    double[] sum;
                    if (!peaks.TryGetValue(nominal, out sum))
                    {
                        peaks[nominal] = sum = new double[2];
                    }
                    sum[0] += share * peak[0];
                    sum[1] += share * peak[0] * mass;
                }
            }

            if (peaks.Count == 0)
            {
                return false;
            }
            double[] highest = peaks.Values.OrderByDescending(peak => peak[0]).First();
            double mostAbundant = highest[1] / highest[0];
            MostAbundantMass = m_Charge == 0 ? mostAbundant : mostAbundant / m_Charge;
            return true;
        }

        // The share of the ions whose charges carry this many adducts.
        private double Share(int adducts, int charges)
        {
            switch (m_Concentration)
            {
                case Concentration.One:
                    return adducts == Math.Min(1, charges) ? 1.0 : 0.0;
                case Concentration.HundredPercent:
                    return adducts == charges ? 1.0 : 0.0;
                default:
                    double p = m_Concentration == Concentration.Low ? 0.25 : 0.75;
                    return Binomial(charges, adducts) * Math.Pow(p, adducts) * Math.Pow(1 - p, charges - adducts);
            }
        }

        private static double Binomial(int n, int k)
        {
            double result = 1;
            for (int i = 1; i <= k; i++)
            {
                result = result * (n - k + i) / i;
            }
            return result;
        }

        // The isotope peaks of a composition, by nucleon offset: abundance and abundance-weighted mass.
        private static List<double[]> Pattern(Dictionary<string, int> composition)
        {
            var peaks = new List<double[]> { new[] { 1.0, 0.0 } };
            foreach (var element in composition)
            {
                double[][] isotopes = s_Isotopes[element.Key];
                var single = new List<double[]>();
                foreach (var isotope in isotopes)
                {
                    int offset = (int)Math.Round(isotope[0] - isotopes[0][0]);
                    while (single.Count <= offset)
                    {
                        single.Add(new[] { 0.0, 0.0 });
                    }
                    single[offset][0] += isotope[1];
                    single[offset][1] += isotope[1] * isotope[0];
                }
                for (int i = 0; i < element.Value; i++)
                {
                    peaks = Convolve(peaks, single);
                }
            }
            return peaks.Where(peak => peak[0] > 0).ToList();
        }

        private static List<double[]> Convolve(List<double[]> a, List<double[]> b)
        {
            var result = new List<double[]>();
            for (int i = 0; i < a.Count + b.Count - 1; i++)
            {
                result.Add(new[] { 0.0, 0.0 });
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i][0] == 0) continue;
                for (int j = 0; j < b.Count; j++)
                {
                    if (b[j][0] == 0) continue;
                    double abundance = a[i][0] * b[j][0];
                    result[i + j][0] += abundance;
                    result[i + j][1] += a[i][1] * b[j][0] + b[j][1] * a[i][0];
                }
            }
            // Peaks far below the highest carry nothing further.
            double highest = result.Max(p => p[0]);
            while (result.Count > 1 && result[result.Count - 1][0] < highest * 1e-9)
            {
                result.RemoveAt(result.Count - 1);
            }
            return result;
        }

        private static bool TryComposition(string formula, bool isPeptide, out Dictionary<string, int> composition)
        {
            composition = new Dictionary<string, int>();
            if (string.IsNullOrWhiteSpace(formula))
            {
                return false;
            }
            if (isPeptide)
            {
                string[] elements = { "C", "H", "N", "O", "S" };
                // The terminal water.
                Add(composition, "H", 2);
                Add(composition, "O", 1);
                foreach (char residue in formula.Trim().ToUpperInvariant())
                {
                    int[] atoms;
                    if (!s_Residues.TryGetValue(residue, out atoms))
                    {
                        return false;
                    }
                    for (int i = 0; i < elements.Length; i++)
                    {
                        Add(composition, elements[i], atoms[i]);
                    }
                }
                return true;
            }

            string text = formula.Replace(" ", string.Empty);
            var matches = Regex.Matches(text, @"([A-Z][a-z]?)(\d*)");
            if (matches.Count == 0 || string.Concat(matches.Cast<Match>().Select(m => m.Value)) != text)
            {
                return false;
            }
            foreach (Match match in matches)
            {
                Add(composition, match.Groups[1].Value,
                    match.Groups[2].Value.Length == 0 ? 1 : int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
            }
            return true;
        }

        private static void Add(Dictionary<string, int> composition, string element, int count)
        {
            int existing;
            composition.TryGetValue(element, out existing);
            composition[element] = existing + count;
        }
    }
}
