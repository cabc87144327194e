using Mivotor.Chromeleon.Common.DataTypes;
using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper methods for <see cref="IPeakRatio"/>.
    /// </summary>
    public static class PeakRatioHelper
    {
        /// <summary>
        /// Indicates if the original and other instances are the same.
        /// </summary>
        /// <param name="original">The original instance.</param>
        /// <param name="other">The other instance.</param>
        /// <returns>True if the instances are the same. False otherwise.</returns>
        public static bool IsEqual( this IPeakRatio original, IPeakRatio other )
        {
            if ( Object.ReferenceEquals( original, other ) )
                return true;

            if ( original == null || other == null )
                return false;

            // A difference in the enabled state decides the result on its own.
            if ( original.Enabled != other.Enabled )
                return false;

            // Two disabled ratios are equal whatever their other values, so the hash below must
            // also ignore those values when disabled.
            if ( original.Enabled == false )
                return true;

            return original.IonCoelution.IsEqualValue( other.IonCoelution ) &&
                   original.Target.IsEqualValue( other.Target ) &&
                   original.WindowType == other.WindowType &&
                   original.WindowWidth.IsEqualValue( other.WindowWidth );
        }

        /// <summary>
        /// Generates the hash code used by the <see cref="PeakRatio"/>.
        /// When the Enabled property is false, it returns the hash code for an IPeakRatio with all properties identical.
        /// </summary>
        /// <param name="peakRatio">The instance.</param>
        /// <returns>Hash code.</returns>
        public static int GetComparerHashCode( this IPeakRatio peakRatio )
        {
            if ( peakRatio == null )
                return 0;

            // Every disabled ratio returns this one constant, which matches IsEqual treating all
            // disabled ratios as equal.
            if ( peakRatio.Enabled == false )
                return 252645135;

            // Only enabled ratios reach this point, and these are exactly the fields that IsEqual
            // compares.
            int hash = peakRatio.IonCoelution.GetValueHashCode();
            hash ^= peakRatio.Target.GetValueHashCode();
            hash ^= peakRatio.WindowType.GetHashCode();
            hash ^= peakRatio.WindowWidth.GetValueHashCode();
            return hash;
        }

        /// <summary>
        /// Copies all the values, if different, from <see cref="IPeakRatio"/> to the current one.
        /// </summary>
        /// <param name="peakRatio">The current peak ratio.</param>
        /// <param name="other">The source instance.</param>
        public static void CopyFrom( this IPeakRatio peakRatio, IPeakRatio other )
        {
            if ( peakRatio == null )
                throw new ArgumentNullException( "peakRatio" );

            if ( other == null )
                throw new ArgumentNullException( "other" );

            // Copying from the same instance would do nothing, so it is skipped.
            if ( peakRatio != other )
            {
                peakRatio.Enabled = other.Enabled;
                // The values are copied into the existing value objects, and the objects
                // themselves are not replaced, so the target keeps its own instances.
                peakRatio.IonCoelution.Value = other.IonCoelution.Value;
                peakRatio.Target.Value = other.Target.Value;
                peakRatio.WindowType = other.WindowType;
                peakRatio.WindowWidth.Value = other.WindowWidth.Value;
            }
        }
    }
}
