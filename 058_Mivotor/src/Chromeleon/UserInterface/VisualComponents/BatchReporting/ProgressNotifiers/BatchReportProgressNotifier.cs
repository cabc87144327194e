namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers
{
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
    using Mivotor.Common.Controls.ProgressControls;

    /// <summary>
    /// Used by a client for progress notification during print or export
    /// operations (nothing changes during preview).
    /// </summary>
    public abstract class BatchReportProgressNotifier
    {
        #region Fields

        private readonly IProgressDialog m_ProgressDialog;
        private int m_MaxProgressValue;
        private int m_CurrentProgressValue;

        private ReportLog m_ReportLog;

        #endregion

        protected abstract ReportLog CreateReportLog();

        #region Ctors & Dtor

        /// <summary>
        /// Ctor.
        /// </summary>
        protected BatchReportProgressNotifier(IProgressDialog progressDialog)
        {
            m_ProgressDialog = progressDialog;
            if (progressDialog != null)
            {
                // Every dialog member access checks for null, because a notifier can run without a
                // dialog and then only logs.
                progressDialog.CancelMessage = Resources.ProgressDialogCancelMessage;
            }
        }

        #endregion

        #region Protected Methods / Properties

        protected IProgressDialog ProgressDialog
        {
            get { return m_ProgressDialog; }
        }

        #endregion

        #region Public Properties

        public ReportLog ReportLog
        {
            get
            {
                if (m_ReportLog == null)
                {
                    // Created lazily on first use, so the derived class's log factory is never
                    // called from the base constructor.
                    m_ReportLog = CreateReportLog();
                }

                return m_ReportLog;
            }
        }

        /// <summary>
        /// HasUserCancelled asked from ProgressDialog.
        /// </summary>
        public bool HasUserCancelled
        {
            get
            {
                // Without a dialog the user can never cancel.
                return m_ProgressDialog != null && m_ProgressDialog.HasUserCancelled;
            }
        }

        public int CurrentProgressValue
        {
            get { return m_CurrentProgressValue; }
        }

        public int MaxProgressValue
        {
            get { return m_MaxProgressValue; }
        }

        #endregion

        #region Public Methods

        public virtual void InitializeProgress(string title, string label, int maxProgressValue)
        {
            m_MaxProgressValue = maxProgressValue;
            m_CurrentProgressValue = 0;

            if (m_ProgressDialog != null)
            {
                m_ProgressDialog.Title = title;
                m_ProgressDialog.Line1 = label;
            }
        }

        /// <summary>
        /// Updates the progress.
        /// 
        /// Will not update if curValue > maxValue -- happens sometimes when syncfusion calls PrintPage after cancel.
        /// </summary>
        /// <param name="curValue">The current value.</param>
        /// <param name="maxValue">The max value.</param>
        public void UpdateProgressValue(int curValue, int maxValue)
        {
            // A value past the maximum is dropped whole, and the stored maximum is not changed
            // either.
            if (curValue <= maxValue)
            {
                m_CurrentProgressValue = curValue;
                m_MaxProgressValue = maxValue;

                if (m_ProgressDialog != null)
                {
                    m_ProgressDialog.UpdateProgress(curValue, maxValue);
                    // Pumps the message queue so the dialog redraws and its Cancel button responds
                    // during a long synchronous run; other UI events can also run inside this
                    // call.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Notify that we are preparing an injection.
        /// </summary>
        public virtual void NotifyPreparingInjection(string injName, int progressValue)
        {
            if (m_ProgressDialog != null)
            {
                string message = string.Format(Resources.ProgressPreparingInjection, injName);
                m_ProgressDialog.Line2 = message;
                m_ProgressDialog.Line3 = string.Empty;

                BatchReportLog.Info(message);

                // Only reached when a dialog exists; without one the stored progress value is not
                // updated by this call.
                UpdateProgressValue(progressValue, MaxProgressValue);
            }
        }

        public virtual void NotifyPreparingSheet(string sheetName, int numberOfPages)
        {
            // By default we log or show nothing
        }

        /// <summary>
        /// Notify that an error occurred while reporting one of the sheets.
        /// By default we just log the error and show nothing on the progress
        /// dialog. To be overridden in order to change this behaviour.
        /// </summary>
        /// <param name="injInfo">Info for the injection to report.</param>
        /// <param name="sheetInfo">Info about the sheet to report.</param>
        /// <param name="errorMessage">The error that occurred.</param>
        public virtual void NotifySheetError(
            BatchReportInjectionInfo injInfo, BatchReportSheetInfo sheetInfo, string errorMessage)
        {
            // The item is added to the report log as well as written to log4net, so the error
            // appears in both places.
            ReportLog.AddLogItem(new SheetLogItem(sheetInfo.SheetName, injInfo.Injection, false, errorMessage));
            BatchReportLog.ErrorFormat("An error occurred during reporting sheet '{0}' for injection '{1}': {2}",
                sheetInfo.SheetName,
                injInfo.InjectionName,
                errorMessage);
        }

        public void NotifyError(string errorMessage)
        {
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = errorMessage;
                ProgressDialog.Line3 = string.Empty;
            }

            ReportLog.AddLogItem(new LogItem(LogItemType.Error, errorMessage));

            BatchReportLog.ErrorFormat("An error occurred during print/export: {0}", errorMessage);
        }

        public void NotifyUserCancelled()
        {
            // Cancellation is logged as a warning, not an error.
            ReportLog.AddLogItem(new LogItem(LogItemType.Warning, Resources.UserCancelledReporting));

            BatchReportLog.Info(Resources.UserCancelledReporting);
        }

        #endregion

        #region fields

        protected static log4net.ILog BatchReportLog = log4net.LogManager.GetLogger("Mivotor.BatchReporting");

        #endregion
    }
}
