using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming
{
  /// <summary>
  /// Basic information to skim a peak group and compute new baselines.
  /// </summary>
  interface ISkimming
  {
    /// <summary>
    /// Computes the rider baseline for a main peak between start and end. minTime and maxTime bound
    /// the search range around that span.
    /// </summary>
    RiderBaseline GetBaseline(IDerivatives derivatives, IPeak mainPeak, double minTime, double start, double end, double maxTime);

    /// <summary>
    /// Alters rider list and baseline in order to skim the given peak group at the left side.
    /// </summary>
    /// <param name="derivatives">source signal</param>
    /// <param name="mainPeak">main peak of the group</param>
    /// <param name="baseline">group baseline</param>
    /// <param name="riders">left riders (or no riders) of the main peak</param>
    void SkimLeftRiders(IDerivatives derivatives, Peak mainPeak, DataPointLine baseline,
      IList<Peak> riders);

    /// <summary>
    /// Alters rider list and baseline in order to skim the given peak group at the right side.
    /// </summary>
    /// <param name="derivatives">source signal</param>
    /// <param name="mainPeak">main peak of the group</param>
    /// <param name="baseline">group baseline</param>
    /// <param name="riders">right riders (or no riders) of the main peak</param>
    void SkimRightRiders(IDerivatives derivatives, Peak mainPeak, DataPointLine baseline,
      IList<Peak> riders);
  }
}
