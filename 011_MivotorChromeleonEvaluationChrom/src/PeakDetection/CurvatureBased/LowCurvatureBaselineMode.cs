using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
  /// <summary>
  /// Enumeration of supported baseline modes for low curvature base lines.
  /// </summary>
  public enum LowCurvatureBaselineMode
  {
    /// <summary>
    /// Undefined
    /// </summary>
    UnknownEnumValue = 0,

    /// <summary>
    /// Base lines are simple straight lines, as well as the perpendicular drop lines from a peak start to its nearest base line.
    /// </summary>
    SkimSingle = 1,

    /// <summary>
    /// Base lines are simple straight lines, as well as the perpendicular drop lines from a peak start to its nearest base line.
    /// In addition it is iteratively checked, if any of the riders intersect in a sub-range. In this case, both base lines are
    /// replaced by the tangent/tangents of the intersection.
    /// </summary>
    SkimRecursively,

    /// <summary>
    /// No baselines are calculated, riders are left untouched.
    /// </summary>
    Off
  }
}
