#region Using directives

using System;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using System.Windows.Forms;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    public abstract class Previewer : IPreviewer, IChangeCommandTarget
    {
        #region Public Methods

        /// <summary>
        /// Is called when the user wants to preview 
        /// a page of the current sheet.
        /// </summary>
        /// <param name="control">
        /// Gets the <see cref="Control"/> object on the UI. 
        /// The content of the page will be drawn on.
        /// </param>
        /// <param name="errorMessage">Receives an error message if the page could not be drawn.</param>
        /// <returns>True if the page has been shown. Otherwise false.</returns>
        public virtual bool DrawCurrentPage(Control control, out string errorMessage)
        {
            // True only when the print engine reports more than zero drawn pages; page 0 is passed
            // through as it stands.
            return Renderer.PrintEngine.PrintPreviewOfCurrentSheet(control, m_CurrentPageOfSheet, out errorMessage) > 0;
        }

        /// <summary>
        /// Show the next page in the current sheet.
        /// If the page is the last page of the sheet, 
        /// it goes to the first page of the next sheet.
        /// And Same if we are on the last page of the sheet, 
        /// we show the last page of the previous sheet 
        /// when the user click the PreviousPage command.
        /// </summary>
        /// <returns>True if it has a next page. Otherwise false.</returns>
        public virtual bool GotoNextPage()
        {
            if (PagesOfSheet <= 0)
                return false;
            else if (CurrentPageOfSheet < PagesOfSheet)
            {
                m_CurrentPageOfSheet++;
                NotifyStatusChanged("CurrentPageChanged");
                NotifyCurrentPageChanged();
                return true;
            }
            else if (CurrentPageOfSheet == PagesOfSheet && this.HasNextSheet)
            {
                // Sheet indices are zero-based; CurrentPageChanged is raised and true returned
                // even if no sheet comes back for the next index.
                ISheet nextSheet = Renderer.GetSheet(Renderer.CurrentSheetIndex + 1);
                if (null != nextSheet)
                    GotoSheet(nextSheet.Name);

                NotifyCurrentPageChanged();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Show the page f the current sheet.
        /// </summary>
        /// <param name="pageNumber">
        /// One of the numbers of pages of the current sheet.
        /// </param>
        /// <returns>True if the pageNumber is a valid page number. Otherwise false.</returns>
        public virtual bool GotoPageOfCurrentSheet(int pageNumber)
        {
            // Only the upper bound is tested here; MayExecute for "GotoPage" is what requires a
            // value above 0.
            if (PagesOfSheet > 0 && pageNumber <= PagesOfSheet)
            {
                m_CurrentPageOfSheet = pageNumber;
                NotifyStatusChanged("CurrentPageChanged");
                NotifyCurrentPageChanged();
                return true;
            }
            else
            {
                // An invalid number resets to page 0, the same "no page" state the constructor
                // sets, and raises no events.
                m_CurrentPageOfSheet = 0;
                return false;
            }
        }

        /// <summary>
        /// Show the previous page in the current sheet.
        /// If the page is the first page of the sheet, it goes
        /// to the last page of the previous sheet. And same when 
        /// we are on the first page of the sheet and click the Goto
        /// next page, it shows the first page of the next sheet.
        /// </summary>
        /// <returns>True if it has a previous page. Otherwise false.</returns>
        public virtual bool GotoPreviousPage()
        {
            if (PagesOfSheet <= 0)
                return false;
            else if (CurrentPageOfSheet > 1 && CurrentPageOfSheet <= PagesOfSheet)
            {
                m_CurrentPageOfSheet--;
                NotifyStatusChanged("CurrentPageChanged");
                NotifyCurrentPageChanged();
                return true;
            }
            else if (CurrentPageOfSheet >= 1 && HasPreviousSheet)
            {
                ISheet prevSheet = Renderer.GetSheet(Renderer.CurrentSheetIndex - 1);
                if (null != prevSheet)
                {
                    GotoSheet(prevSheet.Name);
                    // GotoSheet must run first, because PagesOfSheet now reports the previous
                    // sheet's page count; this lands on that sheet's last page and skips the extra
                    // events when already there.
                    if (CurrentPageOfSheet != PagesOfSheet)
                        GotoPageOfCurrentSheet(PagesOfSheet);

                    // Raised even when GotoPageOfCurrentSheet has just raised it, so listeners can
                    // get CurrentPageChanged twice for one step back.
                    NotifyCurrentPageChanged();
                }

                return true;
            }

            return false;
        }

        #endregion //Public Methods

        #region Protected methods

        protected void NotifyStatusChanged(string statusId)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            EventHandler<StatusChangedEventArgs> handler = StatusChanged;
            if (handler != null)
                handler(this, new StatusChangedEventArgs(statusId));
        }

        protected void NotifyCurrentPageChanged()
        {
            EventHandler handler = CurrentPageChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }

        private void AddCommandToUndoStack(IChangeCommand command)
        {
            // Without an undo manager the change still takes effect but cannot be undone.
            if (UndoRedo != null)
                UndoRedo.AddCommand(command, this);
        }

        protected abstract void GotoSheet(string name);


        protected abstract IUndoRedo UndoRedo
        {
            get;
        }

        #endregion //Protected methods

        #region Protected Properties

        protected double ZoomFactor
        {
            get { return m_ZoomFactor; }
            // Sets the value with no range check and raises no ZoomFactorChanged status.
            set
            {
                m_ZoomFactor = value;
            }
        }

        #endregion //Protected Properties

        #region Private Properties

        protected virtual bool HasNextPage
        {
            get
            {
                if (PagesOfSheet > 0)
                {
                    // If we are not on the last page of the sheet, 
                    // it has a next page to display.
                    if (CurrentPageOfSheet < PagesOfSheet)
                        return true;

                    // if we are on the last page, and it has the next sheet, it 
                    // also has a next page.
                    if (CurrentPageOfSheet == PagesOfSheet && HasNextSheet)
                        return true;
                }

                return false;
            }
        }

        protected virtual bool HasPreviousPage
        {
            get
            {
                if (PagesOfSheet > 0)
                {
                    // if it has previous page in the current sheet, it has,
                    // the previous page.
                    if (CurrentPageOfSheet > 1)
                        return true;

                    // if this is the first page of the sheet and has the previous 
                    // sheet, it has the previous page of the current sheet.
                    if (CurrentPageOfSheet == 1 && HasPreviousSheet)
                        return true;
                }

                return false;
            }
        }

        protected virtual bool HasNextSheet
        {
            get
            {
                // Example: with 3 sheets, index 2 is the last, so 2 < 3 - 1 fails. A current sheet
                // with no pages also reports no next sheet.
                if (PagesOfSheet > 0 &&
                    Renderer.CurrentSheetIndex < Renderer.NumberOfSheets - 1)
                    return true;

                return false;
            }
        }

        protected virtual bool HasPreviousSheet
        {
            get
            {
                if (PagesOfSheet > 0 &&
                    Renderer.CurrentSheetIndex > 0)
                    return true;

                return false;
            }
        }

        public int CurrentPageOfSheet
        {
            get { return m_CurrentPageOfSheet; }
            // Lets subclasses change the page without raising any event.
            protected set { m_CurrentPageOfSheet = value; }
        }

        public IWorkbook Renderer
        {
            get { return m_Renderer; }
        }

        /// <summary>
        /// Page count of the current sheet; its value changes whenever GotoSheet switches sheets.
        /// </summary>
        public abstract int PagesOfSheet
        {
            get;
        }

        #endregion //Private Properties

        #region Protected methods

        /// <summary>
        /// The renderer must not be null; it is switched into print preview mode at once, and no
        /// page is selected until the first navigation.
        /// </summary>
        protected Previewer(IWorkbook renderer)
        {
            m_Renderer = renderer;
            m_Renderer.Mode = Mivotor.Common.Controls.Mode.PRINT_PREVIEW;
            m_CurrentPageOfSheet = 0;
        }

        #endregion //Protected methods

        #region Fields

        private int m_CurrentPageOfSheet;

        private double m_ZoomFactor = 1.00;

        private readonly IWorkbook m_Renderer;

        const double MaxZoomFactor = 2.00;
        /// <summary>
        /// MinZoomFactor is also the ZoomIn/ZoomOut step: from 1.00, four ZoomIn steps reach 2.00
        /// and three ZoomOut steps reach 0.25.
        /// </summary>
        const double MinZoomFactor = 0.25;

        #endregion Fields

        #region IPreviewer Members

        public event EventHandler CurrentPageChanged;

        #endregion

        #region IChangeCommandTarget Members

        public virtual void Execute(IChangeCommand command)
        {
            // Execute does not consult MayExecute. A command with this id must be a
            // ChangeCommand<int>; any other type makes the as-cast null and the next line throws.
            if (command.CommandId.Equals("GotoPage"))
            {
                ChangeCommand<int> goToPageCmd = command as ChangeCommand<int>;
                GotoPageOfCurrentSheet(goToPageCmd.Value);
                return;
            }
            else if (command.CommandId.Equals("GotoNextPage"))
            {
                GotoNextPage();
                return;
            }
            else if (command.CommandId.Equals("GotoPreviousPage"))
            {
                GotoPreviousPage();
                return;
            }
            else if (command.CommandId.Equals("GotoSheet"))
            {
                ChangeCommand<string> goToSheetCmd = command as ChangeCommand<string>;
                GotoSheet(goToSheetCmd.Value);
                return;
            }
            else if (command.CommandId.Equals("ChangeZoomFactor"))
            {
                ChangeCommand<double> changeZoomFactorCmd = command as ChangeCommand<double>;
                // Only zoom changes are added to the undo stack; page and sheet navigation are
                // not.
                m_ZoomFactor = changeZoomFactorCmd.Value;

                NotifyStatusChanged("ZoomFactorChanged");
                AddCommandToUndoStack(command);

                return;
            }
            else if (command.CommandId.Equals("ZoomIn"))
            {
                // The step is added without a range check here; MayExecute tests the value before
                // the step, so from 1.90 a ZoomIn gives 2.15.
                m_ZoomFactor += MinZoomFactor;

                NotifyStatusChanged("ZoomFactorChanged");
                AddCommandToUndoStack(command);

                return;
            }
            else if (command.CommandId.Equals("ZoomOut"))
            {
                m_ZoomFactor -= MinZoomFactor;

                NotifyStatusChanged("ZoomFactorChanged");
                AddCommandToUndoStack(command);

                return;
            }
        }

        public virtual MayExecuteResult MayExecute(IChangeCommand command)
        {
            if (command.CommandId.Equals("Print"))
            {
                // Printing is allowed only when the current sheet has pages.
                if (PagesOfSheet > 0)
                    return MayExecuteResult.OK;
                else
                    return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("GotoPage"))
            {
                ChangeCommand<int> gotoPageCmd = command as ChangeCommand<int>;
                if (gotoPageCmd.Value > 0 && gotoPageCmd.Value <= PagesOfSheet)
                    return MayExecuteResult.OK;
                else
                    return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("GotoNextPage"))
            {
                if (HasNextPage)
                    return MayExecuteResult.OK;
                else
                    return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("GotoPreviousPage"))
            {
                if (HasPreviousPage)
                    return MayExecuteResult.OK;
                else
                    return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("GotoSheet"))
            {
                ChangeCommand<string> gotoSheetCmd = command as ChangeCommand<string>;
                foreach (ISheet sheet in Renderer.Sheets)
                {
                    // Sheet names are compared exactly with ==, so case must match.
                    if (sheet.Name == gotoSheetCmd.Value)
                        return MayExecuteResult.OK;
                }

                return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("ChangeZoomFactor"))
            {
                var changeZoomFactorCmd = command as ChangeCommand<double>;
                if (changeZoomFactorCmd.Value >= MinZoomFactor &&
                    changeZoomFactorCmd.Value <= MaxZoomFactor)
                    return MayExecuteResult.OK;
                else
                    return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("ZoomIn"))
            {
                if (m_ZoomFactor < MaxZoomFactor && PagesOfSheet > 0)
                    return MayExecuteResult.OK;
                else
                    return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("ZoomOut"))
            {
                if (m_ZoomFactor > MinZoomFactor && PagesOfSheet > 0)
                    return MayExecuteResult.OK;
                else
                    return MayExecuteResult.ShowDisabled;
            }

            // Unknown command ids report Hide rather than ShowDisabled.
            return MayExecuteResult.Hide;
        }

        public virtual object QueryStatus(string statusId, object parameter)
        {
            // The zoom factor comes back boxed as a double; any other id returns null.
            if (statusId.Equals("ZoomFactor"))
                return m_ZoomFactor;

            return null;
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;
        #endregion
    }
}
