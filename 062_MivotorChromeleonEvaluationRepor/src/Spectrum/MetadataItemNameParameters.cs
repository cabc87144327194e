/*
 * Holds the single metadata item name argument shared by the propertyUnit and propertyValue
 * parameter classes, edited through its own control and preset to "Type" on construction.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum.SpectrumVariableResources")]
    class MetadataItemNameParameters : ParameterContainer
    {
        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_METADATA_ITEM_NAME")]
        [ParameterEditor(typeof(MetadataItemNameControl))]
        [Parameter(0)]
        public string Name { get; set; }

        public MetadataItemNameParameters()
        {
            Name = "Type";
        }
    }
}
