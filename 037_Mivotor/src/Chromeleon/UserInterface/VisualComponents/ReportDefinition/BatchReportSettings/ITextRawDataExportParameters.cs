using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for text (ascii) export settings
    /// </summary>
    public interface ITextRawDataExportParameters
        : IExportParameters
        , ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether a fixed channel shall be exported.
        /// </summary>
        bool UseFixedChannel { get; set; }

        /// <summary>
        /// Gets or sets list of fixed channels.
        /// It may be empty if the export channels are determined by the chromatogram selection in
        /// the data presentation,
        /// </summary>
        IList<string> FixedChannelList { get; set; }

        /// <summary>
        /// Determines whether raw data of a specific channel may be exported.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>true, if it can be exported, false otherwise</returns>
        bool MayExport(string channel);
    }
}
