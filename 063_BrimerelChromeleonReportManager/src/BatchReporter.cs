/*
 * Produces data exports, printouts and electronic reports for one injection from the report
 * definition stored on its sequence. Export and Print are the entry points. Each reads the
 * sequence's report definition, builds it on a spreadsheet workbook, and hands it to a private
 * worker. The worker uses GetInjectionCollection to pick the injections to include, then drives a
 * batch export or print engine in non-interactive batch mode. The instrument passed to the
 * constructor is held in a static field shared by every instance, and it decides which reporting
 * option applies.
 */
namespace Brimerel.Chromeleon.ReportManager
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Print;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Mivotor.Chromeleon.Instruments.Client;
    using Mivotor.InstrumentServerInterfaces;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
    using Mivotor.Common.Controls;
    using Mivotor.Common.Controls.SpreadsheetControl;
    using Mivotor.Common.LogicUtil.Commands;
    using log4net;
    using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

    public class BatchReporter
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(BatchReporter));
        /// <summary>
        /// Static yet assigned in the constructor, so each new reporter replaces the instrument
        /// that every existing reporter consults when GetInjectionCollection and DoPrint resolve
        /// the effective reporting option.
        /// </summary>
        private static IInstrument s_Instrument;

        public BatchReporter(IInstrument instrument)
        {
            s_Instrument = instrument;
        }

        /// <summary>
        /// Create an Export based on current Report Definition for current Injection
        /// </summary>
        /// <param name="injection">Injection to export to</param>
        /// <param name="sequence">Sequence, where Report Definition is stored with Export Settings</param>
        public void Export(IInjection injection, ISequence sequence)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }

            var reportDescription = sequence.GetReportDefinition();
            using (var workbookRenderer = new FormulaOneSpreadsheet())
            {
                // The report definition is built on the renderer's workbook, so the nested usings
                // dispose it before the renderer that owns that workbook.
                using (var reportDef = ReportDefinitionFactory.CreateReportDefinition(reportDescription, null, null, workbookRenderer.Workbook))
                {
                    DoExport(injection, sequence, reportDef);
                }
            }
        }

        /// <summary>
        /// Callers own the returned collection and dispose it through a using block.
        /// </summary>
        private static BatchReportInjectionCollection GetInjectionCollection(IInjection injection, ISequence targetSequence)
        {
            // An instrument that enforces a reporting option overrides the sequence's own option.
            // The default (after each injection) limits the collection to the given injection; any
            // other option covers the whole sequence.
            if ((s_Instrument.EnforceReportingOption ? s_Instrument.EnforcedReportingOption : targetSequence.ReportingOption) == default(ReportingOption))
            {
                return new BatchReportInjectionCollection(targetSequence, new List<IInjection> { injection });
            }
            return new BatchReportInjectionCollection(targetSequence);
        }

        /// <summary>
        /// Throws InvalidOperationException when the report definition has no export settings, in
        /// which case nothing is exported.
        /// </summary>
        private static void DoExport(IInjection injection, ISequence targetSequence, IReportDefinition reportDescription)
        {
            var exportSettings = reportDescription.ExportSettings;
            if (exportSettings != null)
            {
                // The channel comes from the injection's own sequence, while the report definition
                // and injection collection come from targetSequence.
                var channel = injection.Sequence.GetResolvedPreferredChannel();
                using (var injectionCollection = GetInjectionCollection(injection, targetSequence))
                {
                    // For data export batch Processing is == BatchMode.
                    var exportEngine = new BatchExportEngine();
                    exportEngine.Export(reportDescription, injectionCollection, channel, exportSettings, BatchMode.BatchProcessingNoInteraction);
                }
            }
            else
            {
                throw new InvalidOperationException("Export settings missing.");
            }
        }

        /// <summary>
        /// Create a Printout based on current Report Definition for current Injection
        /// </summary>
        /// <param name="injection">Injection to print</param>
        /// <param name="sequence">Sequence, where Report Definition is stored with Print Settings</param>
        /// <param name="isLastInjection">Flag to indicate the last injection being processed.</param>
        public void Print(IInjection injection, ISequence sequence, bool isLastInjection = false, BatchPrintEngine.PrintOutType printOutType = default(BatchPrintEngine.PrintOutType))
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }

            s_Log.DebugFormat("Getting Report Definition...");
            var reportDescription = sequence.GetReportDefinition();
            s_Log.DebugFormat("Got Report definition {0}", reportDescription.Name);
            // The activation context scope is opened before the spreadsheet renderer is created
            // and closes last, after the whole print has finished.
            using (new FormulaOneSideBySideActivationContextScope())
            {
                s_Log.DebugFormat("In FormulaOne scope.");
                using (var workbookRenderer = new FormulaOneSpreadsheet())
                {
                    s_Log.DebugFormat("Got workbook renderer.");
                    using (var reportDef = ReportDefinitionFactory.CreateReportDefinition(
                        reportDescription, null, null, workbookRenderer.Workbook))
                    {
                        s_Log.DebugFormat("Created report description");
                        // When the sequence yields no priority printer alias, the printer name the
                        // renderer already has is kept.
                        var printerAlias = sequence.GetPriorityPrinterAlias(reportDescription);
                        if (printerAlias != null)
                        {
                            s_Log.DebugFormat("Printer alias = {0}", printerAlias);
                            reportDef.Renderer.PrintEngine.PrinterName = printerAlias.GetRealPrinterNameFromAlias();
                        }
                        s_Log.DebugFormat("Printing to {0}", reportDef.Renderer.PrintEngine.PrinterName);
                        DoPrint(injection, sequence, reportDef, isLastInjection, printOutType);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the injections and output kinds for one call. Example: if the effective option is
        /// EndOfInjection, the caller passes CreatePrintout and the settings request an electronic
        /// report, the flags become CreatePrintout|CreateElectronicReport. Every call then prints
        /// the collection. Only the call with isLastInjection true also builds the electronic
        /// report over the whole sequence. With any other option, one DoPrint call receives the
        /// combined flags.
        /// </summary>
        private void DoPrint(IInjection injection, ISequence targetSequence, IReportDefinition reportDescription, bool isLastInjection, BatchPrintEngine.PrintOutType printOutType)
        {
            s_Log.DebugFormat("DoPrint(IInjection): using printer {0}", reportDescription.Renderer.PrintEngine.PrinterName);
            var printSettings = reportDescription.PrintSettings;
            if (printSettings != null)
            {
                var channel = injection.Sequence.GetResolvedPreferredChannel();
                if (printSettings.CreateElectronicReport)
                {
                    // Only the local copy of printOutType changes, and the caller's value stays as
                    // it was.
                    printOutType |= BatchPrintEngine.PrintOutType.CreateElectronicReport;
                }

                // The effective option uses the same rule as GetInjectionCollection: an instrument
                // that enforces an option overrides the sequence's own option.
                if ((s_Instrument.EnforceReportingOption ? s_Instrument.EnforcedReportingOption : targetSequence.ReportingOption) == ReportingOption.EndOfInjection)
                {
                    if ((printOutType & BatchPrintEngine.PrintOutType.CreatePrintout) == BatchPrintEngine.PrintOutType.CreatePrintout)
                    {
                        using (var injectionCollection = GetInjectionCollection(injection, targetSequence))
                        {
                            // doesn't matter what batch mode is selected
                            DoPrint(targetSequence, reportDescription, injectionCollection, channel, printSettings, BatchPrintEngine.PrintOutType.CreatePrintout);
                        }
                    }

                    // Deferring to the last injection creates the electronic report once, after
                    // every injection can be included.
                    if (isLastInjection && (printOutType & BatchPrintEngine.PrintOutType.CreateElectronicReport) == BatchPrintEngine.PrintOutType.CreateElectronicReport)
                    {
                        DoCreateElectronicReport(targetSequence, reportDescription, channel, printSettings);
                    }
                }
                else
                {
                    using (var injectionCollection = GetInjectionCollection(injection, targetSequence))
                    {
                        DoPrint(targetSequence, reportDescription, injectionCollection, channel, printSettings, printOutType);
                    }
                }
            }
            else
            {
                // Throws when the report definition lacks print settings, before any printing or
                // report creation.
                throw new InvalidOperationException("Print settings missing.");
            }
        }

        /// <summary>
        /// Create an Electronic Report based on current Report Definition for current Sequence
        /// </summary>
        /// <param name="targetSequence">Sequence, where Report Definition is stored with Print Settings</param>
        /// <param name="reportDescription">Report description to use</param>
        /// <param name="channel">Channel of the Sequence</param>
        private void DoCreateElectronicReport(ISequence targetSequence, IReportDefinition reportDescription, string channel, IPrintSettings printSettings)
        {
            s_Log.DebugFormat("Creating Electronic Report....");
            using (var workbookRenderer = new FormulaOneSpreadsheet())
            {
                s_Log.DebugFormat("Created workbook renderer");
                {
                    s_Log.DebugFormat("Getting report definition...");
                    var reportDescriptionE = targetSequence.GetReportDefinition();
                    s_Log.DebugFormat("Created report definition {0}", reportDescriptionE.Name);
                    using (var reportDef = ReportDefinitionFactory.CreateReportDefinition(reportDescriptionE, null, null, workbookRenderer.Workbook))
                    {
                        s_Log.DebugFormat("Created report description");
                        var printerAlias = targetSequence.GetPriorityPrinterAlias(reportDescriptionE);
                        if (printerAlias != null)
                        {
                            s_Log.DebugFormat("DoCreateElectronicReport: Printer alias = {0}", printerAlias);
                            reportDef.Renderer.PrintEngine.PrinterName = printerAlias.GetRealPrinterNameFromAlias();
                        }
                        s_Log.DebugFormat("PrintEngine.PrinterName = {0}", reportDef.Renderer.PrintEngine.PrinterName);
                        using (var injectionCollection = new BatchReportInjectionCollection(targetSequence))
                        {
                            s_Log.DebugFormat("Creating Electronic Report for sequence {0}", targetSequence.Url);
                            DoPrint(targetSequence, reportDef, injectionCollection, channel, printSettings, BatchPrintEngine.PrintOutType.CreateElectronicReport);
                            // Logs the URL of the first electronic report listed on the sequence
                            // after the print has run.
                            s_Log.InfoFormat("Created Electronic Report {0}", targetSequence.ElectronicReports[0].Url);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs one batch print inside a data transaction context owned by this reporter. The
        /// electronic report the engine returns is saved only when every checked value is present
        /// and the type includes CreateElectronicReport. The context is closed in the finally block
        /// even if printing or saving throws.
        /// </summary>
        private void DoPrint(ISequence targetSequence, IReportDefinition reportDescription, BatchReportInjectionCollection injectionCollection, string channel, IPrintSettings printSettings, BatchPrintEngine.PrintOutType type)
        {
            var txContext = DataTransactionContext.CreateTxContext(targetSequence, this);
            try
            {
                var engine = new BatchPrintEngine();
                // PrintType is a static property, so it is set on the type right before Print and
                // is shared by all engines.
                BatchPrintEngine.PrintType = type;
                s_Log.DebugFormat("DoPrint(ISequence): using printer {0}", reportDescription.Renderer.PrintEngine.PrinterName);
                var electronicReport = engine.Print(reportDescription, injectionCollection, channel, printSettings, BatchMode.BatchProcessingNoInteraction);
                // The result is saved only when an electronic report was requested and actually
                // produced. In every case the transaction context is closed afterwards.
                if (targetSequence != null && electronicReport != null && txContext != null && (type & BatchPrintEngine.PrintOutType.CreateElectronicReport) == BatchPrintEngine.PrintOutType.CreateElectronicReport)
                {
                    // Parenting the report to the sequence before saving both items together
                    // attaches the new report to that sequence in one save.
                    electronicReport.Parent = targetSequence;
                    string message = string.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties.Resources.ElectronicReportGenerated, electronicReport.Name);
                    txContext.SaveItems(new List<IDataItem> { targetSequence, electronicReport }, message, false, null);
                }
            }
            finally
            {
                // The context is closed with the same owner object that created it.
                DataTransactionContext.CloseContext(txContext, this);
            }
        }
    }
}
