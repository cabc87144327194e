using System;
using System.ComponentModel;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for result export settings to GAML format.
    /// </summary>
    public interface IGAMLExportParameters
        : ITextRawDataExportParameters
        , ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
        , IResultExportParameters
    {
        /// <summary>
        /// Gets or sets the data definition file.
        /// </summary>
        string DataDefinitionFileName { get; set; }
    }
}
