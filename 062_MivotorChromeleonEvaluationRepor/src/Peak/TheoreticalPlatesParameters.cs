/*
 * Selects the plate-count mode EP, USP or SM for a theoretical plates variable. EP is both the
 * declared Parameter default and the constructor value, and the chosen mode is added to the column
 * header.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
    class TheoreticalPlatesParameters : ParameterContainer
    {
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum
        {
            [Choice("EP", "CHOICE_THEORETICAL_PLATES_EP", typeof(PeakVariableResources))]
            EP,
            [Choice("USP", "CHOICE_THEORETICAL_PLATES_USP", typeof(PeakVariableResources))]
            USP,
            [Choice("SM", "CHOICE_THEORETICAL_PLATES_SM", typeof(PeakVariableResources))]
            SM
        }

        [Parameter(0, Default = ModeEnum.EP)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
        public ModeEnum Mode { get; set; }

        public TheoreticalPlatesParameters()
        {
            Mode = ModeEnum.EP;
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            // The mode is appended even for the default EP, so the header always names the mode in
            // use.
            string header = base.GetHeaderFormula(call);
            return ChoiceHelper.ExtendHeaderFormula(header, Mode);
        }
    }
}
