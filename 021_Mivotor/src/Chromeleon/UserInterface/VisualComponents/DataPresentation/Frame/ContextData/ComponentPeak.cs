/*
 * Presents a component's expected position as a synthetic, zero-height rider peak, so that it can
 * be handled wherever an IPeak is expected. The retention time comes from the component's mass
 * trace extraction settings when those supply one and do not defer to retention time. Otherwise it
 * comes from the component's absolute retention time, and it is 0 when neither is available. The
 * half-width of the window is chosen the same way, and a percent window is converted into time
 * units. StartPoint and EndPoint are the retention time minus and plus that half-width, and the
 * nested rider baseline reuses them. Every time-based member recomputes its value from Component
 * on each access, so later changes to the component's settings show up at once.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
  public class ComponentPeak : IPeak
  {
    #region ComponentRiderBaseline class

    /// <summary>
    /// A Valley-type rider baseline that spans the owning peak's own StartPoint and EndPoint. Its
    /// slopes, area and signal are all zero. It keeps a back reference rather than copies of the
    /// points, so its endpoints always follow the component's current retention settings.
    /// </summary>
    private class ComponentRiderBaseline : IRiderBaseline
    {
      private ComponentPeak PlotPeak { get; set; }

      public ComponentRiderBaseline(ComponentPeak plotPeak)
      {
        PlotPeak = plotPeak;
      }

      public RiderBaselineType BaselineType { get { return RiderBaselineType.Valley; } }
      public DataPoint EndPoint { get { return PlotPeak.EndPoint; } }
      public double EndSlope { get { return 0; } }
      public double GetArea(double startTime, double endTime) { return 0; }
      public DataPoint StartPoint { get { return PlotPeak.StartPoint; } }
      public double SignalValue(double x) { return 0; }
      public double StartSlope { get { return 0; } }
    }

    #endregion

    /// <summary>
    ///  Gets the Component object associated with this peak.
    /// </summary>
    public IComponent Component { get; private set; }

    public ComponentPeak(IComponent component, IChromatogram chromatogram)
    {
      Component = component;
      Chromatogram = chromatogram;
      // Runs after Component is assigned. The baseline reads the owning peak only lazily, when its
      // StartPoint or EndPoint is requested.
      RiderBaseline = new ComponentRiderBaseline(this);
    }

    /// <summary>
    /// The extraction time takes priority only when its inner Value is non-null and
    /// UseRetentionTime is false. For example, an extraction time of 4.2 with UseRetentionTime
    /// false returns 4.2 even if the absolute retention time is 5.0. Otherwise
    /// AbsoluteRetentionTime is used, and the result is 0 when neither source is set.
    /// </summary>
    private double GetComponentRetentionTime()
    {
      var extractionTime = Component.MassTraceExtractionSettings;
      if (extractionTime != null
          && extractionTime.ExtractionWindow != null
          && extractionTime.ExtractionWindow.ExtractionTime != null)
      {
        if (extractionTime.ExtractionWindow.ExtractionTime.Value != null
            && !extractionTime.ExtractionWindow.UseRetentionTime)
        {
          return extractionTime.ExtractionWindow.ExtractionTime.Value.Value;
        }
      }

      if (Component.Retention != null
          && Component.Retention.AbsoluteRetentionTime != null)
      {
        return Component.Retention.AbsoluteRetentionTime.Value;
      }

      return 0;
    }

    /// <summary>
    /// Returns the half-width that is applied on each side of retentionTime. The extraction window
    /// wins under the same rule as the extraction time, this time keyed on UseRetentionWindow. The
    /// Component.Window fallback also requires Component.Retention to be non-null.
    /// </summary>
    private double GetComponentWindow(double retentionTime)
    {
      WindowInterpretation windowInterpretation = WindowInterpretation.Absolute;
      double extractionWindow = 0;
      bool useExtractionWindow = false;

      var extractionTime = Component.MassTraceExtractionSettings;
      if (extractionTime != null
          && extractionTime.ExtractionWindow != null
          && extractionTime.ExtractionWindow.ExtractionWindow != null)
      {
        if (extractionTime.ExtractionWindow.ExtractionWindow.Value != null
            && !extractionTime.ExtractionWindow.UseRetentionWindow)
        {
          windowInterpretation = extractionTime.ExtractionWindow.ExtractionWindowInterpretation;
          extractionWindow = extractionTime.ExtractionWindow.ExtractionWindow.Value.Value;
          useExtractionWindow = true;
        }
      }

      if (!useExtractionWindow
          && Component.Retention != null
          && Component.Window != null
          && Component.Window.Width != null
          && Component.Window.Width.Value != null)
      {
        windowInterpretation = Component.Window.Interpretation;
        extractionWindow = Component.Window.Width.Value.Value;
      }

      // A percent width is scaled by the retention time: a retention time of 5.0 with a 10 percent
      // window gives 0.5, so the peak spans 4.5 to 5.5. When the width is not positive or the
      // retention time is not positive, the width is returned unchanged.
      if (extractionWindow > 0 && windowInterpretation == WindowInterpretation.Percent && retentionTime > 0)
      {
        return retentionTime * (extractionWindow/100.0);
      }

      return extractionWindow;
    }

    #region IPeak Members

    public string AIAEndDetectionCode { get { return string.Empty; } }
    public string AIAStartDetectionCode { get { return string.Empty; } }
    /// <summary>
    /// The apex sits at the expected retention time with zero height, which matches Height being 0.
    /// </summary>
    public DataPoint ApexPoint { get { return new DataPoint(GetComponentRetentionTime(), 0); } }
    public double Area { get { return 0;} }
    public IComponent AssignedComponent { get { return Component;} }
    public IPeakIdentification AssignedPeakIdentification { get { return Component;} }
    // ReSharper disable FieldNameNotMatchingTypeNameConvention
    private static readonly List<Guid> s_EmptyCandidateComponentCopiedIds = new List<Guid>();
    // ReSharper restore FieldNameNotMatchingTypeNameConvention

    public IList<Guid> CandidateComponentCopiedIds { get { return s_EmptyCandidateComponentCopiedIds; } }
    public IChromatogram Chromatogram { get; private set;}
    public double ComputeArea(double startTime, double endTime) { return 0; }
    public DataPoint? EndIntegrationPoint { get { return null; } }
    /// <summary>
    /// The right edge is the retention time plus the computed half-width, recomputed on each read.
    /// </summary>
    public DataPoint EndPoint
    {
      get
      {
        double retentionTime = GetComponentRetentionTime();
        double window = GetComponentWindow(retentionTime);

        return new DataPoint(retentionTime + window, 0);
      }
    }
    public double? ExpectedTime { get { return GetComponentRetentionTime(); } }
    /// <summary>
    /// Unlike GetComponentWindow, this returns the raw width with no percent conversion. The
    /// extraction branch is taken even when its Value is null, and in that case it returns null
    /// without trying Component.Window.
    /// </summary>
    public double? ExpectedWindow
    {
      get
      {
        if (Component.MassTraceExtractionSettings != null
            && Component.MassTraceExtractionSettings.ExtractionWindow != null
            && Component.MassTraceExtractionSettings.ExtractionWindow.ExtractionWindow != null
            && !Component.MassTraceExtractionSettings.ExtractionWindow.UseRetentionWindow)
        {
          return Component.MassTraceExtractionSettings.ExtractionWindow.ExtractionWindow.Value;
        }

        if (Component.Retention != null
            && Component.Window != null
            && Component.Window.Width != null)
        {
          return Component.Window.Width.Value;
        }

        return null;
      }
    }
    /// <summary>
    /// The left width, the right width and the full width all ignore relativeHeight and report
    /// ExpectedWindow.
    /// </summary>
    public double? GetLeftWidth(double relativeHeight) { return ExpectedWindow; }
    /// <summary>
    /// Always succeeds, and it returns the window edges at every relative height.
    /// </summary>
    public bool GetLineAtRelativeHeight(double relativeHeight, out DataPoint? left, out DataPoint? right)
    {
      left = StartPoint;
      right = EndPoint;
      return true;
    }
    public double? GetRightWidth(double relativeHeight) { return ExpectedWindow; }
    public double? GetTimeOfRelativeHeight(double relativeHeight, PeakSide side) { return GetComponentRetentionTime(); }
    public double? GetWidth(double relativeHeight) { return ExpectedWindow; }
    public double Height { get { return 0; } }
    public bool Is(PeakTypes types) { return false; }
    public bool IsRider { get { return true; } }
    /// <summary>
    /// The offset is proportional to the apex time itself, not to the window. An apex of 5.0 gives
    /// 4.5 here, 2.5 for the 50 percent point and 4.75 for the 5 percent point.
    /// </summary>
    public DataPoint? Left10PercentPoint
    {
      get
      {
        double apexTime = GetComponentRetentionTime();

        return new DataPoint(apexTime - apexTime*0.1, 0);
      }
    }
    public DataPoint? Left50PercentPoint
    {
      get
      {
        double apexTime = GetComponentRetentionTime();

        return new DataPoint(apexTime - apexTime*0.5, 0);
      }
    }
    public DataPoint? Left5PercentPoint
    {
      get
      {
        double apexTime = GetComponentRetentionTime();

        return new DataPoint(apexTime - apexTime*0.05, 0);
      }
    }
    public double? LeftLimitArea { get { return null; } }
    public DataPoint? LeftTangentPoint { get { return null; } }
    public double? LeftTangentSlope { get { return null; } }
    public bool Manipulated { get { return false; } }
    public bool ManuallyAssigned { get { return false; } }
    public double? MatrixArea { get { return null; } }
    public double? MatrixHeight { get { return null; } }
    public string Name { get { return Component.Name; } }
    /// <summary>
    /// The peak number is taken from the component's RelativeId.
    /// </summary>
    public int Number { get { return Component.RelativeId; } }
    public IPeak ReferencePeak { get { return null; } }
    public double ReferenceTime { get { return 0; } }
    public IRiderBaseline RiderBaseline { get; private set; }
    /// <summary>
    /// The right-hand points mirror the left ones: an apex of 5.0 gives 5.5 here, 7.5 for the 50
    /// percent point and 5.25 for the 5 percent point.
    /// </summary>
    public DataPoint? Right10PercentPoint
    {
      get
      {
        double apexTime = GetComponentRetentionTime();

        return new DataPoint(apexTime + apexTime*0.1, 0);
      }
    }
    public DataPoint? Right50PercentPoint
    {
      get
      {
        double apexTime = GetComponentRetentionTime();

        return new DataPoint(apexTime + apexTime*0.5, 0);
      }
    }
    public DataPoint? Right5PercentPoint
    {
      get
      {
        double apexTime = GetComponentRetentionTime();

        return new DataPoint(apexTime + apexTime*0.05, 0);
      }
    }
    public double? RightLimitArea { get { return null; } }
    public DataPoint? RightTangentPoint { get { return null; } }
    public double? RightTangentSlope { get { return null; } }
    public DataPoint? StartIntegrationPoint { get { return null; } }
    /// <summary>
    /// The left edge is the retention time minus the half-width, which can fall below zero when the
    /// window exceeds the retention time.
    /// </summary>
    public DataPoint StartPoint
    {
      get 
      {
        double retentionTime = GetComponentRetentionTime();
        double window = GetComponentWindow(retentionTime);

        return new DataPoint(retentionTime-window, 0);
      }
    }
    public PeakTypes Type { get { return PeakTypes.None; } }
    public string TypeCode { get { return string.Empty; } }

    #endregion
  }
}
