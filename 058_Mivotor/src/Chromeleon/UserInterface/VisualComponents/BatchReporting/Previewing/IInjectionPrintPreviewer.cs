/*
 * Extends IPreviewer with moving between injections and to a page number, and with printing that
 * uses given or stored PrinterSettings. Every navigation method except GotoInjection returns a
 * bool.
 */
using Mivotor.Chromeleon.Data;
using System.Drawing.Printing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    public interface IInjectionPrintPreviewer : IPreviewer
    {
        void GotoInjection(IInjection injection);
        bool GotoPreviousInjection();
        bool GotoNextInjection();
        bool GotoPage(int pageNumber);
        void Print(PrinterSettings printerSettings);
        PrinterSettings PrinterSettings { get; set; }
    }
}
