/*
 * Computes the isotope peaks of an ion from its elemental composition. Composition turns the
 * formula or the one-letter peptide sequence into element counts. For each element, Simulate
 * builds a single-atom distribution binned by whole-nucleon offset and convolves it once per atom.
 * It then scales the result to the highest peak, drops peaks under 1 % and converts each bin's
 * mean mass to m/z. Every bin is a pair of summed abundance and abundance-weighted mass sum, so a
 * bin's mean mass is the second value divided by the first. CalculateDistribution stands apart and
 * rescales any peak list to percent of its total.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.RawData;

namespace Brimerel.Chromeleon.Peptide
{
    /// <summary>
    /// The isotope pattern of an ion: of a chemical formula ("C6H12O6") or of a peptide given by its
    /// amino acid sequence in one-letter codes ("PEPTIDE", the residues plus one water), with the charge
    /// carried by protons (added for positive, taken away for negative ions). The isotopologues are
    /// gathered by their nucleon number into the peaks M, M+1, M+2, ... at their mean m/z; the peaks
    /// of at least 1 % of the highest are kept.
    /// </summary>
    public class IsotopicSimulator
    {
        /// <summary>
        /// Added once per charge for positive ions and taken away for negative ions in Simulate.
        /// </summary>
        private const double ProtonMass = 1.00727646688;
        /// <summary>
        /// In percent of the highest peak: Simulate drops any peak whose relative abundance is
        /// below 1.0.
        /// </summary>
        private const double KeptRelativeAbundance = 1.0;

        // Mass and abundance of the stable isotopes of the elements.
        private static readonly Dictionary<string, double[][]> s_Isotopes = new Dictionary<string, double[][]>
        {
            { "H", new[] { new[] { 1.00782503207, 0.999885 }, new[] { 2.0141017778, 0.000115 } } },
            { "C", new[] { new[] { 12.0, 0.9893 }, new[] { 13.0033548378, 0.0107 } } },
            { "N", new[] { new[] { 14.0030740048, 0.99636 }, new[] { 15.0001088982, 0.00364 } } },
            { "O", new[] { new[] { 15.99491461956, 0.99757 }, new[] { 16.99913170, 0.00038 }, new[] { 17.9991610, 0.00205 } } },
            { "S", new[] { new[] { 31.97207100, 0.9499 }, new[] { 32.97145876, 0.0075 }, new[] { 33.96786690, 0.0425 }, new[] { 35.96708076, 0.0001 } } },
            { "P", new[] { new[] { 30.97376163, 1.0 } } },
            { "F", new[] { new[] { 18.99840322, 1.0 } } },
            { "Na", new[] { new[] { 22.9897692809, 1.0 } } },
            { "Cl", new[] { new[] { 34.96885268, 0.7576 }, new[] { 36.96590259, 0.2424 } } },
            { "K", new[] { new[] { 38.96370668, 0.932581 }, new[] { 39.96399848, 0.000117 }, new[] { 40.96182576, 0.067302 } } },
            { "Br", new[] { new[] { 78.9183371, 0.5069 }, new[] { 80.9162906, 0.4931 } } },
            { "I", new[] { new[] { 126.904473, 1.0 } } },
            { "Si", new[] { new[] { 27.9769265325, 0.92223 }, new[] { 28.976494700, 0.04685 }, new[] { 29.97377017, 0.03092 } } },
            { "Se", new[] { new[] { 73.9224764, 0.0089 }, new[] { 75.9192136, 0.0937 }, new[] { 76.9199140, 0.0763 }, new[] { 77.9173091, 0.2377 }, new[] { 79.9165213, 0.4961 }, new[] { 81.9166994, 0.0873 } } },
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
        private readonly int m_Charge;
        private readonly Polarity m_Polarity;
        /// <summary>
        /// When true, m_Formula is read as residue letters, not as an element formula.
        /// </summary>
        private readonly bool m_IsPeptide;

        /// <summary>
        /// Only a null or empty formula is rejected here; unreadable content throws later, when
        /// Simulate calls Composition. The charge may have either sign, because only its magnitude
        /// is used.
        /// </summary>
        public IsotopicSimulator(string formula, int charge, Polarity polarity, bool isPeptide)
        {
            if (string.IsNullOrEmpty(formula))
            {
                throw new ArgumentException("A formula is needed.", "formula");
            }
            m_Formula = formula;
            m_Charge = charge;
            m_Polarity = polarity;
            m_IsPeptide = isPeptide;
        }

        /// <summary>
        /// The isotope peaks: m/z (the mass for charge 0) and abundance in percent of the highest peak,
        /// ascending by m/z. Throws ArgumentException for a formula it cannot read.
        /// </summary>
        public List<DataPoint> Simulate()
        {
            // Peaks by nucleon offset from the lightest isotopologue: abundance and abundance-weighted mass.
            var peaks = new List<double[]> { new[] { 1.0, 0.0 } };
            // The starting bin {1, 0} (abundance 1, mass 0) is the identity of Convolve, so the
            // first atom's distribution passes through unchanged.
            foreach (var element in Composition())
            {
                double[][] isotopes;
                // A symbol can pass the formula reading and still fail here, for example "Xx".
                if (!s_Isotopes.TryGetValue(element.Key, out isotopes))
                {
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Unknown element {0}.", element.Key));
                }
                var single = new List<double[]>();
                // Offsets are measured from the first listed isotope, and the table lists each
                // element's lightest isotope first.
                double lightest = isotopes[0][0];
                foreach (var isotope in isotopes)
                {
                    // Rounding maps each isotope to its nucleon offset. For S, 35.967 − 31.972 =
                    // 3.995 rounds to 4, so bin 3 stays a zero bin. Cl's two isotopes land at 0
                    // and 2.
                    int offset = (int)Math.Round(isotope[0] - lightest);
                    // Pads the list so that gaps between isotopes exist as zero entries and
                    // indices equal offsets.
                    while (single.Count <= offset)
                    {
                        single.Add(new[] { 0.0, 0.0 });
                    }
                    single[offset][0] += isotope[1];
                    single[offset][1] += isotope[1] * isotope[0];
                }
                // One convolution per atom, and a count of 0 adds nothing. For C2: after one atom
                // the bins are 0.9893 and 0.0107; after two they are M 0.97871, M+1 0.02117, M+2
                // 0.000114.
                for (int i = 0; i < element.Value; i++)
                {
                    peaks = Convolve(peaks, single);
                }
            }

            double highest = peaks.Max(p => p[0]);
            var result = new List<DataPoint>();
            foreach (var peak in peaks)
            {
                // For example, a bin of 0.0107 against a highest of 0.9893 gives 1.08 % and is
                // kept.
                double relative = peak[0] / highest * 100.0;
                if (relative < KeptRelativeAbundance)
                {
                    continue;
                }
                // Bins with zero abundance score 0 % and are skipped above, so this division never
                // divides by zero.
                double mass = peak[1] / peak[0];
                int z = Math.Abs(m_Charge);
                // The sign of m_Charge is ignored and the polarity decides. For mass 1000.0 and z
                // = 2: positive gives (1000 + 2.01455) / 2 = 501.00728, negative gives (1000 −
                // 2.01455) / 2 = 498.99272, and charge 0 returns 1000 as it is.
                double mz = z == 0 ? mass
                    : m_Polarity == Polarity.Negative ? (mass - z * ProtonMass) / z : (mass + z * ProtonMass) / z;
                result.Add(new DataPoint(mz, relative));
            }
            return result.OrderBy(p => p.X).ToList();
        }

        /// <summary>The distribution of the peaks: the intensity of each in percent of the sum of all, in their order.</summary>
        public static IEnumerable<double> CalculateDistribution(IEnumerable<DataPoint> isotopes)
        {
            // A null input is treated as an empty list, which yields an empty result.
            var list = isotopes == null ? new List<DataPoint>() : isotopes.ToList();
            double sum = list.Sum(p => p.Y);
            // For Y values 100, 50 and 50 the sum is 200, giving 50, 25 and 25. A zero sum gives
            // zeros instead of NaN.
            return list.Select(p => sum == 0 ? 0 : p.Y / sum * 100.0).ToList();
        }

        /// <summary>
        /// Discrete convolution of two bin lists: the result has a.Count + b.Count − 1 bins, and
        /// bin i + j collects every product a[i]·b[j].
        /// </summary>
        private static List<double[]> Convolve(List<double[]> a, List<double[]> b)
        {
            var result = new List<double[]>();
            for (int i = 0; i < a.Count + b.Count - 1; i++)
            {
                result.Add(new[] { 0.0, 0.0 });
            }
            for (int i = 0; i < a.Count; i++)
            {
                // Zero-abundance bins are skipped so that the mean-mass division a[i][1] / a[i][0]
                // never computes 0/0.
                if (a[i][0] == 0) continue;
                double massA = a[i][1] / a[i][0];
                for (int j = 0; j < b.Count; j++)
                {
                    if (b[j][0] == 0) continue;
                    double abundance = a[i][0] * b[j][0];
                    result[i + j][0] += abundance;
                    // Adds the abundance times the sum of the two mean masses, so the result bin's
                    // weighted sum divided by its abundance is again a mean mass.
                    result[i + j][1] += abundance * (massA + b[j][1] / b[j][0]);
                }
            }
            // Peaks far below the highest carry nothing further.
            double highest = result.Max(p => p[0]);
            // Trims only the tail and keeps at least one bin, so indices still equal nucleon
            // offsets. Without the trim, the list would grow by at least one bin for every atom.
            while (result.Count > 1 && result[result.Count - 1][0] < highest * 1e-9)
            {
                result.RemoveAt(result.Count - 1);
            }
            return result;
        }

        private Dictionary<string, int> Composition()
        {
            var composition = new Dictionary<string, int>();
            if (m_IsPeptide)
            {
                // The order matches the int arrays in s_Residues (C, H, N, O, S). S is added even
                // when its count is 0, and a zero count then causes no convolution.
                string[] elements = { "C", "H", "N", "O", "S" };
                // The terminal water.
                Add(composition, "H", 2);
                Add(composition, "O", 1);
                // Upper-cased, so "peptide" reads as "PEPTIDE". Any other character, a space
                // included, throws. For example, "GA" gives H2O + C2H3NO + C3H5NO = C5H10N2O3.
                foreach (char residue in m_Formula.ToUpperInvariant())
                {
                    int[] atoms;
                    if (!s_Residues.TryGetValue(residue, out atoms))
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Unknown amino acid {0}.", residue));
                    }
                    for (int i = 0; i < elements.Length; i++)
                    {
                        Add(composition, elements[i], atoms[i]);
                    }
                }
                return composition;
            }

            // Each match is one uppercase letter, an optional lowercase letter and optional
            // digits.
            var matches = Regex.Matches(m_Formula, @"([A-Z][a-z]?)(\d*)");
            // The matches joined together must rebuild the formula with its spaces removed.
            // "C6H12O6" passes, while "c6" and "C6(OH)" throw.
            if (matches.Count == 0 || string.Concat(matches.Cast<Match>().Select(m => m.Value)) != m_Formula.Replace(" ", string.Empty))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The formula {0} cannot be read.", m_Formula));
            }
            foreach (Match match in matches)
            {
                // A missing count means 1, and repeated symbols add up: "CH3CH3" gives C 2 and H
                // 6.
                Add(composition, match.Groups[1].Value,
                    match.Groups[2].Value.Length == 0 ? 1 : int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
            }
            return composition;
        }

        private static void Add(Dictionary<string, int> composition, string element, int count)
        {
            int existing;
            // TryGetValue leaves existing at 0 for a new element, so the first Add simply stores
            // the count.
            composition.TryGetValue(element, out existing);
            composition[element] = existing + count;
        }
    }
}
