/*
 * Describes a retention time variable whose mode picks detected, expected or area-percent
 * retention time, with an area percentage that the Condition attribute ties to the area-percent
 * mode. The parameter attributes drive argument handling in the base container, and the header
 * formula gains a suffix naming the chosen mode or the area value.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
    class RetentionTimeParameters : ParameterContainer
    {
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum
        {
            [Choice("detected", "CHOICE_RETENTION_TIME_DETECTED", typeof(PeakVariableResources))]
            Detected,
            [Choice("expected", "CHOICE_RETENTION_TIME_EXPECTED", typeof(PeakVariableResources))]
            Expected,
            [Choice("area_percent", "CHOICE_RETENTION_TIME_AREA_PERCENT", typeof(PeakVariableResources))]
            AreaPercent
        }

        [Parameter(0, Default = ModeEnum.Detected, HiddenIfDefault = true)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
        public ModeEnum Mode { get; set; }

        [Parameter(1)]
        [Condition("Mode", ModeEnum.AreaPercent)]
        [Numeric(0, 100.0, 2)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_RETENTION_TIME_AREA_PERCENT")]
        public double AreaPercent { get; set; }

        public RetentionTimeParameters()
        {
            Mode = ModeEnum.Detected;
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            string header = base.GetHeaderFormula(call);

            if (Mode != ModeEnum.AreaPercent)
            {
                return ChoiceHelper.ExtendHeaderFormula(header, Mode);
            }
            else
            {
                // The percentage is formatted with the current culture, so 12.5 becomes
                // "Area=12.5%", or "Area=12,5%" in a culture that uses decimal commas.
                string extension = string.Format("Area={0}{1}", AreaPercent, "%");
                return ChoiceHelper.ExtendHeaderFormula(header, extension);
            }
        }
    }
}
