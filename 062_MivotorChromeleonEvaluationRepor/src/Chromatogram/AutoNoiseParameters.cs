namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    using System.ComponentModel;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Common.ReportFormula;

    /// <summary>
    /// Parameters of the automatic noise of the curvature based detection: which noise (the actual noise at a
    /// retention time, the noise level the peak search used, or the noise level of a rank in percent) and the
    /// retention time or rank it is taken at.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramVariableResources")]
    internal class AutoNoiseParameters : ParameterContainer
    {
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum
        {
            [Choice("actual", "CHOICE_AUTO_NOISE_MODE_ACTUAL", typeof(ChromatogramVariableResources))]
            Actual = 0,

            [Choice("search", "CHOICE_AUTO_NOISE_MODE_SEARCH", typeof(ChromatogramVariableResources))]
            Search = 1,

            [Choice("rank", "CHOICE_AUTO_NOISE_MODE_RANK", typeof(ChromatogramVariableResources))]
            Rank = 2
        }

        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
        [Parameter(0, Default = ModeEnum.Actual)]
        public ModeEnum Mode { get; set; }

        /// <summary>The retention time of the actual noise, or the rank in percent.</summary>
        [GlobalizedProperty(DisplayNameId = "PARAMETER_AUTO_NOISE_TIME")]
        [Parameter(1)]
        public double Value { get; set; }

        public AutoNoiseParameters()
        {
            Mode = ModeEnum.Actual;
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            return ChoiceHelper.ExtendHeaderFormula(base.GetHeaderFormula(call), Mode);
        }
    }
}
