using System.Drawing.Printing;
using Mivotor.Chromeleon.Common.Properties;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>Checks that printing can start: a printer is installed on this computer.</summary>
    public static class PrintEngineUtilities
    {
        public static bool IsAnyPrinterInstalled()
        {
            string message;
            return IsAnyPrinterInstalled(out message);
        }

        /// <summary>Whether a printer is installed; if not, message tells the user so.</summary>
        public static bool IsAnyPrinterInstalled(out string message)
        {
            if (PrinterSettings.InstalledPrinters.Count > 0)
            {
                message = null;
                return true;
            }
            message = Resources.NoPrinterInstalled;
            return false;
        }
    }
}
