using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Summary description for IMsSmoothing.
    /// </summary>
    public interface IMsSmoothing : INotifyPropertyChanged
    {
        /// <summary>
        /// smoothing algorithm.
        /// </summary>
        SmoothingAlgorithm UsedAlgorithm { get; set; }
        /// <summary>
        /// the number of scans/spectra to be considered.
        /// </summary>
        INumericValue NumberOfPoints { get; }
    }
}
