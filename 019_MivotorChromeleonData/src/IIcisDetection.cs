using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Settings for the peak detection of the type ICIS.
    /// </summary>
    public interface IIcisDetection : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the Baseline Window.
        /// </summary>
        INumericValue BaselineWindow { get; }

        /// <summary>
        /// Gets the Area Noise Factor.
        /// </summary>
        INumericValue AreaNoiseFactor { get; }

        /// <summary>
        /// Gets the Peak Noise Factor.
        /// </summary>
        INumericValue PeakNoiseFactor { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the peak width is constrained.
        /// </summary>
        bool ConstrainPeakWidth { get; set; }

        /// <summary>
        /// Gets the value of the peak height threshold.
        /// </summary>
        INumericValue PeakHeight { get; }

        /// <summary>
        /// Gets the value of the peak tailing threshold.
        /// </summary>
        INumericValue TailingFactor { get; }

        /// <summary>
        /// Gets the value of the Area Noise Method.
        /// </summary>
        IcisNoiseType NoiseMethod { get; set; }

        /// <summary>
        /// Gets the value of the minimum peak width.
        /// </summary>
        INumericValue MinimumPeakWidth { get; }

        /// <summary>
        /// Gets the value of the multiplet resolution.
        /// </summary>
        INumericValue MultipletResolution { get; }

        /// <summary>
        /// Gets the value of the area scan window.
        /// </summary>
        INumericValue AreaScanWindow { get; }

        /// <summary>
        /// Gets the value of the area tail extension.
        /// </summary>
        INumericValue AreaTailExtension { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the noise is calculated as a root-mean-square (RMS) or a standard deviation (SD).
        /// True – Root mean square.
        /// False – Standard deviation.
        /// </summary>
        bool CalculateNoiseAsRms { get; set; }
    }
}
