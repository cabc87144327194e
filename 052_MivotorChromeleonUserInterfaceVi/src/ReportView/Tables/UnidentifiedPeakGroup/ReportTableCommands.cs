/*
 * Declares a public class with no members.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UnidentifiedPeakGroup
{
    public class ReportTableCommands
    {
    }
}
