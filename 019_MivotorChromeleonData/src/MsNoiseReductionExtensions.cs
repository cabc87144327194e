using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extensions for <see cref="MsNoiseReductionMode"/> extensions.
    /// </summary>
    public static class MsNoiseReductionExtensions
    {
        /// <summary>
        /// Implements a static toString method. - Gets the localized description according to the current locale.
        /// </summary>
        /// <param name="mode">The <see cref="MsNoiseReductionMode"/>.</param>
        /// <returns>A localized description.</returns>
        public static string ToLocalizedString( this MsNoiseReductionMode mode )
        {
            // A mode that is not mapped here shows its raw enum name.
            switch ( mode )
            {
                case MsNoiseReductionMode.None:
                    return Enums.MsNoiseReduction_None;
                case MsNoiseReductionMode.RelativeThreshold:
                    return Enums.MsNoiseReduction_RelativeThreshold;
                case MsNoiseReductionMode.FixedThreshold:
                    return Enums.MsNoiseReduction_FixedThreshold;
                case MsNoiseReductionMode.UnknownEnumValue:
                    return Enums.MsNoiseReduction_UnknownEnumValue;
                default:
                    return mode.ToString();
            }
        }
    }
}
