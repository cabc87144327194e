using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// All MS trace extraction settings.
    /// </summary>
    public interface IMassTraceExtractionSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// the extraction window.
        /// </summary>
        IMassTraceExtractionWindow ExtractionWindow { get; }
        /// <summary>
        /// the list of mass trace extraction settings.
        /// </summary>
        IMassTraceSettingsList MassTraceSettingsList { get; }
        /// <summary>
        /// the quan peak.
        /// </summary>
        IMassTraceSettings QuanPeak { get; set; }
    }
}
