/*
 * Holds an optional percentage level for a peak width variable, where 0 stands for no level, and
 * adds that level to the header when it is set.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    class WidthParameters : ParameterContainer
    {
        [Parameter(0, Default = 0.0, HiddenIfDefault = true)]
        [Numeric(0, 100.0, 2)]
        public double Level { get; set; }

        public WidthParameters()
        {
            Level = 0.0;
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            string ret = base.GetHeaderFormula(call);

            // compare with 0, do not use "Level.HasValue"!
            if (Math.Abs(Level - 0.0) >= 1E-12)
            {
                // Formatted with the current culture, so a level of 50 adds "50%", and 12.5 adds
                // "12,5%" where commas are decimal separators.
                ret = ChoiceHelper.ExtendHeaderFormula(ret, String.Format(CultureInfo.CurrentCulture, "{0}%", Level));
            }

            return ret;
        }
    }
}
