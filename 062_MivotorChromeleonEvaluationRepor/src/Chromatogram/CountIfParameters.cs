/*
 * Holds the one quoted string condition argument of a chromatogram count-if formula call. The
 * constructor fills it from a localized default resource, so a new call starts with that condition
 * instead of null.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    using Mivotor.Common.Globalization;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramVariableResources")]
    internal class CountIfParameters : ParameterContainer
    {
        public CountIfParameters()
        {
            Condition = ChromatogramVariableResources.COUNT_IF_DEFAULT_CONDITION;
        }

        [Parameter(0)]
        [Formula(ReportValue.ValueType.String, Quoted = true)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_CONDITION")]
        public string Condition { get; set; }
    }
}
