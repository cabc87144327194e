using System;

using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base implementations for detection settings.
    /// </summary>
    public static class DetectionSettingBaseHelper
    {
        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IDetectionSettingBase original, IDetectionSettingBase other )
        {
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            if ( original == null || other == null )
                return false;

            // All four fields are compared by value, and a change here must also be made in
            // GetComparerHashCode.
            return original.Channel.IsEqualValue( other.Channel ) &&
                   original.ParameterValue.IsEqualValue( other.ParameterValue ) &&
                   original.RetentionTime.IsEqualValue( other.RetentionTime ) &&
                   original.SampleType.IsEqualValue( other.SampleType );
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="DetectionSettingComparer"/>.
        /// </summary>
        /// <param name="setting">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IDetectionSettingBase setting )
        {
            if ( setting == null )
                return 0;

            // XOR ignores field order, so two settings with swapped but equal field values
            // collide. Equality still tells them apart.
            int hash = setting.Channel.GetValueHashCode();
            hash ^= setting.ParameterValue.GetValueHashCode();
            hash ^= setting.RetentionTime.GetValueHashCode();
            hash ^= setting.SampleType.GetValueHashCode();

            return hash;
        }
    }
}
