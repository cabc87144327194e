namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  using Mivotor.Common.ReportFormula.Categories;

  /// <summary>
  /// Parameters for the calibration level name variable.
  /// </summary>
  internal class CalibrationLevelNameParameters : ParameterContainer
  {
    /// <summary>
    /// The index of the calibration level.
    /// </summary>
    [Parameter(0, Default = 0, HiddenIfDefault = true)]
    [Numeric(0, 10000, 0)]
    public int Index { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalibrationLevelNameParameters" /> class.
    /// </summary>
    public CalibrationLevelNameParameters()
    {
      // 0 is the default and is hidden in the formula; the editor control reads it as "current
      // injection".
      Index = 0;
    }
  }
}
