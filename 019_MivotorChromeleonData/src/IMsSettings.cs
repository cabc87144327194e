using System.ComponentModel;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Summary description for IMsSettings.
    /// </summary>
    public interface IMsSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// the number of points around each side of the apex to build MS spectrum.
        /// </summary>
        INumericValue PeakSpectrumBunch { get; }
        /// <summary>
        /// algorithm to build mass range to construct a spectrum
        /// </summary>
        INumericValue MassPrecision { get; }
        /// <summary>
        /// the baseline correction settings.
        /// </summary>
        IMsBaselineCorrection BaselineCorrection { get; }
        /// <summary>
        /// the mass tolerance.
        /// </summary>
        IMassTolerance MassTolerance { get; }
        /// <summary>
        /// the noise threshold.
        /// </summary>
        IMsNoiseReduction NoiseReduction { get; }
        /// <summary>
        /// the smoothing used to extract signal, usually not used and not visible to user
        /// </summary>
        IMsSmoothing Smoothing { get; }
        /// <summary>
        /// whether dectection algorithm should skip the signal marked as IsTotalCurrent.
        /// </summary>
        bool InhibitIntegrationForTic { get; set; }
    }
}
