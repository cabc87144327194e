using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
    /// <summary>
    /// Represents the parameters for the global function Abs
    /// </summary>
    [GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
    internal class AbsParameter : ParameterContainer
    {
        /// <summary>
        /// Numeric value
        /// </summary>
        [Parameter( 0 ), Formula( ReportValue.ValueType.Numeric )]
        [GlobalizedProperty( DisplayNameId = "PARAMETER_ABS_VALUE" )]
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the AbsParameter class
        /// </summary>
        public AbsParameter()
        {
            // The default is the formula text "0", not a number, because Value holds a numeric
            // formula; Abs of zero evaluates cleanly as a starting point.
            Value = "0";
        }
    }
}
