using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper methods for <see cref="IMsMassRange"/>.
    /// </summary>
    public static class MsMassRangeHelper
    {
        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IMsMassRange original, IMsMassRange other )
        {
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            if ( original == null || other == null )
                return false;

            // The bounds are compared exactly as doubles, with no tolerance.
            return original.Low == other.Low && original.High == other.High;
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="MsMassRangeComparer"/>.
        /// </summary>
        /// <param name="massRange">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IMsMassRange massRange )
        {
            if ( massRange == null )
                return 0;

            // The hash uses the same two bounds that IsEqual compares exactly, so equal ranges
            // hash alike.
            double low = massRange.Low;
            int hash = low.GetHashCode();
            // A range with Low equal to High hashes to 0, the same as null.
            hash ^= massRange.High.GetHashCode();

            return hash;
        }
    }
}
