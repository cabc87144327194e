using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportOptions {
  /// <summary>
  /// Options to be used while exporting to pdf file.
  /// </summary>
  internal class ReportTemplatePdfExportOptions : PdfExportOptions {
    /// <summary>
    /// Kept so that later export steps can read parameters beyond font embedding and compression,
    /// which are already passed to the base.
    /// </summary>
    public IPDFResultExportParameters ExportParameters { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportTemplatePdfExportOptions"/> class.
    /// </summary>
    /// <param name="exportParameters">The export parameters.</param>
    /// <param name="concatenate">If <c>true</c> all pages will be concatenated within a single file. 
    /// Otherwise one file per page will be exported.</param>
    public ReportTemplatePdfExportOptions(IPDFResultExportParameters exportParameters, bool concatenate)
      : base(concatenate, exportParameters.FontEmbedding,
      exportParameters.UseCompression) {
      // exportParameters must not be null, because the base call above already reads its
      // properties.
      ExportParameters = exportParameters;
    }
  }
}
