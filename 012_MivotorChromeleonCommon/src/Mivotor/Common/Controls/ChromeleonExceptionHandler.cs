using System;
using System.Windows.Forms;
using log4net;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// Reports an unexpected error: it is always logged, and shown to the user where a window
    /// can be shown.
    /// </summary>
    public static class ChromeleonExceptionHandler
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(ChromeleonExceptionHandler));

        public static void ReportError(Exception exception)
        {
            if (exception == null)
                return;
            ReportError(exception, exception.Message);
        }

        /// <summary>
        /// Reports the error with the given text for the user in place of the exception's message.
        /// </summary>
        public static void ReportError(Exception exception, string message)
        {
            ReportError(exception, null, message, ErrorReportMode.Default);
        }

        public static void ReportError(Exception exception, IWin32Window owner)
        {
            if (exception == null)
                return;
            ReportError(exception, owner, exception.Message, ErrorReportMode.Default);
        }

        public static void ReportError(Exception exception, IWin32Window owner, string message)
        {
            ReportError(exception, owner, message, ErrorReportMode.Default);
        }

        public static void ReportError(Exception exception, IWin32Window owner, ErrorReportMode mode)
        {
            if (exception == null)
                return;
            ReportError(exception, owner, exception.Message, mode);
        }

        public static void ReportError(Exception exception, ErrorReportMode mode)
        {
            if (exception == null)
                return;
            ReportError(exception, null, exception.Message, mode);
        }

        public static void ReportError(Exception exception, ErrorReportMode mode, string message)
        {
            ReportError(exception, null, message, mode);
        }

        /// <summary>
        /// Logs the error (expected failures as information, warnings as warnings); unless suppressed,
        /// shows the text where a window can be shown.
        /// </summary>
        private static void ReportError(Exception exception, IWin32Window owner, string message, ErrorReportMode mode)
        {
            if (mode == ErrorReportMode.None || mode == ErrorReportMode.MessageOnly)
                s_Log.Info(message, exception);
            else if (mode == ErrorReportMode.WarningReport || mode == ErrorReportMode.SuppressAndContinue)
                s_Log.Warn(message, exception);
            else
                s_Log.Error(message, exception);
            if (mode != ErrorReportMode.SuppressAndContinue && Environment.UserInteractive && Application.MessageLoop)
                MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK,
                    mode == ErrorReportMode.WarningReport ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
        }
    }
}
