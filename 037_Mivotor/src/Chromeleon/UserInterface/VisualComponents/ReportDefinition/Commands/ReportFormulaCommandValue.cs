/*
 * Immutable holder that packs a formula, its number format and the fixed channel and component
 * strings into one command value, all set only by the constructor.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    public class ReportFormulaCommandValue
    {
        public string Formula { get; private set; }
        public string NumberFormat { get; private set; }
        public string FixedChannel { get; private set; }
        public string FixedComponent { get; private set; }
        public ReportFormulaCommandValue(string formula, string numberFormat, string fixedChannel, string fixedComponent)
        {
            Formula = formula;
            NumberFormat = numberFormat;
            FixedChannel = fixedChannel;
            FixedComponent = fixedComponent;
        }
    }
}
