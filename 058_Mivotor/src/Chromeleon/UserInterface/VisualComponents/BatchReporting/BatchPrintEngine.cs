using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.CommonControls.Printing;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportOptions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;

using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;
using SheetInfo = Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.SheetInfo;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    /// Provides methods to print report templates (for example through injection reports 
    /// in data tables) or to export data of sequences and send the resulting information to a printer.
    /// The printed output can be defined in detail with a <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportCategories.ReportDefinition.PrintSettingsEditor"/> property editor.
    /// Both data formats (e.g. injection reports with placeholders filled with values and exported data) can be printed
    /// in headers and footers. The output may be divided in a number of sheets and columns. Either the
    /// whole or a range of pages can be printed. If several columns or sheets are printed multiple pages are generated.
    ///
    /// Report settings can be printed in modes <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Execution"/>
    /// or <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Preview"/>.
    /// Other settings 
    /// (see <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportCategories.ReportDefinition.PrintSettingsEditor"/>) 
    /// always use the last settings.
    /// 
    /// In <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchPrintEngine"/> the settings flag <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Preview"/>
    /// is only used to generate data for the preview window.
    /// 
    /// If <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportCategories.ReportDefinition.PrintSettingsEditor"/> option <b>Save Electronic Report</b> is activated
    /// printing is slower because an electronic report is generated. Activating option <b>Save Electronic Report</b> is only supported
    /// with print mode <b>Report Execution</b>, not for <b>Report Preview</b>. 
    /// 
    /// Furthermore,
    /// <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchPrintEngine"/> provides a method to print injection query results, 
    /// see CreatePrintPreview.  The option save electronic report is not supported when injection query results are printed.
    /// </summary>
    public sealed class BatchPrintEngine : BatchReportEngine
    {
        IPrintSettings m_PrintSettings;
        private readonly SheetsToReportDelegate m_SheetsToPrintDelegate;
        // Used in modes Preview and FreezeThenPrint
        SignatureVariablePrintContext m_SignatureVariablePrintContext;

        /// <summary>
        /// What the next prints produce (the report manager, 063, sets it before each print); an electronic report
        /// is added where the print settings ask for one.
        /// </summary>
        public static PrintOutType PrintType { get; set; } = PrintOutType.CreatePrintout;
        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchPrintEngine"/>.
        /// </summary>
        public BatchPrintEngine()
            : base(new BatchPrintProgressNotifier(null))
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchPrintEngine"/> 
        /// and allows the use a progress dialog.
        /// </summary>
        /// <param name="progressDialog">
        /// The progress dialog which is used to check for a user cancellation and to display progress information.
        /// This constructor allows pass null.
        /// </param>
        /// <remarks>
        /// When a progress dialog is given, the progress dialog must run in another thread than the
        /// print routine.
        /// </remarks>
        public BatchPrintEngine(IProgressDialog progressDialog)
            : base(new BatchPrintProgressNotifier(progressDialog))
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchPrintEngine"/>.
        /// </summary>
        /// <param name="progressNotifier">
        /// The progress notifier to be used.
        /// </param>
        public BatchPrintEngine(BatchPrintProgressNotifier progressNotifier)
            : base(progressNotifier)
        {
        }

        /// <summary>
        /// Creates a <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchPrintEngine"/> object for printing only selected sheets and columns.
        /// </summary>
        /// <param name="sheetsToPrintDelegate">Delegate object to return the sheets to print.</param>
        public BatchPrintEngine(SheetsToReportDelegate sheetsToPrintDelegate)
            : this()
        {
            // This constructor uses the default notifier, which has no progress dialog.
            m_SheetsToPrintDelegate = sheetsToPrintDelegate;
        }

        #endregion

        #region Properties

        BatchPrintProgressNotifier PrintProgressNotifier
        {
            get
            {
                // This is null if the base notifier is not a BatchPrintProgressNotifier.
                return ProgressNotifier as BatchPrintProgressNotifier;
            }
        }

        SignatureVariablePrintContext SignatureVariablePrintContext
        {
            get
            {
                // The context is created on first use and then reused for every sheet this engine
                // prints.
                if (m_SignatureVariablePrintContext == null)
                {
                    m_SignatureVariablePrintContext = new SignatureVariablePrintContext();
                }
                return m_SignatureVariablePrintContext;
            }
        }

        /// <summary>
        /// Returns the log object which contains information about the print process. This could be extremely
        /// helpful when problems occur during printing.
        /// </summary>
        public PrintLog Log
        {
            get
            {
                // This is null if the base log is not a PrintLog.
                return ReportLog as PrintLog;
            }
        }

        #endregion

        #region Print definitions

        /// <summary>
        /// Prints a report template with channel print settings and print settings.
        /// </summary>
        /// <param name="reportDescription">
        /// The report template to print.
        /// </param>
        /// <param name="injectionsToPrint">
        /// List of injections to generate reports for.
        /// </param>
        /// <param name="channelToPrint">
        /// Channel for which details should be reported.
        /// </param>
        /// <param name="printSettings">
        /// The Chromeleon workbook settings which are used to generate electronic reports.
        /// </param>
        /// <param name="batchMode">
        /// Use <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Preview"/>,
        /// if you want to generate reports for the <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing.BatchPrintPreviewer"/>, 
        /// otherwise in modus
        /// <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Execution"/> the report is printed.
        /// </param>
        /// <returns>
        /// The electronic report which has been created or require updating or <c>null</c> when no electronic
        /// report was generated.
        /// </returns>
        public IElectronicReport Print(IReportDefinition reportDescription, BatchReportInjectionCollection injectionsToPrint,
            string channelToPrint, IPrintSettings printSettings, BatchMode batchMode)
        {
            return Print(reportDescription, injectionsToPrint, channelToPrint, printSettings, batchMode, null);
        }

        /// <summary>
        /// Prints a report template with channel print settings and print settings. The channel is taken from the DataPresentationEnvironment.
        /// </summary>
        /// <param name="reportDescription">
        /// The report template to print.
        /// </param>
        /// <param name="injectionsToPrint">
        /// List of injections to generate reports for.
        /// </param>
        /// <param name="printSettings">
        /// The Chromeleon workbook settings which are used to generate electronic reports.
        /// </param>
        /// <param name="batchMode">
        /// Use <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Preview"/>
        /// if you want to generate reports for the <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing.BatchPrintPreviewer"/>, 
        /// otherwise in modus <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Execution"/> the report is printed.
        /// </param>
        /// <param name="env">
        /// The interface to get the relevant information from the <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataPresentationManager"/>
        /// </param>
        /// <returns>
        /// The electronic report which has been created or require updating or <c>null</c> when no electronic
        /// report was generated.
        /// </returns>
        public IElectronicReport Print(IReportDefinition reportDescription, BatchReportInjectionCollection injectionsToPrint,
            IPrintSettings printSettings, BatchMode batchMode, IDataPresentationEnvironment env)
        {
            // env must not be null here, because the channel name is read from its context.
            return Print(reportDescription, injectionsToPrint, env.Context.ChannelContextData.ChannelName,
                printSettings, batchMode, env);
        }

        /// <summary>
        /// Prints multiple sequences in a row. For each sequence object in the collection a <see cref="Mivotor.Chromeleon.Data.ISequence"/> object, 
        /// a <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition"/> object and a
        /// <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.IPrintSettings"/> object must be given.
        /// </summary>
        /// <param name="sequenceCollection">List of Sequences with injections, report definition and print settings.</param>
        public void Print(BatchReportPrintSequenceCollection sequenceCollection)
        {
            // Check for privileges and printers to decide if this method should break or not.
            bool isElementToPrint = false;
            // All printable entries are checked before anything prints. A missing privilege or
            // printer throws here, and no sequence is printed.
            foreach (BatchReportPrintInjectionCollection element in sequenceCollection)
            {
                if (element.CanPrintReport)
                {
                    CheckPrintPrivileges(element.ReportDefinition, element);
                    CheckPrinter(element.ReportPrintSettings.PrinterName);
                    isElementToPrint = true;
                }
            }

            // If no entry can print, an error is reported and the method returns without printing.
            if (!isElementToPrint)
            {
                PrintProgressNotifier.NotifyError(Properties.Resources.NoSequencesToPrint);
                return;
            }
            try
            {
                foreach (BatchReportPrintInjectionCollection injectionDescription in sequenceCollection)
                {
                    if (injectionDescription.CanPrintReport)
                    {
                        Print(injectionDescription.ReportDefinition, injectionDescription,
                            injectionDescription.ChannelName, injectionDescription.ReportPrintSettings,
                            BatchMode.Execution, null);

                        // Cancellation is checked between sequences, so a sequence that has
                        // started is finished before the loop stops.
                        if (ProgressNotifier.HasUserCancelled)
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                ProgressNotifier.NotifyError(e.Message);
                // The error is reported and then rethrown. The private Print already reports its
                // own errors, so this mainly catches errors from the collection enumeration.
                throw;
            }
            finally
            {
                // This runs on normal exit too, so a cancel during the last sequence is still
                // reported.
                if (ProgressNotifier.HasUserCancelled)
                    PrintProgressNotifier.NotifyUserCancelled();
            }
        }

        /// <summary>
        ///  Prints report description
        /// </summary>
        /// <param name="reportDescription">
        /// Report Definition to print
        /// </param>
        /// <param name="injectionsToPrint">
        /// List of injections to generate reports for.
        /// </param>
        /// <param name="channelToReport">
        /// String with the channel details that should be reported
        /// </param>
        /// <param name="printSettings">
        /// Reportmode settings for printing
        /// </param>
        /// <param name="batchMode">
        /// Whether report is executed or previewed in chromeleon
        /// </param>
        /// <param name="env">
        /// Object to store the channel information
        /// </param>
        private IElectronicReport Print(IReportDefinition reportDescription,
            BatchReportInjectionCollection injectionsToPrint,
            string channelToReport, IPrintSettings printSettings, BatchMode batchMode, IDataPresentationEnvironment env)
        {
            // An empty injection list reports an error and returns null before any progress or
            // renderer work, so the finally cleanup never runs for it.
            if (injectionsToPrint.Count == 0)
            {
                PrintProgressNotifier.NotifyError(Properties.Resources.NoInjectionsToPrint);
                return null;
            }

            ISequence seqChanged = GetSequenceChangedExternally(injectionsToPrint);
            if (seqChanged != null)
            {
                // An externally changed sequence stops a real printout. In preview the sequence is
                // refreshed and the run goes on.
                if (batchMode == BatchMode.Execution)
                {
                    ProgressNotifier.NotifyError(String.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorPrint_SequenceHasChangedExternally, seqChanged.Name));
                    return null;
                }
                // User is only in preview, proceed without error message 
                seqChanged.Reload(ItemReloadOptions.None);
            }

            bool disposeReport = false;
            using (var rendererPathScope = new FormulaOneSideBySideActivationContextScope())
            {
                string progressLabel = CreateProgressDialogLabel(injectionsToPrint);

                // do not dispose a preconfigured renderer, because it will be used after this method!
                bool isConfiguredRenderer = (reportDescription.Renderer != null);

                // The maximum is two steps per injection for now, for example 5 injections give
                // 10. It is replaced once PrepareReporting knows the page count.
                ProgressNotifier.InitializeProgress(CreateProgressTitle(injectionsToPrint, PrintOutType.CreatePrintout),
                    progressLabel,
                    injectionsToPrint.Count() * 2); // Two steps are necessary (1) creation of report, (2) printing
                // It is not possible to update the dialog maximum progress step exactly here because the creation of  
                // reports for all injections is not done here. This is only done within DoPrint()!

                m_PrintSettings = printSettings.Clone() as IPrintSettings;
                IElectronicReport electronicReport = null;
                BatchReportInfo batchReportInfo = null;
                try
                {
                    // Privileges and printer are checked again here, because this path is also
                    // reached from the public overloads that skip the checks in the sequence loop.
                    CheckPrintPrivileges(reportDescription, injectionsToPrint);
                    CheckPrinter(printSettings.PrinterName);

                    var printOutType = PrintType;

                    // Check if elecronic report is required
                    string reason;
                    if (CanCreateElectronicReport(printSettings, injectionsToPrint, out reason))
                    {
                        printOutType |= PrintOutType.CreateElectronicReport;

                        // providing electronic reports we have to save the report, that is used, in the 
                        // sequence we store the report, because we can't store electronic
                        // reports for special injections in a report that is used globally, that might
                        // change after the user has saved the document
                        IReportDefinition reportDescriptionSpecialized = CopyReportIntoSequenceWhenExternal(injectionsToPrint.Sequence, reportDescription);
                        // A different reference means a copy was made inside the sequence. That
                        // copy belongs to this method and is disposed in finally.
                        if (reportDescriptionSpecialized != reportDescription)
                        {
                            reportDescription = reportDescriptionSpecialized;
                            disposeReport = true;
                        }
                    }
                    else if (!String.IsNullOrEmpty(reason))
                    {
                        PrintProgressNotifier.NotifyError(reason);
                    }

                    Initialize(reportDescription, injectionsToPrint, channelToReport, printSettings, batchMode, env);

                    IElectronicReportDefinition eReport = null;
                    // PrepareReporting and DoPrint run inside the same GeneralReportInfoScope, so
                    // the general report context used for headers and footers is active during
                    // printing.
                    using (new GeneralReportInfoScope())
                    {
                        batchReportInfo = PrepareReporting();
                        if (batchReportInfo != null)
                        {
                            // Update maximum progress value in ProgressDialog
                            UpdateMaximumProgressValue(batchReportInfo);
                        }
                    
                        // Set "Print" watermark in Draft mode
                        if (batchReportInfo != null)
                        {
                            Utilities.SetWatermarkForPrinting(Renderer);

                            // A failed audit trail entry is reported but does not stop the
                            // printout.
                            try
                            {
                                AddAuditTrailEntry(injectionsToPrint, channelToReport, ReportDescription,
                                    ReportMode.Print, batchMode, GetPrintDetails(printSettings));
                            }
                            catch (Exception ex)
                            {
                                PrintProgressNotifier.NotifyError(
                                    String.Format(Properties.Resources.PrintLog_WritingAuditTrailEntryFailed, ex.Message));
                            }

                            eReport = DoPrint(batchReportInfo, new PrintOptions(printOutType));
                        }
                    }

                    // Printing is reported as finished only if the user did not cancel, because
                    // DoPrint returns null on cancel.
                    if (batchReportInfo != null && !ProgressNotifier.HasUserCancelled)
                    {
                        PrintProgressNotifier.NotifyPrintingFinished(batchReportInfo, progressLabel);
                    }

                    if (eReport != null)
                    {
                        // The sequence is both the source and the destination of the electronic
                        // report data item.
                        electronicReport = eReport.CreateOrUpdateAndAssignElectronicReportDataItem(injectionsToPrint.Sequence, injectionsToPrint.Sequence);
                        PrintProgressNotifier.NotifyElectronicReportGenerated(electronicReport);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are reported rather than rethrown, so the method returns null or a
                    // partial result. The sequence-collection overload therefore goes on with the
                    // next sequence.
                    ProgressNotifier.NotifyError(ex.Message);
                }
                finally
                {
                    if (ProgressNotifier.HasUserCancelled)
                        PrintProgressNotifier.NotifyUserCancelled();

                    // A preconfigured renderer is only cleared, because the caller still uses it.
                    // Any other renderer is detached from the definition and disposed.
                    if (isConfiguredRenderer)
                    {
                        ClearRenderer();
                    }
                    else
                    {
                        // The renderer reference is dropped from the definition before disposal,
                        // so the definition does not keep a disposed renderer.
                        reportDescription.Renderer = null;
                        DisposeRenderer();
                    }

                    if (disposeReport)
                    {
                        reportDescription.Dispose();
                    }
                }

                return electronicReport;
            }
        }

        /// <summary>
        /// Create an Electronic report without any print outs.
        /// </summary>
        /// <param name="reportDescription">
        /// The report template to print.
        /// </param>
        /// <param name="injCollection">
        /// List of injections to generate reports for.
        /// </param>
        /// <param name="channelToReport">
        /// Channel for which details should be reported.
        /// </param>
        /// <param name="destination">
        /// The Sequence on which the electronic report is saved.
        /// </param>
        /// <param name="printSettings">
        /// The Chromeleon workbook settings which are used to generate electronic reports.
        /// </param>
        /// <param name="batchMode">
        /// Use <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Preview"/>,
        /// if you want to generate reports for the <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing.BatchPrintPreviewer"/>, 
        /// otherwise in modus
        /// <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Execution"/> the report is printed.
        /// </param>
        /// <returns>
        /// The electronic report which has been created or require updating or <c>null</c> when no electronic
        /// report was generated.
        /// </returns>
        public IElectronicReport CreateElectronicReport(IReportDefinition reportDescription,
            BatchReportInjectionCollection injCollection, string channelToReport, IParentItem destination,
            IPrintSettings printSettings, BatchMode batchMode)
        {
            // For an empty selection, an error is reported and the method returns null before any
            // rendering.
            if (injCollection.Count == 0)
            {
                PrintProgressNotifier.NotifyError(Properties.Resources.NoInjectionsToFreeze);
                return null;
            }

            ISequence seqChanged = GetSequenceChangedExternally(injCollection);
            if (seqChanged != null)
            {
                if (batchMode == BatchMode.Execution)
                {
                    ProgressNotifier.NotifyError(String.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorPrint_SequenceHasChangedExternally, seqChanged.Name));
                    return null;
                }
                // User is only in preview, proceed without error message 
                seqChanged.Reload(ItemReloadOptions.None);
            }

            bool disposeReport = false;
            using (var rendererPathScope = new FormulaOneSideBySideActivationContextScope())
            {
                IElectronicReport electronicReport = null;

                // do not dispose a preconfigured renderer, because it will be used after this method!
                bool isConfiguredRenderer = (reportDescription.Renderer != null);

                string progressLabel = CreateProgressDialogLabel(injCollection);

                ProgressNotifier.InitializeProgress(CreateProgressTitle(injCollection, PrintOutType.CreateElectronicReport),
                    progressLabel, injCollection.Count * 2);

                m_PrintSettings = printSettings.Clone() as IPrintSettings;
                // The flag is forced on in the clone, so CanCreateElectronicReport below looks at
                // the electronic path whatever the caller's setting.
                m_PrintSettings.CreateElectronicReport = true; // create only electronic -- no printer

                try
                {
                    CheckPrintExportUnsavedDataPrivilege(reportDescription, injCollection);

                    // The electronic report is rendered through this converter, so it has to be
                    // installed before any work is done.
                    if (!PrintEngineUtilities.IsPrinterAvailable("Chromeleon 7 PDF Converter", out string reason))
                    {
                        // no printer available, the error report generation will fail.
                        throw new BatchReportException(reason);
                    }

                    // Check if elecronic report creation is still possible (e.g. sequencce changed its state to signed or archived)
                    if (CanCreateElectronicReport(m_PrintSettings, injCollection, out reason))
                    {
                        // providing electronic reports we have to save the report, that is used, in the 
                        // sequence we store the report, because we can't store electronic
                        // reports for special injections in a report that is used globally, that might
                        // change after the user has saved the document
                        IReportDefinition reportDescriptionSpecialized = CopyReportIntoSequenceWhenExternal(injCollection.Sequence, reportDescription);
                        if (reportDescriptionSpecialized != reportDescription)
                        {
                            reportDescription = reportDescriptionSpecialized;
                            disposeReport = true;
                        }
                    }
                    else
                    {
                        // creating an electronic report is not possible
                        throw new BatchReportException(reason);
                    }

                    // "Microsoft Print to PDF" fails with various exceptions e.g.
                    // Defective XPS document. An item with the same key has already been added. ---> System.ArgumentNullException: String reference not set to an instance of a String.
                    // => Use "Chromeleon 7 PDF Converter" for electronic reports.
                    m_PrintSettings.PrinterName = "Chromeleon 7 PDF Converter";

                    // Preparation: insert data placeholders, adjust pagegroups...
                    base.Initialize(reportDescription, injCollection, channelToReport, m_PrintSettings, batchMode, null);

                    BatchReportInfo batchReportInfo = PrepareReporting();

                    if (batchReportInfo != null)
                    {
                        // Update maximum progress value in ProgressDialog
                        UpdateMaximumProgressValue(batchReportInfo);

                        electronicReport = CreateElectronicReportObject(batchReportInfo, destination);
                    }

                    if (!ProgressNotifier.HasUserCancelled)
                    {
                        // do not notify about printing finished - there was no printout done

                        if (electronicReport != null)
                            PrintProgressNotifier.NotifyElectronicReportGenerated(electronicReport);
                        else
                            PrintProgressNotifier.NotifyNoElectronicReportGenerated(batchReportInfo.TotalNumberOfPages == 0);
                    }
                }
                catch (Exception e)
                {
                    ProgressNotifier.NotifyError(e.Message);
                }
                finally
                {
                    if (ProgressNotifier.HasUserCancelled)
                        PrintProgressNotifier.NotifyUserCancelled();

                    // Unlike Print, a preconfigured renderer is left as it is here and not
                    // cleared.
                    if (!isConfiguredRenderer)
                    {
                        reportDescription.Renderer = null;
                        DisposeRenderer();
                    }

                    if (disposeReport)
                    {
                        reportDescription.Dispose();
                    }
                }

                return electronicReport;
            }
        }

        /// <summary>
        /// Create a preview for a pritable report template. 
        /// </summary>
        /// <param name="reportDescription">
        /// The report template to print.
        /// </param>
        /// <param name="injCollection">
        /// List of injections to generate reports for.
        /// </param>
        /// <param name="channelToReport">
        /// Channel for which details should be reported.
        /// </param>
        /// <param name="printSettings">
        /// The Chromeleon workbook settings which are used to generate electronic reports.
        /// </param>
        /// <param name="context">Print data context, an interface that can provide a channel, an injection, an injection list,
        /// a peak, an instrument method, a processing method and a spectral library.</param>
        /// <returns>Returns a print preview control.</returns>
        public AdhocPrintPreviewer CreatePrintPreview(IReportDefinition reportDescription,
            BatchReportInjectionCollection injCollection, string channelToReport, IPrintSettings printSettings,
            IPrintDataContext context)
        {
            using (var rendererPathScope = new FormulaOneSideBySideActivationContextScope())
            {
                m_PrintSettings = printSettings.Clone() as IPrintSettings;

                // do not dispose a preconfigured renderer, because it will be used after this method!
                bool isConfiguredRenderer = (reportDescription.Renderer != null);

                IElectronicReportDefinition eReport = null;
                try
                {
                    base.Initialize(reportDescription, injCollection, channelToReport, m_PrintSettings,
                        BatchMode.Execution, null);

                    // special contexts for the print preview generation
                    if (context.InjectionList != null)
                        ContextHelper.CurrentSampleList =
                            new List<IInjection>(context.InjectionList);

                    ContextHelper.CurrentSample = context.Injection;
                    ContextHelper.CurrentChannelName = context.Channel;
                    ContextHelper.CurrentPeak = context.Peak;
                    ContextHelper.CurrentInstrumentMethod = context.InstrumentMethod;
                    ContextHelper.CurrentProcessingMethod = context.ProcessingMethod;
                    ContextHelper.CurrentSpectralLibrary = context.SpectraLibrary;

                    using (new GeneralReportInfoScope())
                    {
                        BatchReportInfo batchReportInfo = PrepareReporting();
                        Utilities.SetWatermarkForPrinting(Renderer);

                        // Only an electronic report definition is built, and no print job is
                        // started. The result feeds the preview control.
                        eReport = DoPrint(batchReportInfo, new PrintOptions(PrintOutType.CreateElectronicReport));
                    }
                }
                catch (Exception e)
                {
                    ProgressNotifier.NotifyError(e.Message);
                }

                // On failure the renderer is released and null is returned. On success the
                // renderer is kept, because the preview control uses it.
                if (eReport == null)
                {
                    if (!isConfiguredRenderer)
                    {
                        reportDescription.Renderer = null;
                        DisposeRenderer();
                    }
                    return null;
                }

                // create preview control
                AdhocPrintPreviewer preview = new AdhocPrintPreviewer(Renderer, ContextHelper, null);
                preview.Initialize(eReport, m_PrintSettings.PrinterName);
                return preview;
            }
        }

        /// <summary>
        /// Print all sheets and all injections of a an existing <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.IElectronicReportDefinition"/>. 
        /// </summary>
        /// <param name="electronicReport">The electronic report to print.</param>
        /// <param name="printerSettings">The printer settings.</param>
        public void Print(IElectronicReportDefinition electronicReport, PrinterSettings printerSettings)
        {
            Print(electronicReport, printerSettings, null, null);
        }

        /// <summary>
        /// Print an electronic report with selected injections and sheets. 
        /// </summary>
        /// <param name="electronicReport">The electronic report to print.</param>
        /// <param name="printerSettings">The printer settings.</param>
        /// <param name="injectionsToPrint">Selection of the injections that should be printed. Use null for printing all injections.</param>
        /// <param name="sheetsToPrint">Selection of sheets to print. Use 'null' to print all sheets.</param>
        public void Print(IElectronicReportDefinition electronicReport, PrinterSettings printerSettings, IEnumerable<int> injectionsToPrint, IEnumerable<string> sheetsToPrint)
        {
            Print(electronicReport, printerSettings, true, injectionsToPrint, sheetsToPrint);
        }

        /// <summary>
        /// Called from <see cref="Previewing.AdhocPrintPreviewer"/> event handler for 'Print' 
        /// to prevent that electronic report privilege is checked when printing from print preview
        /// </summary>
        /// <param name="eReport">the electronic report</param>
        /// <param name="printerSettings">the printer settings</param>
        internal void PrintAdhocPreview(IElectronicReportDefinition eReport, PrinterSettings printerSettings)
        {
            // The privilege check is skipped for prints started from the ad hoc preview.
            Print(eReport, printerSettings, false, null, null);
        }

        void Print(IElectronicReportDefinition eReport, PrinterSettings printerSettings, bool checkPrintElectonicReportPrivilege, 
            IEnumerable<int> injectionsToPrint, IEnumerable<string> sheetsToPrint)
        {
            using (var rendererPathScope = new FormulaOneSideBySideActivationContextScope())
            {
                string name = string.Empty;
                if (eReport.DataItem != null)
                {
                    name = eReport.DataItem.Name;
                }

                // Two progress steps are counted per injection report, for example 3 reports give
                // 6, until the page count is known.
                ProgressNotifier.InitializeProgress(Properties.Resources.ProgressTitlePrintingElectronicReport, name,
                    eReport.InjectionReports.Count()*2); // two steps are necesssary: (1) printing, (2) updating report

                try
                {
                    if (checkPrintElectonicReportPrivilege)
                    {
                        // This privilege is checked against the report's data item.
                        AccessCheck.CheckPrivilege(eReport.DataItem, "PrintElectronicReport");
                    }

                    string reason;
                    if (!PrintEngineUtilities.IsPrinterAvailable(printerSettings.PrinterName, out reason))
                    {
                        throw new BatchReportException(reason);
                    }

                    BatchReportInfo batchReportInfo = null;
                    using (new GeneralReportInfoScope())
                    {
                        batchReportInfo = PrepareReporting(eReport, printerSettings, injectionsToPrint, sheetsToPrint);

                        if (batchReportInfo != null)
                        {
                            // Update maximum progress value in ProgressDialog
                            UpdateMaximumProgressValue(batchReportInfo);

                            // Set "Print" watermark in Draft mode
                            Utilities.SetWatermarkForElectronicReport(Renderer);

                            try
                            {
                                AddAuditTrailEntry(eReport, ReportMode.Print, GetPrintDetails(eReport, printerSettings, injectionsToPrint, sheetsToPrint));
                            }
                            catch (Exception ex)
                            {
                                PrintProgressNotifier.NotifyError(
                                    String.Format(Properties.Resources.PrintLog_WritingAuditTrailEntryFailed, ex.Message));
                            }

                            DoPrint(batchReportInfo, new ElectronicReportPrintOptions(eReport, printerSettings));
                        }
                    }

                    if (!ProgressNotifier.HasUserCancelled && batchReportInfo != null)
                        PrintProgressNotifier.NotifyPrintingFinished(batchReportInfo, name);
                }
                catch (Exception e)
                {
                    ProgressNotifier.NotifyError(e.Message);
                }
                finally
                {
                    if (ProgressNotifier.HasUserCancelled)
                        PrintProgressNotifier.NotifyUserCancelled();

                    // The renderer is always disposed here. This path has no preconfigured
                    // renderer to keep.
                    DisposeRenderer();
                }
            }
        }

        #endregion

        #region Render and print report description

        IElectronicReport CreateElectronicReportObject(BatchReportInfo batchReportInfo, IParentItem destination)
        {
            // After a cancel, no electronic report object is created.
            if (ProgressNotifier.HasUserCancelled)
                return null;

            IElectronicReportDefinition electronicReport = DoPrint(batchReportInfo, new PrintOptions(PrintOutType.CreateElectronicReport));
            if (electronicReport == null)
                return null;
            
            // The data item is assigned to the given destination, not always to the sequence.
            return electronicReport.CreateOrUpdateAndAssignElectronicReportDataItem(
                InjectionCollection.Sequence, destination);
        }

        IElectronicReportDefinition DoPrint(BatchReportInfo batchReportInfo, PrintOptions printOptions)
        {
            // A non-null value means an existing electronic report is being reprinted. A null
            // value means the sheets are rendered from each injection's stored spreadsheet blob.
            ElectronicReportPrintOptions reportMode = printOptions as ElectronicReportPrintOptions;

            // Returning null on cancel tells callers that nothing usable was produced.
            if (ProgressNotifier.HasUserCancelled)
                return null;

            string printerName = Renderer.PrintEngine.PrinterName;

            IElectronicReportDefinition electronicReport = CreateElectronicReportObject(printOptions.PrintOutType, batchReportInfo);

            // send job to printer which will print all pages later...
            StartPrintJob(printOptions.PrintOutType);
            
            try
            {
                foreach (var injectionInfo in batchReportInfo.InjectionInfos)
                {
                    // An early return on cancel goes through the finally block, so the job is
                    // still ended and no electronic report is returned.
                    if (ProgressNotifier.HasUserCancelled)
                        return null;
                    BatchReportInjectionInfo reportInfo = injectionInfo.Value;

                    PrintProgressNotifier.NotifyPrintingInjection(reportInfo, printerName, PrintProgressNotifier.CurrentProgressValue);

                    // load renderer with information about workbook (not printing setup) and columns
                    if (reportMode == null)
                    {
                        Renderer.ReadFromBlob(Utilities.DecompressBlob(reportInfo.SpreadsheetBlob));
                    }
                    else
                    {
                        reportMode.ElectronicReport.Render(Renderer, reportInfo.RelativeInjectionId);
                        OverwritePageSettings overwritePageSettings = OverwritePageSettings.OnlyPageSettings;
                        // When the report's saved orientation differs from the requested one, only
                        // paper size and source are overwritten, so the saved orientation is kept.
                        if (reportMode.PrinterSettings != null && reportMode.ElectronicReport.PrinterSettings != null)
                        {
                            if (reportMode.ElectronicReport.PrinterSettings.DefaultPageSettings.Landscape !=
                                reportMode.PrinterSettings.DefaultPageSettings.Landscape)
                            {
                                // not supported in non-standard warning dialog
                                overwritePageSettings = OverwritePageSettings.OnlyPaperSizeAndPaperSource;
                            }
                        }
                        Renderer.PrintEngine.WritePrinterSettings(reportMode.PrinterSettings, overwritePageSettings);
                    }

                    IList<SheetInfo> usedSheets = new List<SheetInfo>();
                    var sheetsToCreateElectricReport = new List<ISheet>();

                    foreach (var sheetInfos in reportInfo.SheetInfos)
                    {
                        if (ProgressNotifier.HasUserCancelled)
                            return null;

                        BatchReportSheetInfo sheetInfo = sheetInfos.Value;
                        // The progress target for this sheet is the current value plus the sheet's
                        // page count.
                        PrintProgressNotifier.NotifyPrintingSheet(reportInfo, sheetInfo, ProgressNotifier.CurrentProgressValue + sheetInfo.NumberOfPages);

                        ISheet sheet = Renderer.GetSheet(sheetInfo.SheetIndex);
                        // The current sheet index is set before PrintSheet, which prints only the
                        // selected sheets.
                        Renderer.CurrentSheetIndex = sheet.SheetIndex;

                        SheetInfo used = PrintSheet(printOptions.PrintOutType, sheet, sheetInfos.Value, batchReportInfo.TotalNumberOfPages);

                        PrintProgressNotifier.NotifyPrintedSheet(reportInfo, sheetInfo);
                        if (!String.IsNullOrEmpty(sheetInfo.ErrorMessage))
                            PrintProgressNotifier.NotifySheetError(injectionInfo.Value, sheetInfos.Value, sheetInfo.ErrorMessage);

                        // if electronic report was not generated because of previous exceptions, skip data saving...
                        if (used != null)
                            usedSheets.Add(used);

                        // for performance reasons it is not possible to save the complete electronic report, that will be
                        // stored in the number of data items, when we have finished the batch process. Thus we have to
                        // save the data on each sheet during the batch process.
                        if (electronicReport != null)
                        {
                            // update all formulas - performance reasons, when we can't save the complete workbook
                            // in the electronic report, we have to force update of formulas here...
                            sheet.ResolveExcelFormulas();
                            sheetsToCreateElectricReport.Add(sheet);
                        }
                    }

                    // for performance reasons it is not possible to save the complete electronic report, that will be
                    // stored in the number of data items, when we have finished the batch process. Thus we have to
                    // save the data on each sheet during the batch process.
                    if (electronicReport != null && sheetsToCreateElectricReport.Count > 0)
                        electronicReport.AddElectronicInjectionReport(reportInfo.Injection, usedSheets, Renderer.WriteToBlob(sheetsToCreateElectricReport));
                }
            }
            finally
            {
                EndPrintJob(printOptions.PrintOutType);
            }

            // An electronic report with zero pages means an earlier error occurred, so null is
            // returned instead.
            if (electronicReport != null && electronicReport.NumberOfPages == 0)
            {
                // Error in InterpretDocument or other places, don't return the Electronic Report...
                return null;
            }

            return electronicReport;
        }

        private void StartPrintJob(PrintOutType printType)
        {
            if ((printType & PrintOutType.CreatePrintout) == PrintOutType.CreatePrintout)
            {
                Renderer.PrintEngine.StartPrintJob();
            }
        }

        private void EndPrintJob(PrintOutType printType)
        {
            if ((printType & PrintOutType.CreatePrintout) == PrintOutType.CreatePrintout)
            {
                Renderer.PrintEngine.EndPrintJob();
            }
        }

        SheetInfo PrintSheet(PrintOutType printType, ISheet sheet, BatchReportSheetInfo sheetInfo
            , int totalNumberOfPages)
        {
            SheetInfo usedSheet = null;
            
            // The flags can combine, and then the sheet is both printed and recorded for the
            // electronic report.
            bool electronicReport = (printType & PrintOutType.CreateElectronicReport) == PrintOutType.CreateElectronicReport;

            if ((printType & PrintOutType.CreatePrintout) == PrintOutType.CreatePrintout)
            {
                // when an electronic report is about to be printed, the header/footer is unknown resulting in data loss,
                // so store the local settings, replace it and restore it after the report (when it is a ReportSignature)
                string[] localHeaderFooter = null;
                // The header and footer are saved before interpretation overwrites them with
                // resolved text, and they are put back after printing. This happens only when an
                // electronic report is also built.
                if (electronicReport)
                    localHeaderFooter = StoreHeaderFooter(sheet.PageSetup);

                // The header and footer may contain Signature ReportFormulaFunctions (DocumentIdFunction, PageIdFunction, ControlIdFunction).
                // We have to take the respective values under consideration when header and footer are getting interpreted, even during printout.
                string text;
                // Signature variables are resolved first and general report functions second. Each
                // pass resolves one kind of function, so the order keeps signature values in place
                // before the general context runs.
                Utilities.InterpretChromeleonFormulaOfHeaderFooter(sheet, SignatureVariablePrintContext, new CombinedFormulaInterpreter.InterpretationOptions(false, true), out text);

                // The header and footer may contain ReportFormulaFunctions which have to be evaluated e.g. GeneralInjectionCount.
                // We have to take the respective values under consideration when header and footer are getting interpreted, even during printout.
                Utilities.InterpretChromeleonFormulaOfHeaderFooter(sheet, new GeneralReportContext(), new CombinedFormulaInterpreter.InterpretationOptions(true, false), out text);

                // Unknown before processing header/footer
                Utilities.InterpretPagesOfHeaderFooter(sheet, sheetInfo.PageOffset, totalNumberOfPages);

                // The print area and titles come from the prepared sheet info and must be set
                // before PrintSelectedSheets.
                sheet.PageSetup.PrintArea = sheetInfo.PrintArea;
                sheet.PageSetup.PrintTitles = sheetInfo.PrintTitles;

                // new cells are addressed from 0 to rows and columns...
                Renderer.PrintEngine.PrintSelectedSheets();

                // restore the local settings
                if (localHeaderFooter != null)
                    RestoreHeaderFooter(sheet.PageSetup, localHeaderFooter);
            }

            if ((printType & PrintOutType.CreateElectronicReport) == PrintOutType.CreateElectronicReport)
            {
                // The recorded sheet keeps the formula collections and page offset, so the
                // electronic report can later be rendered with the same layout.
                usedSheet = new SheetInfo(sheet.Name, sheetInfo.SignatureReportFormulaCollection, sheetInfo.ReportTimeOperatorFormulaCollection,
                    sheetInfo.PrintArea, sheetInfo.PrintTitles, sheetInfo.PageOffset);
            }

            return usedSheet;
        }

        static String[] StoreHeaderFooter(IPageSetup pageSetup)
        {
            // The six slots are left, center and right header, then left, center and right footer.
            // RestoreHeaderFooter depends on this order.
            String[] headerFooter = new String[6];
            headerFooter[0] = pageSetup.LeftHeader;
            headerFooter[1] = pageSetup.CenterHeader;
            headerFooter[2] = pageSetup.RightHeader;
            headerFooter[3] = pageSetup.LeftFooter;
            headerFooter[4] = pageSetup.CenterFooter;
            headerFooter[5] = pageSetup.RightFooter;
            return headerFooter;
        }

        static void RestoreHeaderFooter(IPageSetup pageSetup, String[] headerFooter)
        {
            pageSetup.LeftHeader = headerFooter[0];
            pageSetup.CenterHeader = headerFooter[1];
            pageSetup.RightHeader = headerFooter[2];
            pageSetup.LeftFooter = headerFooter[3];
            pageSetup.CenterFooter = headerFooter[4];
            pageSetup.RightFooter = headerFooter[5];
        }

        IElectronicReportDefinition CreateElectronicReportObject(PrintOutType printType, BatchReportInfo batchReportInfo)
        {
            IElectronicReportDefinition electronicReport = null;
            if ((printType & PrintOutType.CreateElectronicReport) == PrintOutType.CreateElectronicReport)
            {
                // this object will be updated in method DoPrint()...
                electronicReport = ElectronicReportDefinition.Utilities.CreateElectronicReportDefinition(
                    ReportDescription.DataItem, batchReportInfo.Channel, m_PrintSettings, batchReportInfo.TotalNumberOfPages, true, InjectionCollection.Sequence);
            }
            return electronicReport;
        }

        static bool CanCreateElectronicReport(IPrintSettings printSettings, BatchReportInjectionCollection injCollection, out string reason)
        {
            bool canCreateElectronicReport = false;
            reason = String.Empty;

            if (printSettings.CreateElectronicReport)
            {
                // A collection with no sequence, or a subset of one, cannot carry an electronic
                // report. The reason is returned for the caller to show, and nothing is thrown.
                if (injCollection.Sequence == null)
                {
                    reason = Properties.Resources.ElectronicReport_InjectionCollectionIsNoSequence;
                    return false;
                }

                if (injCollection.IsSubset)
                {
                    reason = Properties.Resources.ElectronicReport_InjectionCollectionIsSubset;
                    return false;
                }

                // An electronic report is only considered for a sequence with at least one
                // injection, and never in the CreateInjectionReport print mode. In every other
                // case the method returns false with an empty reason.
                if (injCollection.Sequence.Injections.Count > 0 && printSettings.PrintMode != ExecutionMode.CurrentInjection)
                {
                    // If only injection reports are printed, we should not create an electronic report
                    CreateElectronicReportProhibition prohibitionReason =
                        ElectronicReportExtensions.CanCreateElectronicReport(injCollection.Sequence);
                    if (prohibitionReason != CreateElectronicReportProhibition.None)
                    {
                        switch (prohibitionReason)
                        {
                            case CreateElectronicReportProhibition.CreateElectronicReportPrivilegeIsMissing:
                                reason = Properties.Resources.CreateElectronicReportPrivilegeIsMissing; break;
                            case CreateElectronicReportProhibition.SequenceHasPendingChanges:
                                reason = Properties.Resources.SequenceHasAdditionalChanges; break;
                            case CreateElectronicReportProhibition.SequenceIsReadOnly:
                                reason = Properties.Resources.SequenceIsReadOnly; break;
                            case CreateElectronicReportProhibition.SequenceIsSigned:
                                reason = Properties.Resources.SequenceIsSigned; break;
                            case CreateElectronicReportProhibition.Chromeleon6LegacySequence:
                                reason = Properties.Resources.SequenceIsLegacy; break;
                            // An unmapped prohibition still throws, but with an empty message.
                            default:
                                reason = String.Empty; break;
                        }
                        // A prohibition throws instead of returning false, so the caller's catch
                        // cancels the whole run. Returning false with an empty reason only skips
                        // the electronic report.
                        throw new BatchReportException(reason); // leads to message box and print process is cancelled
                    }

                    canCreateElectronicReport = true; // create also electronic report
                }
            }
            return canCreateElectronicReport;
        }

        /// <summary>
        /// Copy the reportdefinition that is in use by the report in cachce and that is 
        /// not located in a seqeunce/project into the sequence that is provided. If a report
        /// definition with the same name exists already in the destination it is removed
        /// to avoid name conflicts.
        /// </summary>
        /// <param name="seq">Target sequence to copy the report</param>
        /// <param name="reportDescription">Report definition that is being used by the bach print engine</param>
        /// <returns>If the report definition was external, a new report definition is returned. Otherwise
        /// the report definition that was passed in is returned.</returns>
        static IReportDefinition CopyReportIntoSequenceWhenExternal(ISequence seq, IReportDefinition reportDescription)
        {
            // reportDescription.Renderer may be a workbook in the presentation cache...
            Data.IReportDefinition reportDef = reportDescription.DataItem;
            // The copy runs only when the template is neither a child of the target sequence nor
            // its preferred template; otherwise the caller's definition is returned unchanged and
            // nothing is disposed later.
            if (seq != reportDef.Parent && seq.PreferredReportDefinition != reportDef)
            {
                try
                {
                    // could raise exceptions for missing privileges, or external data
                    AccessCheck.CheckPrivilege(reportDef, "CopyReportTemplate");
                    AccessCheck.CheckPrivilege(seq, "CreateReportTemplate");

                    bool revertSequenceLock = false;
                    if (seq.LockStatus.CurrentState == LockableItemStates.LockedRecursive)
                        revertSequenceLock = true;

                    string newReportName = reportDef.Name;
                    bool reportExists = false;
                    Data.IReportDefinition oldReport = null;
                    if (seq.Children.ReportDefinitions.ContainsKey(newReportName))
                    {
                        // normally it would not be possible to copy into the sequence when replacing the report is not allowed...
                        AccessCheck.CheckPrivilege(seq, "DeleteReportTemplate"); // delete report template

                        reportExists = true;
                        oldReport = seq.ReportDefinitions[newReportName];
                    }

                    Data.IReportDefinition newReportDef;

                    // In a programmed transaction a nested transaction would be necessary, because the method 'CopyTo' itself changes objects
                    // in the database. The existing implementation of UnitOfWork does not support nested UnitOfWork instances (Assertion error
                    // about 20 seconds after this method).
                    if (DataTransactionContext.GetTxContext(seq) == null)
                    {
                        // We should extend the timeout for this own scope (when auto-saving with 1 second will not work...).
                        using (var ts = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                        {
                            if (reportExists)
                            {
                                // The existing template with the same name is removed before
                                // CopyTo, so the copy does not run into a name conflict in the
                                // sequence.
                                seq.ReportDefinitions.Remove(oldReport);
                            }

                            // put item in the sequence
                            newReportDef = reportDef.CopyTo(seq) as Data.IReportDefinition;

                            // Without Complete the scope rolls back on dispose, and both the
                            // removal and the copy are undone.
                            ts.Complete();
                        }
                    }
                    else
                    {
                        IList<IDataItem> itemsToSave = new List<IDataItem>();

                        if (reportExists)
                        {
                            // We could let this item be removed by following save operation, but we
                            // need it for cleanup below...
                            itemsToSave.Add(oldReport);

                            // this is neccessary to keep the report in sync after changing
                            // unsaved cached states of objects later on in the graph of the transaction
                            seq.ReportDefinitions.Remove(oldReport);
                        }

                        // put item in the sequence
                        newReportDef = reportDef.CopyTo(seq) as Data.IReportDefinition;
                        itemsToSave.Add(newReportDef);

                        // specialzed report must be in the collection of reports, to avoid that
                        // we are switching to another report...
                        itemsToSave.Add(seq); // save the PrintMgr_Report property

                        // A recursive lock on the sequence is released before the save and taken
                        // again afterwards. The flag was captured before any change, so the lock
                        // is restored only if it was there at the start.
                        if (revertSequenceLock)
                        {
                            seq.TryReleaseRecursiveLock();
                        }

                        try
                        {
                            // save the data, we are currently in the nested transaction for the QueryInfo...
                            DataTransactionContext.GetTxContext(seq).SaveItems(itemsToSave, Properties.Resources.CopyReportTemplateComment, false);
                        }
                        finally
                        {
                            // restore the lock
                            if (revertSequenceLock)
                            {
                                seq.LockRecursive();
                            }
                        }
                        
                    }
    
                    // The returned definition wraps the new data item with no renderer. The caller
                    // sees a different reference and therefore disposes it after printing.
                    return ReportDefinitionFactory.CreateReportDefinition(newReportDef, null);
                }
                catch (Data.NoDataRowException)
                {
                    // means: external report definition, but is really deleted in the mean time
                    throw new BatchReportException(String.Format(Properties.Resources.ErrorCopyingExternalReportTemplate_Deleted, Uri.UnescapeDataString(reportDef.Url.AbsoluteUri)));
                }
                catch (Exception)
                {
                    // mean: external report definition
                    throw new BatchReportException(String.Format(Properties.Resources.ErrorCopyingExternalReportTemplate, Uri.UnescapeDataString(reportDef.Url.AbsoluteUri)));
                }
            }

            return reportDescription;
        }

        void UpdateMaximumProgressValue(BatchReportInfo batchReportInfo)
        {
            // Prozess of creating the intermediate layout documents and of printing them.
            ProgressNotifier.UpdateProgressValue(batchReportInfo.TotalNumberOfPages, 2 * batchReportInfo.TotalNumberOfPages);
        }

        private static string CreateProgressTitle(BatchReportInjectionCollection injCollection,
            PrintOutType printType)
        {
            if (injCollection.IsSubset)
            {
                return Properties.Resources.ProgressTitlePrintingInjections;
            }

            if (injCollection.Sequence != null)
            {
                // Exact equality is used, so a combined printout and electronic report flag gets
                // no sequence title and falls through to an empty string.
                if (printType == PrintOutType.CreatePrintout)
                {
                    return Properties.Resources.ProgressTitlePrintingSequence;
                }

                if (printType == PrintOutType.CreateElectronicReport)
                {
                    return Properties.Resources.ProgressTitleCreatingElectronicReport;
                }
            }
            else
                if (injCollection.InjectionQuery != null && printType == PrintOutType.CreatePrintout)
                {
                    return Properties.Resources.ProgressTitlePrintingInjectionQuery;
                }

            return String.Empty;
        }

        static string GetPrintDetails(IPrintSettings printSettings)
        {
            if (printSettings.IsModified)
            {
                return Properties.Resources.AuditTrailEntryDescription_WithModifiedPrintSettings + " " + 
                    Properties.Resources.AuditTrailEntryDescription_To + " " + printSettings.PrinterName;
            }
            return Properties.Resources.AuditTrailEntryDescription_To + " " + printSettings.PrinterName;
        }

        static string GetPrintDetails(IElectronicReportDefinition eReport, PrinterSettings printerSettings, IEnumerable<int> injectionsToPrint, IEnumerable<string> sheetsToPrint)
        {
            // Only the number of selected injections is compared, so a different selection of the
            // same size counts as unmodified.
            bool injectionSelectionIsModified = (injectionsToPrint !=null && eReport.InjectionReports.Count() != injectionsToPrint.Count());
            // Sheets are compared in order, so the same sheets in a different order count as a
            // modified selection.
            bool sheetsSelectionIsModified = (sheetsToPrint != null && !ElectronicReportDefinition.Utilities.GetUsedSheets(eReport).SequenceEqual(sheetsToPrint));

            if (injectionSelectionIsModified || sheetsSelectionIsModified)
            {
                return Properties.Resources.AuditTrailEntryDescription_WithModifiedPrintSettings + " " + 
                    Properties.Resources.AuditTrailEntryDescription_To + " " + printerSettings.PrinterName;
            }
            return Properties.Resources.AuditTrailEntryDescription_To + " " + printerSettings.PrinterName;
        }

        void CheckPrintPrivileges(IReportDefinition reportDefinition, BatchReportInjectionCollection injectionsToPrint)
        {
            CheckPrivilege(reportDefinition, "GeneralPrint");
            CheckPrintExportUnsavedDataPrivilege(reportDefinition, injectionsToPrint);
        }

        private void CheckPrinter(string printerName)
        {
            string reason;
            if (!PrintEngineUtilities.IsPrinterAvailable(printerName, out reason))
            {
                throw new BatchReportException(reason);
            }
        }
        #endregion

        /// <summary>
        /// A flags enumeration that describes the output of the <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchPrintEngine"/>
        ///  when printing, e.g. printout and/or electronic report.
        /// </summary>
        [Flags]
        public enum PrintOutType
        {
            /// <summary>
            /// Print hardcopy to printer, only.
            /// </summary>
            CreatePrintout = 1,

            /// <summary>
            /// Create electronic report (printer is PostScript)
            /// </summary>
            CreateElectronicReport = 2
        }

        /// <summary>
        /// Provides a delegate for the method which is responsible to determine that given sheets are printed.
        /// </summary>
        /// <param name="injection">injection to print sheets</param>
        /// <returns>sheets to print for the given injection</returns>
        protected override IEnumerable<ISheetDescription> GetSheetsToReport(IInjection injection)
        {
            // A sheet delegate given at construction overrides the sheets chosen in the template's
            // print settings.
            if (m_SheetsToPrintDelegate != null)
                return GetSheetsByName(m_SheetsToPrintDelegate(injection));

            return ReportDescription.PrintSettings.GetSheetsToPrint(injection);
        }
    }
}
