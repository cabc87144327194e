/*
 * Plot style for spectral thumbnails. It gives a detector type and a spectrum filter, a switch for
 * the apex spectrum, and switches for the first and second front and tail spectra.
 */
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public interface ISpectralThumbnailPlotStyle : IPlotPenProvider
    {
        DetectorType DetectorType { get; }
        ISpectrumFilter SpectrumFilter { get; }

        bool DrawApexSpectrum { get; }
        bool DrawFirstFrontSpectrum { get; }
        bool DrawFirstTailSpectrum { get; }
        bool DrawSecondFrontSpectrum { get; }
        bool DrawSecondTailSpectrum { get; }
        /// <summary>
        /// Each percent property belongs to the Draw flag that has the same front or tail name.
        /// </summary>
        int FirstFrontSpectrumPercent { get; }
        int FirstTailSpectrumPercent { get; }
        int SecondFrontSpectrumPercent { get; }
        int SecondTailSpectrumPercent { get; }
    }
}
