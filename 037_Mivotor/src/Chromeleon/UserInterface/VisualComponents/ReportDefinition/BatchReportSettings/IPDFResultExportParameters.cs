using System;
using System.ComponentModel;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for result export settings for pdf output
    /// </summary>
    public interface IPDFResultExportParameters
        : IResultExportParameters
        , ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether pdf files shall be compressed to save disc space.
        /// </summary>
        bool UseCompression { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether font is embedded in pdf document.
        /// </summary>
        bool FontEmbedding { get; set; }
    }
}
