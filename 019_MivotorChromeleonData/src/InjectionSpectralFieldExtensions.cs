using System.Linq;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Finds the spectral fields of an injection.
    /// </summary>
    public static class InjectionSpectralFieldExtensions
    {
        /// <summary>
        /// Tries to get the first spectral field of the injection recorded by a detector of the given type.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="detectorType">The type of the detector.</param>
        /// <returns>The spectral field; null when the injection has none of that type.</returns>
        public static ISpectralField TryGetSpectralField(this IInjection injection, DetectorType detectorType)
        {
            if (injection == null || injection.SpectralFields == null)
            {
                return null;
            }

            return injection.SpectralFields.FirstOrDefault(field => field.Metadata != null && field.Metadata.DetectorType == detectorType);
        }
    }
}
