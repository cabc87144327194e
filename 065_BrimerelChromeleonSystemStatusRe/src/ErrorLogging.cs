using System;
using System.Windows.Forms;
using Brimerel.Chromeleon.SystemStatusReport.Properties;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    /// <summary>
    /// Routes user-facing errors to a dialog or to standard output, depending on one process-wide
    /// static flag.
    /// </summary>
    class ErrorLogging
    {
        /// <summary>
        /// Represents the status of the ErrorLogging.
        /// </summary>
        private static bool s_Interactive = true;

        /// <summary>
        /// Gets the value indicating whether the ErrorLogging is in GUI mode or not.
        /// </summary>
        public static bool Interactive
        {
            get { return s_Interactive; }
            set { s_Interactive = value; }
        }

        /// <summary>
        /// Logs the error to the appropraite medium.
        /// </summary>
        /// <param name="errorMsg">The error message to display to the user.</param>
        public static void LogError(string errorMsg)
        {
            // Defaults to true, so message boxes are used unless the caller switches to console
            // mode first; a non-interactive run must set Interactive to false before any error
            // occurs, or a modal dialog will block it.
            if (s_Interactive)
            {
                MessageBox.Show(errorMsg, Resources.ReportsLog_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                Console.WriteLine(errorMsg);
            }
        }
    }
}
