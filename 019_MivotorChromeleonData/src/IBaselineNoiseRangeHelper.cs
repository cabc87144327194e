using System;

using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper methods for <see cref="IBaselineNoiseRange"/>.
    /// </summary>
    public static class IBaselineNoiseRangeHelper
    {
        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IBaselineNoiseRange original, IBaselineNoiseRange other )
        {
            // The same reference, including two nulls, counts as equal, so the null check below
            // only sees one null side.
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            if ( original == null || other == null )
                return false;

            // Times are compared by value, not by reference, so two separate objects holding the
            // same start and end times are equal.
            return original.AutoRange == other.AutoRange &&
                   original.EndTime.IsEqualValue( other.EndTime ) &&
                   original.StartTime.IsEqualValue( other.StartTime );
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="IBaselineNoiseRangeComparer"/>.
        /// </summary>
        /// <param name="noiseRange">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IBaselineNoiseRange noiseRange )
        {
            if ( noiseRange == null )
                return 0;

            // The +1 keeps a non-null range from hashing like the null case, which returns 0.
            int hash = noiseRange.AutoRange.GetHashCode() + 1;
            // These value hashes must follow the same fields IsEqual compares, so that equal
            // ranges always give equal hashes.
            hash ^= noiseRange.EndTime.GetValueHashCode();
            hash ^= noiseRange.StartTime.GetValueHashCode();

            return hash;
        }

    }
}
