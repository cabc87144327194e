using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extensions for <see cref="MsBaselineCorrectionMode"/> extensions.
    /// </summary>
    public static class MsBaselineCorrectioExtensions
    {
        /// <summary>
        /// Implements a static toString method. - Gets the localized description according to the current locale.
        /// </summary>
        /// <param name="mode">The <see cref="MsBaselineCorrectionMode"/>.</param>
        /// <returns>A localized description.</returns>
        public static string ToLocalizedString( this MsBaselineCorrectionMode mode )
        {
            // A mode with no entry here shows its raw enum name.
            switch ( mode )
            {
                case MsBaselineCorrectionMode.NoSubtraction:
                    return Enums.MsBaselineCorrection_NoSubtraction;
                // The enum member name and the resource key are spelled differently.
                case MsBaselineCorrectionMode.PeakDependantSubtraction:
                    return Enums.MsBaselineCorrection_PeakDependentSubtraction;
                case MsBaselineCorrectionMode.FixedSubtraction:
                    return Enums.MsBaselineCorrection_FixedSubtraction;
                case MsBaselineCorrectionMode.UnknownEnumValue:
                    return Enums.MsBaselineCorrection_UnknownEnumValue;
                default:
                    return mode.ToString();
            }
        }
    }
}
