using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
    /// <summary>
    /// Represents the parameters for the global function Exp
    /// </summary>
    [GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
    internal class ExpParameter : ParameterContainer
    {
        /// <summary>
        /// Numeric value
        /// </summary>
        [Parameter( 0 ), Formula( ReportValue.ValueType.Numeric )]
        [GlobalizedProperty( DisplayNameId = "PARAMETER_EXP_VALUE" )]
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the ExpParameter class
        /// </summary>
        public ExpParameter()
        {
            // The formula text "0" gives a valid start, since Exp of zero is 1.
            Value = "0";
        }
    }
}
