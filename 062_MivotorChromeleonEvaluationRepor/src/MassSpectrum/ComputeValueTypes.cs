using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    /// <summary>
    /// What a mass spectrum value is computed by: the ordinal of the most intense masses, the ordinal of the
    /// masses in ascending order, or given masses. The choice names are what appears in formulas.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
    public enum ComputeValueType
    {
        [Choice("Intensity", "CHOICE_VALUE_TYPE_INTENSITY", typeof(MassSpectrumResources))]
        Intensity,

        [Choice("MassIndex", "CHOICE_VALUE_TYPE_MASS_INDEX", typeof(MassSpectrumResources))]
        MassIndex,

        [Choice("Mass", "CHOICE_VALUE_TYPE_MASS", typeof(MassSpectrumResources))]
        Mass
    }

    /// <summary>
    /// How the mass of a mass spectrum value is picked: by the ordinal of the most intense masses or of the masses
    /// in ascending order.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
    public enum MassComputeValueType
    {
        [Choice("Intensity", "CHOICE_VALUE_TYPE_INTENSITY", typeof(MassSpectrumResources))]
        Intensity,

        [Choice("MassIndex", "CHOICE_VALUE_TYPE_MASS_INDEX", typeof(MassSpectrumResources))]
        MassIndex
    }
}
