/*
 * Immutable print scaling choice: either fit to a number of pages wide and tall, or use a scale
 * factor, plus a static comparison of all three numbers.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    public class PrintScalingValue
    {
        public int FitToPagesWide { get; private set; }
        public int FitToPagesTall { get; private set; }
        public int ScaleFactor { get; private set; }
        public bool FitToPages
        {
            get
            {
                // Any non-zero page count means fit-to-pages. For example, 1 wide and 0 tall gives
                // true; 0 and 0 gives false.
                return (FitToPagesWide != 0 || FitToPagesTall != 0);
            }
        }

        public PrintScalingValue(int fitToPagesWide, int fitToPagesTall, int scaleFactor)
        {
            FitToPagesWide = fitToPagesWide;
            FitToPagesTall = fitToPagesTall;
            ScaleFactor = scaleFactor;
        }

        /// <summary>
        /// Compares the fields one by one; both arguments must be non-null.
        /// </summary>
        public static bool IsEqual(PrintScalingValue valueA, PrintScalingValue valueB)
        {
            return (valueA.FitToPagesTall == valueB.FitToPagesTall &&
                valueA.FitToPagesWide == valueB.FitToPagesWide &&
                valueA.ScaleFactor == valueB.ScaleFactor);
        }
    }
}
