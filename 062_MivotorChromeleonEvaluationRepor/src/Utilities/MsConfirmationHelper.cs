#region using

using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration.IntegrationTypes;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using DataPoint = Mivotor.Chromeleon.RawData.DataPoint;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
  /// <summary>
  /// Contains helper methods to perform confirmation of MS component assignment.
  /// </summary>
  public class MsConfirmationHelper
  {
    /// <summary>
    /// Possible peak confirmation results.
    /// </summary>
    public enum ConfirmationResult
    {
      /// <summary>
      /// The order of values runs from no result to full confirmation; the numeric values are
      /// implicit except None.
      /// </summary>
      None = 0, // Peak confirmation function has not been set
      ComponentNotFound, // Component is not found in the quan trace
      ComponentFound, // Component is found but peak ratio identity has not been confirmed
      Unconfirmed, // Component is assigned to the peak of the quan trace but peak ratio test failed
      Confirmed // The peak has passed peak ratio test
    }

    /// <summary>
    /// Outcome of ms confirmation.
    /// </summary>
    public struct MsConfirmationResult
    {
      private ConfirmationResult m_ConfirmationResult;
      /// <summary>
      /// Confirmation result.
      /// </summary>
      public ConfirmationResult ConfirmationResult => m_ConfirmationResult;

      private string m_ResultDetails;
      /// <summary>
      /// Result details.
      /// </summary>
      public string ResultDetails => m_ResultDetails;

      /// <summary>
      /// Creates new msconfirmation result.
      /// </summary>
      /// <param name="result">ConfirmationResult</param>
      /// <param name="resultDetails">Result details</param>
      public MsConfirmationResult(ConfirmationResult result, string resultDetails)
      {
        m_ConfirmationResult = result;
        m_ResultDetails = resultDetails;
      }
    }

    /// <summary>
    /// Confirms MS component assignment.
    /// </summary>
    /// <param name="injection">Injection.</param>
    /// <param name="component">Component.</param>
    /// <returns>MsConfirmationResult</returns>
    [SuppressMessage("Mivotor Code Analysis", "DndRule017:A source file must not exceed a maxium of 700 lines.",
      Justification = "Grandfathered in, See BugId: gxCDS00311173")]
    public static MsConfirmationResult Confirm(IInjection injection, IComponent component)
    {
      if (injection == null)
      {
        throw new ArgumentNullException("injection");
      }

      if (component == null)
      {
        throw new ArgumentNullException("component");
      }

      // Components without any mass traces are reported as not found before trace creation is
      // attempted.
      if (!ComponentTraces.HasAnyComponentMassTracesSpecified(component))
      {
        return new MsConfirmationResult(ConfirmationResult.ComponentNotFound,
          ReportUtilityResources.ErrNoMassTracesSpecified);
      }

      ComponentTraces traces = ComponentTraces.CreateComponentMassTraces(component);
      if (traces == null) // Shall never happen, but you never know
      {
        return new MsConfirmationResult(ConfirmationResult.ComponentNotFound,
          ReportUtilityResources.ErrNoMassTracesSpecified);
      }

      string error;
      IPeak referencePeak = null;

      // First, find the reference peak on the quan trace first
      if (traces.QuantificationChannel != null)
      {
        referencePeak = GetQuantificationPeak(injection, traces, out error);
      }
      else
      {
        referencePeak = GetConfirmationPeak(injection, traces, 0, out error);
      }

      // Without a reference peak nothing can be compared, so this counts as not found rather than
      // unconfirmed.
      if (referencePeak == null)
      {
        return new MsConfirmationResult(ConfirmationResult.ComponentNotFound, error);
      }

      // Next, check all the other traces
      for (int channelIndex = 1; channelIndex < traces.Channels.Count; channelIndex++)
      {
        IPeak confirmationPeak = GetConfirmationPeak(injection, traces, channelIndex, out error);
        if (confirmationPeak == null)
        {
          return new MsConfirmationResult(ConfirmationResult.Unconfirmed, error);
        }

        if (!IsConfirmed(referencePeak, confirmationPeak, traces, channelIndex, out error))
        {
          return new MsConfirmationResult(ConfirmationResult.Unconfirmed, error);
        }
      }

      // Also reached when only one channel exists, so a single-trace component is confirmed once
      // its reference peak is found.
      return new MsConfirmationResult(ConfirmationResult.Confirmed, string.Empty);
    }


    /// <summary>
    /// Calculates the ratio of given peaks. Result depends on integration type of the component.
    /// </summary>
    /// <param name="referencePeak">Peak #1</param>
    /// <param name="confirmationPeak">Peak #2</param>
    /// <param name="component">Component</param>
    /// <returns>Peak ratio of #2 to #1. If calculation fails for some reason, returns null.</returns>
    public static double? CalculateConfirmationRatio(IPeak referencePeak, IPeak confirmationPeak, IComponent component)
    {
      if (referencePeak == null || confirmationPeak == null || component == null)
      {
        return null;
      }

      // Divisions are not guarded: a zero reference area or height yields infinity or NaN instead
      // of null.
      switch (component.Integration.Type)
      {
        case IntegrationType.Area:
          return confirmationPeak.Area / referencePeak.Area;

        case IntegrationType.Height:
          return confirmationPeak.Height / referencePeak.Height;

        // Each area is divided by its apex retention time before the ratio is taken, e.g. areas 10
        // and 6 at apex 2.0 and 3.0 give 5 and 2, so the ratio is 0.4.
        case IntegrationType.CEArea:
          double area1 = referencePeak.Area / referencePeak.ApexPoint.X;
          double area2 = confirmationPeak.Area / confirmationPeak.ApexPoint.X;
          return area2 / area1;

        case IntegrationType.RelativeArea:
          return CalculateRelativeRatio(referencePeak, confirmationPeak, component, new AreaIntegrationType());

        case IntegrationType.RelativeHeight:
          return CalculateRelativeRatio(referencePeak, confirmationPeak, component, new HeightIntegrationType());

        default:
          return null;
      }
    }

    /// <summary>
    /// Returns the quantification peak of given injection.
    /// </summary>
    /// <param name="injection">Injection</param>
    /// <param name="componentTraces">Component traces</param>
    /// <param name="errorDescription">If generating channel or trace fails, formatted error message. Otherwise null.</param>
    /// <returns>
    /// Peak if the component is assigned to the peak of the quan channel
    /// Error details, if that's not the case.
    /// </returns>
    public static IPeak GetQuantificationPeak(IInjection injection, ComponentTraces componentTraces,
      out string errorDescription)
    {
      IChannel channel = componentTraces.QuantificationChannel;
      if (channel == null)
      {
        errorDescription = ReportUtilityResources.ErrCantCreateQuanTrace;
        return null;
      }

      IChromatogram trace = injection.TryGetChromatogram(channel);
      if (trace == null)
      {
        errorDescription = ReportUtilityResources.ErrCantCreateQuanTrace;
        return null;
      }

      // A trace can exist yet carry an error; its message is appended to the generic text.
      if (trace.Error != null)
      {
        errorDescription = ReportUtilityResources.ErrCantCreateQuanTrace + trace.Error.Message;
        return null;
      }

      IPeak quantificationPeak = TryFindAssignedPeak(trace, componentTraces.Component);
      if (quantificationPeak == null) // not found assigned to a peak
      {
        errorDescription = ReportUtilityResources.ErrComponentNotFoundInQuanTrace;
        return null;
      }

      // We found a peak
      errorDescription = null;
      return quantificationPeak;
    }

    /// <summary>
    /// Returns the confirmation peak of given injection.
    /// </summary>
    /// <param name="injection">Injection</param>
    /// <param name="traces">Traces</param>
    /// <param name="traceIndex">Index of the trace in traces</param>
    /// <param name="errorDescription">If generating channel or trace fails, formatted error message. Otherwise null.</param>
    /// <returns>
    /// IPeak if the component is assigned to a peak of the channel
    /// Error details, if that's not the case.
    /// </returns>
    public static IPeak GetConfirmationPeak(IInjection injection, ComponentTraces traces, int traceIndex,
      out string errorDescription)
    {
      // An out-of-range index is reported through the message with the index itself, not thrown.
      if (traceIndex < 0 || traceIndex >= traces.Channels.Count)
      {
        errorDescription = string.Format(ReportUtilityResources.ErrCantCreateConfTrace,
          traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture));
        return null;
      }

      IChannel channel = traces.Channels[traceIndex];
      IChromatogram confirmationTrace = injection.TryGetChromatogram(channel);
      if (confirmationTrace == null)
      {
        errorDescription = string.Format(ReportUtilityResources.ErrCantCreateConfTrace,
          traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture));
        return null;
      }

      if (confirmationTrace.Error != null)
      {
        errorDescription = string.Format(ReportUtilityResources.ErrCantCreateConfTrace,
          traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture)) + confirmationTrace.Error.Message;
        return null;
      }

      IPeak confirmationPeak = TryFindAssignedPeak(confirmationTrace, traces.Component);
      if (confirmationPeak == null) // not found assigned to a peak
      {
        errorDescription = string.Format(ReportUtilityResources.ErrComponentNotFoundInConfTrace,
          traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture));
        return null;
      }

      // We found a peak
      errorDescription = null;
      return confirmationPeak;
    }

    #region private helper methods

    /// <summary>
    /// Checks if confirmation peak has an assigned peak of the component.
    /// </summary>
    /// <param name="referencePeak">Reference peak</param>
    /// <param name="confirmationPeak">Confirmation peak</param>
    /// <param name="componentTraces">Traces</param>
    /// <param name="traceIndex">Trace index</param>
    /// <param name="errorDescription">Error description. If return value is true, then error description is null.</param>
    /// <returns>TRUE if all tests are passed, FALSE otherwise</returns>
    private static bool IsConfirmed(IPeak referencePeak, IPeak confirmationPeak, ComponentTraces componentTraces,
      int traceIndex, out string errorDescription)
    {
      // Let's check if peak ratio test matches
      if (traceIndex < 0 || traceIndex >= componentTraces.Channels.Count)
      {
        errorDescription = string.Format(ReportUtilityResources.ErrCantCreateConfTrace,
          traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture));
        return false;
      }

      IMassTraceSettings traceSettings = GetMassTraceSettings(componentTraces.Component,
        componentTraces.Channels[traceIndex]);
      if (traceSettings == null)
      {
        errorDescription = string.Format(ReportUtilityResources.ErrCantCreateConfTrace,
          traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture));
        return false;
      }

      // When the peak ratio test is disabled the channel passes without any ratio or co-elution
      // check.
      if (traceSettings.PeakRatio.Enabled)
      {
        double? ratio = CalculateConfirmationRatio(referencePeak, confirmationPeak, componentTraces.Component);
        if (ratio == null)
        {
          errorDescription = string.Format(ReportUtilityResources.ErrCantCalculatePeakRatioForConfTrace,
            traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture));
          return false;
        }

        if (!IsRatioWithinTolerance(ratio.Value, traceSettings))
        {
          errorDescription = string.Format(ReportUtilityResources.ErrWrongPeakRatioForConfTrace,
            traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture));
          return false;
        }

        // Co-elution is only tested inside the enabled peak ratio branch, after the ratio has
        // passed.
        if (!IsIonCoelutionWithinTolerance(referencePeak, confirmationPeak, traceSettings))
        {
          errorDescription = string.Format(ReportUtilityResources.ErrIonCoelutionFailedForConfTrace,
            traceIndex.ToString(System.Globalization.CultureInfo.CurrentCulture));
          return false;
        }
      }

      // Everything is fine
      errorDescription = null;
      return true;
    }

    /// <summary>
    /// Finds a peak of the chromatogram that is assigned to the component.
    /// </summary>
    /// <param name="chromatogram">Chromatogram.</param>
    /// <param name="component">Component.</param>
    /// <returns>If found a peak assigned to the component, returns that peak. Otherwise null.</returns>
    private static IPeak TryFindAssignedPeak(IChromatogram chromatogram, IComponent component)
    {
      if (chromatogram == null || component == null)
      {
        return null;
      }

      return chromatogram.Peaks.GetPeakOfComponent(component);
    }

    /// <summary>
    /// Gets mass trace info (peak ratio and min peak width) for a given channel.
    /// </summary>
    /// <param name="component">Component</param>
    /// <param name="channel">Channel</param>
    /// <returns>Returns mass trace settings for the given channel. If not found, returns null.</returns>
    private static IMassTraceSettings GetMassTraceSettings(IComponent component, IChannel channel)
    {
      IMassTraceExtractionSettings massTraceExtractionSettings = component.MassTraceExtractionSettings;
      // The first setting whose Id matches the channel trace id is used; later duplicates are
      // ignored.
      foreach (var settings in massTraceExtractionSettings.MassTraceSettingsList)
      {
        if (settings.Id == channel.TraceId)
        {
          return settings;
        }
      }

      return null;
    }

    /// <summary>
    /// Calculates ratio of relative integrator  for the given peaks.
    /// </summary>
    /// <param name="referencePeak">Reference peak</param>
    /// <param name="confirmationPeak">Confirmation peak</param>
    /// <param name="component">Component</param>
    /// <param name="integrationType">Integration type to be used in conjunction with concentration.</param>
    /// <returns>Ratio of relative integrations. Returns null in case of any failure.</returns>
    private static double? CalculateRelativeRatio(IPeak referencePeak, IPeak confirmationPeak, IComponent component,
      IIntegrationType integrationType)
    {
      // Both responses come from the same relative integrator, so the component's relative
      // reference applies to both peaks equally.
      RelativeIntegrationType relative = new RelativeIntegrationType(integrationType, component.Integration);
      double relative1st = relative.GetResponse(referencePeak);
      double relative2nd = relative.GetResponse(confirmationPeak);

      return relative2nd / relative1st;
    }

    /// <summary>
    /// Tests if calculated ratio is within the tolerance defined in trace settings.
    /// </summary>
    /// <param name="ratio">Calculated ratio.</param>
    /// <param name="traceSettings">Trace settings.</param>
    /// <returns>TRUE if within tolerance, FALSE otherwise.</returns>
    private static bool IsRatioWithinTolerance(double ratio, IMassTraceSettings traceSettings)
    {
      IPeakRatio peakRatio = traceSettings.PeakRatio;

      double lowLimit = 0;
      double highLimit = 0;

      // The conversion to double is needed here to avoid wrong comparisons with PPM!
      if (peakRatio.WindowType == WindowInterpretation.Absolute)
      {
        lowLimit = ((double) peakRatio.Target - (double) peakRatio.WindowWidth) / 100.0;
        highLimit = ((double) peakRatio.Target + (double) peakRatio.WindowWidth) / 100.0;
      }
      else // ppm
      {
        double percent = ((double) peakRatio.Target * (double) peakRatio.WindowWidth) / 100.0;
        lowLimit = ((double) peakRatio.Target - percent) / 100.0;
        highLimit = ((double) peakRatio.Target + percent) / 100.0;
      }

      // Both limits are inclusive.
      if (ratio >= lowLimit && ratio <= highLimit)
      {
        return true;
      }

      return false;
    }

    private static bool IsIonCoelutionWithinTolerance(IPeak referencePeak, IPeak confirmationPeak,
      IMassTraceSettings traceSettings)
    {
      // Only the absolute apex time difference counts, so the order of the peaks does not matter.
      double timeDiff = referencePeak.ApexPoint.X - confirmationPeak.ApexPoint.X;
      double retentionTimeDifference = traceSettings.PeakRatio.IonCoelution.Value.Value;
      return Math.Abs(timeDiff) <= retentionTimeDifference;
    }
    #endregion
  }
}
