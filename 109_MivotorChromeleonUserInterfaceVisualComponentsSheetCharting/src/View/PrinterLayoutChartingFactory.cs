/*
 * Each call returns a new report-sheet chart, handed out only through its interface because the
 * class is internal.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View
{
    /// <summary>Makes the charts of report sheets.</summary>
    public static class PrinterLayoutChartingFactory
    {
        public static IPrinterLayoutPresentationChart CreatePrinterLayoutChart()
        {
            return new PrinterLayoutChart();
        }
    }
}
