using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extensions methods for the <see cref="IcisNoiseType"/> enum.
    /// </summary>
    public static class IcisDetectionExtensions
    {
        /// <summary>
        /// Gets the localized description according to the current locale.
        /// </summary>
        /// <param name="type">The <see cref="IcisNoiseType"/>.</param>
        /// <returns>A localized description.</returns>
        public static string ToLocalizedString( this IcisNoiseType type )
        {
            // Only Incos and Repetitive are localized, and any other value shows its enum name.
            switch ( type )
            {
                case IcisNoiseType.Incos:
                    return Enums.Incos;
                case IcisNoiseType.Repetitive:
                    return Enums.Repetitive;
                default:
                    return type.ToString();
            }
        }
    }
}
