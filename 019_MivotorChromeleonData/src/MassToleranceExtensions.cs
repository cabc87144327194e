using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extensions for <see cref="MassToleranceUnit"/> extensions.
    /// </summary>
    public static class MassToleranceExtensions
    {
        /// <summary>
        /// Implements a static toString method. - Gets the localized description according to the current locale.
        /// </summary>
        /// <param name="unit">The <see cref="MassToleranceUnit"/>.</param>
        /// <returns>A localized description.</returns>
        public static string ToLocalizedString( this MassToleranceUnit unit )
        {
            // Unmapped units show their enum name.
            switch ( unit )
            {
                case MassToleranceUnit.MMU:
                    return Enums.MassToleranceUnit_MMU;
                case MassToleranceUnit.PPM:
                    return Enums.MassToleranceUnit_PPM;
                case MassToleranceUnit.AMU:
                    return Enums.MassToleranceUnit_AMU;
                case MassToleranceUnit.UnknownEnumValue:
                    return Enums.MassToleranceUnit_UnknownEnumValue;
                default:
                    return unit.ToString();
            }
        }
    }
}
