using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported {
    /// <summary>
    /// Parameter set selecting one library-search hit by rank.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Imported.ImportedVariableResources")]
    public class AtlasSlsHitParameters : ParameterContainer {

        /// <summary>
        /// The SLS rank of the hit we want to use.
        /// </summary>
        [Numeric(1, 999, 0)]
        [Parameter(0)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_SLS_HIT_RANK")]
        public int Rank { get; set; }

        /// <summary>
        /// Standard c'tor
        /// </summary>
        public AtlasSlsHitParameters() {
            // Starts at the top hit, which also keeps the value inside the allowed range.
            Rank = 1;
        }
    }
}
