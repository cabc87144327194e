using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for peak settings
    /// </summary>
   public interface IAutoRepeatPeakSettings
        : ICM6Deserializable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this settings have been modified
        /// </summary>
        /// <value>true, if settings are modified, otherwise, false</value>
        bool IsModified { get; set; }

        /// <summary>
        /// True, if the report shall include peaks, which have been identified as compounds (only for compounds results)
        /// </summary>
        bool IncludeIdentifiedPeaks { get; set; }

        /// <summary>
        /// True, if the report shall include peaks, which could not be identified as compounds (only for compounds results) or have been subjected to a general purpose integration
        /// </summary>
        bool IncludeUnidentifiedPeaks { get; set; }

        /// <summary>
        /// True, if only peaks fulfilling a custom condition shall be
        /// included in the batch report
        /// </summary>
        bool RejectPeaksByCustomConditions { get; set; }

        /// <summary>
        /// True, if only peaks fulfilling a custom CM6 condition shall be
        /// included in the batch report.
        /// </summary>
        bool RejectPeaksByCustomCM6Conditions { get; set; }

        /// <summary>
        /// If RejectPeaksByCustomConditions is true, this property
        /// contains the information about which peaks shall be included
        /// in the report. If it is false, this property is ignored.
        /// </summary>
        ResultQueryCondition CustomCondition { get; set; }

        /// <summary>
        /// If RejectPeaksByCustomCM6Conditions is true, this property
        /// contains the information about which peaks shall be included
        /// in the report. If it is false, this property is ignored.
        /// </summary>
        string CustomCM6ConditionFormula { get; set; }

        /// <summary>
        /// Gets the peaks from the given channel which match criteria described by peak settings
        /// </summary>
        /// <param name="channel">channel for which the peaks are calculated</param>
        /// <returns>List of peaks which match the settings which will appear in the report</returns>
        /// <remarks>Order of the list corresponds to peak retention time order </remarks>
        IList<IPeak> GetFilteredPeaks(IChannel channel);
    }
}
