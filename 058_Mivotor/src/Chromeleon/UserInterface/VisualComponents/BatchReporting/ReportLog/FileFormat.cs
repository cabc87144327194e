/*
 * Lists report output formats, each pinned to an explicit value from 0 to 10.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog
{
    public enum FileFormat
    {
        Pdf = 0, Xls = 1, Txt = 2, TxtRawData = 3, ExternalProgram = 4, GAML = 5, AnDI = 6, RAW = 7, SLD = 8, Cmbx = 9, ADF = 10
    }
}
