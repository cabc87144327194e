using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation
{
   /// <summary>
   /// What the formula of a calculated mass is: a chemical formula or a peptide sequence. The choice names are
   /// what appears in formulas.
   /// </summary>
   [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
   public enum FormulaType
   {
      [Choice("ChemicalFormula", "CHOICE_FORMULA_TYPE_CHEMICALFORMULA", typeof(CalculationResources))]
      ChemicalFormula,

      [Choice("Peptide", "CHOICE_FORMULA_TYPE_PEPTIDE", typeof(CalculationResources))]
      Peptide
   }

   /// <summary>
   /// The polarity of the ion whose mass is calculated; the names match those of the mass simulator's polarity.
   /// </summary>
   [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
   public enum Polarity
   {
      [Choice("Positive", "CHOICE_POLARITY_POSITIVE", typeof(CalculationResources))]
      Positive,

      [Choice("Negative", "CHOICE_POLARITY_NEGATIVE", typeof(CalculationResources))]
      Negative
   }

   /// <summary>
   /// The adduct level of a calculated mass; the names match those of the mass simulator's concentration.
   /// </summary>
   [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
   public enum AdductConcentration
   {
      [Choice("One", "CHOICE_ADDUCTCONCENTRATION_ONE", typeof(CalculationResources))]
      One,

      [Choice("Low", "CHOICE_ADDUCTCONCENTRATION_LOW", typeof(CalculationResources))]
      Low,

      [Choice("High", "CHOICE_ADDUCTCONCENTRATION_HIGH", typeof(CalculationResources))]
      High,

      [Choice("HundredPercent", "CHOICE_ADDUCTCONCENTRATION_HUNDREDPERCENT", typeof(CalculationResources))]
      HundredPercent
   }

   /// <summary>
   /// Where the formula of a calculated mass comes from.
   /// </summary>
   public enum FormulaSource
   {
      FixedFormula,
      ComponentChemicalFormula,
      CustomVariable
   }
}
