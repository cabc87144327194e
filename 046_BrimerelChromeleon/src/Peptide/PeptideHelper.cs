using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.Chromeleon.Peptide
{
    /// <summary>Comparisons of simulated and observed isotope peaks.</summary>
    public static class PeptideHelper
    {
        /// <summary>
        /// Widest distance (Da) at which two isotope m/z values are the same isotope: it takes in the width of
        /// an extraction window around the isotope and stays below half the isotope spacing up to charge 9.
        /// </summary>
        private const double IsotopicMassTolerance = 0.05;

        /// <summary>Whether two m/z values are those of the same isotope peak.</summary>
        public static bool IsotopicMassEquals(double mass1, double mass2)
        {
            return Math.Abs(mass1 - mass2) <= IsotopicMassTolerance;
        }

        /// <summary>
        /// The normalized dot product (cosine) of two intensity sequences paired by position: 1 for the same
        /// shape, 0 for no overlap or when either has no intensity.
        /// </summary>
        public static double DotProduct(IEnumerable<double> intensities1, IEnumerable<double> intensities2)
        {
            var a = intensities1.ToList();
            var b = intensities2.ToList();
            if (a.Count != b.Count)
            {
                throw new ArgumentException("The intensity sequences differ in length.");
            }
            double product = 0, norm1 = 0, norm2 = 0;
            for (int i = 0; i < a.Count; i++)
            {
                product += a[i] * b[i];
                norm1 += a[i] * a[i];
                norm2 += b[i] * b[i];
            }
            return norm1 == 0 || norm2 == 0 ? 0 : product / Math.Sqrt(norm1 * norm2);
        }
    }
}
