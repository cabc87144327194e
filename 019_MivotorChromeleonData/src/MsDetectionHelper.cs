using System;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper methods for <see cref="IMsDetection"/>.
    /// </summary>
    public static class MsDetectionHelper
    {

        // Comparer for IDetectionSetting used for classic detection.
        private static readonly DetectionSettingComparer s_Comparer = new DetectionSettingComparer();

        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IMsDetection original, IMsDetection other )
        {
            // Equal references, or two nulls, count as equal.
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            if ( original == null || other == null )
                return false;

            // Only the settings of the selected algorithm are compared. The settings of the other
            // algorithms are ignored.
            if ( original.Algorithm != other.Algorithm )
                return false;

            switch ( original.Algorithm )
            {
                case DetectionAlgorithmMode.Classic:
                    // Classic settings are compared in order, element by element, so the same
                    // settings in a different order are not equal.
                    return original.ChromeleonClassic.SequenceEqual( other.ChromeleonClassic, s_Comparer );

                case DetectionAlgorithmMode.Genesis:
                    return original.Genesis.IsEqual( other.Genesis );

                case DetectionAlgorithmMode.ICIS:
                    return original.Icis.IsEqual( other.Icis );

                case DetectionAlgorithmMode.Smart:
                    return original.Cobra.IsEqual( other.Cobra );

                default:
                    // An algorithm value not handled here is never equal, even to itself, unless
                    // the reference is the same.
                    return false;
            }
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="MsDetectionComparer"/>.
        /// </summary>
        /// <param name="detection">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IMsDetection detection )
        {
            if ( detection == null )
                return 0;

            // The +1 keeps a detection apart from the null hash of 0.
            int hash = detection.Algorithm.GetHashCode() + 1;
            switch ( detection.Algorithm )
            {
                case DetectionAlgorithmMode.Classic:
                    // XOR over the list ignores order, which is still consistent, because
                    // order-sensitive equality only gives fewer equal pairs.
                    foreach ( var classic in detection.ChromeleonClassic )
                    {
                        hash ^= classic.GetComparerHashCode();
                    }
                    break;

                case DetectionAlgorithmMode.Genesis:
                    hash ^= detection.Genesis.GetComparerHashCode();
                    break;

                case DetectionAlgorithmMode.ICIS:
                    hash ^= detection.Icis.GetComparerHashCode();
                    break;

                case DetectionAlgorithmMode.Smart:
                    hash ^= detection.Cobra.GetComparerHashCode();
                    break;

                default:
                    // An unhandled algorithm gets a fixed hash, which is consistent because such
                    // detections compare as unequal.
                    return -1;
            }

            return hash;
        }
    }
}
