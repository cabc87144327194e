using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extensions for <see cref="CalibrationConditionState"/> extensions.
    /// </summary>
    public static class CalibrationConditionStateExtension
    {
        /// <summary>
        /// Implements a static toString method. - Gets the localized description according to the current locale.
        /// </summary>
        /// <param name="parameter">The <see cref="CalibrationConditionState"/>.</param>
        /// <returns>A localized description.</returns>
        public static string ToLocalizedString( this CalibrationConditionState parameter )
        {
            // Values not listed fall back to the enum name, so a new state shows its identifier
            // instead of throwing.
            switch ( parameter )
            {
                case CalibrationConditionState.Enabled:
                    return Enums.CalibrationConditionEnabled;
                case CalibrationConditionState.Disable:
                    return Enums.CalibrationConditionDisabled;
                case CalibrationConditionState.EnabledWithRestrictions:
                    return Enums.CalibrationConditionEnabledWithRestriction;
                // An unmapped state gets its raw name, which is not localized.
                default:
                    return parameter.ToString();
            }
        }
    }
}
