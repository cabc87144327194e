#region Using directives

using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Mivotor.Common.ReportFormula.Categories;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation
{
  /// <summary>Container for a user inputs for CalculateMass.</summary>
  public abstract class CalculatedMassParameters : ParameterContainer
  {
    /// <summary>Abstract accessor to pass the generic type as type info</summary>
    public abstract Type CustomVariableProviderType { get; }

    /// <summary>The composite formula to evalaute</summary>
    [Parameter(0)]
    public string Formula { get; set; }

    /// <summary>How to intepret the formula (chemical or peptide)</summary>
    [Parameter(1)]
    public FormulaType FormulaType { get; set; }

    /// <summary>Ion polarity</summary>
    [Parameter(2)]
    public Polarity ChemicalPolarity { get; set; }

    /// <summary>Number of charges</summary>
    [Parameter(3)]
    public int Charge { get; set; }

    /// <summary>Custom Ion identity to add or remove.</summary>
    [Parameter(4)]
    public string AdductIdentity { get; set; }

    /// <summary>Custom Ion value to use.</summary>
    [Parameter(5, Default = AdductConcentration.One, HiddenIfDefault = true)]
    public AdductConcentration FormulaAdductConcentration { get; set; }
  }
}
