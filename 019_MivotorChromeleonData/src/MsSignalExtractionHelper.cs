using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper methods for <see cref="IMsSignalExtraction"/>.
    /// </summary>
    public static class MsSignalExtractionHelper
    {
        // Comparer for IMsMassRange.
        private static readonly MsMassRangeComparer s_Comparer = new MsMassRangeComparer();

        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IMsSignalExtraction original, IMsSignalExtraction other )
        {
            // The same reference, including both null, counts as equal.
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            if ( original == null || other == null )
                return false;

            return original.TraceType == other.TraceType &&
                   original.AutoFilter == other.AutoFilter &&
                   original.FragmentMass == other.FragmentMass &&
                   original.IncludeReference == other.IncludeReference &&
                   original.MassRanges.SequenceEqual( other.MassRanges, s_Comparer ) &&
                   original.ProductMassRanges.SequenceEqual( other.ProductMassRanges, s_Comparer );
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="MsSignalExtractionComparer"/>.
        /// </summary>
        /// <param name="extraction">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IMsSignalExtraction extraction )
        {
            if ( extraction == null )
                return 0;

            int hash = extraction.IncludeReference.GetHashCode();
            hash ^= extraction.TraceType.GetHashCode() << 1;
            // A null or empty filter adds nothing, which keeps the hash in step with ==. Null and
            // empty filters can still differ in IsEqual.
            hash ^= !string.IsNullOrEmpty( extraction.AutoFilter ) ? extraction.AutoFilter.GetHashCode() : 0;
            hash ^= extraction.FragmentMass.GetHashCode();

            // XOR over the ranges ignores their order, so reordered lists collide but equality
            // still separates them.
            foreach ( var massRange in extraction.MassRanges )
            {
                hash ^= massRange.GetComparerHashCode();
            }

            foreach ( var productRange in extraction.ProductMassRanges )
            {
                hash ^= productRange.GetComparerHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Creates the MS extraction parameters.
        /// </summary>
        /// <param name="extraction">The instance.</param>
        /// <returns>The extraction parameters.</returns>
        public static MSSignalExtractionParameters CreateParameters( this IMsSignalExtraction extraction )
        {
            // Only the product mass ranges are copied into the writable ranges. A null list gives
            // an empty list, using SafeToList with false.
            return new MSSignalExtractionParameters( extraction.TraceType )
            {
                AutoFilter = extraction.AutoFilter,
                FragmentMass = extraction.FragmentMass,
                IncludeReference = extraction.IncludeReference,
                WriteableMassRanges = extraction.ProductMassRanges.SafeToList( false ).Select( item => new MassRange( item.Low, item.High ) ).ToList()
            };
        }
    }
}
