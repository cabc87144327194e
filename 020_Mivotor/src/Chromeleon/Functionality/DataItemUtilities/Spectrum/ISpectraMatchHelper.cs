using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Spectrum
{
    /// <summary>
    /// Helper object for spectral matching
    /// </summary>
    public interface ISpectraMatchHelper
    {
        /// <summary>
        /// Creates a spectral match peak filter from a given processing method
        /// </summary>
        /// <param name="method">the processing method</param>
        /// <returns></returns>
        ISpectraMatchPeakFilter CreatePeakFilter(IProcessingMethod method);

    }

    /// <summary>
    /// Filter that does the actual spectral matching
    /// </summary>
    public interface ISpectraMatchPeakFilter
    {
        /// <summary>
        /// Does matching of the given library
        /// </summary>
        /// <param name="peak">the peak</param>
        /// <param name="libSpectrum">the library spectrum</param>
        /// <returns><c>True</c> when peak is below one of the specified similarity limits (peak not similar)</returns>
        bool CheckLibrarySpectrum(IPeak peak, ILibrarySpectrum libSpectrum);
    }
}
