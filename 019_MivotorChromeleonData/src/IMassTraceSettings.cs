/*
 * Groups the settings for one mass trace, namely signal extraction, detection, smoothing and peak
 * ratio, together with its processing method and a read-only identity, and can be cloned.
 */
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    #region signal extraction
    public interface IMassTraceSettings : INotifyPropertyChanged, ICloneable
    {
        IMsSignalExtraction SignalExtraction { get; set; }
        IMsDetection Detection { get; }
        IMsSmoothing Smoothing { get; }
        /// <summary>
        /// Flags for choosing the default smoothing or detection.
        /// </summary>
        bool UseDefaultSmoothing { get; set; }
        bool UseDefaultDetection { get; set; }
        IPeakRatio PeakRatio { get; }
        IProcessingMethod ProcessingMethod { get; set; }
        Guid Id { get; }
    }
    #endregion
}
