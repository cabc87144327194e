using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported {
    /// <summary>
    /// Parameter set selecting one point of an imported calibration by its number (from 1).
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Imported.ImportedVariableResources")]
    public class AtlasCalibPointParameters : ParameterContainer {
        [Numeric(1, 999, 0)]
        [Parameter(0)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_CALIB_PT_NUMBER")]
        public int Number { get; set; }

        public AtlasCalibPointParameters() {
            Number = 1;
        }
    }
}
