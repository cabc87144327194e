namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Drawing.Printing;
    using Mivotor.Common.Controls;
    using Mivotor.Common.Utilities.Memoization;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Configuration;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Mivotor.Chromeleon.Common.UserManagement.Core;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
    using static Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities.CombinedFormulaInterpreter;
    using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

    /// <summary>
    /// The base class for print and export report engines.
    /// </summary>
    public abstract class BatchReportEngine
    {
        private Mivotor.Common.Controls.IWorkbook m_Renderer;               // The renderer.
        private BatchReportInjectionCollection m_InjectionCollection;          // The injections to report on.
        private Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition m_ReportDescription;     // The report to use.

        private string m_ChannelToReport;               // The channel to report.
        private Mivotor.Chromeleon.Data.IComponent m_ComponentToReport;             // The component to report.
        private IPrintSettings m_PrintSettings;              // The print settings designated to use.
        private IExportSettings m_ExportSettings;            // The export settings designated to use.
        private DataPresentationContextHelper m_ContextHelper;       // Transformer of IDataPresentationContext interface to/from Context Data.
        private readonly BatchReportProgressNotifier m_ProgressNotifier;    // Notifies/retrieves information of/from the currently displayed progress.

        /// <summary>
        /// Initializes a new instance of the BatchReportEngine class.
        /// </summary>
        /// <param name="progressNotifier">Notifies/retrieves information of/from the currently displayed progress.</param>
        protected BatchReportEngine(BatchReportProgressNotifier progressNotifier)
        {
            if (progressNotifier == null)
            {
                throw new ArgumentNullException("progressNotifier");
            }

            m_ProgressNotifier = progressNotifier;
        }

        /// <summary>
        /// Gets the injections to report on.
        /// </summary>
        protected BatchReportInjectionCollection InjectionCollection
        {
            get { return m_InjectionCollection; }
        }

        /// <summary>
        /// Gets the channel to report.
        /// </summary>
        protected string ChannelToReport
        {
            get { return m_ChannelToReport; }
        }

        /// <summary>
        /// Gets the report to use.
        /// </summary>
        protected Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition ReportDescription
        {
            get { return m_ReportDescription; }
        }

        /// <summary>
        /// Gets the renderer.
        /// </summary>
        protected Mivotor.Common.Controls.IWorkbook Renderer
        {
            get { return m_Renderer; }
        }

        /// <summary>
        /// Gets the data presentation context.
        /// </summary>
        protected DataPresentationContextHelper ContextHelper
        {
            get { return m_ContextHelper; }
        }

        /// <summary>
        /// Gets the progress notifier.
        /// </summary>
        protected BatchReportProgressNotifier ProgressNotifier
        {
            get { return m_ProgressNotifier; }
        }

        /// <summary>
        /// Gets the report log.
        /// </summary>
        protected ReportLog.ReportLog ReportLog
        {
            get
            {
                return ProgressNotifier.ReportLog;
            }
        }

        /// <summary>
        /// Initializes the report engine.
        /// </summary>
        /// <param name="reportDescription">Reference to the report description.</param>
        /// <param name="injCollection">Injection(s) to report on.</param>
        /// <param name="channelToReport">Name of the report channel.</param>
        /// <param name="printSettings">Print settings of the report.</param>
        /// <param name="batchMode">Batch mode.</param>
        /// <param name="env">Data presentation environment.</param>
        protected void Initialize(
            IReportDefinition reportDescription,
            BatchReportInjectionCollection injCollection,
            string channelToReport,
            IPrintSettings printSettings,
            BatchMode batchMode,
            IDataPresentationEnvironment env)
        {
            this.Initialize(reportDescription, injCollection, channelToReport, printSettings, null, batchMode, env);
        }

        /// <summary>
        /// Initializes the report engine.
        /// </summary>
        /// <param name="reportDescription">Reference to the report description.</param>
        /// <param name="injCollection">Injection(s) to report on.</param>
        /// <param name="channelToReport">Name of the report channel.</param>
        /// <param name="exportSettings">Export settings of the report.</param>
        /// <param name="batchMode">Batch mode.</param>
        /// <param name="env">Data presentation environment.</param>
        protected void Initialize(
            IReportDefinition reportDescription,
            BatchReportInjectionCollection injCollection,
            string channelToReport,
            IExportSettings exportSettings,
            BatchMode batchMode,
            IDataPresentationEnvironment env)
        {
            this.Initialize(reportDescription, injCollection, channelToReport, null, exportSettings, batchMode, env);
        }

        /// <summary>
        /// Exactly one of printSettings and exportSettings is non-null when called through the
        /// public overloads. PrepareReporting relies on this to decide between printing and
        /// exporting.
        /// </summary>
        private void Initialize(IReportDefinition reportDescription,
            BatchReportInjectionCollection injCollection,
            string channelToReport,
            IPrintSettings printSettings,
            IExportSettings exportSettings,
            BatchMode batchMode,
            IDataPresentationEnvironment env)
        {
            // if report has been opened prior to initialization, make sure renderer is closed
            if (m_ReportDescription != null && m_ReportDescription != reportDescription)
            {
                m_ReportDescription.Dispose();
            }

            // Remember information.
            m_ChannelToReport = channelToReport;
            m_InjectionCollection = injCollection;
            m_ReportDescription = reportDescription;
            m_PrintSettings = printSettings;
            m_ExportSettings = exportSettings;

            // Check to see if there is anything we need to do with the context.
            if (env != null)
            {
                // Only some parents may be relevant for printing (physical or logical views).
                m_ContextHelper = new DataPresentationContextHelper(env.Context);
            }
            else
            {
                // If no context was passed manually it is calculated here and used to set the report description context.
                env = Utilities.CreateEnvironment();

                // The injections are copied into a new list, so the sample list context is a
                // snapshot of the collection at this point.
                env.Context.SampleListContextData = new SampleListContextData(new List<IInjection>(injCollection));

                env.Context.SetOtherData(new OtherContextData("BatchReportingInjectionList", injCollection.AllInjections));
                
                if (!string.IsNullOrEmpty(channelToReport))
                {
                    IChannel curChan = ChannelHelpers.TryGetChannel(injCollection, channelToReport);
                    if (curChan != null)
                    {
                        env.Context.ChannelContextData = new ChannelContextData(curChan);
                    }
                    else
                    {
                        // If the channel cannot be resolved on the injections, the context still
                        // carries its name, so reports can refer to a channel the data lacks.
                        env.Context.ChannelContextData = new ChannelContextData(channelToReport);
                    }
                }

                m_ContextHelper = new DataPresentationContextHelper(env.Context);
                // The sequence takes precedence over the injection query when both are set.
                if (injCollection.Sequence != null)
                {
                    m_ContextHelper.CurrentSequence = injCollection.Sequence;
                }
                else if (injCollection.InjectionQuery != null)
                {
                    m_ContextHelper.CurrentInjectionQuery = injCollection.InjectionQuery;
                }

                // The first sample must be selected before the first component and peak, because
                // both are looked up through CurrentSample.
                if (m_ContextHelper.CurrentSampleList.Any())
                {
                    m_ContextHelper.CurrentSample = m_ContextHelper.CurrentSampleList[0];
                }

                if (m_ContextHelper.CurrentComponent == null)
                {
                    this.SelectFirstComponent();
                }

                if (m_ContextHelper.CurrentPeak == null)
                {
                    this.SelectFirstPeak();
                }

                m_ContextHelper.CurrentReportDefinition = reportDescription.DataItem;
            }

            m_ReportDescription.Environment = env;
            m_ReportDescription.BatchMode = batchMode;

            // Remember the component, as we need to restore it during injection change
            // if it exists for all injections.
            m_ComponentToReport = m_ContextHelper.CurrentComponent;
        }

        /// <summary>
        /// Prepares the report engine.
        /// </summary>
        /// <returns>Information about the report.</returns>
        protected BatchReportInfo PrepareReporting()
        {
            // The renderer must exist before the print and export settings and the sheet loop
            // below use it.
            this.InitializeWithRenderer(m_ReportDescription);

            // Print settings are changed only for printing not for exporting.
            if (m_PrintSettings != null)
            {
                // Update and WritePrinterSettings are called in this order because Update alone
                // links the printer settings. The explicit write then copies the actual printer
                // settings into the report.
                m_ReportDescription.PrintSettings.Update(m_PrintSettings);

                // Using Update creates link for the printer settings.
                m_ReportDescription.PrintSettings.WritePrinterSettings(m_PrintSettings.ReadPrinterSettings());
            }

            // Export settings are changed only for exporting not for printing.
            if (m_ExportSettings != null)
            {
                m_ReportDescription.ExportSettings.Update(m_ExportSettings);

                // Temporarily the export converter only works with the following printer.
                m_ReportDescription.PrintSettings.PrinterName = "Chromeleon 7 PDF Converter";
            }


            // Now collect the information about every injection and for every sheet to print.
            // Reports the range properties of the pages which were collected.
            var injectionInfos = new Dictionary<Guid, BatchReportInjectionInfo>();

            // The report is hidden while each injection is selected and its sheets are rendered
            // one after another.
            m_ReportDescription.Visible = false;

            // at this point it was settled if we need to progress by printed page
            // or we need to progress just by injection

            bool progressByPrintPage = m_PrintSettings != null || (m_ExportSettings != null && m_ExportSettings.ExportResultsToPDF);

            // Remind the current sheet.
            var currentSheet = m_ReportDescription.CurrentSheet;

            int injInfoReturnedPagesCount = 0;

            // The evaluation cache covers the whole preparation of all injections. It is released
            // on every exit, including a cancel return.
            using ( new EvaluationCacheScope())
            {
                foreach (var inj in this.InjectionCollection)
                {
                    if (this.ProgressNotifier.HasUserCancelled)
                    {
                        // Cancellation returns null from the middle of the loop. Callers must
                        // treat null as cancelled. In that case the headers and footers already
                        // changed for the current injection, and the current sheet, are not
                        // restored.
                        return null;
                    }

                    this.ProgressNotifier.NotifyPreparingInjection(inj.Name, this.ProgressNotifier.CurrentProgressValue + 1);
                    var sheets = this.GetSheetsToReport(inj);
                    if (sheets != null)
                    {
                        var sheetsToReport = sheets as IList<ISheetDescription> ?? sheets.ToList();

                        // if the collection of sheets is empty it means there is no printable sheets no need to go further
                        if (sheetsToReport.FirstOrDefault() != null)
                        {
                            this.SelectInjection(inj);
                            RenderSheetObjects(this.ReportDescription, sheetsToReport);
                            var headerFooterStorage = new Dictionary<ISheet, HeaderFooterStorage>();

                            // Now the sheets have to be "rendered", that is needed in order to print them.
                            var sheetsInfo = new Dictionary<string, BatchReportSheetInfo>();
                            var sheetsToPrint = new List<ISheet>();
                            int numberOfPages = 0; // the number of pages of the injection
                            foreach (var sheetToPrint in sheetsToReport)
                            {
                                if (this.ProgressNotifier.HasUserCancelled)
                                {
                                    return null;
                                }

                                // In the case of batch, we may have to update the header and footer.
                                Renderer.CurrentSheetIndex = sheetToPrint.Renderer.SheetIndex;

                                // Exporting does not accept high print quality because it does output as an image.
                                // This means that sheetwrap does not work correctly for exporting.
                                Renderer.CurrentSheet.ViewOptions.ViewScale = 100;

                                // In case the sheet is published and it should NOT be modified we need to
                                // store the original header and footer to restore them in the report later.
                                // The replacement header and footer will be set in the report by the
                                // renderer action class.
                                headerFooterStorage.Add(
                                    sheetToPrint.Renderer,
                                    StoreHeaderFooter(sheetToPrint.Renderer));

                                // Must interpret the header and footer before the sheet gets printed/exported.
                                string headerFooterExplanation;
                                Utilities.InterpretChromeleonFormulaOfHeaderFooter(sheetToPrint.Renderer, this.ReportDescription.CurrentReportContext, new InterpretationOptions(true, true), out headerFooterExplanation);
                                // The offset is captured before this sheet's pages are added, so
                                // it is the zero-based index of the sheet's first page in the
                                // whole batch. Example: injection A has sheets of 2 and 3 pages,
                                // so B's first sheet gets offset 5.
                                int pageOffset = injInfoReturnedPagesCount;
                                // When progress is counted per injection (an export not going to
                                // PDF), every sheet counts as one page, so offsets and totals then
                                // count sheets rather than printed pages.
                                int countOfPages = progressByPrintPage ? this.ComputeNumberOfPagesToPrint() : 1;
                                this.ProgressNotifier.NotifyPreparingSheet(sheetToPrint.Name, countOfPages);
                                // A sheet with zero pages is left out of the sheet info and the
                                // print list. This includes a sheet whose page count threw,
                                // because ComputeNumberOfPagesToPrint turns that into 0. Its
                                // header and footer are still stored and restored below.
                                if (countOfPages > 0)
                                {
                                    injInfoReturnedPagesCount += countOfPages;
                                    numberOfPages += countOfPages;
                                    var signatureReportFormulaInfos = new List<SignatureReportFormulaInfo>();
                                    signatureReportFormulaInfos.AddRange(sheetToPrint.SignatureReportFormulas);
                                    signatureReportFormulaInfos.AddRange(sheetToPrint.AutoRepeatAreaDescription.AutorepeatedSignatureReportFormulas);
                                    var reportTimeOpFormulaInfos = new List<ReportFormulaInfo>();
                                    reportTimeOpFormulaInfos.AddRange(sheetToPrint.ReportTimeOperatorFormulas);
                                    reportTimeOpFormulaInfos.AddRange(sheetToPrint.AutoRepeatAreaDescription.AutorepeatedReportTimeOperatorFormulas);
                                    sheetsInfo.Add(
                                        sheetToPrint.Name,
                                        new BatchReportSheetInfo(
                                            countOfPages,
                                            sheetToPrint.Renderer.SheetIndex,
                                            sheetToPrint.Name,
                                            signatureReportFormulaInfos,
                                            reportTimeOpFormulaInfos,
                                            pageOffset,
                                            sheetToPrint.Renderer.PageSetup.PrintArea,
                                            sheetToPrint.Renderer.PageSetup.PrintTitles,
                                            headerFooterExplanation));
                                    sheetsToPrint.Add(sheetToPrint.Renderer);
                                }
                            }

                            var injInfo = new BatchReportInjectionInfo(
                                numberOfPages,
                                inj,
                                sheetsInfo,
                                Utilities.CompressBlob(this.ReportDescription.Renderer.WriteToBlob()));

                            // Keyed by injection id, so the same injection appearing twice in the
                            // collection would throw here.
                            injectionInfos.Add(inj.Id, injInfo);

                            // Restore the headers and footers of the sheets of this injection.
                            // In case of batch mode we have to restore for a sheet the header and
                            // footer in the report so that the database does not get updated.
                            using (new Mivotor.Common.Controls.SpreadsheetControl.SuppressCurrentSheetChange(this.Renderer))
                            {
                                // The restore has to happen for every injection before the next
                                // one is prepared. Otherwise the next injection's interpretation
                                // would start from already evaluated text instead of the original
                                // formulas.
                                foreach (var keyvalue in headerFooterStorage)
                                {
                                    Renderer.CurrentSheetIndex = keyvalue.Key.SheetIndex;
                                    RestoreHeaderFooter(Renderer.CurrentSheet, keyvalue.Value);
                                }
                            }
                        }
                    }
                }

                // Restore the current sheet.
                m_ReportDescription.CurrentSheet = currentSheet;
                // Total pages across all injections; each sheet's page offset was taken from this
                // running count, so the offsets are positions in the whole batch output rather
                // than per injection.
                return new BatchReportInfo(injInfoReturnedPagesCount, this.ChannelToReport, injectionInfos);
            }
        }

        /// <summary>
        /// Stores the header and footer of the given sheet.
        /// </summary>
        /// <param name="sheet">Sheet which may have header and footer.</param>
        /// <returns>Header and footer storage.</returns>
        private static HeaderFooterStorage StoreHeaderFooter(ISheet sheet)
        {
            var hfStorage = new HeaderFooterStorage
            {
                LeftHeader = sheet.PageSetup.LeftHeader,
                CenterHeader = sheet.PageSetup.CenterHeader,
                RightHeader = sheet.PageSetup.RightHeader,
                LeftFooter = sheet.PageSetup.LeftFooter,
                CenterFooter = sheet.PageSetup.CenterFooter,
                RightFooter = sheet.PageSetup.RightFooter
            };

            return hfStorage;
        }

        /// <summary>
        /// Restores the header and footer to the desired sheet which was stored by StoreHeaderFooter just before.
        /// </summary>
        /// <param name="sheet">Sheet which may have header and footer.</param>
        /// <param name="headerFooterStorage">The header footer storage.</param>
        private static void RestoreHeaderFooter(ISheet sheet, HeaderFooterStorage headerFooterStorage)
        {
            sheet.PageSetup.LeftHeader = headerFooterStorage.LeftHeader;
            sheet.PageSetup.CenterHeader = headerFooterStorage.CenterHeader;
            sheet.PageSetup.RightHeader = headerFooterStorage.RightHeader;
            sheet.PageSetup.LeftFooter = headerFooterStorage.LeftFooter;
            sheet.PageSetup.CenterFooter = headerFooterStorage.CenterFooter;
            sheet.PageSetup.RightFooter = headerFooterStorage.RightFooter;
        }

        /// <summary>
        /// Prepares the report engine for Electronic Report operation.
        /// </summary>
        /// <param name="electronicReport">Electronic report.</param>
        /// <param name="printerSettings">Printer settings.</param>
        /// <param name="injectionsToPrint">Injections to print.</param>
        /// <param name="sheetsToPrint">Sheets to print.</param>
        /// <returns>Information about the report.</returns>
        protected BatchReportInfo PrepareReporting(IElectronicReportDefinition electronicReport, PrinterSettings printerSettings, IEnumerable<int> injectionsToPrint, IEnumerable<string> sheetsToPrint)
        {
            m_Renderer = new FormulaOneSpreadsheet().Workbook;
            m_Renderer.Mode = Mode.EvaluateAccurate;

            int returnedPagesCount = 0;
            var injectionInfos = new Dictionary<Guid, BatchReportInjectionInfo>();

            foreach (var injInfo in electronicReport.InjectionInfos)
            {
                if (this.ProgressNotifier.HasUserCancelled)
                {
                    return null;
                }

                // A null filter means every injection of the electronic report is prepared.
                // Otherwise only the listed relative ids are prepared.
                if (injectionsToPrint != null && !injectionsToPrint.Contains(injInfo.RelativeInjectionId))
                {
                    continue;
                }

                this.ProgressNotifier.NotifyPreparingInjection(injInfo.Name, this.ProgressNotifier.CurrentProgressValue + 1);
                int numberOfPages = 0;

                // Now the sheets have to be "rendered", that is needed in order to print them.
                var sheetsInfo = new Dictionary<string, BatchReportSheetInfo>();

                electronicReport.Render(Renderer, injInfo.RelativeInjectionId);

                // use printer settings set in report template, unless those were changed
                OverwritePageSettings overwritePageSettings = OverwritePageSettings.UsePageSettings;

                // Page settings from the template are overwritten only when the landscape
                // orientation differs from the requested printer settings, and only if both sides
                // have settings.
                if (printerSettings != null && electronicReport.PrinterSettings != null)
                {
                    if (electronicReport.PrinterSettings.DefaultPageSettings.Landscape != printerSettings.DefaultPageSettings.Landscape)
                    {
                        overwritePageSettings = OverwritePageSettings.UseElectronicReportSettings;
                    }
                }

                Renderer.PrintEngine.WritePrinterSettings(printerSettings, overwritePageSettings);

                foreach (string sheetName in injInfo.SheetList)
                {
                    if ((sheetsToPrint == null) || (sheetsToPrint.Contains(sheetName)))
                    {
                        var sheet = Renderer.GetSheetByName(sheetName);
                        Renderer.CurrentSheetIndex = sheet.SheetIndex;

                        int pageOffset = returnedPagesCount;
                        // Unlike the template path, exceptions from the page count are not caught
                        // here and propagate to the caller.
                        int countOfPages = Renderer.PrintEngine.ComputeNumberOfPagesToPrint();

                        numberOfPages += countOfPages;
                        returnedPagesCount += countOfPages;
                        this.ProgressNotifier.NotifyPreparingSheet(sheet.Name, countOfPages);

                        sheetsInfo.Add(
                        sheetName,
                        new BatchReportSheetInfo(
                            countOfPages,
                            sheet.SheetIndex,
                            sheet.Name,
                            null,
                            null,
                            pageOffset,
                            sheet.PageSetup.PrintArea,
                            sheet.PageSetup.PrintTitles));
                    }
                }

                // A new Guid is used as the key because these entries have no injection object
                // with an id.
                injectionInfos.Add(
                            Guid.NewGuid(),
                            new BatchReportInjectionInfo(
                                numberOfPages,
                                injInfo.Name,
                                injInfo.RelativeInjectionId,
                                sheetsInfo,
                                Utilities.CompressBlob(Renderer.WriteToBlob())));
            }

            return new BatchReportInfo(returnedPagesCount, electronicReport.UsedChannel, injectionInfos);
        }

        private void InitializeWithRenderer(IReportDefinition reportDescription)
        {
            if (reportDescription.Renderer == null)
            {
                // A temporary report will be specified so create a new renderer.
                reportDescription.Renderer = new FormulaOneSpreadsheet().Workbook;
                // The title is read from DataItem, so a report definition without a renderer must
                // have a data item.
                reportDescription.Renderer.Title = reportDescription.DataItem.Name;
            }

            m_Renderer = reportDescription.Renderer;
            // Accurate evaluation is set on every preparation, including for a renderer the report
            // already had.
            m_Renderer.Mode = Mode.EvaluateAccurate;
        }

        private void SelectFirstComponent()
        {
            if (ContextHelper.CurrentSample != null)
            {
                // For empty sequences or with no masterinjections in the collection
                // the processing method may be nonexistent.
                var pm = ContextHelper.CurrentSample.TryGetProcessingMethod();
                if (pm != null)
                {
                    var componentList = pm.Components.GetComponentsOfChannel(ContextHelper.CurrentChannelName);
                    if (componentList != null && componentList.Count > 0)
                    {
                        ContextHelper.CurrentComponent = componentList[0];
                    }
                }
            }
        }

        private void SelectFirstPeak()
        {
            if (ContextHelper.CurrentSample != null)
            {
                // For empty sequences or with no masterinjections in the collection
                // the processing method may be nonexistent.
                var chrom = ContextHelper.CurrentSample.TryGetChromatogram(ContextHelper.CurrentChannel);
                if (chrom != null && chrom.Peaks.Any())
                {
                    ContextHelper.CurrentPeak = chrom.Peaks[0];
                }
            }
        }

        private void SelectInjection(IInjection injection)
        {
            // First simply select the injection in the context.
            // Through this the amounts of the injection will already be set correctly!
            ContextHelper.CurrentSample = injection;
            // The context is reconciled only when both the print mode and the export mode are
            // active. Otherwise only the sample changes.
            if (m_ReportDescription.PrintSettings.PrintMode != ExecutionMode.UnknownEnumValue
            && m_ReportDescription.ExportSettings.ExportMode != ExecutionMode.UnknownEnumValue)
            {
                if (ContextHelper.CurrentPeak == null)
                {
                    // Reselect a pick when no peak selected.
                    SelectFirstPeak();
                }

                if (m_ComponentToReport == null)
                {
                    // No component selected.
                    // Must be the case when both Processing method and sequence don't have any components.
                    m_ComponentToReport = ContextHelper.CurrentComponent;
                }

                // When reporting a single channel across multiple injections AND
                // the component used on report has changed from one injection to
                // another then we need to change components to match the first injection
                // so we don't fail when trying to report and can't find that it's
                // missing.
                // set current channel on context (and amnt code etc)
                ContextHelper.CurrentChannelName = m_ChannelToReport;
                // The component chosen first is kept across injections as long as the injection's
                // processing method contains it. Otherwise the context's own selection stays, and
                // a null component falls back to the first component of the channel.
                if (this.ContextHelper.CurrentComponent != this.m_ComponentToReport)
                {
                    var procMeth = injection.TryGetProcessingMethod();
                    if (procMeth != null)
                    {
                        if (this.m_ComponentToReport != null)
                        {
                            // If the component exists we will confirm it's highlighted otherwise
                            // we leave the one in context selected for the report.
                            if (procMeth.Components.Contains(this.m_ComponentToReport))
                            {
                                this.ContextHelper.CurrentComponent = this.m_ComponentToReport;
                            }
                        }
                        else
                        {
                            // There is no component to report, so the current one is cleared.
                            this.ContextHelper.CurrentComponent = m_ComponentToReport;
                        }
                    }
                }

                if (ContextHelper.CurrentComponent == null)
                {
                    // Reselect a component when component not found.
                    SelectFirstComponent();
                }
            }
        }

        private int ComputeNumberOfPagesToPrint()
        {
            try
            {
                // Any exception is mapped to 0 pages, which makes the caller skip the sheet rather
                // than abort the batch.
                return Renderer.PrintEngine.ComputeNumberOfPagesToPrint();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Referenced sheets are rendered together with the requested ones, and each sheet is
        /// rendered only once even if several sheets reference it. Example: A and B both
        /// referencing C gives the render list A, C, B.
        /// </summary>
        private static void RenderSheetObjects(IReportDefinition report, IEnumerable<ISheetDescription> sheetsToReport)
        {
            // Get the sheets which should be rendered.
            IList<ISheetDescription> sheetsToRender = new List<ISheetDescription>();
            foreach (var sheetDescription in sheetsToReport)
            {
                if (!sheetsToRender.Contains(sheetDescription))
                {
                    // Sheet not yet added to render list.
                    sheetsToRender.Add(sheetDescription);
                    var refs = sheetDescription.GetReferencedSheets();
                    foreach (var refSheet in refs)
                    {
                        if (!sheetsToRender.Contains(refSheet))
                        {
                            // Add this injection if not yet in the list.
                            sheetsToRender.Add(refSheet);
                        }
                    }
                }
            }

            report.Render(sheetsToRender, RenderOptions.RenderAllSheetObjects);
        }

        /// <summary>
        /// Get the ISheetDescription objects with the specified names, or null if none found.
        /// </summary>
        /// <param name="sheetNames">Sheet names.</param>
        /// <returns>Enumerable of sheet descriptions.</returns>
        protected IEnumerable<ISheetDescription> GetSheetsByName(IEnumerable<string> sheetNames)
        {
            if (sheetNames == null)
            {
                return null;
            }

            if (this.ReportDescription == null)
            {
                return null;
            }

            IList<ISheetDescription> sheets = new List<ISheetDescription>();

            foreach (string sheetName in sheetNames)
            {
                if (this.ReportDescription.SheetCollection.ContainsKey(sheetName))
                {
                    sheets.Add(this.ReportDescription.SheetCollection[sheetName]);
                }
            }

            return sheets;
        }

        /// <summary>
        /// Call the derived class to determine which sheets of an injection to report.
        /// </summary>
        /// <param name="injection">Injection to get sheets for.</param>
        /// <returns>Sheets to report.</returns>
        protected abstract IEnumerable<ISheetDescription> GetSheetsToReport(IInjection injection);

        /// <summary>
        /// Clears the renderer.
        /// </summary>
        protected void ClearRenderer()
        {
            m_Renderer = null;
        }

        /// <summary>
        /// Dispose the renderer.
        /// </summary>
        protected void DisposeRenderer()
        {
            // The renderer is disposed and cleared together. Report definitions that share it must
            // not use it afterwards.
            if (m_Renderer != null)
            {
                (m_Renderer as IDisposable).Dispose();
                this.ClearRenderer();
            }
        }

        /// <summary>
        /// Adds an audit trail entry to report template data item.
        /// </summary>
        /// <param name="injections">Injections (printed or exported).</param>
        /// <param name="channel">Channel.</param>
        /// <param name="reportTemplate">Report Template.</param>
        /// <param name="reportMode">Report Mode.</param>
        /// <param name="batchMode">Batch mode.</param>
        /// <param name="reportOperationDetails">Details about report (email, ...).</param>
        protected void AddAuditTrailEntry(BatchReportInjectionCollection injections, string channel, IReportDefinition reportTemplate, ReportMode reportMode, BatchMode batchMode, string reportOperationDetails)
        {
            IParentItem sequenceOrInjectionQueryOfInjections = null;
            if (injections.Sequence != null)
            {
                sequenceOrInjectionQueryOfInjections = injections.Sequence;
            }
            else if (injections.InjectionQuery != null)
            {
                sequenceOrInjectionQueryOfInjections = injections.InjectionQuery;
            }

            // Printing injections that only exist on the fly doesn't make sense
            // since there is no persistant data that we can add audit trail entries to.
            if (sequenceOrInjectionQueryOfInjections == null)
            {
                return;
            }

            // The enums are compared as integers. Any mode other than Print is described as
            // exported.
            string entryDescriptionReportOperation = ((int)reportMode == (int)ReportMode.Print) ? Properties.Resources.AuditTrailEntryDescription_Printed : Properties.Resources.AuditTrailEntryDescription_Exported;
            string entryDescriptionBatch = (batchMode == BatchMode.Queue) ? " " + Properties.Resources.AuditTrailEntryDescription_TriggeredByQueue : string.Empty;
            string entryDescriptionSubsetInformation = injections.IsSubset ? " " + string.Format(Properties.Resources.AuditTrailEntryDescription_ReportedForNumberOfInjections, injections.Count) : string.Empty;
            string entryDescriptionReportOperationDetails = string.IsNullOrEmpty(reportOperationDetails) ? string.Empty : " " + reportOperationDetails;

            string entryDescription;
            if (reportTemplate.DataItem == null)
            {
                entryDescription = string.Format(Properties.Resources.AuditTrailEntryDescriptionTemplateWithoutReport, entryDescriptionReportOperation, channel, entryDescriptionSubsetInformation, entryDescriptionReportOperationDetails, entryDescriptionBatch);
            }
            else
            {
                // A template stored under the same sequence or query is named by its plain name,
                // and any other template by its unescaped full URL.
                string reportURL = (reportTemplate.DataItem.Parent == sequenceOrInjectionQueryOfInjections) ? reportTemplate.DataItem.Name : Uri.UnescapeDataString(reportTemplate.DataItem.Url.AbsoluteUri);
                entryDescription = string.Format(Properties.Resources.AuditTrailEntryDescriptionTemplate, entryDescriptionReportOperation, reportURL, channel, entryDescriptionSubsetInformation, entryDescriptionReportOperationDetails, entryDescriptionBatch);
            }

            this.AddAuditTrailEntry(sequenceOrInjectionQueryOfInjections, reportMode, entryDescription);
        }

        /// <summary>
        /// Adds an audit trail entry.
        /// </summary>
        /// <param name="electronicReport">ElectronicReport.</param>
        /// <param name="reportMode">Report Mode.</param>
        /// <param name="reportOperationDetails">Details about report (email, ...).</param>
        protected void AddAuditTrailEntry(IElectronicReportDefinition electronicReport, ReportMode reportMode, string reportOperationDetails)
        {
            // An electronic report outside a sequence records the entry on its own data item.
            IParentItem parentItem = electronicReport.DataItem.Sequence;
            if (parentItem == null)
            {
                parentItem = electronicReport.DataItem;
            }

            string entryDescriptionReportOperation = ((int)reportMode == (int)ReportMode.Print) ? Properties.Resources.AuditTrailEntryDescription_Printed : Properties.Resources.AuditTrailEntryDescription_Exported;
            string entryDescriptionReportOperationDetails = string.IsNullOrEmpty(reportOperationDetails) ? string.Empty : " " + reportOperationDetails;

            string entryDescription = string.Format(Properties.Resources.AuditTrailEntryDescriptionPrintExportERTemplate, entryDescriptionReportOperation, entryDescriptionReportOperationDetails);

            this.AddAuditTrailEntry(parentItem, reportMode, entryDescription);
        }

        /// <summary>
        /// Adds an audit trail entry.
        /// </summary>
        /// <param name="dataItem">Data item to add audit trail entry.</param>
        /// <param name="reportMode">Report Mode.</param>
        /// <param name="entryDescription">Description of the printing.</param>
        private void AddAuditTrailEntry(IParentItem dataItem, ReportMode reportMode, string entryDescription)
        {
            // Online injections cannot be changed
            if (dataItem.DataSource.Type == DataSourceType.Online)
            {
                return;
            }

            FrameTransactionContext txContextOfRelatedDataItem = DataTransactionContext.GetTxContext(dataItem);
            // A context counts as active only when it holds modified items. Then the pending save
            // writes the entry, and writing here would duplicate it.
            bool txContextIsActive = (txContextOfRelatedDataItem != null) && txContextOfRelatedDataItem.AllModifiedDataItems.Any();
            if (txContextIsActive)
            {
                // Don't need to write an audit trail entry since there is an
                // active transaction that will do so itself.
                return;
            }

            // if the dataItem is locked (manually) release that lock
            var wasLocked = dataItem.LockStatus.CurrentState == LockableItemStates.Locked;
            var sequence = dataItem as ISequence;

            // Locking is similar to audit trail and one cannot be written without the other.
            if (sequence != null)
            {
                if (wasLocked)
                {
                    // A manual recursive lock is released before writing and re-applied in
                    // finally, so a failed write still leaves the sequence locked. Only sequences
                    // get this release and relock; other data items are written while still
                    // locked.
                    sequence.TryReleaseRecursiveLock();
                }
            }

            try
            {
                // Writing Print/Export audit trail entry may need to access data by privilege
                // settings that we temporarily don't have during a trusted subsystem call.
                using (var scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    dataItem.AddAuditTrailEntry((reportMode == ReportMode.Print) ? ItemOperation.Printed : ItemOperation.Exported, entryDescription);
                    scope.Complete();
                }
            }
            finally
            {
                if (sequence != null)
                {
                    if (wasLocked)
                    {
                        // reset recursive lock
                        sequence.LockRecursive();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a sensible string that displays on the progress dialog.
        /// If injections are irregular and names must be enumerated, we only
        /// enumerate the first two to keep the string somewhat short.
        /// </summary>
        /// <param name="injCollection">The injection collection to create a string for.</param>
        /// <returns>Possibly enumerated injection string.</returns>
        protected static string CreateProgressDialogLabel(BatchReportInjectionCollection injCollection)
        {
            // A subset shows its first one or two injection names. An empty subset falls through
            // to the sequence or query name, and to an empty string if there is neither.
            if (injCollection.IsSubset)
            {
                if (injCollection.Count == 1)
                {
                    return injCollection[0].Name;
                }

                if (injCollection.Count > 1)
                {
                    return string.Format(Properties.Resources.ProgressLabelInjections, injCollection[0].Name, injCollection[1].Name);
                }
            }

            // Retrieve the sequence or injection query to get its name set (if we get here we already know we are not dealing with a subset).
            if (injCollection.Sequence != null)
            {
                return injCollection.Sequence.Name;
            }

            if (injCollection.InjectionQuery != null)
            {
                return injCollection.InjectionQuery.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the owned sequence from the injection collection if this sequence has changed externally.
        /// </summary>
        /// <param name="col">The injection collection.</param>
        /// <returns>Sequence that has changed externally.</returns>
        protected static ISequence GetSequenceChangedExternally(BatchReportInjectionCollection col)
        {
            // With a sequence set, only that sequence is checked. Otherwise the first externally
            // changed parent of any injection is returned, which is null if that parent is not a
            // sequence.
            if (col.Sequence != null)
            {
                if (Utilities.HasSequenceChangedExternally(col.Sequence))
                {
                    return col.Sequence;
                }
                else
                {
                    return null;
                }
            }

            foreach (var inj in col.AllInjections)
            {
                if (inj.Parent != null && inj.Parent.HasChangedExternally())
                {
                    return inj.Parent as ISequence;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks for the given privilege.
        /// </summary>
        /// <param name="reportDefinition">Report definition.</param>
        /// <param name="privilege">Privilege need to be checked.</param>
        protected static void CheckPrivilege(IReportDefinition reportDefinition, string privilege)
        {
            try
            {
                AccessCheck.CheckPrivilege(reportDefinition.DataItem, privilege);
            }
            catch (MissingPrivilegeException accessException)
            {
                throw new ReportDefinitionAccessDeniedException(accessException);
            }
        }

        /// <summary>
        /// Checks print/export unsaved data privilege for the specified data item.
        /// </summary>
        /// <param name="modifiedDataItem">Data item may be modified.</param>
        /// <param name="reportDefinition">Report definition.</param>
        protected static void CheckPrintExportUnsavedDataPrivilege(IDataItem modifiedDataItem, IDataItem reportDefinition)
        {
            try
            {
                AccessCheck.CheckPrivilege(reportDefinition, "PrintExportUnsavedData");
            }
            catch (MissingPrivilegeException accessException)
            {
                string errorMessage = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Properties.Resources.PrintExportUnsavedDataAccessDeniedMessage,
                    accessException.Message,
                    modifiedDataItem.Name,
                    modifiedDataItem.Extension);

                throw new ReportDefinitionAccessDeniedException(errorMessage, accessException);
            }
        }

        /// <summary>
        /// Checks the print export unsaved data privilege for the specified report definition.
        /// </summary>
        /// <param name="reportDefinition">The report definition.</param>
        /// <param name="injections">The injections.</param>
        protected static void CheckPrintExportUnsavedDataPrivilege(IReportDefinition reportDefinition, IEnumerable<IInjection> injections)
        {
            // The per-item check runs only when the privilege is missing. A modified template
            // alone then denies access. Otherwise every modified non-layout item in the sequences'
            // transactions denies it, and the first such item throws.
            if (!AccessCheck.HasPrivilege(reportDefinition.DataItem, "PrintExportUnsavedData"))
            {
                if (reportDefinition.IsModified)
                {
                    CheckPrintExportUnsavedDataPrivilege(reportDefinition.DataItem, reportDefinition.DataItem);
                }
                else
                {
                    var sequences = GetSequencesOfInjections(injections);
                    foreach (var seq in sequences)
                    {
                        var txContextSequence = DataTransactionContext.GetTxContext(seq);
                        if (txContextSequence != null)
                        {
                            foreach (var di in txContextSequence.AllModifiedDataItems)
                            {
                                if (!(di is IDataPresentationLayout))
                                {
                                    CheckPrintExportUnsavedDataPrivilege(di, reportDefinition.DataItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the sequences for the specified iinjections.
        /// </summary>
        /// <param name="injections">IInjections.</param>
        /// <returns>Sequences.</returns>
        private static IEnumerable<ISequence> GetSequencesOfInjections(IEnumerable<IInjection> injections)
        {
            IList<ISequence> sequences = new List<ISequence>();
            foreach (var injection in injections)
            {
                var seq = injection.Parent as ISequence;
                // Each sequence appears once in the result, in first-seen order, and injections
                // without a sequence parent are skipped.
                if (seq != null && !sequences.Contains(seq))
                {
                    sequences.Add(seq);
                }
            }

            return sequences;
        }

        private class HeaderFooterStorage
        {
            /// <summary>
            /// Gets or sets  the format to apply to the left header section
            /// </summary>
            public string LeftHeader { get; set; }

            /// <summary>
            /// Gets or sets the format to apply to the center header section
            /// </summary>
            public string CenterHeader { get; set; }

            /// <summary>
            /// Gets or sets  the format to apply to the right header section
            /// </summary>
            public string RightHeader { get; set; }

            /// <summary>
            /// Gets or sets  the format to apply to the left footer section
            /// </summary>
            public string LeftFooter { get; set; }

            /// <summary>
            /// Gets or sets  the format to apply to the center footer section
            /// </summary>
            public string CenterFooter { get; set; }

            /// <summary>
            /// Gets or sets  the format to apply to the right footer section
            /// </summary>
            public string RightFooter { get; set; }
        }

        /// <summary>
        /// The reporting modes.
        /// </summary>
        public enum ReportMode
        {
            /// <summary>
            /// Report is printed.
            /// </summary>
            Print = 0,

            /// <summary>
            /// Report is exported.
            /// </summary>
            Export = 1,
        }
    }
}
