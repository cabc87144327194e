using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extensions for <see cref="DetectionAlgorithmMode"/> extensions.
    /// </summary>
    public static class DetectionAlgorithmExtensions
    {
        /// <summary>
        /// Implements a static toString method. - Gets the localized description according to the current locale.
        /// </summary>
        /// <param name="parameter">The <see cref="DetectionAlgorithmMode"/>.</param>
        /// <returns>A localized description.</returns>
        public static string ToLocalizedString( this DetectionAlgorithmMode parameter )
        {
            // Any algorithm not listed here shows its enum name.
            switch ( parameter )
            {
                case DetectionAlgorithmMode.Classic:
                    return Enums.ClassicDetectionAlgorithm;
                case DetectionAlgorithmMode.Smart:
                    return Enums.SmartDetectionAlgorithm;
                case DetectionAlgorithmMode.Genesis:
                    return Enums.GenesisAlgorithm;
                case DetectionAlgorithmMode.ICIS:
                    return Enums.ICISAlgorithm;
                case DetectionAlgorithmMode.UnknownEnumValue:
                    // UnknownEnumValue uses the general Unknown resource.
                    return Enums.Unknown;
                default:
                    return parameter.ToString();
            }
        }
    }
}
