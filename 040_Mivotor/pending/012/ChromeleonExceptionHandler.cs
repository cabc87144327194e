// Pending for 012 (namespace Mivotor.Common.Controls): 012's ChromeleonExceptionHandler with the
// overloads 040 calls (report mode; report mode and text). 042 has another pending copy: merge both.
using System;
using System.Windows.Forms;
using log4net;

namespace Mivotor.Common.Controls
{
    public enum ErrorReportMode
    {
        Display,
        Message,
        MessageBox,
        Modal,
        ExceptionDlg,
        WarningReport,
        SuppressAndContinue
    }

    public static class ChromeleonExceptionHandler
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(ChromeleonExceptionHandler));

        public static void ReportError(Exception exception)
        {
            ReportError(exception, ErrorReportMode.Display, exception.Message);
        }

        public static void ReportError(Exception exception, string message)
        {
            ReportError(exception, ErrorReportMode.Display, message);
        }

        public static void ReportError(Exception exception, ErrorReportMode mode)
        {
            ReportError(exception, mode, exception.Message);
        }

        /// <summary>
        /// Logs the error; unless suppressed, shows the text where a window can be shown (as a warning
        /// for WarningReport).
        /// </summary>
        public static void ReportError(Exception exception, ErrorReportMode mode, string message)
        {
            if (mode == ErrorReportMode.WarningReport || mode == ErrorReportMode.SuppressAndContinue)
                s_Log.Warn(message, exception);
            else
                s_Log.Error(message, exception);
            if (mode != ErrorReportMode.SuppressAndContinue && Environment.UserInteractive && Application.MessageLoop)
                MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK,
                    mode == ErrorReportMode.WarningReport ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
        }
    }
}
