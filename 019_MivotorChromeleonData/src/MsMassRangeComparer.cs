using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Comparer for mass ranges.
    /// </summary>
    public class MsMassRangeComparer : IEqualityComparer<IMsMassRange>
    {
        /// <summary>
        /// Determines whether the specified object is equal to the object.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="anotherRange">Another range.</param>
        /// <returns>True is equals, false if not.</returns>
        public bool Equals( IMsMassRange range, IMsMassRange anotherRange )
        {
            // This delegates to the helper, so a null range equals only another null range.
            return MsMassRangeHelper.IsEqual( range, anotherRange );
        }

        /// <summary>
        /// Generates the hash code used to optimize comparisons.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>Comparer Hash code.</returns>
        public int GetHashCode( IMsMassRange obj )
        {
            // A null range hashes to 0.
            return MsMassRangeHelper.GetComparerHashCode( obj );
        }
    }
}
