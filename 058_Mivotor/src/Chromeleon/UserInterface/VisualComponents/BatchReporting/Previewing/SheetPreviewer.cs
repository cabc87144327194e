/*
 * Previews one sheet of a report definition page by page. Initialize wraps the given definition in
 * a SheetReporter, cloned by default. It subscribes to sample, channel and peak changes of the
 * reporter's context and to the definition's status events, so that any of these re-renders the
 * preview. A render asks the reporter for the page count and stores any error, which
 * DrawCurrentPage then returns instead of drawing. Page-layout, autorepeat-area, print-settings
 * and sheet-change commands run on both the reporter's definition and the source definition inside
 * one undo scope, with status handling switched off. CleanUp detaches the handlers and disposes
 * the reporter; it runs on re-initialization, on Dispose and from the finalizer.
 */
using System;
using System.Windows.Forms;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;

using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    public sealed class SheetPreviewer : Previewer, IDisposable
    {
        /// <summary>
        /// Page count from the last render. It is 0 after CleanUp or a failed render, which makes
        /// GotoPageOfCurrentSheet and HasPreviousPage refuse navigation.
        /// </summary>
        private int m_PagesOfSheet = 0;
        /// <summary>
        /// Set while ComputeNumberOfPagesToPrint runs, so a context-change handler that fires
        /// during a render does not start a second, re-entrant render.
        /// </summary>
        private bool m_IsRendering;
        /// <summary>
        /// The definition passed to Initialize. Rendering uses the reporter's own, possibly cloned,
        /// definition, but commands are also executed on this one and several statuses are read
        /// from it.
        /// </summary>
        private IReportDefinition m_ReportDefinitionSource;
        private SheetReporter m_SheetReporter;
        private bool m_Disposed = false;
        /// <summary>
        /// Cleared while Execute applies a command, so the status events raised by that command do
        /// not trigger a second render and a second round of notifications.
        /// </summary>
        private bool m_HandleReportDefinitionStatusChangedEvent = true;
        /// <summary>
        /// -1 means the last page is not yet known, and HasNextPage then assumes more pages may
        /// follow. It is set to m_PagesOfSheet once a render reports the last page.
        /// </summary>
        private int m_LastPage = -1;
        /// <summary>
        /// Error text from the last failed render. While non-empty, DrawCurrentPage fails with it
        /// instead of drawing.
        /// </summary>
        private string m_ErrorMessageWhileRendering = null;

        //---------------------------------------------------------------------------------------------------- Constructor

        public SheetPreviewer(IWorkbook renderer)
            : base(renderer)
        {
        }

        /// <summary>
        /// Runs CleanUp when Dispose was never called; Dispose suppresses this finalizer after
        /// cleaning up.
        /// </summary>
        ~SheetPreviewer()
        {
            CleanUp();
        }

        //-------------------------------------------------------------------------------- Initialization routines

        internal void Initialize(IReportDefinition reportDefinition, bool cloneReportDefinition)
        {
            // Re-initializing first detaches the handlers from the previous reporter and disposes
            // it, so the old context no longer triggers renders.
            if (m_SheetReporter != null)
            {
                CleanUp();
            }

            // With a null definition no reporter is created. ReportDefinition is then null, so
            // Execute ignores commands and MayExecute allows them.
            if (reportDefinition != null)
            {
                m_SheetReporter = new SheetReporter(reportDefinition, Renderer, cloneReportDefinition);
                // A change of sample, channel or peak in this context re-renders from page 1,
                // because the page count can change.
                m_SheetReporter.ReportDefinition.Environment.Context.OnSampleChanged += OnSampleChanged;
                m_SheetReporter.ReportDefinition.Environment.Context.OnChannelChanged += OnChannelChanged;
                m_SheetReporter.ReportDefinition.Environment.Context.OnPeakChanged += OnPeakChanged;
                ((IChangeCommandTarget)m_SheetReporter.ReportDefinition).StatusChanged += OnReportDefinitionStatusChanged;
            }

            // Stored whether or not the reporter cloned it, so commands and status queries can
            // reach the caller's own definition.
            m_ReportDefinitionSource = reportDefinition;

            Utilities.SetWatermarkForPrinting(this.Renderer);

            NotifyStatusChanged("PrintPreviewerInitialized");

            GotoPageOfCurrentSheet(1);
        }


        /// <summary>
        /// Builds a change-sheet command carrying the current and the requested sheet name. It is
        /// then passed through MayExecute and Execute, so the sheet switch runs inside Execute's
        /// undo scope.
        /// </summary>
        protected override void GotoSheet(string name)
        {
            IChangeCommand changeCommand = CreateChangeSheetCommand(m_SheetReporter.ReportDefinition.CurrentSheet.Name, name);
            if (this.MayExecute(changeCommand) == MayExecuteResult.OK)
            {
                this.Execute(changeCommand);
            }
        }

        //----------------------------------------------------------------------------- Printing and Print Preview

        private void RenderSheet(bool resetAutorepeatArea)
        {
            // A reset forces page 1 before the current page is read below.
            if (resetAutorepeatArea)
            {
                CurrentPageOfSheet = 1;
            }

            int pageToRender = this.CurrentPageOfSheet;

            // Page 0 marks "no page", as left by CleanUp, so a render always asks for at least
            // page 1. Example: after CleanUp, CurrentPageOfSheet is 0 and page 1 is rendered.
            if (pageToRender == 0)
            {
                pageToRender = 1;
            }

            RenderSheet(resetAutorepeatArea, pageToRender);
        }

        /// <summary>
        /// The requested page number is passed on to ComputeNumberOfPagesToPrint and afterwards
        /// becomes CurrentPageOfSheet.
        /// </summary>
        private void RenderSheet(bool resetAutorepeatArea, int renderNumberOfPages)
        {
            // A re-entrant call returns without changing any state, including the stored error.
            if (m_IsRendering)
            {
                return;
            }

            // Cleared before each attempt so an earlier error does not block drawing after a
            // successful render.
            m_ErrorMessageWhileRendering = null;
            if (resetAutorepeatArea)
            {
                // A reset returns to page 1 and marks the last page as unknown again.
                this.CurrentPageOfSheet = 1;
                this.m_LastPage = -1;
            }

            try
            {
                string message;
                // With no printer installed, the check's message is thrown and then recorded by
                // the catch below like any other rendering error.
                if (!Mivotor.Common.Controls.SpreadsheetControl.PrintEngineUtilities.IsAnyPrinterInstalled(out message))
                {
                    throw new Exception(message);
                }
                // Set only after the printer check; the finally block clears it on every path.
                m_IsRendering = true;
                bool isLastPage;
                this.m_PagesOfSheet = this.m_SheetReporter.ComputeNumberOfPagesToPrint(resetAutorepeatArea, renderNumberOfPages, out isLastPage);
                // Example: if the reporter returns 4 with isLastPage true, m_LastPage becomes 4
                // and IsRenderingCompleted turns true.
                if (isLastPage)
                {
                    m_LastPage = this.m_PagesOfSheet;
                }
                this.CurrentPageOfSheet = renderNumberOfPages;
            }
            catch (Exception ex)
            {
                // Failures are recorded rather than propagated, and the page count drops to 0.
                m_ErrorMessageWhileRendering = ex.Message;
                this.m_PagesOfSheet = 0;
            }
            finally
            {
                this.m_IsRendering = false;

            }
        }

        /// <summary>
        /// A stored render error is handed back without drawing anything; otherwise the base class
        /// draws the page.
        /// </summary>
        public override bool DrawCurrentPage(Control control, out string errorMessage)
        {
            if (!String.IsNullOrEmpty(m_ErrorMessageWhileRendering))
            {
                errorMessage = m_ErrorMessageWhileRendering;
                return false;
            }

            return base.DrawCurrentPage(control, out errorMessage);
        }

        /// <summary>
        /// Null when there is no reporter, that is before an Initialize with a definition or after
        /// CleanUp.
        /// </summary>
        private IReportDefinition ReportDefinition
        {
            get
            {
                if (m_SheetReporter != null)
                {
                    return m_SheetReporter.ReportDefinition;
                }

                return null;
            }
        }

        /// <summary>
        /// True once the last known page equals the page count. Example: 4 pages with last page 4
        /// gives true; last page still -1 gives false.
        /// </summary>
        public bool IsRenderingCompleted
        {
            get 
            {
                if (m_LastPage == m_PagesOfSheet)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Previews a clone of the definition by default.
        /// </summary>
        public void Preview(IReportDefinition reportDefinition)
        {
            Initialize(reportDefinition, true);
        }

        public void Preview(IReportDefinition reportDefinition, bool cloneReportDefinition)
        {
            Initialize(reportDefinition, cloneReportDefinition);
        }

        /// <summary>
        /// Can be called more than once: a second call finds no reporter and only resets the page
        /// counters and the zoom. The handlers are removed from the same context objects they were
        /// added to before the reporter is disposed.
        /// </summary>
        public void CleanUp()
        {
            if (m_SheetReporter != null)
            {
                m_SheetReporter.ReportDefinition.Environment.Context.OnSampleChanged -= OnSampleChanged;
                m_SheetReporter.ReportDefinition.Environment.Context.OnChannelChanged -= OnChannelChanged;
                m_SheetReporter.ReportDefinition.Environment.Context.OnPeakChanged -= OnPeakChanged;
                ((IChangeCommandTarget)m_SheetReporter.ReportDefinition).StatusChanged -= OnReportDefinitionStatusChanged;
                m_SheetReporter.Dispose();
                m_SheetReporter = null;
            }

            this.m_PagesOfSheet = 0;
            // Page 0 means "no page"; RenderSheet turns it back into 1.
            this.CurrentPageOfSheet = 0;
            this.ZoomFactor = 1.0;
        }

        /// <summary>
        /// Full re-render from page 1 with the last page marked unknown.
        /// </summary>
        public void RenderCurrentSheet()
        {
            this.RenderSheet(true);
        }

        /// <summary>
        /// Taken from the reporter's definition, while Execute opens its undo scope on the source
        /// definition's undo stack.
        /// </summary>
        protected override IUndoRedo UndoRedo
        {
            get
            {
                return this.ReportDefinition.Environment.UndoRedo;
            }
        }

        protected override bool HasNextSheet
        {
            get 
            {
                // can only preview on current sheet
                return false;
            }
        }

        protected override bool HasPreviousSheet
        {
            get 
            {
                // can only preview on current sheet
                return false;
            }
        }


        /// <summary>
        /// Delegates to GotoPageOfCurrentSheet, which rejects the move while there are no pages.
        /// </summary>
        public override bool GotoNextPage()
        {
            return GotoPageOfCurrentSheet(CurrentPageOfSheet + 1);
        }

        /// <summary>
        /// Returns false when there are no pages or the page is already current. With
        /// auto-repeating enabled, pages are produced by re-rendering up to the requested page,
        /// which also updates the count and the last page; otherwise the base class navigates.
        /// </summary>
        public override bool GotoPageOfCurrentSheet(int pageNumber)
        {
            if (PagesOfSheet <= 0) return false;
            if (CurrentPageOfSheet == pageNumber) return false;

            if (this.m_SheetReporter.ReportDefinition.CurrentSheet.AutoRepeatAreaDescription.IsAutoRepeatingEnabled)
            {
                // Example: on page 2 with 3 requested, RenderSheet(false, 3) makes page 3 current
                // unless the render fails.
                RenderSheet(false, pageNumber);
                NotifyCurrentPageChanged();
                NotifyStatusChanged("CurrentPageChanged");
                return true;
            }
            else
            {
               return base.GotoPageOfCurrentSheet(pageNumber);
            }
        }

        public override int PagesOfSheet
        {
            get { return this.m_PagesOfSheet; }
        }

        protected override bool HasNextPage
        {
            get
            {
                if (m_LastPage == -1) return true; // not yet determined
                // Example: last page 5 and current page 5 gives false; current page 4 gives true.
                if (CurrentPageOfSheet < m_LastPage) return true;
                return false;
            }
        }

        protected override bool HasPreviousPage
        {
            get
            {
                // With no pages, or on page 1 or below, there is no previous page.
                if (PagesOfSheet <= 0 || CurrentPageOfSheet <= 1) return false;
                return true;
            }
        }

        private void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            try
            {
                // The wait cursor shows only for this handler; finally restores the default cursor
                // even if the notification throws.
                Cursor.Current = Cursors.WaitCursor;
                if (!m_IsRendering) 
                { 
                    // Skipped while a render is running; otherwise renders from page 1, since the
                    // new channel can change the page count.
                    RenderSheet(true);
                    NotifyStatusChanged("ChannelChanged");
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            };
        }

        private void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (!m_IsRendering) 
                { 
                    RenderSheet(true);
                    // A sample change is reported to listeners as "InjectionChanged".
                    NotifyStatusChanged("InjectionChanged");
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            };
        }

        private void OnPeakChanged(object sender, PeakContextData.EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (!m_IsRendering) 
                {
                    RenderSheet(true);
                    NotifyStatusChanged("PeakChanged");
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            };
        }

        private void OnReportDefinitionStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // False while Execute runs a command, since Execute renders and notifies on its own.
            if (!m_HandleReportDefinitionStatusChangedEvent) return;

            switch (e.StatusId)
            {
                case "PageLayoutChanged":
                case "PageOrientationChanged":
                case "PageSetupChanged":
                case "AutorepeatAreaSetupChanged":
                case "ReportDefinitionCurrentSheetChanged":

                    // Page setup changes are read into the reporter before rendering so the new
                    // settings take effect.
                    if (e.StatusId.Equals("PageSetupChanged")) this.m_SheetReporter.ReadFromPageSetup();
                    bool changeToFirstPage = false;
                    // Autorepeat-area and sheet changes restart at page 1 with the last page
                    // reset; layout, orientation and page setup changes keep the current page.
                    if (e.StatusId == "AutorepeatAreaSetupChanged" || e.StatusId == "ReportDefinitionCurrentSheetChanged" ||
                        e.StatusId == "ReportDefinitionCurrentWorkbookChanged")
                    {
                        changeToFirstPage = true;
                    }
                    this.RenderSheet(changeToFirstPage);
                    // Layout-type changes are reported as PageLayoutChanged; a sheet change is
                    // reported as SheetChanged and then moves to page 1.
                    if (e.StatusId.Equals("PageSetupChanged") || e.StatusId.Equals("PageOrientationChanged") || 
                        e.StatusId.Equals("PageLayoutChanged") || e.StatusId.Equals("AutorepeatAreaSetupChanged"))
                    {
                        this.NotifyStatusChanged("PageLayoutChanged");
                    }
                    else if (e.StatusId.Equals("ReportDefinitionCurrentSheetChanged"))
                    {
                        this.NotifyStatusChanged("SheetChanged");
                        this.GotoPageOfCurrentSheet(1);
                    }
                    else
                    {
                        this.NotifyStatusChanged("CurrentPageChanged");
                        this.NotifyCurrentPageChanged();
                    }

                    break;
            
                case "ReportDefinitionNeedUpdateExternalReferencesChanged":

                    // we have to check if it is really our report definition that has changed.
                    if (sender == this.m_SheetReporter.ReportDefinition)
                    {
                        // Forwarded under its own status id.
                        this.NotifyStatusChanged(e.StatusId);
                    }

                    break;
            }
        }

        //--------------------------------------------------------------------------------------------------- ICommandTarget

        public override void Execute(IChangeCommand command)
        {
            // Without a reporter, every command is ignored.
            if (this.ReportDefinition == null) return;

            if ((command.CommandId.StartsWith("PageLayout", StringComparison.Ordinal)) ||
                (command.CommandId.StartsWith("AutorepeatArea", StringComparison.Ordinal)) ||
                (command.CommandId.StartsWith("PrintSettings", StringComparison.Ordinal)) ||
                (command.CommandId.Equals("ReportDefinitionChangeCurrentSheet")))
            {
                // Both executions run inside one scope on the source definition's undo stack,
                // labeled with the command's descriptions.
                using (UndoRedoCommandScope scope = new UndoRedoCommandScope(m_ReportDefinitionSource.Environment.UndoRedo, command.Description, command.UndoDescription))
                {
                    // Keeps OnReportDefinitionStatusChanged out while both definitions change;
                    // finally switches it back on even if a step throws.
                    this.m_HandleReportDefinitionStatusChangedEvent = false;
                    try
                    {
                        // Save data to page setup for active sheet of print preview report definition.
                        // The command will be applied to page setup of print preview report definitaion.
                        // In the end read it again to update the print preview.

                        m_SheetReporter.WriteToPageSetup();

                        ((IChangeCommandTarget)m_SheetReporter.ReportDefinition).Execute(command);

                        // In case of chromeleon side effects we have to modify also our "source" report definition.
                        // So we execute the command on this report definition as well (but with disabled event handling).
                        
                        ((IChangeCommandTarget)m_ReportDefinitionSource).Execute(command);

                        // Now make sure that report definiton and page setup are in sync.
                        
                        this.m_SheetReporter.ReadFromPageSetup();

                        // Commands that define the autorepeat area or switch sheets restart
                        // rendering at page 1; other layout commands keep the current page.
                        bool IsAutoRepeatingChanged = false;
                        if (command.CommandId == "AutorepeatAreaAutorepeatAreaSetup" || command.CommandId == "AutorepeatAreaDefineAutorepeatArea" ||
                            command.CommandId == "ReportDefinitionChangeCurrentSheet")
                        {
                            IsAutoRepeatingChanged = true;
                        }

                        this.RenderSheet(IsAutoRepeatingChanged);
                        this.NotifyStatusChanged("PageLayoutChanged");
                        if (command.CommandId.Equals("ReportDefinitionChangeCurrentSheet"))
                        {
                            this.NotifyStatusChanged("SheetChanged"); // the current sheet of the commanded report definition has been changed.
                            this.GotoPageOfCurrentSheet(1);
                        }
                        else
                        {
                            this.NotifyStatusChanged("CurrentPageChanged");
                            this.NotifyCurrentPageChanged();
                        }
                    }
                    finally
                    {
                        this.m_HandleReportDefinitionStatusChangedEvent = true;
                    }
                }
            }
            else if (command.CommandId.Equals("ReportDefinitionUpdateExternalReferences"))
            {
                ((IChangeCommandTarget)m_SheetReporter.ReportDefinition).Execute(command);
            }
            else
            {
                // All other commands are handled by the base class.
                base.Execute(command);
            }
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            // With no reporter every command is allowed; Execute then ignores it.
            if (this.ReportDefinition == null) return MayExecuteResult.OK;

            if ((command.CommandId.StartsWith("PageLayout", StringComparison.Ordinal)) ||
                (command.CommandId.StartsWith("AutorepeatArea", StringComparison.Ordinal)) ||
                (command.CommandId.StartsWith("PrintSettings", StringComparison.Ordinal)))
            {
                // Layout, autorepeat-area and print-settings commands are checked against the
                // reporter's definition, while a sheet change is always allowed.
                return ((IChangeCommandTarget)m_SheetReporter.ReportDefinition).MayExecute(command);
            }
            else if (command.CommandId.Equals("ReportDefinitionChangeCurrentSheet"))
            {
                return MayExecuteResult.OK;
            }

            return base.MayExecute(command);
        }

        public override object QueryStatus(string statusId, object parameter)
        {
            // Answered even without a source definition; every status after this branch returns
            // null when the source is null.
            if (statusId.Equals("PrintPreviewerAvailable"))
            {
                return this.ReportDefinition != null;
            }
            else if (m_ReportDefinitionSource == null)
            {
                return null;
            }
            else if ((statusId.StartsWith("PageLayout", StringComparison.Ordinal)) ||
                     (statusId.StartsWith("AutorepeatArea", StringComparison.Ordinal)) ||
                     (statusId.StartsWith("PrintSettings", StringComparison.Ordinal)))
            {
                // These settings are read from the source definition, not from the preview's copy.
                return ((IChangeCommandTarget)m_ReportDefinitionSource).QueryStatus(statusId, parameter);
            }
            else if (statusId.Equals("ReportDefinitionCurrentReportContext"))
            {
                return ((IChangeCommandTarget)m_ReportDefinitionSource).QueryStatus(statusId, parameter);
            }
            else if (statusId.Equals("ReportDefinitionCurrentSheet"))
            {
                return ((IChangeCommandTarget)m_ReportDefinitionSource).QueryStatus(statusId, parameter);
            }
            else if (statusId.Equals("ChannelNavigationAvailable"))
            {
                // True only when the sheet neither repeats over channels nor is combined with
                // channel repeating.
                if (m_ReportDefinitionSource.CurrentSheet.AutoRepeatAreaDescription.AutoRepeatType != AutoRepeatType.RepeatChannels && 
                    !m_ReportDefinitionSource.CurrentSheet.AutoRepeatAreaDescription.CombineWithChannelRepeating) 
                {
                    return true;
                }
                return false;
            }
            else if (statusId.Equals("NotInterpretedPageHeader"))
            {
                // The parameter must be a HorizontalAlignment, or the cast throws. Any other
                // alignment value matches no branch and falls through to base.QueryStatus.
                HorizontalAlignment alignment = (HorizontalAlignment)parameter;
                if (alignment == HorizontalAlignment.Left) return m_SheetReporter.CurrentSheetInfo.LeftHeader;
                if (alignment == HorizontalAlignment.Center) return m_SheetReporter.CurrentSheetInfo.CenterHeader;
                if (alignment == HorizontalAlignment.Right) return m_SheetReporter.CurrentSheetInfo.RightHeader;
            }
            else if (statusId.Equals("NotInterpretedPageFooter"))
            {
                HorizontalAlignment alignment = (HorizontalAlignment)parameter;
                if (alignment == HorizontalAlignment.Left) return m_SheetReporter.CurrentSheetInfo.LeftFooter;
                if (alignment == HorizontalAlignment.Center) return m_SheetReporter.CurrentSheetInfo.CenterFooter;
                if (alignment == HorizontalAlignment.Right) return m_SheetReporter.CurrentSheetInfo.RightFooter;
            }
            else if (statusId.Equals("SheetListAvailable"))
            {
                return true;
            }
            else if (statusId.Equals("ReportDefinitionNeedUpdateExternalReferences"))
            {
                // Read from the reporter's definition, whereas auto-update and formula
                // customization below come from the source.
                return ((IChangeCommandTarget)m_SheetReporter.ReportDefinition).QueryStatus(statusId);
            }
            else if (statusId.Equals("ReportDefinitionCurrentAutoUpdateExternalReferences"))
            {
                return ((IChangeCommandTarget)m_ReportDefinitionSource).QueryStatus(statusId);
            }
            else if (statusId.Equals("ReportDefinitionAllowFormulaCustomization"))
            {
                return ((IChangeCommandTarget)m_ReportDefinitionSource).QueryStatus(statusId);
            }

            return base.QueryStatus(statusId, parameter);
        }

        //------------------------------------------------------------------------------------- Navigation Trigger

        private static IChangeCommand CreateChangeSheetCommand(string oldSheetName, string newSheetName)
        {
            // Uses the same id as command id and as name; the new sheet name is passed before the
            // old one.
            return new ChangeCommand<string>("ReportDefinitionChangeCurrentSheet", "ReportDefinitionChangeCurrentSheet", "Change Sheet", "Change Sheet", newSheetName, oldSheetName);
        }

        //---------------------------------------------------------------------------------------- Cleanup

        void IDisposable.Dispose()
        {
            // The lock and m_Disposed make repeated Dispose calls run CleanUp only once.
            // SuppressFinalize then keeps the finalizer from running CleanUp again.
            lock (this)
            {
                if (!m_Disposed)
                {
                    this.CleanUp();
                    m_Disposed = true;
                    System.GC.SuppressFinalize(this);
                }
            }
        }
    }


}
