namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  using Mivotor.Common.ReportFormula.Categories;
  using Mivotor.Common.Globalization;

  /// <summary>
  /// Parameters for spectra library file.
  /// </summary>
  [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.ProcessingMethodVariableResources")]
  internal class SpectraLibraryParameters : ParameterContainer
  {
    /// <summary>
    /// The index of the spectra library file: 1..1000
    /// </summary>
    [Parameter(0, Default = 1)]
    [Numeric(1, 1000, 0)]
    [GlobalizedProperty(DisplayNameId = "PARAMETER_SPECTRA_LIBRARY_INDEX")]
    public int Index { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectraLibraryParameters" /> class.
    /// </summary>
    public SpectraLibraryParameters()
    {
      // Matches the attribute default of 1; index 0 is outside the allowed 1..1000 range.
      Index = 1;
    }
  }
}
