/*
 * Values returned by IReportTable's cell content change methods: none, header, body or footer.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    public enum CellContentChangeType
    {
        None = 0,
        Header,
        Body,
        Footer,
    }
}
