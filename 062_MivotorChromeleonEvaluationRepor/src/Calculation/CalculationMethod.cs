/*
 * Lists the two calculation choices; each Choice attribute pairs a formula keyword with a resource
 * key, and ChoiceConverter maps text to and from these values.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation
{
   [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
   public enum CalculationMethod
   {
      [Choice("HighestAbundance", "CHOICE_CALCULATIONMETHOD_HIGHESTABUNDANCE", typeof(CalculationResources))]
      HighestAbundance,

      [Choice("Monoisotopic", "CHOICE_CALCULATIONMETHOD_MONOISOTOPIC", typeof(CalculationResources))]
      Monoisotopic
   }
}
