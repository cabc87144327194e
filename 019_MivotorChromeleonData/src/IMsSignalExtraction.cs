using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Summary description for IMsSignalExtraction.
    /// </summary>
    public interface IMsSignalExtraction : INotifyPropertyChanged
    {
        /// <summary>
        /// the trace type that signal extraction can be based on.
        /// </summary>
        MSTraceType TraceType { get; set; }
        /// <summary>
        /// Uses MS data filter string to extract the spectra.
        /// </summary>
        string AutoFilter { get; set; }
        /// <summary>
        /// the fragment mass to select scans.
        /// </summary>
        double? FragmentMass { get; set; }
        /// <summary>
        /// whether include reference point when extract signal.
        /// </summary>
        bool IncludeReference { get; set; }
        /// <summary>
        /// list of mass ranges to be extracted for signal building
        /// </summary>
        BindingList<IMsMassRange> MassRanges { get; }
        /// <summary>
        /// list of product mass ranges on which signal would be extracted 
        /// </summary>
        BindingList<IMsMassRange> ProductMassRanges { get; }
        /// <summary>
        /// a string that describes the mass ranges for tooltips.
        /// </summary>
        string MassDescription { get; }
    }
}
