/*
 * Reports the progress of an electronic-signature operation to an optional progress dialog,
 * records each message in an ElectronicSignatureLog and mirrors it to log4net. Callers start with
 * InitializeProgress and then advance through UpdateProgressValue, while the Notify methods write
 * text to the dialog and the log. The dialog may be null: every dialog access is guarded, and
 * logging still happens without it. The ProgressType fixed at construction decides which cancel
 * message the dialog shows and what NotifyUserCancelled logs.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using System.Globalization;
using Mivotor.Common.Controls.ProgressControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    internal class SignatureProgressNotifier
    {
        public enum ProgressType
        {
            Submit, Review, Approve, Verify, RemoveSignature
        };
        
        /// <summary>
        /// The log for this class
        /// </summary>
        private static readonly log4net.ILog s_Log =
            log4net.LogManager.GetLogger("Mivotor.ElectronicSignature");

        /// <summary>
        /// Optional dialog; null means progress is only tracked in the fields and the log.
        /// </summary>
        private IProgressDialog m_ProgressDialog;
        private int m_MaxProgressValue;
        private int m_CurrentProgressValue;

        #region Private instance variables
        /// <summary>
        /// The instance that holds the log items
        /// </summary>
        private ElectronicSignatureLog m_SignatureLog;

        /// <summary>
        /// The type of the progress
        /// </summary>
        private ProgressType m_ProgressType;
        #endregion Private instance variables

        #region Constructors
        public SignatureProgressNotifier(IProgressDialog progressDialog, ProgressType progressType)
        {
            m_ProgressDialog = progressDialog;
            m_ProgressType = progressType;

            // Only Submit and Verify set a cancel message; Review, Approve and RemoveSignature
            // leave the dialog's CancelMessage as it was.
            if (progressDialog != null)
            {
                if (progressType == ProgressType.Submit)
                    progressDialog.CancelMessage = Properties.Resources.UserCancelledSubmitting;
                else if (progressType == ProgressType.Verify)
                    progressDialog.CancelMessage = Properties.Resources.UserCancelledVerification;
            }
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets the <see cref="SignatureLog"/> instance that contains all log items.
        /// </summary>
        /// <value>The <see cref="SignatureLog"/> instance that contains all log items.</value>
        public ElectronicSignatureLog SignatureLog
        {
            get
            {
                // Created lazily on first access, so every Notify method, all of which go through
                // this property, finds a log to add to.
                if (m_SignatureLog == null)
                {
                    m_SignatureLog = new ElectronicSignatureLog();
                }
                return m_SignatureLog;
            }
        }

        /// <summary>
        /// Determines whether the user has cancelled the procedure.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the user cancelled the process; otherwise, <c>false</c>.
        /// </value>
        public bool HasUserCancelled
        {
            // Without a dialog the user cannot cancel, so this is always false.
            get { return (m_ProgressDialog != null) ? m_ProgressDialog.HasUserCancelled : false; }
        }

        public int CurrentProgressValue
        {
            get { return m_CurrentProgressValue; }
        }

        public int MaxProgressValue
        {
            get { return m_MaxProgressValue; }
        }
        #endregion Properties

        #region Methods

        public void InitializeProgress(string title, string label, int maxProgressValue)
        {
            // Resets the counter to 0 but does not push it to the dialog; the bar changes only on
            // the next UpdateProgressValue call.
            m_MaxProgressValue = maxProgressValue;
            m_CurrentProgressValue = 0;
            if (m_ProgressDialog != null)
            {
                m_ProgressDialog.Title = title;
                m_ProgressDialog.Line1 = label;
            }
        }

        public void UpdateProgressValue(int curValue, int maxValue)
        {
            // Values above the maximum are ignored entirely: (3, 4) stores and shows 3 of 4, while
            // (5, 4) leaves both fields and the dialog unchanged.
            if (curValue <= maxValue)
            {
                m_CurrentProgressValue = curValue;
                m_MaxProgressValue = maxValue;
                if (m_ProgressDialog != null)
                {
                    m_ProgressDialog.UpdateProgress(curValue, maxValue);
                }
            }
        }

        /// <summary>
        /// Notifies about error.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public void NotifyError(string errorMessage)
        {
            if (m_ProgressDialog != null)
            {
                m_ProgressDialog.Line2 = errorMessage;
                // Line3 is cleared so text left there by an earlier step is not shown beside the
                // new message.
                m_ProgressDialog.Line3 = string.Empty;
            }
            // The error is logged whether or not a dialog exists.
            SignatureLog.AddLogItem(new LogItem(LogItemType.Error, errorMessage));
            WriteLog4NetMessage(LogItemType.Error, errorMessage);
        }

        /// <summary>
        /// Notifies about error.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="item">The data item for which the error happened.</param>
        public void NotifyError(string errorMessage, IDataItem item)
        {
            if (m_ProgressDialog != null)
            {
                m_ProgressDialog.Line2 = errorMessage;
                m_ProgressDialog.Line3 = string.Empty;
            }

            // The entry keeps the data item the error concerns, unlike the overload above.
            SignatureLog.AddLogItem(new DataItemLogEntry(LogItemType.Error, item, errorMessage));
            WriteLog4NetMessage(LogItemType.Error, errorMessage);
        }


        /// <summary>
        /// Notifies about message.
        /// </summary>
        /// <param name="logItemType">The log item type.</param>
        /// <param name="dataItem">The data item.</param>
        /// <param name="message">The message.</param>
        public void NotifyMessage(LogItemType logItemType, IDataItem dataItem, string message)
        {
            if (m_ProgressDialog != null)
            {
                m_ProgressDialog.Line2 = message;
                m_ProgressDialog.Line3 = string.Empty;
            }

            // dataItem must not be null, because GetType is called on it here.
            ItemType pr = ItemTypeCollection.KnownTypes[dataItem.GetType()];

            // The entry carries the caller's log item type, so it may be an error, a warning or
            // any other level.
            SignatureLog.AddLogItem(new DataItemLogEntry(logItemType, dataItem, message));
            WriteLog4NetMessage(logItemType, message);
        }

        /// <summary>
        /// Notifies about message.
        /// </summary>
        /// <param name="logItemType">The log item type.</param>
        /// <param name="message">The message.</param>
        public void NotifyMessage(LogItemType logItemType, string message)
        {
            if (m_ProgressDialog != null)
            {
                m_ProgressDialog.Line2 = message;
                m_ProgressDialog.Line3 = string.Empty;
            }
            SignatureLog.AddLogItem(new LogItem(logItemType, message));
            WriteLog4NetMessage(logItemType, message);
        }

        public void NotifyUserCancelled()
        {
            // Mirrors the constructor: only Submit and Verify record a cancellation warning; the
            // other progress types log nothing here.
            if (m_ProgressType == ProgressType.Submit)
            {
                SignatureLog.AddLogItem(new LogItem(LogItemType.Warning, Properties.Resources.UserCancelledSubmitting));
                WriteLog4NetMessage(LogItemType.Warning, Properties.Resources.UserCancelledSubmitting);
            }
            else if (m_ProgressType == ProgressType.Verify)
            {
                SignatureLog.AddLogItem(new LogItem(LogItemType.Warning, Properties.Resources.UserCancelledVerification));
                WriteLog4NetMessage(LogItemType.Warning, Properties.Resources.UserCancelledVerification);
            }
        }
        #endregion Methods

        #region Private methods

        private static void WriteLog4NetMessage(LogItemType logItemType, string message)
        {
            // Error maps to log4net's error level and Warning to its warn level, and every other
            // type falls through to info.
            if (logItemType == LogItemType.Error)
            {
                s_Log.ErrorFormat(CultureInfo.CurrentCulture, message);
            }
            else if (logItemType == LogItemType.Warning)
            {
                s_Log.WarnFormat(CultureInfo.CurrentCulture, message);
            }
            else
            {
                s_Log.InfoFormat(CultureInfo.CurrentCulture, message);
            }
        }

        #endregion
    }
}
