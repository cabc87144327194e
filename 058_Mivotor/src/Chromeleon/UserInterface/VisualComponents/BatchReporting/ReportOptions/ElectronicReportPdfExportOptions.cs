using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using System.Drawing.Printing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportOptions
{
    /// <summary>
    /// Options for writing an electronic report to PDF: the report definition, the target file name
    /// and the printer settings.
    /// </summary>
    internal class ElectronicReportPdfExportOptions : PdfExportOptions
    {
        #region Properties

        /// <summary>
        /// The electronic report definition.
        /// </summary>
        public IElectronicReportDefinition ElectronicReport { get; private set; }

        /// <summary>
        /// The filename that should be used to store generated pdf.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// The printer settings that should be applied for pdf generation.
        /// </summary>
        public PrinterSettings PrinterSettings { get; private set; }

        #endregion

        public ElectronicReportPdfExportOptions(IElectronicReportDefinition electronicReport,
            string fileName,
            PrinterSettings printerSettings) :
            base(concatenate: true, fontEmbedding: true, useCompression: true)
        {
            // The arguments are stored as given, so null values are kept and reach whatever later
            // reads these options.
            this.ElectronicReport = electronicReport;
            this.FileName = fileName;
            this.PrinterSettings = printerSettings;
        }
    }
}
