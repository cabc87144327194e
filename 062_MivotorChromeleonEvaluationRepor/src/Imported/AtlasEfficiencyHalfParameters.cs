using System.ComponentModel;

using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported {
    /// <summary>
    /// Parameter set for the imported column efficiency at half height: the pharmacopoeia it was
    /// computed by.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Imported.ImportedVariableResources")]
    public class AtlasEfficiencyHalfParameters : ParameterContainer {
        [Parameter(0, Default = ModeEnum.EP)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_EFFICIENCY_HALF_MODE")]
        public ModeEnum Mode { get; set; }

        public AtlasEfficiencyHalfParameters() {
            Mode = ModeEnum.EP;
        }

        // The choice keys are the arguments the imported values are stored under.
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum {
            [Choice("bp", "CHOICE_COL_EFF_HALF_BP", typeof(ImportedVariableResources))]
            BP,
            [Choice("ep", "CHOICE_COL_EFF_HALF_EP", typeof(ImportedVariableResources))]
            EP,
            [Choice("jp", "CHOICE_COL_EFF_HALF_JP", typeof(ImportedVariableResources))]
            JP,
            [Choice("tga", "CHOICE_COL_EFF_HALF_TGA", typeof(ImportedVariableResources))]
            TGA
        }
    }
}
