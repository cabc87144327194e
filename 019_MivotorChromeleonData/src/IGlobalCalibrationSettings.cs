using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.Services;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Global calibration settings affecting by default all processing methods across 
    /// the entire data vault. The global calibration settings can be overridden for
    /// individual processing methods using the <see cref="INPProcessingMethod"/> interface.
    /// </summary>
    public interface IGlobalCalibrationSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the fixed injection sequence uri for use with <see cref="CalibrationMode"/>.FixedLocationUri.
        /// </summary>
        Uri FixedInjectionSequence { get; set; }

        /// <summary>
        /// Gets or sets the calibration mode that determines the strategy to use when calibrating peaks.
        /// </summary>
        /// <value>The calibration mode.</value>
        CalibrationMode CalibrationMode { get; set; }

        /// <summary>
        /// Gets or sets the algorithm used to calibrate peaks against an external standard.
        /// </summary>
        /// <value>The curve fitting algorithm.</value>
        CurveFitting CurveFitting { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the calibration data should be 
        /// separated by component, wavelength, channel and any regression options.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the calibration data should be separated; otherwise, <c>false</c>.
        /// </value>
        bool SeparateCalibration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the calibration data should be 
        /// separated by concentration level tolerances.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the calibration data should be separated by concentration level tolerances; otherwise, <c>false</c>.
        /// </value>
        bool UseConcentrationLevelTolerances { get; set; }

        /// <summary>
        /// Gets the injection selector based on the settings
        /// </summary>
        IInjectionSelector GetCalibrationSelector();
    }
}
