using System.ComponentModel;

using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported {
    /// <summary>
    /// Parameter set for an imported modified amount: by area, by height or by a user equation.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Imported.ImportedVariableResources")]
    public class AtlasAmountModifiedParameters : ParameterContainer {
        [Parameter(0, Default = ModeEnum.Area)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_AMOUNT_MODIFIED_MODE")]
        public ModeEnum Mode { get; set; }

        public AtlasAmountModifiedParameters() {
            Mode = ModeEnum.Area;
        }

        // The choice keys are the arguments the imported values are stored under.
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum {
            [Choice("Area", "CHOICE_AMT_MOD_AREA", typeof(ImportedVariableResources))]
            Area,
            [Choice("Height", "CHOICE_AMT_MOD_HEIGHT", typeof(ImportedVariableResources))]
            Height,
            [Choice("User3", "CHOICE_AMT_MOD_USEREQ3", typeof(ImportedVariableResources))]
            User3,
            [Choice("User4", "CHOICE_AMT_MOD_USEREQ4", typeof(ImportedVariableResources))]
            User4,
            [Choice("User5", "CHOICE_AMT_MOD_USEREQ5", typeof(ImportedVariableResources))]
            User5
        }
    }
}
