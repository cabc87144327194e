#region using

using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
  /// <summary>
  /// Holds information that can be used for peak sorting.
  /// </summary>
  public class PeakInfo
  {
    /// <summary>
    /// Creates a new instance for a specified peak.
    /// </summary>
    /// <param name="peak">Peak</param>
    public PeakInfo(IPeak peak)
    {
      // For a peak the identification is taken from the peak's assignment and may be null.
      Peak = peak;
      if (peak != null)
      {
        PeakIdentification = peak.AssignedPeakIdentification;
      }
    }

    /// <summary>
    /// Creates a new instance for a specified peak identification.
    /// </summary>
    /// <param name="peakIdentification">Peak identification (can be a component or UnidentifiedPeakGroup)</param>
    public PeakInfo(IPeakIdentification peakIdentification)
    {
      PeakIdentification = peakIdentification;
    }

    /// <summary>
    /// Peak (can be null if instance was created via PeakIdentification constructor).
    /// </summary>
    public IPeak Peak { get; private set; }

    /// <summary>
    /// Peak identification (can be a component or UnidentifiedPeakGroup).
    /// </summary>
    public IPeakIdentification PeakIdentification { get; private set; }

    /// <summary>
    /// Name of peak or peak identification.
    /// </summary>
    public string Name
    {
      get
      {
        // The peak name has priority over the identification name.
        if (Peak != null)
        {
          return Peak.Name;
        }

        if (PeakIdentification != null)
        {
          return (string)PeakIdentification.Name;
        }

        return string.Empty;
      }
    }

    /// <summary>
    /// retention time.
    /// If peak is present, its retention time will be returned,
    /// otherwise, for component that peak identification is referring to; component's retention time.
    /// For unidentified peak group: start time will be returned.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Maintainability",
      "CA1502:AvoidExcessiveComplexity",
      Justification = "Grandfathered.")]
    public double? RetentionTime
    {
      get
      {
        //retention time of peak
        if (Peak != null)
        {
          return Peak.ApexPoint.X;
        }

        //retention time of Component or start time for unidentified peak group (will return null if PeakIdentification is neither of them).
        IComponent component = PeakIdentification as IComponent;
        if (component != null)
        {
          return component.Retention.AbsoluteRetentionTime;
        }

        // Groups report their start time, not an apex.
        IUnidentifiedPeakGroup group = PeakIdentification as IUnidentifiedPeakGroup;
        if (group != null)
        {
          double? res = group.StartTime?.Value;
          return res;
        }
        // Null when there is neither a peak nor a component or group identification.
        return null;
      }
    }
  }
}
