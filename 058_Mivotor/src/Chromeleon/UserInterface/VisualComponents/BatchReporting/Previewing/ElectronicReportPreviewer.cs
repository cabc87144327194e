/*
 * Previews a report made of several injections, one page at a time. The report definition renders
 * one injection at a time into a shared workbook renderer, and its print engine gets a preview
 * printer and page settings before pages are counted. Initialize stores the definition and printer
 * choice and, when needed, walks every injection to record each sheet's page offset from the start
 * of the report and the report's total page count. GotoInjection renders the chosen injection and
 * returns to the sheet shown before, while page, sheet and injection navigation chain into one
 * another so the user can step across the whole report. A lazily built reversed index of the
 * offsets lets GotoPage turn a report-wide page number back into an injection, a sheet and a page.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
    using Mivotor.Common.Controls;
    using Mivotor.Common.LogicUtil.Commands;
    using System.Linq;
    using System.Globalization;
    using Mivotor.Common.Controls.SpreadsheetControl;
    using Properties;


    //-----------------------------------------------------------------------------

    public class ElectronicReportPreviewer : Previewer, IInjectionPrintPreviewer
    {

        //-----------------------------------------------------------------------------
        #region member variables
        // Members
        private readonly IUndoRedo m_UndoRedo;
        /// <summary>
        /// Supplies the sample list and current sample; injection switches and injection navigation
        /// commands go through it when it holds a sample list.
        /// </summary>
        private readonly DataPresentationContextHelper m_ContextHelper;
        /// <summary>
        /// Stays null until Initialize runs; most public members return early or report a disabled
        /// state while it is null.
        /// </summary>
        private IElectronicReportDefinition m_ElectronicReportDefinition;
        /// <summary>
        /// Set to -1 by Initialize, meaning no injection is shown until GotoInjection is called.
        /// </summary>
        private int m_CurrentRelativeInjectionId;
        /// <summary>
        /// Page count of the current sheet only, not of the whole report; set to 0 whenever
        /// rendering or page counting fails.
        /// </summary>
        private int m_PagesOfSheet;
        /// <summary>
        /// Holds the first rendering or page-count error; DrawCurrentPage shows it in place of a
        /// page until a later navigation clears it.
        /// </summary>
        private string m_ErrorMessageWhileRendering;
        /// <summary>
        /// When not empty, this name is assigned to the print engine after each render, before any
        /// printer settings are written.
        /// </summary>
        private string m_PreviewPrinterName;
        /// <summary>
        /// Explicit settings from the caller; when set they take precedence over the report
        /// definition's own printer settings, both when rendering and in the PrinterSettings
        /// property.
        /// </summary>
        private PrinterSettings m_PrinterSettings;
        // Temporary sheet and injection info to speed up the GotoPage(n) method.
        private IList<ReversedSheetInfoCollection> m_ReversedInjectionInfoCollection;
        #endregion member variables

        //-----------------------------------------------------------------------------
        #region events
        // Events
        public event EventHandler InjectionChanged;
        #endregion events

        //-----------------------------------------------------------------------------
        #region construction
        /// <summary>
        /// Construct new ElectronicReportPreviewer
        /// </summary>
        /// <param name="renderer">The <see cref="IWorkbook"/> which renders the injection report.</param>
        /// <param name="contextHelper">The current data presentation instance which contains the injection report.</param>
        /// <param name="undoRedo">The undo architecture to store undo commands of the report settings.</param>
        public ElectronicReportPreviewer(IWorkbook renderer, DataPresentationContextHelper contextHelper, IUndoRedo undoRedo)
            : base(renderer)
        {
            m_UndoRedo = undoRedo;
            m_ContextHelper = contextHelper;
        }
        #endregion construction

        //-----------------------------------------------------------------------------
        #region properties
        /// <summary>
        /// Gets the instance of <see cref="IUndoRedo" />.
        /// </summary>
        protected override IUndoRedo UndoRedo
        {
            get
            {
                return m_UndoRedo;
            }
        }

        /// <summary>
        /// Relative id of the injection last passed to GotoInjection, or -1 after Initialize.
        /// </summary>
        public int CurrentRelativeInjectionId
        {
            get
            {
                return m_CurrentRelativeInjectionId;
            }
        }

        /// <summary>
        /// Returns an empty string when the renderer has no sheets or no current sheet, so callers
        /// can compare names without null checks.
        /// </summary>
        public string CurrentSheetName
        {
            get
            {
                if (0 == Renderer.NumberOfSheets)
                {
                    return String.Empty;
                }
                else if (null == Renderer.CurrentSheet)
                {
                    return String.Empty;
                }
                else
                {
                    return Renderer.CurrentSheet.Name;
                }
            }
        }

        /// <summary>
        /// The definition passed to the last Initialize call, or null before any call.
        /// </summary>
        public IElectronicReportDefinition ElectronicReportDefinition
        {
            get
            {
                return m_ElectronicReportDefinition;
            }
        }

        /// <summary>
        /// Gets an enumerable object which contains one <see cref="ReversedSheetInfoCollection"/> 
        /// per <see cref="InjectionInfo"/> in reversed order. The sheet infos of each entry are
        /// reversed as well.
        /// 
        /// This section is optimized to speed up the <see cref="GotoPage"/> method.
        /// </summary>
        private IEnumerable<ReversedSheetInfoCollection> ReversedInjectionInfoCollection
        {
            get
            {
                // Built only on first use and dropped by Initialize, so it always matches the
                // offsets of the current definition.
                if (m_ReversedInjectionInfoCollection == null)
                {
                    m_ReversedInjectionInfoCollection = new List<ReversedSheetInfoCollection>();

                    // Injections without an injection report are left out, matching the loop in
                    // Initialize that gives page offsets only to injections that have a report.
                    foreach (InjectionInfo item in m_ElectronicReportDefinition.InjectionInfos.Reverse())
                    {
                        IElectronicInjectionReportDefinition injReport = m_ElectronicReportDefinition.GetInjectionReport(item.RelativeInjectionId);

                        if (injReport != null)
                        {
                            m_ReversedInjectionInfoCollection.Add(new ReversedSheetInfoCollection(injReport, injReport.SheetInfoCollection.Reverse()));
                        }
                    }
                }
                return m_ReversedInjectionInfoCollection;
            }
        }

        /// <summary>
        /// True only when a definition is loaded and it has an injection after the current one;
        /// with the current id at -1 the answer depends on how the definition handles that id.
        /// </summary>
        private bool HasNextInjection
        {
            get
            {
                if (m_ElectronicReportDefinition == null) 
                {
                    return false;
                }
                if (m_ElectronicReportDefinition.GetNextInjectionInfo(m_CurrentRelativeInjectionId) != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Mirror of HasNextInjection for the injection before the current one.
        /// </summary>
        private bool HasPreviousInjection
        {
            get
            {
                if (m_ElectronicReportDefinition == null)
                {
                    return false;
                }

                if (m_ElectronicReportDefinition.GetPreviousInjectionInfo(m_CurrentRelativeInjectionId) != null)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion properties

        //-----------------------------------------------------------------------------
        #region methods
        // Methods

        public void Initialize(IElectronicReportDefinition electronicReportDefinition)
        {
            // Uses the hard-coded PDF converter printer for previewing when it is installed;
            // otherwise passes a null name so the print engine keeps its own printer.
            string printerName = null;

            if (PrintEngineUtilities.IsPrinterInstalled("Chromeleon 7 PDF Converter"))
            {
                printerName = "Chromeleon 7 PDF Converter";
            }
            Initialize(electronicReportDefinition, printerName, null);
        }

        /// <summary>
        /// Previews on the named printer; the definition's own printer settings are still written
        /// when present.
        /// </summary>
        public void Initialize(IElectronicReportDefinition electronicReportDefinition, string printerName)
        {
            Initialize(electronicReportDefinition, printerName, null);
        }

        /// <summary>
        /// Previews with the given settings, which overwrite only the page settings of the print
        /// engine.
        /// </summary>
        public void Initialize(IElectronicReportDefinition electronicReportDefinition, PrinterSettings printerSettings)
        {
            Initialize(electronicReportDefinition, null, printerSettings);
        }

        /// <summary>
        /// Resets the preview to no current injection and, when HasToRecalculate asks for it,
        /// renders every injection to compute the page offsets used by GotoPage,
        /// GetCurrentPageOfElectronicReport and the header and footer page numbers.
        /// </summary>
        private void Initialize(IElectronicReportDefinition electronicReportDefinition, string printerName, PrinterSettings printerSettings)
        {
            m_ElectronicReportDefinition = electronicReportDefinition;
            m_CurrentRelativeInjectionId = -1;
            m_PreviewPrinterName = printerName;
            m_PrinterSettings = printerSettings;

            // Drops the cached reversed index so GotoPage rebuilds it from the offsets computed
            // below.
            m_ReversedInjectionInfoCollection = null;

            //------------
            if (HasToRecalculate(electronicReportDefinition, printerName, printerSettings))
            {
                // A report may contain more than one injection report, each injection report
                // may contain more than one sheet. Compute the page offset of every sheet
                // relative to the beginning of the whole report.

                int cleanRelativePageId = 0;

                // Example: injection A has sheets of 2 and 3 pages and injection B one sheet of 4
                // pages; the sheets get offsets 0, 2 and 5, and NumberOfPages becomes 9.
                foreach (InjectionInfo injInfoLoop in electronicReportDefinition.InjectionInfos)
                {
                    // Injections with no injection report add no pages and get no offsets.
                    IElectronicInjectionReportDefinition injReport = electronicReportDefinition.GetInjectionReport(injInfoLoop.RelativeInjectionId);
                    if (injReport == null)
                    {
                        continue;
                    }

                    try
                    {
                        // Each injection replaces the renderer's sheets, so offsets must be taken
                        // right after its own render and before the next one.
                        m_ElectronicReportDefinition.Render(Renderer, injReport.RelativeInjectionId);
                    }
                    catch (Exception ex)
                    {
                        // Leave the printer in a clean state if rendering fails.
                        m_ErrorMessageWhileRendering = ex.Message;
                        // The loop stops at the first failure, so NumberOfPages below counts only
                        // the injections rendered before it.
                        m_PagesOfSheet = 0;
                        break;  // break loop
                    }

                    // The printer name is set before the settings are written, so the page count
                    // below uses the same printer and paper as GotoInjection uses later.
                    if (!String.IsNullOrEmpty(m_PreviewPrinterName))
                    {
                        Renderer.PrintEngine.PrinterName = m_PreviewPrinterName;
                    }
                    if (m_PrinterSettings != null)
                    {
                        Renderer.PrintEngine.WritePrinterSettings(m_PrinterSettings, OverwritePageSettings.PageSettings);
                    }
                    else if (m_ElectronicReportDefinition.PrinterSettings != null)
                    {
                        // Initialize custom paper format : no need to set the paper source of the printer.
                        Renderer.PrintEngine.WritePrinterSettings(m_ElectronicReportDefinition.PrinterSettings, OverwritePageSettings.All);
                    }

                    // You need to compute the sheets for each InjectionInfo, because the printer could demand
                    // different paper formates or even printers (When preferred paper source support is enabled).

                    foreach (ISheet sheet in Renderer.Sheets)
                    {
                        // The print engine counts pages for the current sheet, so each sheet must
                        // be made current before it is counted.
                        Renderer.CurrentSheetIndex = sheet.SheetIndex;
                        Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.SheetInfo sheetInfo = injReport.GetSheetInfo(sheet.Name);
                        // The offset is the number of report pages before this sheet, so the
                        // sheet's first page is report page offset + 1.
                        sheetInfo.PageOffset = cleanRelativePageId;
                        
                        try
                        {
                            // A sheet whose count throws keeps its offset but adds nothing, so the
                            // next sheet gets the same offset.
                            cleanRelativePageId += Renderer.PrintEngine.ComputeNumberOfPagesToPrint();
                        }
                        catch
                        {
                            // Sheets whose pages cannot be computed add no pages.
                        }
                    }
                    // Leaves the renderer on its first sheet after counting, when it has any
                    // sheets.
                    if (Renderer.NumberOfSheets > 0)
                    {
                        Renderer.CurrentSheetIndex = 0;
                    }
                }
                // Total used as the page count when header and footer page numbers are rewritten
                // in UpdatePageNumbers.
                m_ElectronicReportDefinition.NumberOfPages = cleanRelativePageId;
            }
        }
        /// <summary>
        /// Returns whether the page offsets of this report definition have to be recalculated.
        /// If it's a V6 report, there are side effects which need to be reapplied periodcally.
        /// </summary>
        /// <param name="eReportDefinition"></param>
        /// <returns></returns>
        private bool HasToRecalculate(IElectronicReportDefinition eReportDefinition, string printerName, PrinterSettings printerSettings)
        {
            // Returns false only when a definition is present, no explicit settings were given,
            // the report is not flagged IsCM6Report, the definition's printer (if it has settings)
            // equals printerName, and printerName is the PDF converter name. Example: the
            // parameterless-printer overload with the converter installed and no definition
            // settings skips recalculation, so offsets and NumberOfPages stay as they were.
            if (eReportDefinition == null)
            {
                return false;
            }
            if (printerSettings != null)
            {
                return true;
            }
            if (eReportDefinition.IsCM6Report)
            {
                return true;
            }
            if ((eReportDefinition.PrinterSettings != null) && (eReportDefinition.PrinterSettings.PrinterName != printerName))
            {
                return true;
            }
            if (printerName != "Chromeleon 7 PDF Converter")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Generates all Pages for given Injection and set the injection as current state.
        /// </summary>
        /// <param name="relativeInjectionId">The relative id of the injection for the report.</param>
        public void GotoInjection(int relativeInjectionId)
        {
            // Without a definition nothing is rendered and no events are raised.
            if (m_ElectronicReportDefinition == null)
            {
                return;
            }

            // Stored before rendering so navigation, drawing and status queries refer to this
            // injection even when rendering fails below.
            m_CurrentRelativeInjectionId = relativeInjectionId;
            bool renderStatus = false;

            // Save the sheet name before any switch occurs
            String sheetName = CurrentSheetName;
            // Clearing the old error first lets DrawCurrentPage draw again unless this call
            // records a new one.
            m_ErrorMessageWhileRendering = null;
            // Exit if injection is not part of report
            if (m_ElectronicReportDefinition.GetInjectionInfo(m_CurrentRelativeInjectionId) == null)
            {
                // renderStatus stays false, so the preview falls back to page 0 below and
                // DrawCurrentPage shows the not-found message.
                m_PagesOfSheet = 0;
            }
            else
            {
                try
                {   // Render pages of injection
                    // A false result skips the printer setup and page counting, leaving the page
                    // count from before; the fallback below then moves to page 0.
                    renderStatus = m_ElectronicReportDefinition.Render(Renderer, relativeInjectionId);
                    if (renderStatus)
                    {
                        if (!String.IsNullOrEmpty(m_PreviewPrinterName))
                        {
                            Renderer.PrintEngine.PrinterName = m_PreviewPrinterName;
                        }

                        // Same order of printer setup as in Initialize, so page counts match the
                        // offsets computed there.
                        if (m_PrinterSettings != null)
                        {
                            Renderer.PrintEngine.WritePrinterSettings(m_PrinterSettings, OverwritePageSettings.PageSettings);
                        }
                        else if (m_ElectronicReportDefinition.PrinterSettings != null)
                        {
                            // Initialize custom paper format : no need to set the paper source of the printer.
                            Renderer.PrintEngine.WritePrinterSettings(m_ElectronicReportDefinition.PrinterSettings, OverwritePageSettings.All);
                        }

                        // Uses the offsets and total from Initialize, so header and footer page
                        // numbers count across the whole report, not only this injection.
                        if (m_ElectronicReportDefinition.RequireHeaderPageInterpretation)
                        {
                            // Recalculate page numbers in headers and footers.
                            UpdatePageNumbers(relativeInjectionId);
                        }

                        // get number of pages the current sheet
                        try
                        {
                            // Counts only the current sheet; the sheet chosen by SelectSheet below
                            // recounts for its own sheet.
                            m_PagesOfSheet = Renderer.PrintEngine.ComputeNumberOfPagesToPrint();
                        }
                        catch (Exception)
                        {
                            // The sheet name was saved before rendering, so the message names the
                            // sheet the user was looking at.
                            m_ErrorMessageWhileRendering = String.Format(Resources.ElectronicReport_NoPagesForSheet, sheetName);
                            renderStatus = false;
                            m_PagesOfSheet = 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_ErrorMessageWhileRendering = ex.Message;
                    renderStatus = false;
                    m_PagesOfSheet = 0;
                }
            }

            // Raised before the sheet is selected, so listeners see the newly rendered sheets
            // first.
            NotifyStatusChanged("PrintPreviewerInitialized");

            if (renderStatus)
            {   // Switch back to interesting sheet or to first sheet.
                // Keeps the user on a sheet of the same name in the new injection, or moves to the
                // first sheet when it has none.
                SelectSheet(sheetName);
            }
            else
            {   // Goto first page of the first sheet(no effect for rendering failed on first sheet).
                GotoPageOfCurrentSheet(0);
            }

            // Raised on every call, including when the injection is not part of the report or
            // rendering failed.
            if (InjectionChanged != null)
            {
                InjectionChanged(this, new EventArgs());
            }
            NotifyCurrentPageChanged();
        }

        /// <summary>
        /// Goto the named sheet, assuming that it is present in current sheet
        /// If not present nothing happens
        /// </summary>
        /// <param name="name">sheet name</param>
        protected override void GotoSheet(string name)
        {
            // The error is cleared even when no sheet has this name, and then nothing else
            // changes.
            m_ErrorMessageWhileRendering = null;
            foreach (ISheet sheet in Renderer.Sheets)
            {
                if (sheet.Name == name)
                {
                    // Making the sheet current is what makes the page count below refer to it.
                    Renderer.CurrentSheetIndex = sheet.SheetIndex;
                    
                    try
                    {
                        m_PagesOfSheet = Renderer.PrintEngine.ComputeNumberOfPagesToPrint();
                        // Pages start at 1; 0 is used only when the sheet has no countable pages.
                        CurrentPageOfSheet = 1;
                    }
                    catch (Exception)
                    {
                        m_ErrorMessageWhileRendering = String.Format(Resources.ElectronicReport_NoPagesForSheet, name);
                        m_PagesOfSheet = 0;
                        CurrentPageOfSheet = 0;
                    }
                    NotifyStatusChanged("SheetChanged");
                    NotifyCurrentPageChanged();
                    break;
                }
            }
        }

        public override bool GotoNextPage()
        {
            // A sheet with no pages, for example after a failed render, blocks moving forward from
            // here.
            if (PagesOfSheet <= 0)
            {
                return false;
            }

            if (CurrentPageOfSheet < PagesOfSheet)
            {
                // More pages of this sheet available
                return base.GotoNextPage();
            }
            // At the last page of a sheet the base previewer moves on to the next sheet of the
            // same injection.
            if ((CurrentPageOfSheet == PagesOfSheet) && HasNextSheet)
            {
                // Next sheet available
                return base.GotoNextPage();
            }
            // Past the last sheet the preview moves on to the first sheet of the next injection
            // that has one.
            if (HasNextInjection)
            {
                // Next injection available
                bool result = GotoNextInjection();
                // The result still reflects only whether a next injection existed, not whether the
                // first sheet could be shown.
                if (0 < Renderer.NumberOfSheets)
                {
                    GotoSheet(Renderer.GetSheet(0).Name);
                }
                return result;
            }

            return false;
        }


        public override bool GotoPreviousPage()
        {
            if (PagesOfSheet <= 0)
            {
                return false;
            }

            // The bounds check keeps a page number above PagesOfSheet, left from an earlier sheet,
            // from going to the base step inside the sheet.
            if ((CurrentPageOfSheet > 1) && (CurrentPageOfSheet <= PagesOfSheet))
            {
                // Previous pages of this sheet available
                return base.GotoPreviousPage();
            }
            // At page 1 the base previewer moves back to the previous sheet of the same injection.
            if ((CurrentPageOfSheet >= 1) && HasPreviousSheet)
            {
                // Previous sheet available
                return base.GotoPreviousPage();
            }
            // Before the first sheet the preview goes to the last page of the last sheet of the
            // previous injection, so stepping back mirrors stepping forward.
            if (HasPreviousInjection)
            {
                // Previous injection available
                GotoPreviousInjection();
                // Goto last sheet
                if (0 < Renderer.NumberOfSheets)
                {
                    // Sheet index is 0-based, so NumberOfSheets - 1 is the last sheet.
                    Renderer.CurrentSheetIndex = (Renderer.NumberOfSheets - 1);
                    m_PagesOfSheet = Renderer.PrintEngine.ComputeNumberOfPagesToPrint();
                    // Example: a last sheet of 4 pages leaves the preview on its page 4.
                    CurrentPageOfSheet = m_PagesOfSheet;
                    NotifyStatusChanged("SheetChanged");
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rewrites the page-number fields in the headers and footers of every sheet of the
        /// rendered injection, using each sheet's report-wide offset and the report's total page
        /// count.
        /// </summary>
        private void UpdatePageNumbers(int relativeInjectionId)
        {
            // Exit if injection is not part of report
            IElectronicInjectionReportDefinition injReport = m_ElectronicReportDefinition.GetInjectionReport(relativeInjectionId);
            // An injection without an injection report keeps its headers and footers as rendered.
            if (injReport != null)
            {
                ISheet saveSheet = Renderer.CurrentSheet;

                // Loop over all sheets
                foreach (ISheet sheet in Renderer.Sheets)
                {
                    // Each sheet is made current while its headers and footers are rewritten.
                    Renderer.CurrentSheetIndex = sheet.SheetIndex;

                    var sheetInfo = injReport.GetSheetInfo(sheet.Name);
                    // Sheets without a sheet info are skipped, so their page numbers stay as
                    // rendered.
                    if (sheetInfo != null)
                    {
                        BatchReporting.Utilities.InterpretPagesOfHeaderFooter(sheet, sheetInfo.PageOffset, m_ElectronicReportDefinition.NumberOfPages);
                    }

                }
                // Returns to the sheet that was current before the loop, so the caller's page
                // count refers to the same sheet.
                Renderer.CurrentSheetIndex = saveSheet.SheetIndex;
            }
        }


        /// <summary>
        /// Loads data for new injection. Beware: contextHelper always selects the largest subsample data item available.
        /// </summary>
        /// <param name="relativeInjectionId"></param>
        private void ChangeInjection(int relativeInjectionId)
        {
            // When the injection is in the context's sample list, the switch goes through the
            // context helper's CurrentSample; only otherwise is the injection rendered here
            // directly.
            IInjection injection = GetInjectionFromEnvironment(relativeInjectionId);

            if (injection != null)
            {
                m_ContextHelper.CurrentSample = injection;
            }
            else
            {
                GotoInjection(relativeInjectionId);
            }
        }

        /// <summary>
        /// Linear search of the context's sample list by relative id; returns null when there is no
        /// list or no match.
        /// </summary>
        private IInjection GetInjectionFromEnvironment(int relInjectionId)
        {
            if (m_ContextHelper.CurrentSampleList == null)
            {
                return null;
            }

            foreach (IInjection injection in m_ContextHelper.CurrentSampleList)
            {
                if (injection.RelativeId == relInjectionId)
                {
                    return injection;
                }
            }
            return null;
        }

        /// <summary>
        /// An empty name or an exact match picks that sheet; a name that no sheet has falls back to
        /// sheet 0.
        /// </summary>
        private void SelectSheet(string sheetName)
        {
            bool newSheet = true;

            foreach (ISheet sheet in Renderer.Sheets)
            {
                // With an empty name the first sheet in enumeration order matches at once.
                if (String.IsNullOrEmpty(sheetName) || sheet.Name == sheetName)
                {
                    GotoSheet(sheet.Name);
                    newSheet = false;
                    break;
                }
            }
            // sheetName is not present, go to the first sheet
            if (newSheet && 0 < Renderer.NumberOfSheets)
            {
                GotoSheet(Renderer.GetSheet(0).Name);
            }
        }

        #endregion methods

        //-----------------------------------------------------------------------------
        #region IPrintPreviewer Members

        public void GotoInjection(IInjection injection)
        {
            // A null injection is ignored, as is any call before Initialize.
            if (m_ElectronicReportDefinition == null)
            {
                return;
            }

            if (injection != null)
            {
                GotoInjection(injection.RelativeId);
            }
        }

        public bool GotoPreviousInjection()
        {
            // Returns true once a previous injection exists, whatever the outcome of rendering it.
            InjectionInfo injInfo = m_ElectronicReportDefinition.GetPreviousInjectionInfo(m_CurrentRelativeInjectionId);
            if (injInfo == null)
            {
                return false;
            }
            ChangeInjection(injInfo.RelativeInjectionId);
            return true;
        }

        public bool GotoNextInjection()
        {
            // Returns true once a next injection exists, whatever the outcome of rendering it.
            InjectionInfo injInfo = m_ElectronicReportDefinition.GetNextInjectionInfo(m_CurrentRelativeInjectionId);
            if (injInfo == null)
            {
                return false;
            }
            ChangeInjection(injInfo.RelativeInjectionId);
            return true;
        }

        /// <summary>
        /// Takes a 1-based page of the whole report and searches the reversed offsets for the last
        /// sheet starting at or before it. Example: offsets 0, 2 and 5 with page 5 gives 5 - 1 = 4;
        /// offset 5 is skipped, offset 2 matches, so that sheet is shown at page 5 - 2 = 3. Returns
        /// false when no sheet has an offset, for example before offsets were computed.
        /// </summary>
        public bool GotoPage(int pageNumber)
        {
            foreach (ReversedSheetInfoCollection set in ReversedInjectionInfoCollection)
            {
                foreach (Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.SheetInfo sheetInfo in set.SheetInfos)
                {
                    if (sheetInfo.PageOffset <= pageNumber - 1)
                    {
                        // Renders the matching injection before choosing its sheet, since sheets
                        // exist only for the rendered injection.
                        GotoInjection(set.InjectionReport.RelativeInjectionId);
                        GotoSheet(sheetInfo.SheetName);
                        return GotoPageOfCurrentSheet(pageNumber - sheetInfo.PageOffset);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the current page of the Electronic report (relative to the beginning of the report)
        /// </summary>
        /// <returns></returns>
        public int GetCurrentPageOfElectronicReport()
        {
            // Without a definition there are no offsets, so the page within the sheet is returned.
            if (m_ElectronicReportDefinition == null)
            {
                return CurrentPageOfSheet;
            }

            foreach (IElectronicInjectionReportDefinition injectionReport in m_ElectronicReportDefinition.InjectionReports)
            {
                foreach (Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.SheetInfo sheetInfo in injectionReport.SheetInfoCollection)
                {
                    // Matches by current injection and sheet name; example: offset 5 and page 2 of
                    // the sheet give report page 7.
                    if ((CurrentRelativeInjectionId == injectionReport.RelativeInjectionId) &&
                        (sheetInfo.SheetName == CurrentSheetName))
                    {
                        return sheetInfo.PageOffset + CurrentPageOfSheet;
                    }
                }
            }
            // Falls back to the page within the sheet when no sheet info matches.
            return CurrentPageOfSheet;
        }

        /// <summary>
        /// Prints the whole report definition with a new batch print engine instead of the preview
        /// renderer, so navigation state does not affect the printout.
        /// </summary>
        public virtual void Print(PrinterSettings printerSettings)
        {
            BatchPrintEngine printEngine = new BatchPrintEngine();
            printEngine.Print(ElectronicReportDefinition, printerSettings);
        }

        public PrinterSettings PrinterSettings
        {
            get
            {
                // Falls back to the report definition's own settings when none were given
                // explicitly.
                if (m_PrinterSettings == null)
                {
                    return m_ElectronicReportDefinition.PrinterSettings;
                }
                else
                {
                    return m_PrinterSettings;
                }
            }
            set
            {
                // The comparison is by reference, so assigning the same settings object again does
                // nothing.
                if (m_PrinterSettings != value)
                {
                    // Initialialize and go to last position
                    int saveCurRelativeInjectionId = m_CurrentRelativeInjectionId;
                    // Initializing resets the current injection to -1, so the saved id is used to
                    // render the same injection again with the new settings.
                    Initialize(m_ElectronicReportDefinition, value);
                    GotoInjection(saveCurRelativeInjectionId);
                }
            }
        }

        #endregion

        //-----------------------------------------------------------------------------
        #region IPreviewer Members

        public override int PagesOfSheet
        {
            get 
            { 
                return m_PagesOfSheet; 
            }
        }

        /// <summary>
        /// Returns false with a message instead of drawing when a render error is stored, when no
        /// definition is loaded, or when the current injection has nothing to show.
        /// </summary>
        public override bool DrawCurrentPage(Control control, out string errorMessage)
        {
            // Look for an error while computing the injection report
            if (!String.IsNullOrEmpty(m_ErrorMessageWhileRendering))
            {
                errorMessage = m_ErrorMessageWhileRendering;
                return false;
            }

            if (m_ElectronicReportDefinition == null)
            {
                errorMessage = String.Empty;
                return false;
            }

            // Draw
            if ((m_ElectronicReportDefinition.GetInjectionInfo(m_CurrentRelativeInjectionId) != null) &&
                (CurrentPageOfSheet > 0))
            {
                return base.DrawCurrentPage(control, out errorMessage);
            }

            // Get the current loaded injection without loading any injection
            IInjection injection = null;
            if (m_ContextHelper.CurrentSampleList != null)
            {
                // Looks up the injection only to name it in the message; nothing is loaded or
                // rendered here.
                injection = m_ContextHelper.CurrentSampleList.FirstOrDefault(i => i.RelativeId == m_CurrentRelativeInjectionId);
            }
            if (injection != null)
            {
                errorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ElectronicReport_NotFoundForInjection, injection.Name);
            }
            else
            {
                errorMessage = string.Empty;
            }
            // Resetting the page count stops GotoNextPage and GotoPreviousPage from moving within
            // a sheet that was not drawn.
            m_PagesOfSheet = 0;
            return false;
        }

        /// <summary>
        /// Helper method for querying viewer status of DataPresentation frame.
        /// </summary>
        /// <param name="commandStatusQueryId"></param>
        private void QueryAndExecuteCommand(string commandStatusQueryId)
        {
            // Ask DataPresentation frame for correct MayExecute status of commands
            IChangeCommand command = m_ContextHelper.QueryStatus(commandStatusQueryId, null) as IChangeCommand;

            // Exit if query for command status is not possible.
            if (command == null)
            {
                return;
            }

            // act on status
            if (MayExecuteResult.OK == m_ContextHelper.MayExecute(command))
            {
                m_ContextHelper.Execute(command);
            }
        }

        /// <summary>
        /// Injection navigation goes through the data presentation when it owns a sample list, so
        /// the shown sample and the preview change together.
        /// </summary>
        public override void Execute(IChangeCommand command)
        {
            if (m_ElectronicReportDefinition == null)
            {
                return;
            }

            if (command.CommandId.Equals("GotoNextInjection"))
            {
                // If preview has its own sample list, commands are handled through the data presentation
                if (m_ContextHelper.CurrentSampleList != null)
                {
                    QueryAndExecuteCommand("NextSampleCommand");
                }
                else
                {
                    GotoNextInjection();
                }
            }
            else if (command.CommandId.Equals("GotoPreviousInjection"))
            {
                if (m_ContextHelper.CurrentSampleList != null)
                {
                    QueryAndExecuteCommand("PreviousSampleCommand");
                }
                else
                {
                    GotoPreviousInjection();
                }
            }
            else if (command.CommandId.Equals("GotoSheet"))
            {
                // Check the sheet name with the current InjectionInfoLoop
                ChangeCommand<string> sheetCommand = command as ChangeCommand<string>;
                // Example: a sheet that only another injection contains makes the preview switch
                // to the first such injection before the sheet is chosen.
                InjectionInfo injInfo = m_ElectronicReportDefinition.GetInjectionInfo(m_CurrentRelativeInjectionId);

                if ((injInfo != null) && injInfo.ContainsSheet(sheetCommand.Value))
                {
                    // Still exists the sheet in the current Report
                    base.Execute(command);
                }
                else
                {   // Sheet not found. Go through all other reports
                    foreach (InjectionInfo injInfoLoop in m_ElectronicReportDefinition.InjectionInfos)
                    {
                        if (injInfoLoop.ContainsSheet(sheetCommand.Value))
                        {
                            ChangeInjection(injInfoLoop.RelativeInjectionId);
                            base.Execute(command);
                            break;
                        }
                    }
                }
            }
            // The command is also passed on to the base previewer after the injection handling
            // above.
            base.Execute(command);
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            // All commands disabled if preview electronic report is not available
            if (m_ElectronicReportDefinition == null)
            {
                // Every command is shown disabled until Initialize has provided a definition.
                return MayExecuteResult.ShowDisabled;
            }

            if (command.CommandId.Equals("GotoNextPage"))
            {
                // Next page is enabled at the end of the last sheet when a further injection
                // exists, matching GotoNextPage.
                if (HasNextPage || HasNextInjection)
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.ShowDisabled;
                }
            }
            else if (command.CommandId.Equals("GotoPreviousPage"))
            {
                // Previous page is enabled at the first page when an earlier injection exists,
                // matching GotoPreviousPage.
                if (HasPreviousPage || HasPreviousInjection)
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.ShowDisabled;
                }
            }
            else if (command.CommandId.Equals("Print"))
            {
                if (m_ElectronicReportDefinition != null)
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.ShowDisabled;
                }
            }
            else if (command.CommandId.Equals("GotoNextInjection"))
            {
                // If preview has its own sample list, commands are handled through the data presentation
                if (m_ContextHelper.CurrentSampleList != null)
                {
                    if (m_ContextHelper.QueryStatusBoolean("HasNextSample"))
                    {
                        return MayExecuteResult.OK;
                    }
                    else
                    {
                        return MayExecuteResult.ShowDisabled;
                    }
                }
                else if (HasNextInjection)
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.ShowDisabled;
                }
            }
            else if (command.CommandId.Equals("GotoPreviousInjection"))
            {
                // Same rule as for the next injection, using the previous-sample status.
                if (m_ContextHelper.CurrentSampleList != null)
                {
                    if (m_ContextHelper.QueryStatusBoolean("HasPreviousSample"))
                    {
                        return MayExecuteResult.OK;
                    }
                    else
                    {
                        return MayExecuteResult.ShowDisabled;
                    }
                }
                else if (HasPreviousInjection)
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.ShowDisabled;
                }
            }
            else if (command.CommandId.Equals("GotoSheet"))
            {
                // Sheet switching is always allowed; Execute finds the injection holding the
                // sheet.
                return MayExecuteResult.OK;
            }
            return base.MayExecute(command);
        }

        public override object QueryStatus(string statusId, object parameter)
        {
            // Always null if preview electronic report is not available
            if (m_ElectronicReportDefinition == null)
            {
                return null;
            }

            // The sheet list is offered only when the current injection is part of the report,
            // since only then does the renderer hold its sheets.
            if (statusId == "SheetListAvailable")
            {
                if (m_ElectronicReportDefinition.GetInjectionInfo(m_CurrentRelativeInjectionId) != null)
                {
                    return true;
                }
                return false;
            }
            return base.QueryStatus(statusId, parameter);
        }
        #endregion IPreviewer Members

        //-----------------------------------------------------------------------------
        #region helper classes
        /// <summary>
        /// A class contains an <see cref="IElectronicInjectionReportDefinition"/> and an
        /// enumeration of its <see cref="SheetInfo"/> objects.
        /// </summary>
        private class ReversedSheetInfoCollection
        {
            public IElectronicInjectionReportDefinition InjectionReport { get; private set; }
            public IEnumerable<Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.SheetInfo> SheetInfos { get; private set; }

            public ReversedSheetInfoCollection(IElectronicInjectionReportDefinition injReport, 
                IEnumerable<Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.SheetInfo> reversedSheetInfos)
            {
                InjectionReport = injReport;
                SheetInfos = reversedSheetInfos;
            }
        }
        #endregion helper classes
    }
}
