/*
 * Holds the two positional arguments of a mass formula: a mass value type at position 0 and an
 * ordinal at position 1.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.MassSpectrumResources")]
    class MassParameters : Mivotor.Common.ReportFormula.Categories.ParameterContainer
    {
        [Parameter(0)]
        public MassComputeValueType MassComputeValueType
        {
            get;
            set;
        }

        [Parameter(1)]
        public int ValueOrdinal
        {
            get;
            set;
        }

        public MassParameters()
        {
            // The ordinal is 1 until a parse sets it.
            ValueOrdinal = 1;
        }
    }
}
