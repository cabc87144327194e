/*
 * A mutable holder for a column's cached formatting strings: one body number format plus six
 * formula strings for the body, header, unit, injection, channel and component.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal class CachedColumnInformation
    {
        public CachedColumnInformation()
        {
        }

        /// <summary>
        /// Copies all seven strings from other, which must not be null.
        /// </summary>
        public CachedColumnInformation(CachedColumnInformation other)
        {
            BodyNumberFormat = other.BodyNumberFormat;
            ExcelBodyFormula = other.ExcelBodyFormula;
            ExcelHeaderFormula = other.ExcelHeaderFormula;
            ExcelUnitFormula = other.ExcelUnitFormula;
            ExcelInjectionFormula = other.ExcelInjectionFormula;
            ExcelChannelFormula = other.ExcelChannelFormula;
            ExcelComponentFormula = other.ExcelComponentFormula;
        }

        public string ExcelBodyFormula { get; set; }

        public string ExcelHeaderFormula { get; set; }

        public string ExcelUnitFormula { get; set; }

        public string BodyNumberFormat { get; set; }

        public string ExcelInjectionFormula { get; set; }

        public string ExcelChannelFormula { get; set; }

        public string ExcelComponentFormula { get; set; }
    }
}
