using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    /// <summary>
    /// the parameters associated with the propertyUnit variable
    /// </summary>
    class PropertyUnitParameters : MetadataItemNameParameters
    {
        public override string GetHeaderFormula(VariableCall call)
        {
            // The item name is inserted into the resource header format, so that format must
            // contain a {0} placeholder.
            return string.Format(SpectrumVariableResources.PROPERTY_UNIT_OF_NAME_HEADER, Name);
        }
    }
}
