using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using System.Drawing.Printing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportOptions
{
  /// <summary>
  /// Options to be used while printing PDF files using PDF converter.
  /// </summary>
  class ElectronicReportPrintOptions : PrintOptions
  {
    /// <summary>
    /// Gets the ElectronicReport.
    /// This information is required to set print ranges for ALL pages of an ElectronicReport.
    /// Using this provides the possibility to print EVERY page at once, also pages which are not covered 
    /// by linked sheets since linked sheets are only used to combine report data into a ChromeleonReport (*.cmr).
    /// In case users want to (re-)print a subset XlReport pages together with additional data decorating the 
    /// report in Chromeleon, this is the only way to handle this feature.
    /// </summary>
    /// <value>The electronic report.</value>
    public IElectronicReportDefinition ElectronicReport { get; private set; }

    /// <summary>
    /// Gets or sets the printer settings.
    /// </summary>
    /// <value>The printer settings.</value>
    public PrinterSettings PrinterSettings {get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ElectronicReportPrintOptions"/> class.
    /// </summary>
    /// <param name="electronicReport">The electronic report.</param>
    /// <param name="printerSettings">The printer settings.</param>
    public ElectronicReportPrintOptions(IElectronicReportDefinition electronicReport, PrinterSettings printerSettings)
    : base(BatchPrintEngine.PrintOutType.CreatePrintout)
    {
      // Stored so that print ranges can cover every page of the electronic report, not only pages
      // covered by linked sheets.
      ElectronicReport = electronicReport;
      // May be replaced after construction. The print-out type is always CreatePrintout for these
      // options.
      PrinterSettings = printerSettings;
    }
  }
}
