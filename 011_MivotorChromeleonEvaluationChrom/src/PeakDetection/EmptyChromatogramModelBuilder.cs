namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection
{
  /// <summary>
  /// Chromatogram model builder that does nothing. Used when peak detection is off.
  /// </summary>
  internal class EmptyChromatogramModelBuilder : ChromatogramModelBuilder
  {
    protected override void DetectPeaks(ChromatogramModel model)
    {
      // Marks the peak list valid without detecting any peaks.
      model.PeakListIsValid = true;
    }

    protected override void ComputeInflectionPoints(ChromatogramModel model)
    { }
  }
}
