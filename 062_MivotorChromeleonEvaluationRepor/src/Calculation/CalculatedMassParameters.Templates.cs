#region Using directives

using System;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Data;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation
{
  /// <summary>Container for a user inputs for CalculateMass.</summary>
  public class CalculatedMassParameters<T> : CalculatedMassParameters
  {
    /// <summary>Container for the user inputs for CalculatedMass</summary>
    public CalculatedMassParameters()
    {
      // Only a component provider gets a preset formula; every other provider starts with an empty
      // formula the user has to fill in.
      if (typeof(T) == typeof(IComponent))
      {
        Formula = CalculatedMassHelper.ComponentChemicalFormulaString;
      }
      else
      {
        Formula = string.Empty;
      }
      // The remaining defaults give a singly charged positive ion of a chemical formula with no
      // adduct and an adduct level of One, which matches the Default declared on the base class so
      // the level stays hidden.
      FormulaType = FormulaType.ChemicalFormula;
      ChemicalPolarity = Polarity.Positive;
      Charge = 1;
      FormulaAdductConcentration = AdductConcentration.One;
      AdductIdentity = string.Empty;
    }

    #region Override methods

    /// <summary>Abstract accessor to pass the generic type as type info</summary>
    public override Type CustomVariableProviderType => typeof(T);

    #endregion
  }
}
