using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// interface for peak ratio.
    /// </summary>
    public interface IPeakRatio : INotifyPropertyChanged
    {
        /// <summary>
        /// whether the peak ratio is enabled.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// the target count for coelution in peak integration
        /// </summary>
        NumericValue Target { get; set; }
        /// <summary>
        /// the ion coelution value in peak integration
        /// </summary>
        NumericValue IonCoelution { get; set; }
        /// <summary>
        /// the way to interpret the search window in peak integration
        /// </summary>
        WindowInterpretation WindowType { get; set; }
        /// <summary>
        /// the search window width in peak integration
        /// </summary>
        NumericValue WindowWidth { get; set; }
    }
}
