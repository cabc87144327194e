using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// the extraction window
    /// </summary>
    public interface IMassTraceExtractionWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// whether to use the retention time to sekect the scans for extraction, exclusively from use the retention window
        /// </summary>
        bool UseRetentionTime { get; set; }

        /// <summary>
        /// the extraction time if UseRetentionTime is true
        /// </summary>
        NumericValue ExtractionTime { get; set; }
        /// <summary>
        /// whether to use the time window to sekect the scans for extraction, exclusively from use the retention time
        /// </summary>
        bool UseRetentionWindow { get; set; }
        /// <summary>
        /// how to interpret the window, as time or scan numbers.
        /// </summary>
        WindowInterpretation ExtractionWindowInterpretation { get; set; }
        /// <summary>
        /// the window to use if UseRetentionWindow is true
        /// </summary>
        NumericValue ExtractionWindow { get; set; }
    }
}
