/*
 * Holds the single rank argument of an SLS hit variable, declared as parameter 0 with bounds 1 and
 * 999 in its Numeric attribute, and starting at 1 before any parsing.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
    class SlsHitParameters : ParameterContainer
    {
        [Parameter(0)]
        [Numeric(1, 999, 0)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_SLS_HIT_RANK")]
        public int Rank { get; set; }

        public SlsHitParameters()
        {
            Rank = 1;
        }
    }
}
