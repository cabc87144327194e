/*
 * An immutable description of one report column, holding its body, header and unit formulas, an
 * optional fixed channel and component, and a format string. ReportTableChartingData keeps a list
 * of these.
 */
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    public class ColumnHeaderInfo
    {
        public ReportFormula Formula { get; private set; }
        public ReportFormula HeaderFormula { get; private set; }
        public ReportFormula UnitFormula { get; private set; }
        public string FixedChannel { get; private set; }
        public string FixedComponent { get; private set; }
        public string Format { get; private set; }

        /// <summary>
        /// The values are stored exactly as given, with no null checks.
        /// </summary>
        public ColumnHeaderInfo(ReportFormula formula, ReportFormula headerFormula, ReportFormula unitFormula,
            string fixedChannel, string fixedComponent, string format)
        {
            Formula = formula;
            HeaderFormula = headerFormula;
            UnitFormula = unitFormula;
            FixedChannel = fixedChannel;
            FixedComponent = fixedComponent;
            Format = format;
        }
    }
}
