using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A spectrum evaluated from a time range of a <see cref="ISignal"/> in a <see cref="IInjection"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification="The name IEvaluatedSpectrum is more appropriate than e.g. ...PointCollection.")]
    public interface IEvaluatedSpectrum : ISpectrum, IEnumerable<DataPoint>
    {
        /// <summary>
        /// The retention time the evaluated spectrum starts (background included).
        /// </summary>
        double StartTime { get; }

        /// <summary>
        /// The retention time the evaluated spectrum ends (background included).
        /// </summary>
        double EndTime { get; }

        /// <summary>
        /// Spectra count for the spectrum (background included).
        /// </summary>
        int SpectraCount { get; }

        /// <summary>
        /// Start time of the left background retention window (applied to all wavelengths).
        /// </summary>
        double? LeftBackgroundStartTime { get; }

        /// <summary>
        /// End time of the left background retention window (applied to all wavelengths).
        /// </summary>
        double? LeftBackgroundEndTime { get; }

        /// <summary>
        /// Spectra count for the left background retention window (applied to all wavelengths).
        /// </summary>
        int LeftBackgroundSpectraCount { get; }

        /// <summary>
        /// Start time of the right background retention window (applied to all wavelengths).
        /// </summary>
        double? RightBackgroundStartTime { get; }

        /// <summary>
        /// End time of the right background retention window (applied to all wavelengths).
        /// </summary>
        double? RightBackgroundEndTime { get; }

        /// <summary>
        /// Spectra count for the right background retention window (applied to all wavelengths).
        /// </summary>
        int RightBackgroundSpectraCount { get; }

        /// <summary>
        /// Background Spectrum.
        /// </summary>
        ISpectrum BackgroundSpectrum { get; }

        /// <summary>
        /// Evaluated uncorrected spectrum.
        /// </summary>
        IEvaluatedSpectrum UncorrectedSpectrum { get; }

        /// <summary>
        /// Flag that determines if the left background is used.
        /// </summary>
        bool LeftBackgroundSubtracted { get; }

        /// <summary>
        /// Flag that determines if the right background is used.
        /// </summary>
        bool RightBackgroundSubtracted { get; }

        /// <summary>
        /// Flag that determines = if any background was used.
        /// </summary>
        bool BackgroundSubtracted { get; }
    }
}
