/*
 * Carries one result of screening a peak against a spectral library: the library spectrum with its
 * match and normalization factors. All three are fixed by the constructor, because the setters are
 * private.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>A hit of the spectral library screening of a peak.</summary>
    public class SpectralLibrarySearchHit : ISpectralLibrarySearchHit
    {
        public SpectralLibrarySearchHit(ILibrarySpectrum librarySpectrum, double matchFactor, double normalizationFactor)
        {
            LibrarySpectrum = librarySpectrum;
            MatchFactor = matchFactor;
            NormalizationFactor = normalizationFactor;
        }

        public ILibrarySpectrum LibrarySpectrum { get; private set; }

        public double MatchFactor { get; private set; }

        public double NormalizationFactor { get; private set; }
    }
}
