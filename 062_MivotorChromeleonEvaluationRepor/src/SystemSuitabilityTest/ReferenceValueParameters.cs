/*
 * Parameter containers for selecting the first or second reference value. Both build their column
 * header by appending the index to the default header text, using the shared static helpers below.
 */
using System;
using System.Linq;

using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest.SystemSuitabilityTestVariableResources")]
    internal class ReferenceValueParameters : ParameterContainer
    {
        /// <summary>
        /// Hidden when left at the default First, so only the Second index is shown.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "PARAMETER_REFERENCE_VALUE_INDEX")]
        [Parameter(0, Default=ReferenceValueEnum.First, HiddenIfDefault=true)]
        public ReferenceValueEnum Index { get; set; }

        public override string GetHeaderFormula(VariableCall call)
        {
            return GetHeaderFormula(base.GetHeaderFormula(call), Index);
        }

        public static string GetHeaderFormula(string defaultHeader, ReferenceValueEnum index)
        {
            // The default header is unquoted, the index suffix appended, and the result quoted
            // again. Example: a default header of "Area" with Second gives "Area2".
            return String.Format("\"{0}{1}\"", StringHelper.Unquote(defaultHeader), ToHeaderString(index) );
        }

        public static string ToHeaderString(ReferenceValueEnum index)
        {
            switch (index)
            {
                case ReferenceValueEnum.First:
                    return "1";
                case ReferenceValueEnum.Second:
                    return "2";
                default:
                    // Any other enum value gives its name followed by a question mark.
                    return index.ToString() + "?";
            }
        }
    }

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest.SystemSuitabilityTestVariableResources")]
    internal class ReferenceValueFormulaParameters : ParameterContainer
    {
        [GlobalizedProperty(DisplayNameId = "PARAMETER_REFERENCE_VALUE_FORMULA_INDEX")]
        [Parameter(0, Default=ReferenceValueEnum.First, HiddenIfDefault=true)]
        public ReferenceValueEnum Index { get; set; }

        public override string GetHeaderFormula(VariableCall call)
        {
            // Reuses the same header rule as ReferenceValueParameters, so both containers label
            // their columns alike.
            return ReferenceValueParameters.GetHeaderFormula(base.GetHeaderFormula(call), Index);
        }
    }
}
