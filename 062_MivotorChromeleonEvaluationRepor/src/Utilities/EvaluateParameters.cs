using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>
    /// The parameter of the evaluate variable: the formula evaluated at run time, written in quotes,
    /// e.g. evaluate("injection.customVar(""weight"")").
    /// </summary>
    internal class EvaluateParameters : ParameterContainer
    {
        [Formula(ReportValue.ValueType.String, Quoted = true)]
        [Parameter(0, Default = "")]
        public string Formula { get; set; }

        public EvaluateParameters()
        {
            Formula = string.Empty;
        }
    }
}
