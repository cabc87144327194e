using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>Questions about the printers of this computer.</summary>
    public static class PrintEngineUtilities
    {
        private static IEnumerable<string> InstalledPrinters
        {
            get
            {
                try
                {
                    return PrinterSettings.InstalledPrinters.Cast<string>().ToList();
                }
                catch (Exception e) when (e is InvalidPrinterException || e is System.ComponentModel.Win32Exception || e is DllNotFoundException)
                {
                    return new string[0];
                }
            }
        }

        public static bool IsAnyPrinterInstalled(out string message)
        {
            bool any = InstalledPrinters.Any();
            message = any ? null : "No printer is installed on this computer.";
            return any;
        }

        public static bool IsPrinterInstalled(string printerName)
        {
            return GetDriverPrintController(printerName) != null || InstalledPrinters.Contains(printerName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The print controller of a printer that a driver installed in this process (the application domain's data
        /// "PrinterDriver:&lt;printer&gt;"; Mono here has no printer system to install it in); null for other printers.
        /// </summary>
        public static PrintController GetDriverPrintController(string printerName)
        {
            return string.IsNullOrEmpty(printerName) ? null : AppDomain.CurrentDomain.GetData("PrinterDriver:" + printerName) as PrintController;
        }

        /// <summary>Whether the printer is installed and its settings are valid.</summary>
        public static bool IsPrinterAvailable(string printerName, out string reason)
        {
            reason = null;
            if (!IsPrinterInstalled(printerName))
            {
                reason = string.Format("The printer '{0}' is not installed.", printerName);
                return false;
            }
            if (GetDriverPrintController(printerName) != null)
                return true;
            var settings = new PrinterSettings { PrinterName = printerName };
            if (!settings.IsValid)
            {
                reason = string.Format("The printer '{0}' cannot be used.", printerName);
                return false;
            }
            return true;
        }

        /// <summary>Whether sheets can be printed on the printer: it is available and has paper sizes.</summary>
        public static bool IsPrinterSupported(string printerName)
        {
            string reason;
            return IsPrinterAvailable(printerName, out reason) && new PrinterSettings { PrinterName = printerName }.PaperSizes.Count > 0;
        }
    }

    /// <summary>
    /// Entered around work with spreadsheets on threads that did not create the control: the engine is reached only
    /// inside it. The stand-in engine needs no activation context of its own, so the scope only counts how deep the
    /// current thread is inside such scopes.
    /// </summary>
    public sealed class FormulaOneSideBySideActivationContextScope : IDisposable
    {
        [ThreadStatic]
        private static int s_Depth;
        private bool m_Disposed;

        public FormulaOneSideBySideActivationContextScope()
        {
            s_Depth++;
        }

        /// <summary>Whether the current thread is inside a scope.</summary>
        public static bool IsActive
        {
            get { return s_Depth > 0; }
        }

        public void Dispose()
        {
            if (m_Disposed)
                return;
            m_Disposed = true;
            s_Depth--;
        }
    }

    /// <summary>
    /// While it lives, changes of the workbook's current sheet raise no change events: a workbook asks
    /// <see cref="IsSuppressed"/> before it reports its current sheet changed. Scopes nest.
    /// </summary>
    public sealed class SuppressCurrentSheetChange : IDisposable
    {
        private static readonly Dictionary<IWorkbook, int> s_Suppressed = new Dictionary<IWorkbook, int>();
        private IWorkbook m_Workbook;

        public SuppressCurrentSheetChange(IWorkbook workbook)
        {
            m_Workbook = Enter(s_Suppressed, workbook);
        }

        internal static IWorkbook Enter(Dictionary<IWorkbook, int> suppressed, IWorkbook workbook)
        {
            if (workbook == null)
                throw new ArgumentNullException("workbook");
            lock (suppressed)
            {
                int count;
                suppressed.TryGetValue(workbook, out count);
                suppressed[workbook] = count + 1;
            }
            return workbook;
        }

        internal static void Leave(Dictionary<IWorkbook, int> suppressed, IWorkbook workbook)
        {
            lock (suppressed)
            {
                int count = suppressed[workbook] - 1;
                if (count == 0)
                    suppressed.Remove(workbook);
                else
                    suppressed[workbook] = count;
            }
        }

        /// <summary>Whether a scope suppresses the workbook's current sheet change events.</summary>
        public static bool IsSuppressed(IWorkbook workbook)
        {
            lock (s_Suppressed)
                return workbook != null && s_Suppressed.ContainsKey(workbook);
        }

        public void Dispose()
        {
            if (m_Workbook == null)
                return;
            Leave(s_Suppressed, m_Workbook);
            m_Workbook = null;
        }
    }

    /// <summary>While it lives, changes of the workbook's selection raise no selection events. Scopes nest.</summary>
    public sealed class SuppressCurrentCellChange : IDisposable
    {
        private static readonly Dictionary<IWorkbook, int> s_Suppressed = new Dictionary<IWorkbook, int>();
        private IWorkbook m_Workbook;

        public SuppressCurrentCellChange(IWorkbook workbook)
        {
            m_Workbook = SuppressCurrentSheetChange.Enter(s_Suppressed, workbook);
        }

        public static bool IsSuppressed(IWorkbook workbook)
        {
            lock (s_Suppressed)
                return workbook != null && s_Suppressed.ContainsKey(workbook);
        }

        public void Dispose()
        {
            if (m_Workbook == null)
                return;
            SuppressCurrentSheetChange.Leave(s_Suppressed, m_Workbook);
            m_Workbook = null;
        }
    }
}
