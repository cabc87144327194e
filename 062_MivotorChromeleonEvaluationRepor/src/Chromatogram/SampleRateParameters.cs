/*
 * Carries the min, max or average mode argument of a chromatogram sample-rate formula call. The
 * default header is extended with the chosen mode, so columns that differ only in mode get
 * distinct titles.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    using System.ComponentModel;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Common.ReportFormula;

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramVariableResources")]
    internal class SampleRateParameters : ParameterContainer
    {
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum
        {
            [Choice("min", "CHOICE_SAMPLE_RATE_MODE_MIN", typeof(ChromatogramVariableResources))]
            Min = 0,

            [Choice("max", "CHOICE_SAMPLE_RATE_MODE_MAX", typeof(ChromatogramVariableResources))]
            Max = 1,

            [Choice("average", "CHOICE_SAMPLE_RATE_MODE_AVERAGE", typeof(ChromatogramVariableResources))]
            Average = 2
        }

        /// <summary>
        /// Argument index 0. The attribute default and the constructor both pick Min, so an omitted
        /// argument and a freshly built instance agree.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
        [Parameter(0, Default = ModeEnum.Min)]
        public ModeEnum Mode { get; set; }

        public SampleRateParameters()
        {
            Mode = ModeEnum.Min;
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            // Uses the current Mode, so the header follows whatever value was last assigned.
            return ChoiceHelper.ExtendHeaderFormula(base.GetHeaderFormula(call), Mode);
        }
    }
}
