/*
 * Selects which statistical moment of a peak the variable reports: M0, M1 or M2. The column header
 * and unit are derived from that choice instead of from the call's defaults. The argument itself
 * is handled by the base container through the Parameter attribute.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
    class StatisticalMomentsParameters : ParameterContainer
    {
        [TypeConverter(typeof(ChoiceConverter))]
        public enum MomentEnum
        {
            [Choice("M0", "CHOICE_STATISTICAL_MOMENT_M0", typeof(PeakVariableResources))]
            M0,
            [Choice("M1", "CHOICE_STATISTICAL_MOMENT_M1", typeof(PeakVariableResources))]
            M1,
            [Choice("M2", "CHOICE_STATISTICAL_MOMENT_M2", typeof(PeakVariableResources))]
            M2
        }

        [Parameter(0)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_STATISTICAL_MOMENTS_MOMENT")]
        public MomentEnum Moment { get; set; }

        public StatisticalMomentsParameters()
        {
            Moment = MomentEnum.M0;
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            switch (Moment)
            {
                case MomentEnum.M0:
                    return PeakVariableResources.STATISTICAL_MOMENTS_M0_HEADER;
                case MomentEnum.M1:
                    return PeakVariableResources.STATISTICAL_MOMENTS_M1_HEADER;
                case MomentEnum.M2:
                    return PeakVariableResources.STATISTICAL_MOMENTS_M2_HEADER;
                // Only reached for a Moment value outside the three named members, such as one
                // cast from an integer; it falls back to the base header.
                default:
                    return base.GetHeaderFormula(call);
            }
        }

        public override string GetUnitFormula(VariableCall call)
        {
            // Units are formula text: M0 appends a quoted "*min" to the signal unit, while M1 and
            // M2 are quoted literals for minutes and minutes squared.
            switch (Moment)
            {
                case MomentEnum.M0:
                    return "chm.signalUnit+\"*min\"";
                case MomentEnum.M1:
                    return "\"min\"";
                case MomentEnum.M2:
                    return "\"min²\"";
                default:
                    return base.GetUnitFormula(call);
            }
        }
    }
}
