namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    /// <summary>
    /// A selection of a table's cells kept in terms of its columns and of its header, body and footer
    /// rows, so that the same cells can be selected again after the table changed its size (e.g. to
    /// format them); only the table that made it reads it.
    /// </summary>
    public interface IFormattableCellRange
    {
    }
}
