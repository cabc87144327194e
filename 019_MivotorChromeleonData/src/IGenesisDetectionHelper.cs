/*
 * Decides whether two Genesis detection settings hold the same values, and builds a hash that
 * agrees with that test so a comparer can treat separate instances with equal settings as one.
 * IsEqual checks each field in turn, with IsEqualValue for value-typed fields and == for the rest,
 * and GetComparerHashCode folds the same fields together with XOR.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper methods for <see cref="IGenesisDetection"/>.
    /// </summary>
    public static class IGenesisDetectionHelper
    {
        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IGenesisDetection original, IGenesisDetection other )
        {
            // Same reference, including both null, counts as equal without reading any field.
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            // Exactly one side null is never equal.
            if ( original == null || other == null )
                return false;

            // Every field listed here must also be mixed into GetComparerHashCode, or two equal
            // settings could get different hashes and be missed by hashing collections.
            return original.BaselineNoiseRejectionFactor.IsEqualValue( other.BaselineNoiseRejectionFactor ) &&
                   original.BaselineNoiseTolerance.IsEqualValue( other.BaselineNoiseTolerance ) &&
                   original.CalculateNoiseAsRms == other.CalculateNoiseAsRms &&
                   original.ConstrainPeak == other.ConstrainPeak &&
                   original.ExpectedPeakWidth.IsEqualValue( other.ExpectedPeakWidth ) &&
                   original.MinScansInBaseline.IsEqualValue( other.MinScansInBaseline ) &&
                   original.PeakHeight.IsEqualValue( other.PeakHeight ) &&
                   original.PeakSignalToNoiseRatioCutoff.IsEqualValue( other.PeakSignalToNoiseRatioCutoff ) &&
                   original.RisePercent.IsEqualValue( other.RisePercent ) &&
                   original.SignalToNoiseThreshold.IsEqualValue( other.SignalToNoiseThreshold ) &&
                   original.TailingFactor.IsEqualValue( other.TailingFactor ) &&
                   original.ValleyDepth.IsEqualValue( other.ValleyDepth ) &&
                   original.ValleyDetection == other.ValleyDetection;
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="GenesisDetectionComparer"/>.
        /// </summary>
        /// <param name="detection">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IGenesisDetection detection )
        {
            // A null setting hashes to zero, matching IsEqual treating two nulls as equal.
            if ( detection == null )
                return 0;

            int hash = detection.BaselineNoiseRejectionFactor.GetValueHashCode();
            hash ^= detection.BaselineNoiseTolerance.GetValueHashCode();
            // Hash codes of fields compared with == are shifted by different amounts so small
            // codes land on different bits: two fields each hashing to 1 would cancel unshifted (1
            // ^ 1 = 0), but give (1 << 1) ^ (1 << 2) = 6 when shifted by one and two.
            hash ^= detection.CalculateNoiseAsRms.GetHashCode() << 1;
            hash ^= detection.ConstrainPeak.GetHashCode() << 2;
            hash ^= detection.ExpectedPeakWidth.GetValueHashCode();
            hash ^= detection.MinScansInBaseline.GetValueHashCode();
            hash ^= detection.PeakHeight.GetValueHashCode();
            hash ^= detection.PeakSignalToNoiseRatioCutoff.GetValueHashCode();
            hash ^= detection.RisePercent.GetValueHashCode();
            hash ^= detection.SignalToNoiseThreshold.GetValueHashCode();
            hash ^= detection.TailingFactor.GetValueHashCode();
            hash ^= detection.ValleyDepth.GetValueHashCode();
            // ValleyDetection takes the next shift, three, keeping it off the bits of the two
            // shifted fields above.
            hash ^= detection.ValleyDetection.GetHashCode() << 3;

            return hash;
        }
    }
}
