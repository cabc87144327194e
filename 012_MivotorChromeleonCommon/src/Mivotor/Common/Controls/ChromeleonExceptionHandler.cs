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
            s_Log.Error(message, exception);
            if (Environment.UserInteractive && Application.MessageLoop)
                MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
