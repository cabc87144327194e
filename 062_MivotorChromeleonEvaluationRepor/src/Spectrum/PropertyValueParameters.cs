/*
 * Supplies header and unit formulas for the propertyValue variable, based on the inherited item
 * name.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    /// <summary>
    /// the parameters associated with the propertyValue variable
    /// </summary>
    class PropertyValueParameters : MetadataItemNameParameters
    {
        public override string GetHeaderFormula(VariableCall call)
        {
            return string.Format(SpectrumVariableResources.PROPERTY_VALUE_OF_NAME_HEADER, Name);
        }

        public override string GetUnitFormula(VariableCall call)
        {
            // Derives the unit by rewriting the call's formula to propertyUnit and appending these
            // arguments in invariant form; only an empty result falls back to the call's default
            // unit.
            string result = call.Formula.Replace("propertyValue", "propertyUnit");
            result += this.GetArguments(ReportFormula.InvariantParserLocalization);
            if (string.IsNullOrEmpty(result))
                result = call.DefaultUnit;
            return result;
        }
    }
}
