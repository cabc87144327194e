using ProcessingMethodVariableResources = Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.ProcessingMethodVariableResources;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    // Class that is added to the report variable parameters for the MS fixed background subtraction range
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.ProcessingMethodVariableResources")]
    class MSFixedRangeParameters : ParameterContainer
    {
        /// <summary>
        /// Fixed background subtraction range.
        /// </summary>
        [TypeConverter(typeof(ChoiceConverter))]
        public enum RangeMode
        {
            /// <summary>
            /// "1st" and "2nd" are the tokens that formulas use to pick one of the two fixed
            /// background subtraction ranges.
            /// </summary>
            [Choice("1st", "CHOICE_MS_FIRST_FIXED_RANGE", typeof(ProcessingMethodVariableResources))]
            FirstRange,
            [Choice("2nd", "CHOICE_MS_SECOND_FIXED_RANGE", typeof(ProcessingMethodVariableResources))]
            SecondRange
        };

        /// <summary>
        /// The attribute default and the constructor both give FirstRange, so a missing argument
        /// selects the first range.
        /// </summary>
        [Parameter(0, Default = RangeMode.FirstRange)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_MS_FIXED_BACKGROUND_SUBTRACTION_RANGE")]
        public RangeMode Range { get; set; }

        public MSFixedRangeParameters()
        {
            Range = RangeMode.FirstRange;
        }

        // Override the header formula to show the enum choice.
        public override string GetHeaderFormula(VariableCall call)
        {
            // For example, choosing SecondRange adds the token "2nd" to the base header formula.
            return ChoiceHelper.ExtendHeaderFormula(base.GetHeaderFormula(call), ChoiceHelper.ToFormulaString(Range));
        }
    }
}
