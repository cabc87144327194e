using Mivotor.Chromeleon.Common.DataTypes;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Settings for detectors having an addtional dead time / offset.
    /// </summary>
    public interface IDelayTimeSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// A time value added to the absolute times of bottom points in all next signals.
        /// </summary>
        NumericValue DeadTime { get; }

        /// <summary>
        /// The name of the next detector used for timing of data acquisition, if the detector is running,
        /// with this instance of Timing. Empty string if the next detector is not running or if this detector
        /// is set lo leading.
        /// </summary>
        StringValue SecondDetector { get; }
        
        /// <summary>
        /// The time shift applied to the bottom points in the next signal.
        /// </summary>
        NumericValue SecondDetectorDelayTime { get; }
        
        /// <summary>
        /// The name of the next detector used for timing of data acquisition, if the detector is running,
        /// with this instance of Timing and SecondDetector is set to leading. Empty string if the next detector is not running 
        /// or if this detector is set lo leading or if SecondDetector is set to leading.
        /// </summary>
        StringValue ThirdDetector { get; }
        
        /// <summary>
        /// The time shift applied to the bottom points in the next signal and the second signal.
        /// </summary>
        NumericValue ThirdDetectorDelayTime { get; }  
    }
}
