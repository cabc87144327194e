/*
 * Holds start and end arguments, both marked numeric from 1 to 999, and defaults to that whole
 * span.
 */
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    class SubRangeParameters : ParameterContainer
    {
        [Parameter(0)]
        [Numeric(1, 999, 1)]
        public double Start { get; set; }

        [Numeric(1, 999, 1)]
        [Parameter(1)]
        public double End { get; set; }

        public SubRangeParameters()
        {
            Start = 1;
            End = 999;
        }
    }
}
