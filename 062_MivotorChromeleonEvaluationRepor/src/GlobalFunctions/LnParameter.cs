using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
    /// <summary>
    /// Represents the parameters for the global function Ln
    /// </summary>
    [GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
    internal class LnParameter : ParameterContainer
    {
        /// <summary>
        /// Numeric value
        /// </summary>
        [Parameter( 0 ), Formula( ReportValue.ValueType.Numeric )]
        [GlobalizedProperty( DisplayNameId = "PARAMETER_LN_VALUE" )]
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the LnParameter class
        /// </summary>
        public LnParameter()
        {
            // The default is "1" rather than "0" because the natural logarithm of 0 is undefined,
            // while Ln(1) = 0.
            Value = "1";
        }
    }
}
