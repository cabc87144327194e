/*
 * Checks whether the apexes of a component's charge-state variants line up in time, as a pass/fail
 * confirmation and as a report value. Both Confirm and Compute collect the processing-method
 * components that share the component's Group value and carry a charge, and build mass traces for
 * each. For a confirming peak index, GetPeakApexes reads one apex X position per charge state, and
 * CalculateStandardDeviation measures their spread. Confirm walks every confirming peak index and
 * records error texts in m_ErrorDescriptions, while Compute evaluates one index chosen by the
 * report argument.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
  internal class ApexAlignmentScoring : IScoring
  {
    public const string PeakApexStdDevId = "peakApexStdDev";
    private readonly List<string> m_ErrorDescriptions = new List<string>();

    public IEnumerable<string> ErrorDescriptions
    {
      get { return m_ErrorDescriptions; }
    }

    public bool Confirm(IChromatogram chromatogram, IComponent component, IEnumerable<IValue> parameters)
    {
      if (chromatogram == null)
        throw new ArgumentNullException("chromatogram");
      if (component == null)
        throw new ArgumentNullException("component");
      if (parameters == null)
        throw new ArgumentNullException("parameters");

      var injection = chromatogram.Injection;
      if (injection == null)
      {
        m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoInjection);
        return false;
      }

      var chromatographicMethod = ComponentHelper.GetProcessingMethod(component);
      if (chromatographicMethod == null)
      {
        m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoProcessingMethod);
        return false;
      }

      // The filter keeps the component itself too when it has a charge, since it shares its own
      // Group value.
      var chargeStateComponents = chromatographicMethod.Components.Where(item => (item.Group.Value == component.Group.Value && item.Charge.Value.HasValue));
      if (!chargeStateComponents.Any())
      {
        m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoChargeStateComponents);
        return false;
      }

      // CreateComponentMassTraces may yield null for some components; those entries stay in the
      // list and are skipped later in GetPeakApexes.
      var chargeStateTraces = chargeStateComponents.Select(item => ComponentTraces.CreateComponentMassTraces(item)).ToList();
      // Fails only when every charge state lacks traces; a mix of usable and empty trace sets
      // continues.
      if (chargeStateTraces.All(traces => traces == null || traces.Channels.Count == 0))
      {
        m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoMassTraces);
        return false;
      }
                       
      // A threshold without a value falls back to the default, zero, so any nonzero spread then
      // fails.
      var apexAlignmentThreshold = CompositeScoringExtensions.GetApexAlignmentThreshold(parameters).Value.GetValueOrDefault();
      // The loop covers the largest confirming-peak count among all charge states.
      var maxConfirmingPeakCnt = chargeStateComponents.Max(item => ComponentHelper.ConfirmingPeakCount(item));
      for (var confirmingPeakIndex = 0; confirmingPeakIndex < maxConfirmingPeakCnt; ++confirmingPeakIndex)
      {
        string errorDescription;
        var peakApexes = GetPeakApexes(injection, chargeStateTraces, confirmingPeakIndex, out errorDescription);
        // GetPeakApexes always returns a list, possibly empty; an empty list yields a deviation of
        // 0.0.
        if (peakApexes != null)
        {
          var stdDev = CalculateStandardDeviation(peakApexes);
          if (stdDev > apexAlignmentThreshold)
          {
            // The index in the message is one-based, and this text replaces any lookup error
            // recorded for the same index.
            errorDescription = string.Format(CultureInfo.CurrentCulture, CompositeScoringResources.FormatNotAlignedError, (confirmingPeakIndex + 1).ToString(CultureInfo.CurrentCulture));
          }
        }

        if (!string.IsNullOrEmpty(errorDescription))
          m_ErrorDescriptions.Add(errorDescription);
      }
      return !m_ErrorDescriptions.Any();
    }

    /// <summary>
    /// Returns null when no apex was found, so that Compute can report "n.a." rather than a
    /// deviation of zero.
    /// </summary>
    private static double? CalculatePeakApexStdDev(IInjection injection, IEnumerable<ComponentTraces> chargeStateTraces, int confirmingTraceIndex)
    {
      double? peakApexStdDev = null;
      string errorDescription;
      var peakApexes = GetPeakApexes(injection, chargeStateTraces, confirmingTraceIndex, out errorDescription);
      if (peakApexes != null && peakApexes.Any())
      {
        peakApexStdDev = CalculateStandardDeviation(peakApexes);
      }

      return peakApexStdDev;
    }

    private static IEnumerable<double> GetPeakApexes(IInjection injection, IEnumerable<ComponentTraces> chargeStateTraces, int confirmingTraceIndex, out string errorDescription)
    {
      errorDescription = string.Empty;
      var peakApexes = new List<double>();
      // Null trace sets are skipped, so the returned list can be shorter than the number of charge
      // states.
      foreach (var traces in chargeStateTraces)
      {
        if (traces == null) continue;

        // When a quantification channel exists it sits before the confirming channels, so
        // confirming index 0 maps to channel 1.
        var channelIndex = (traces.QuantificationChannel != null) ? (confirmingTraceIndex + 1) : confirmingTraceIndex;
        // errorDescription keeps the first lookup error found across the charge states.
        string traceErrorDescription;
        var peak = CompositeScoringExtensions.GetConfirmationPeak(injection, traces, channelIndex, out traceErrorDescription);
        if (string.IsNullOrEmpty(errorDescription))
          errorDescription = traceErrorDescription;
        if (peak != null)
        {
          peakApexes.Add(peak.ApexPoint.X);
        }
      }
      return peakApexes;
    }

    /// <summary>
    /// Population standard deviation, dividing by the count; for apexes 1.0 and 1.2 the mean is
    /// 1.1, the squared deviations sum to 0.02, 0.02/2 = 0.01, and the square root is 0.1. No
    /// values gives 0.0.
    /// </summary>
    private static double CalculateStandardDeviation(IEnumerable<double> values)
    {
      var count = values.Count();
      if (count > 0)
      {
        double avgValue = values.Average();
        var ssd = values.Sum(item => (item - avgValue) * (item - avgValue));
        double stdDev = Math.Sqrt(ssd / count);
        return stdDev;
      }
      return 0.0;
    }

    public static IReportVariableDescription CreatePeakApexStdDev(bool isPeptide)
    {
      // Peptides are indexed by isotope and other components by peak; the value is shown in "min"
      // with three decimals.
      var param = isPeptide ? ConfirmingPeakIndexParameter.Isotope.Create(false) : ConfirmingPeakIndexParameter.Peak.Create(false);

      IReportVariableDescription describtion = new ReportVariableDescription(
        PeakApexStdDevId,
        CompositeScoringResources.PeakApexStdDev,
        CompositeScoringResources.PeakApexStdDev_Header,
        ReportValue.ValueType.Number,
        "\"min\"",
        "0.000",
        param,
        (int)HelpTopicId.RepVar_Peak_PurityAndIdentification_peakApexStdDev);
      return describtion;
    }

    public static ReportValue Compute(IReportVariableArguments arguments, IChromatogram chromatogram, IComponent component)
    {
      ReportValue errorValue;
      // The argument is one-based and is clamped at zero after subtracting one, so 0 and 1 both
      // select the first confirming peak.
      var confirmingPeakIndex = Math.Max(ConfirmingPeakIndexParameter.GetValue(arguments, out errorValue) - 1, 0);
      if (errorValue != null)
        return errorValue;

      if (component == null)
        return ReportUtilities.Error(CompositeScoringResources.ErrorNoComponent);
      if (chromatogram == null)
        return ReportUtilities.Error(CompositeScoringResources.ErrorNoChromatogram);
      var injection = chromatogram.Injection;
      if (injection == null)
        return ReportUtilities.Error(CompositeScoringResources.ErrorNoInjection);
      var chromatographicMethod = ComponentHelper.GetProcessingMethod(component);
      if (chromatographicMethod == null)
        return ReportUtilities.Error(CompositeScoringResources.ErrorNoProcessingMethod);
      var chargeStateComponents = chromatographicMethod.Components.Where(item => (item.Group.Value == component.Group.Value && item.Charge.Value.HasValue));
      // These two failures return the message as a plain ReportValue, not through
      // ReportUtilities.Error.
      if (!chargeStateComponents.Any())
        return new ReportValue(CompositeScoringResources.ErrorNoChargeStateComponents);

      var chargeStateTraces = chargeStateComponents.Select(item => ComponentTraces.CreateComponentMassTraces(item)).ToList();
      if (chargeStateTraces.All(traces => traces == null || traces.Channels.Count == 0))
        return new ReportValue(CompositeScoringResources.ErrorNoMassTraces);

      var peakApexStdDev = CalculatePeakApexStdDev(injection, chargeStateTraces, confirmingPeakIndex);
      if (peakApexStdDev == null)
        return new ReportValue("n.a.");
      
      return new ReportValue(peakApexStdDev.Value);
    }
  }
}
