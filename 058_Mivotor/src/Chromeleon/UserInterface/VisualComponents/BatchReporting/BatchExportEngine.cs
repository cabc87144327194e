/*
 * Runs a batch export. Every public Export overload ends in the private Export, which checks the
 * privilege, initializes the base engine and runs PrepareReporting while the PDF converter is
 * active. That yields each injection's compressed spreadsheet and sheet print information.
 * ExportToPdf and ExportToText then reload each injection's spreadsheet into the renderer and
 * write one file per injection. Progress, errors and cancellation go through the shared progress
 * notifier, and m_ExportSettings carries the current run's settings into both writers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.Controls.SpreadsheetControl;

using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    /// Exports the reports of a report template for the injections of a sequence, as the template's export
    /// settings ask: each injection's report as a PDF file, printed on the PDF converter, and as a text file of its
    /// sheets' cell texts. The log
    /// (<see cref="Log"/>) tells what was written and what failed.
    /// </summary>
    public sealed class BatchExportEngine : BatchReportEngine
    {
        /// <summary>
        /// These are the settings of the run in progress. They are set at the start of the private
        /// Export and read by both writers for the location and folder formula.
        /// </summary>
        private IExportSettings m_ExportSettings;

        public BatchExportEngine()
            : base(new BatchExportProgressNotifier(null))
        {
        }

        public BatchExportEngine(IExportFileProgressDialog progressDialog)
            : base(new BatchExportProgressNotifier(progressDialog))
        {
        }

        private BatchExportProgressNotifier ExportProgressNotifier
        {
            // The cast depends on both constructors handing a BatchExportProgressNotifier to the
            // base class.
            get { return (BatchExportProgressNotifier)ProgressNotifier; }
        }

        /// <summary>What the export wrote and what failed.</summary>
        public ExportLog Log
        {
            // The as cast gives null when ReportLog is not an ExportLog.
            get { return ReportLog as ExportLog; }
        }

        /// <summary>Exports the reports of the sequences, each with its report template and export settings.</summary>
        public void Export(BatchReportExportSequenceCollection sequenceCollection)
        {
            // Cast throws if an element is not a BatchReportExportInjectionCollection. Sequences
            // lacking a template or export settings are skipped without a message; an error is
            // raised only when none remain.
            var toExport = sequenceCollection.Cast<BatchReportExportInjectionCollection>()
                .Where(element => element.ReportDefinition != null && element.ReportExportSettings != null).ToList();
            if (toExport.Count == 0)
            {
                ProgressNotifier.NotifyError(Properties.Resources.NoSequencesToExport);
                return;
            }
            foreach (BatchReportExportInjectionCollection element in toExport)
            {
                // Each sequence uses its own channel, the legacy batch mode and no environment.
                Export(element.ReportDefinition, element, element.ChannelName, element.ReportExportSettings, BatchMode.Legacy, null);
                // Cancellation is checked after each sequence, so a running sequence finishes its
                // own loop first.
                if (ProgressNotifier.HasUserCancelled)
                    break;
            }
        }

        /// <summary>Exports the reports of the template for the injections; the channel is the environment's.</summary>
        public void Export(IReportDefinition reportDescription, BatchReportInjectionCollection injectionsToExport,
            IExportSettings exportSettings, BatchMode batchMode, IDataPresentationEnvironment env)
        {
            // The channel is read from env, so this overload needs a non-null environment.
            Export(reportDescription, injectionsToExport, env.Context.ChannelContextData.ChannelName, exportSettings, batchMode, env);
        }

        /// <summary>Exports the reports of the template for the injections and the channel.</summary>
        public void Export(IReportDefinition reportDescription, BatchReportInjectionCollection injectionsToExport,
            string channelToReport, IExportSettings exportSettings, BatchMode batchMode)
        {
            Export(reportDescription, injectionsToExport, channelToReport, exportSettings, batchMode, null);
        }

        private void Export(IReportDefinition reportDescription, BatchReportInjectionCollection injectionsToExport,
            string channelToReport, IExportSettings exportSettings, BatchMode batchMode, IDataPresentationEnvironment env)
        {
            // An empty injection list reports an error before any progress is set up or any
            // renderer is touched.
            if (injectionsToExport.Count == 0)
            {
                ProgressNotifier.NotifyError(Properties.Resources.NoInjectionsToExport);
                return;
            }

            using (new FormulaOneSideBySideActivationContextScope())
            {
                // This is captured before Initialize so the finally block can tell apart a
                // renderer the template already had, which is only cleared, from a missing one,
                // which is detached from the template and disposed.
                bool isConfiguredRenderer = reportDescription.Renderer != null;
                string progressLabel = CreateProgressDialogLabel(injectionsToExport);
                // The progress range is two steps per injection. For example, 5 injections give a
                // range of 10.
                ProgressNotifier.InitializeProgress(Properties.Resources.ProgressTitleExportingInjections, progressLabel, injectionsToExport.Count * 2);
                m_ExportSettings = exportSettings;
                try
                {
                    // The privilege check runs before Initialize and before any file is written;
                    // anything it throws ends in the catch below.
                    CheckPrintExportUnsavedDataPrivilege(reportDescription, injectionsToExport);
                    Initialize(reportDescription, injectionsToExport, channelToReport, exportSettings, batchMode, env);
                    using (new GeneralReportInfoScope())
                    {
                        // The preparation counts the pages on the converter's printer (PrepareReporting names it), so
                        // the converter is active while it runs.
                        BatchReportInfo batchReportInfo;
                        var converter = new PdfConverter();
                        converter.ActivatePdfConverter(exportSettings.PDFResultParameters.FontEmbedding, exportSettings.PDFResultParameters.UseCompression, progressLabel);
                        try
                        {
                            batchReportInfo = PrepareReporting();
                        }
                        finally
                        {
                            // The converter is deactivated even when the preparation throws.
                            converter.DeactivatePdfConverter();
                        }
                        // A null preparation result skips both writers, yet the audit entry below
                        // is still added unless the user cancelled.
                        if (batchReportInfo != null && exportSettings.ExportResultsToPDF)
                            ExportToPdf(batchReportInfo, exportSettings.PDFResultParameters);
                        if (batchReportInfo != null && exportSettings.ExportResultsToText)
                            ExportToText(batchReportInfo, exportSettings.TextResultParameters);
                    }
                    // Audit entry and finished notice only when not cancelled; the audit uses the
                    // base's ReportDescription rather than the parameter.
                    if (!ProgressNotifier.HasUserCancelled)
                    {
                        AddAuditTrailEntry(injectionsToExport, channelToReport, ReportDescription, ReportMode.Export, batchMode, string.Empty);
                        ExportProgressNotifier.NotifyExportingFinished(progressLabel);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are reported by message only and not rethrown, so callers learn
                    // of a failure only through the notifier.
                    ProgressNotifier.NotifyError(ex.Message);
                }
                finally
                {
                    // This runs in finally, so a cancellation is reported even after an error.
                    if (ProgressNotifier.HasUserCancelled)
                        ProgressNotifier.NotifyUserCancelled();
                    if (isConfiguredRenderer)
                    {
                        ClearRenderer();
                    }
                    else
                    {
                        reportDescription.Renderer = null;
                        DisposeRenderer();
                    }
                }
            }
        }

        /// <summary>Prints each injection's report on the PDF converter, into the file its file name formula gives.</summary>
        private void ExportToPdf(BatchReportInfo batchReportInfo, IPDFResultExportParameters parameters)
        {
            // One converter serves every injection; its FileName is reset per injection before it
            // is activated.
            var converter = new PdfConverter();
            foreach (BatchReportInjectionInfo injectionInfo in batchReportInfo.InjectionInfos.Values)
            {
                // Cancellation stops before the next injection; files already written stay.
                if (ProgressNotifier.HasUserCancelled)
                    return;
                ContextHelper.CurrentSample = injectionInfo.Injection;
                try
                {
                    // The file lies in the export settings' location and folder formula, as the settings' editors show it.
                    string fileName = BatchReportHelper.InterpretFilePath(m_ExportSettings.Location, m_ExportSettings.DirectoryFormula,
                        parameters.FileNameFormula, parameters.FileExtension, ReportDescription.CurrentReportContext);
                    // This creates any missing folders of the path and does nothing if they exist.
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    ExportProgressNotifier.NotifyExportingInjection(injectionInfo, fileName, FileFormat.Pdf, ProgressNotifier.CurrentProgressValue + 1);
                    // The renderer is reloaded from this injection's prepared, decompressed
                    // spreadsheet, so each file shows only this injection.
                    Renderer.ReadFromBlob(Utilities.DecompressBlob(injectionInfo.SpreadsheetBlob));
                    Utilities.SetWatermarkForPrinting(Renderer);
                    converter.FileName = fileName;
                    converter.ActivatePdfConverter(parameters.FontEmbedding, parameters.UseCompression, injectionInfo.InjectionName);
                    try
                    {
                        // Pointing the print engine at the converter's printer turns the print job
                        // into the PDF file.
                        Renderer.PrintEngine.PrinterName = PdfConverter.PdfConverterName;
                        Renderer.PrintEngine.StartPrintJob();
                        // The print area and titles recorded during preparation are set on each
                        // sheet before that sheet is printed.
                        foreach (BatchReportSheetInfo sheetInfo in injectionInfo.SheetInfos.Values)
                        {
                            ISheet sheet = Renderer.GetSheet(sheetInfo.SheetIndex);
                            Renderer.CurrentSheetIndex = sheet.SheetIndex;
                            sheet.PageSetup.PrintArea = sheetInfo.PrintArea;
                            sheet.PageSetup.PrintTitles = sheetInfo.PrintTitles;
                            Renderer.PrintEngine.PrintSelectedSheets();
                        }
                        Renderer.PrintEngine.EndPrintJob();
                    }
                    finally
                    {
                        // The converter is deactivated even when printing fails, and before the
                        // bookmarks are written.
                        converter.DeactivatePdfConverter();
                    }
                    converter.WriteBookmarks(injectionInfo);
                    ExportProgressNotifier.NotifyExportedInjection(injectionInfo, fileName, FileFormat.Pdf);
                }
                catch (Exception ex)
                {
                    // A failing injection is reported, and the loop goes on with the next one.
                    ExportProgressNotifier.NotifyExportInjectionError(injectionInfo.Injection, FileFormat.Pdf, ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes each injection's report sheets into the file its file name formula gives: each sheet's used range,
        /// a line a row, the cells' texts separated by tabs.
        /// </summary>
        private void ExportToText(BatchReportInfo batchReportInfo, IResultExportParameters parameters)
        {
            foreach (BatchReportInjectionInfo injectionInfo in batchReportInfo.InjectionInfos.Values)
            {
                if (ProgressNotifier.HasUserCancelled)
                    return;
                ContextHelper.CurrentSample = injectionInfo.Injection;
                try
                {
                    string fileName = BatchReportHelper.InterpretFilePath(m_ExportSettings.Location, m_ExportSettings.DirectoryFormula,
                        parameters.FileNameFormula, parameters.FileExtension, ReportDescription.CurrentReportContext);
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    ExportProgressNotifier.NotifyExportingInjection(injectionInfo, fileName, FileFormat.Txt, ProgressNotifier.CurrentProgressValue + 1);
                    Renderer.ReadFromBlob(Utilities.DecompressBlob(injectionInfo.SpreadsheetBlob));
                    // StreamWriter(path) overwrites an existing file and writes UTF-8 without a
                    // byte order mark.
                    using (var writer = new StreamWriter(fileName))
                    {
                        foreach (BatchReportSheetInfo sheetInfo in injectionInfo.SheetInfos.Values)
                        {
                            ISheet sheet = Renderer.GetSheet(sheetInfo.SheetIndex);
                            // Rows and columns run from 0 up to LastRow and LastColumn inclusive.
                            // For example, LastRow 2 and LastColumn 1 give 3 lines of 2
                            // tab-separated texts. Sheets follow one another with no separator
                            // line.
                            for (int row = 0; row <= sheet.LastRow; row++)
                                writer.WriteLine(string.Join("\t", Enumerable.Range(0, sheet.LastColumn + 1).Select(column => sheet.CellRenderer.GetText(row, column))));
                        }
                    }
                    ExportProgressNotifier.NotifyExportedInjection(injectionInfo, fileName, FileFormat.Txt);
                }
                catch (Exception ex)
                {
                    ExportProgressNotifier.NotifyExportInjectionError(injectionInfo.Injection, FileFormat.Txt, ex.Message);
                }
            }
        }

        protected override IEnumerable<ISheetDescription> GetSheetsToReport(IInjection injection)
        {
            // The sheets of the report rendered here, whose settings took over the given ones (PrepareReporting), as the
            // print engine takes them from its print settings: the given settings may belong to another copy of the report.
            return ReportDescription.ExportSettings.PDFResultParameters.GetSheetsToExport(injection);
        }
    }
}
