using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Settings for the peak detection of the type Genesis.
    /// </summary>
    public  interface IGenesisDetection : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the value that controls if valley detection is enabled.
        /// </summary>
        bool ValleyDetection { get; set; }

        /// <summary>
        /// Gets or sets the value that controls if constrain peak is enabled.
        /// </summary>
        bool ConstrainPeak { get; set; }

        /// <summary>
        /// Gets the value of the peak height threshold.
        /// </summary>
        INumericValue PeakHeight { get; }

        /// <summary>
        /// Gets the value of the peak tailing threshold.
        /// </summary>
        INumericValue TailingFactor { get; }

        /// <summary>
        /// Gets the value of the expected peak width.
        /// </summary>
        INumericValue ExpectedPeakWidth { get; }

        /// <summary>
        /// Gets the value of the peak signal to noise threshold.
        /// </summary>
        INumericValue SignalToNoiseThreshold { get; }

        /// <summary>
        /// Gets the value of the peak signal to noise ratio cut-off.
        /// </summary>
        INumericValue PeakSignalToNoiseRatioCutoff { get; }

        /// <summary>
        /// Gets the value of the rise percent.
        /// </summary>
        INumericValue RisePercent { get; }

        /// <summary>
        /// Gets the value of the valley depth.
        /// </summary>
        INumericValue ValleyDepth { get; }

        /// <summary>
        /// Gets or sets the value that controls if the noise is calculated as a root-mean-square (RMS) or a standard deviation (SD).
        /// True - Root mean square.
        /// False - Standard deviation.
        /// </summary>
        bool CalculateNoiseAsRms { get; set; }

        /// <summary>
        /// Gets the value of the baseline noise tolerance.
        /// </summary>
        INumericValue BaselineNoiseTolerance { get; }

        /// <summary>
        /// Gets the minimum scans for the baseline.
        /// </summary>
        INumericValue MinScansInBaseline { get; }

        /// <summary>
        /// Gets the value of the baseline noise rejection factor.
        /// </summary>
        INumericValue BaselineNoiseRejectionFactor { get; }
    }
}
