using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for export settings.
    /// </summary>
    public interface IExportParameters
        : ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the file name formula.
        /// </summary>
        /// <value>The file name formula.</value>
        string FileNameFormula { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this setting has been modified
        /// </summary>
        /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Gets the file extension corresponding to the export type
        /// </summary>
        /// <value>The file extension.</value>
        string FileExtension { get; }

        /// <summary>
        /// Gets a value indicating whether exported files use same file name.
        /// </summary>
        /// <value><c>true</c> if exported files use same file name; otherwise, <c>false</c>.</value>
        bool ExportedFilesUseSameFileName { get; }

        /// <summary>
        /// Determines whether the export settings use the same file name for all files
        /// </summary>
        /// <param name="injectionList">The injection list for which export settings are made</param>
        /// <param name="channel">The channel.</param>
        /// <returns>
        /// true, if the file name does not depend on injection name or peak name, otherwise, false
        /// </returns>
        bool SameFileNameUsed(IEnumerable<IInjection> injectionList, string channel);

        /// <summary>
        /// Determines whether the export settings use the same file name for all files
        /// </summary>
        /// <param name="injectionList">The injection list for which export settings are made</param>
        /// <param name="channel">The channel.</param>
        /// <param name="sheetName">Name of the sheet. Needed for ProReports</param>
        /// <returns>
        /// true, if the file name does not depend on injection name or peak name, otherwise, false
        /// </returns>
        bool SameFileNameUsed(IEnumerable<IInjection> injectionList, string channel, string sheetName);

        /// <summary>
        /// Gets the export settings the export parameters belong to
        /// </summary>
        /// <value>The export settings.</value>
        IExportSettings ExportSettings { get; }
        
        /// <summary>
        /// Updates the specified export parameters
        /// </summary>
        /// <param name="exportParameters">The export parameters.</param>
        void Update(IExportParameters exportParameters);

        /// <summary>
        /// Interprets the file name
        /// </summary>
        /// <param name="injection">The injection for which the export settings are made.</param>
        /// <param name="peak">The peak for which the export settings are made.</param>
        /// <param name="channel">The channel.</param>
        /// <returns>File name interpreted by the report formula</returns>
        /// <remarks>Files parameters: Injection, Peak, File extension</remarks>
        string InterpretFileName(IInjection injection, IPeak peak, string channel);

        /// <summary>
        /// Interprets the file name
        /// </summary>
        /// <param name="injection">The injection for which the export settings are made.</param>
        /// <param name="peak">The peak for which the export settings are made.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="sheetName">The sheet name. Needed for ProReports.</param>
        /// <returns>File name interpreted by the report formula</returns>
        /// <remarks>Files parameters: Injection, Peak, File extension</remarks>
        string InterpretFileName(IInjection injection, IPeak peak, string channel, string sheetName);

        /// <summary>
        /// Interprets the file name
        /// </summary>
        /// <param name="channel">Name of ProReports channel</param>
        /// <returns>File name interpreted by the report formula</returns>
        string InterpretFileName(string channel);
    }
}
