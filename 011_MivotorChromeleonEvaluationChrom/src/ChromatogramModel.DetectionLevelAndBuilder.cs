namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
  /// <summary>
  /// Enumeration describing on which level <see cref="IDetectionParameter"/> objects can be found.
  /// </summary>
  public enum DetectionParametersLevel
  {
    /// <summary>Undefined.</summary>
    None,
    /// <summary>Detection parameters are on processing method level.</summary>
    ProcessingMethod,
    /// <summary>Detection parameters are on ms-detection setup level.</summary>
    MsDetection,
  /// <summary>Detection parameters are on component mass trace level.</summary>
    ComponentMassTrace,
  }

  /// <summary>
  /// Rebuild operations for a chromatogram model, plus queries about its validation and evaluation
  /// state.
  /// </summary>
  internal interface IChromatogramModelBuilder
  {
    void Rebuild(ChromatogramModel model);

    void RebuildOnly(ChromatogramModel model);

    void RebuildSignalReader(ChromatogramModel model);

    void RebuildNotEvaluated(ChromatogramModel model);

    bool ValidateModel(ChromatogramModel model);

    bool IsEvaluated(ChromatogramModel model);
  }
}
