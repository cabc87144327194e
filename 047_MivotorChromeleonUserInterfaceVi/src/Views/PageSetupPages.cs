/*
 * Identifies the page setup settings pages, one enum value for each page.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public enum PageSetupPages
    {
        PageSettings,
        MarginsSettings,
        HeaderFooterSettings,
        SheetSettings
    }
}
