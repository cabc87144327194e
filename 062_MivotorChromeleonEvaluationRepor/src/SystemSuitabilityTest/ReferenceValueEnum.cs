using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
    /// <summary>
    /// Which reference value of a suitability test a variable reads; the choice names are the numbers the
    /// headers show.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
    public enum ReferenceValueEnum
    {
        [Choice("1", "CHOICE_FIRST_REFERENCE_VALUE", typeof(SystemSuitabilityTestVariableResources))]
        First,

        [Choice("2", "CHOICE_SECOND_REFERENCE_VALUE", typeof(SystemSuitabilityTestVariableResources))]
        Second
    }
}
