using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for processed data export in raw format
    /// </summary>
    public interface IRawFormatExportParameters
        : IExportParameters
        , ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Determines whether the content of the specified injection can be exported to raw file.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <returns>true, if this injection contains only those channels which are supported by
        /// the raw format, false, if the injection contains a channel not suppoted</returns>
        bool MayExportMSData(IInjection injection);

        /// <summary>
        /// Gets or sets a value indicating whether sequence related data shall
        /// also be exported.
        /// </summary>
        bool ExportSequenceData { get; set; }
    }
}
