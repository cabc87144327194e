/*
 * Single hook that takes an untyped options object before printing.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    public interface IPreparePrinting
    {
        void PrepareForPrinting(object options);
    }
}
