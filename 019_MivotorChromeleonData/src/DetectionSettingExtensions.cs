using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base implementations for detection settings.
    /// </summary>
    public static class DetectionSettingHelper
    {

        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IDetectionSetting original, IDetectionSetting other )
        {
            // Both null, or the same instance, are equal here.
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            if ( original == null || other == null )
                return false;

            // The name is compared first, and the shared fields are then checked by the base
            // helper, which must stay in step with the hash below.
            return original.ParameterName == other.ParameterName &&
                   DetectionSettingBaseHelper.IsEqual( original, other );
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="DetectionSettingComparer"/>.
        /// </summary>
        /// <param name="setting">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IDetectionSetting setting )
        {
            if ( setting == null )
                return 0;

            // The +1 keeps a named setting apart from a null one. The name must not be null, or
            // GetHashCode throws.
            int hash = setting.ParameterName.GetHashCode() + 1;
            // This mixes in the same fields that the base IsEqual compares.
            hash ^= DetectionSettingBaseHelper.GetComparerHashCode( setting );
            return hash;
        }

    }

    /// <summary>
    /// Classic detection settings comparer.
    /// Used for comparing settings directly.
    /// No sorting.
    /// </summary>
    /// <seealso cref="DetectionSettingBaseHelper"/>
    public class DetectionSettingComparer : IEqualityComparer<IDetectionSetting>
    {
        /// <inheritdoc />
        public bool Equals( IDetectionSetting original, IDetectionSetting other )
        {
            // Both members delegate to the helpers, so nulls are handled the same way for equality
            // and for hashing.
            return original.IsEqual( other );
        }

        /// <inheritdoc />
        public int GetHashCode( IDetectionSetting setting )
        {
            return setting.GetComparerHashCode();
        }
    }
}
