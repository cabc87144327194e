using System;
using System.ComponentModel;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for export settings of a report definition.
    /// </summary>
    public interface IExportSettings
        : ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Export location (folder)
        /// </summary>
        string Location { get; set; }

        /// <summary>
        /// Directory formula
        /// </summary>
        string DirectoryFormula { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether results shall be exported as a text (ASCII) file.
        /// </summary>
        /// <value><c>true</c> if results shall be exported as a text file; otherwise, <c>false</c>.</value>
        bool ExportResultsToText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether data shall be exported to text (ASCII) file
        /// </summary>
        /// <value><c>true</c> if data shall be exported to text file; otherwise, <c>false</c>.</value>
        bool ExportRawDataToText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether results shall be exported as a Excel file.
        /// </summary>
        /// <value><c>true</c> if results shall be exported as an Excel file; otherwise, <c>false</c>.</value>
        bool ExportResultsToExcel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether results shall be exported as an adobe pdf file.
        /// <value><c>true</c> if results shall be exported as an adobe pdf file; otherwise, <c>false</c>.</value>
        /// </summary>
        bool ExportResultsToPDF { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to call an external program for processing the export files.
        /// </summary>
        /// <value><c>true</c> if shall call external program for processing the export file; otherwise, <c>false</c>.</value>
        bool CallExternalProgram { get; set; }

        /// <summary>
        /// Gets or sets a value indicating wheter results shall be exported as a GAML file.
        /// </summary>
        /// <value><c>true</c> if results shall be exported as GAML file; otherwise, <c>false</c>.</value>
        bool ExportResultsToGAML { get; set; }

        /// <summary>
        /// Gets or sets a value indicating wheter results shall be exported as a AnDI file.
        /// </summary>
        /// <value><c>true</c> if results shall be exported as AnDI file; otherwise, <c>false</c>.</value>
        bool ExportResultsToAnDI { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether sequence result data shall be exported to a raw file.
        /// </summary>
        /// <value><c>true</c> if sequence result data shall be exported to a raw file; otherwise, <c>false</c>.</value>
        bool ExportDataToRaw { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether results shall be exported as a compound file.
        /// </summary>
        /// <value><c>true</c> if results shall be exported as compound result file; otherwise, <c>false</c>.</value>
        bool ExportResultsToCmbx { get; set; }

        /// <summary>
        /// Settings for exporting results to text format.
        /// </summary>
        IResultExportParameters TextResultParameters { get; }

        /// <summary>
        /// Settings for export raw data to text.
        /// </summary>
        ITextRawDataExportParameters TextRawDataParameters { get; }

        /// <summary>
        /// Settings for exporting results to excel.
        /// </summary>
        IResultExportParameters ExcelResultParameters { get; }

        /// <summary>
        /// Settings for exporting results to PDF file.
        /// </summary>
        IPDFResultExportParameters PDFResultParameters { get; }

        /// <summary>
        /// Parameters which define, how an external program which shall be called after export shall be called.
        /// </summary>
        IExternalProgramParameters ExternalProgramParameters { get; }

        /// <summary>
        /// Settings for exporting results to GAML format.
        /// </summary>
        IGAMLExportParameters GAMLExportParameters { get; }

        /// <summary>
        /// Settings for exporting results to AnDI format.
        /// </summary>
        IGAMLExportParameters AnDIExportParameters { get; }

        /// <summary>
        /// Settings for exporting data to raw format.
        /// </summary>
        IRawFormatExportParameters RawFormatExportParameters { get; }

        /// <summary>
        /// Settings for exporting compound results to file.
        /// </summary>
        ICmbxExportParameters CmbxExportParameters { get; }

        /// <summary>
        /// Gets the report definition the export settings belong to.
        /// </summary>
        IReportDefinition ReportDefinition { get; }

        /// <summary>
        /// Gets or sets a value that indicates whether this setting has been modified
        /// </summary>
        /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Gets or sets the export mode.
        /// </summary>
        /// <value>The export mode.</value>
        ExecutionMode ExportMode { get; set; }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="exportSettings">The export settings.</param>
        void Update(IExportSettings exportSettings);

        /// <summary>
        /// Gets export formats that are selected.
        /// </summary>
        /// <returns>a string containing the selected export formats separated with a space</returns> 
        string GetSelectedExportFormats();
    }
}
