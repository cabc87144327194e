/*
 * Lists three log item levels, pinned to explicit values 0 to 2.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog
{
    public enum LogItemType
    {
        Error = 0, Warning = 1, Info = 2
    }
}
