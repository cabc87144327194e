using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
    /// <summary>
    /// Represents the parameters for the global function Log
    /// </summary>
    [GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsResources" )]
    internal class LogParameter : ParameterContainer
    {
        /// <summary>
        /// Numeric value
        /// </summary>
        [Parameter( 0 ), Formula( ReportValue.ValueType.Numeric )]
        [GlobalizedProperty( DisplayNameId = "PARAMETER_LOG_VALUE" )]
        public string Value { get; set; }

        /// <summary>
        /// Base (2..100)
        /// </summary>
        [Parameter( 1, Default = 10, HiddenIfDefault = true )]
        [Numeric( 2.0, 100.0, 0 )]
        [GlobalizedProperty( DisplayNameId = "PARAMETER_LOG_BASE" )]
        public double Base { get; set; }

        /// <summary>
        /// Initializes a new instance of the LogParameter class
        /// </summary>
        public LogParameter()
        {
            // The value starts at "1" so the default Log is 0 for any base, avoiding the undefined
            // logarithm of 0.
            Value = "1";
            // Base 10.0 matches the attribute Default of 10, so the base stays hidden until
            // changed. The range is 2..100 with no decimals, so Log(8) with base 2 gives 3.
            Base = 10.0;
        }
    }
}
