using System.ComponentModel;

using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported {
    /// <summary>
    /// Parameter set for an imported peak width: at 10 % or 50 % of the peak height, or at its base.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Imported.ImportedVariableResources")]
    public class AtlasWidthParameters : ParameterContainer {
        /// <summary>
        /// The choice keys are the arguments the imported widths are stored under ("0" for the
        /// base width).
        /// </summary>
        public const string Width10 = "10";
        public const string Width50 = "50";
        public const string WidthBase = "0";

        [Parameter(0, Default = ModeEnum.W10)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_WIDTH_MODE")]
        public ModeEnum Mode { get; set; }

        public AtlasWidthParameters() {
            Mode = ModeEnum.W10;
        }

        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum {
            [Choice(Width10, "CHOICE_WIDTH_10", typeof(ImportedVariableResources))]
            W10,
            [Choice(Width50, "CHOICE_WIDTH_50", typeof(ImportedVariableResources))]
            W50,
            [Choice(WidthBase, "CHOICE_WIDTH_100", typeof(ImportedVariableResources))]
            WBase
        }
    }
}
