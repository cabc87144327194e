namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  using System.ComponentModel;
  using Mivotor.Common.ReportFormula.Categories;
  using Mivotor.Common.Globalization;

  /// <summary>
  /// Parameters for the UV fixed background subtraction range.
  /// </summary>
  [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.ProcessingMethodVariableResources")]
  internal class UVFixedRangeParameters : ParameterContainer
  {
    /// <summary>
    /// Parameter values for the fixed range that should be used.
    /// </summary>
    [TypeConverter(typeof(ChoiceConverter))]
    public enum RangeMode
    {
      /// <summary>
      /// Use the first range.
      /// </summary>
      [Choice("1st", "CHOICE_UV_FIRST_FIXED_RANGE", typeof(ProcessingMethodVariableResources))]
      FirstRange,

      /// <summary>
      /// Use the second range.
      /// </summary>
      [Choice("2nd", "CHOICE_UV_SECOND_FIXED_RANGE", typeof(ProcessingMethodVariableResources))]
      SecondRange
    }

    /// <summary>
    /// Which range to use.
    /// </summary>
    [Parameter(0, Default = RangeMode.FirstRange)]
    [GlobalizedProperty(DisplayNameId = "PARAMETER_UV_FIXED_BACKGROUND_SUBTRACTION_RANGE")]
    public RangeMode Range { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="UVFixedRangeParameters" /> class.
    /// </summary>
    public UVFixedRangeParameters()
    {
      // Matches the attribute default, so a formula without an argument selects the first range.
      Range = RangeMode.FirstRange;
    }

    /// <summary>
    /// Makes the default header formula.
    /// </summary>
    /// <param name="call">The variable call.</param>
    /// <returns>A header formula source code string in unlocalized English.</returns>
    public override string GetHeaderFormula(VariableCall call)
    {
      // The range keyword, "1st" or "2nd", is added to the default header so headers for the two
      // ranges differ.
      return ChoiceHelper.ExtendHeaderFormula(base.GetHeaderFormula(call), ChoiceHelper.ToFormulaString(Range));
    }
  }
}
