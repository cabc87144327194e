using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Summary description for IMsNoiseReduction.
    /// </summary>
    public interface IMsNoiseReduction : INotifyPropertyChanged
    {
        /// <summary>
        /// the mode.
        /// </summary>
        MsNoiseReductionMode Mode { get; set; }
        /// <summary>
        /// the threshold relative to the midpoint of peak.
        /// </summary>
        INumericValue RelativeThreshold { get; }
        /// <summary>
        /// the fixed threshold is absolute value in the unit of given peakHeightDisplayUnit.
        /// </summary>
        INumericValue FixedThreshold { get; }
    }
}
