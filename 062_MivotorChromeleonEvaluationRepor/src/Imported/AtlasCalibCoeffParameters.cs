using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported {
    /// <summary>
    /// Parameter set selecting a coefficient of an imported calibration curve by the exponent of
    /// its term (0 to 6).
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Imported.ImportedVariableResources")]
    public class AtlasCalibCoeffParameters : ParameterContainer {
        [Numeric(0, 6, 0)]
        [Parameter(0)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_CALIB_COEFF_EXPONENT")]
        public int Exponent { get; set; }
    }
}
