/*
 * Decides whether two ICIS detection settings hold the same values and builds a hash consistent
 * with that test. IsEqual compares each field, with IsEqualValue for value-typed fields and == for
 * the rest, and GetComparerHashCode XORs the hashes of the same fields.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper methods for <see cref="IIcisDetection"/>.
    /// </summary>
    public static class IIcisDetectionHelper
    {
        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IIcisDetection original, IIcisDetection other )
        {
            // Same reference, or both null, is equal at once.
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            if ( original == null || other == null )
                return false;

            // Keep this field list in step with GetComparerHashCode: settings that are equal here
            // must hash alike.
            return original.AreaNoiseFactor.IsEqualValue( other.AreaNoiseFactor ) &&
                   original.AreaScanWindow.IsEqualValue( other.AreaScanWindow ) &&
                   original.AreaTailExtension.IsEqualValue( other.AreaTailExtension ) &&
                   original.BaselineWindow.IsEqualValue( other.BaselineWindow ) &&
                   original.CalculateNoiseAsRms == other.CalculateNoiseAsRms &&
                   original.ConstrainPeakWidth == other.ConstrainPeakWidth &&
                   original.MinimumPeakWidth.IsEqualValue( other.MinimumPeakWidth ) &&
                   original.MultipletResolution.IsEqualValue( other.MultipletResolution ) &&
                   original.NoiseMethod == other.NoiseMethod &&
                   original.PeakHeight.IsEqualValue( other.PeakHeight ) &&
                   original.PeakNoiseFactor.IsEqualValue( other.PeakNoiseFactor ) &&
                   original.TailingFactor.IsEqualValue( other.TailingFactor );
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="IcisDetectionComparer"/>.
        /// </summary>
        /// <param name="detection">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IIcisDetection detection )
        {
            // Null hashes to zero, consistent with two nulls comparing equal.
            if ( detection == null )
                return 0;

            int hash = detection.AreaNoiseFactor.GetValueHashCode();
            hash ^= detection.AreaScanWindow.GetValueHashCode();
            hash ^= detection.AreaTailExtension.GetValueHashCode();
            hash ^= detection.BaselineWindow.GetValueHashCode();
            // Fields compared with == get shifts of one, two and three so their small hash codes
            // do not cancel one another; for example 1 ^ 1 = 0 unshifted, but (1 << 1) ^ (1 << 2)
            // = 6.
            hash ^= detection.CalculateNoiseAsRms.GetHashCode() << 1;
            hash ^= detection.ConstrainPeakWidth.GetHashCode() << 2;
            hash ^= detection.MinimumPeakWidth.GetValueHashCode();
            hash ^= detection.MultipletResolution.GetValueHashCode();
            // NoiseMethod takes shift three, the next free one after the two shifted fields above.
            hash ^= detection.NoiseMethod.GetHashCode() << 3;
            hash ^= detection.PeakHeight.GetValueHashCode();
            hash ^= detection.PeakNoiseFactor.GetValueHashCode();
            hash ^= detection.TailingFactor.GetValueHashCode();

            return hash;
        }
    }
}
