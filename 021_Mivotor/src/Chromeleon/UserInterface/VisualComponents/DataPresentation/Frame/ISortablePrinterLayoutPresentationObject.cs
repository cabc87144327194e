/*
 * Sort settings for a printer layout object: a sort formula that SortByFormula switches on, and a
 * case option.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public interface ISortablePrinterLayoutPresentationObject
    {
        bool SortByFormula { get; set; }

        string SortFormula { get; set; }

        bool IgnoreCase { get; set; }
    }
}
