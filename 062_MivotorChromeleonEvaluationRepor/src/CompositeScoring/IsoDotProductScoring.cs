/*
 * Scores how well the observed isotope peak areas of a charged peptide component match a simulated
 * isotope pattern. Each observed point pairs an m/z value with a peak area. The m/z is the low end
 * of the first product mass range in the trace settings that match a confirming channel, and the
 * area comes from that channel's confirmation peak. GetDotProduct simulates the theoretical
 * isotopes from the component's Group value, its charge and the polarity parsed from the reference
 * trace's filter. It matches each observed m/z to a theoretical isotope and passes both intensity
 * series to PeptideHelper.DotProduct. Confirm compares the result with a threshold parameter, and
 * Compute returns it through GetObservedIsotopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using BrimerelFisher.CommonCore.Data.Business;
using Brimerel.Chromeleon.Peptide;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
  internal class IsoDotProductScoring : IScoring
  {
    public const string IsoDotProductId = "isoDotProduct";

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
      // The Group value serves as the peptide sequence for the simulator, so an empty one ends the
      // check early.
      if (string.IsNullOrEmpty(component.Group.Value))
      {
        m_ErrorDescriptions.Add(CompositeScoringResources.ErrorInvalidPeptideSequence);
        return false;
      }
      var injection = chromatogram.Injection;
      if (injection == null)
      {
        m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoInjection);
        return false;
      }

      var componentTraces = ComponentTraces.CreateComponentMassTraces(component);
      if (componentTraces==null ||
        componentTraces.Channels.Count == 0)
      {
        m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoMassTraces);
        return false;
      }
      // The reference trace is the quantification peak, or the first mass trace setting otherwise;
      // only its filter string is used, to obtain the polarity.
      var referenceTrace = component.MassTraceExtractionSettings.QuanPeak ??
                               component.MassTraceExtractionSettings.MassTraceSettingsList.FirstOrDefault();
      var valid = referenceTrace != null;
      if (!valid)
      {
        m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoReferenceTrace);
        return valid;
      }

      // Without a charge no isotope check runs and the method returns true.
      if (component.Charge.Value != null)
      {
        var observedIsotopes = new List<DataPoint>();
        // Starts at 1 when a quantification channel exists, so that only confirming channels are
        // scored.
        for (var index = (componentTraces.QuantificationChannel == null) ? 0 : 1; index < componentTraces.Channels.Count; ++index)
        {
          string errorDescription;
          var peak = CompositeScoringExtensions.GetConfirmationPeak(injection, componentTraces, index, out errorDescription);
          // A missing peak marks the result invalid, but the loop continues so that errors for the
          // other channels are also recorded.
          if (peak == null)
          {
            m_ErrorDescriptions.Add(errorDescription);
            valid = false;
            continue;
          }

          var traceId = componentTraces.Channels[index].TraceId.GetValueOrDefault();
          var msms = component.MassTraceExtractionSettings.MassTraceSettingsList.FirstOrDefault(item => item.Id == traceId);
          // Missing trace settings or mass ranges add an error but leave valid unchanged; that
          // isotope is simply left out of the comparison.
          if (msms == null)
          {
            m_ErrorDescriptions.Add(string.Format(CompositeScoringResources.FormatCreateConfTraceError, componentTraces.GetConfirmingTraceNumber(index)));
            continue;
          }
          var mass = msms.SignalExtraction.ProductMassRanges.FirstOrDefault();
          if (mass == null)
          {
            m_ErrorDescriptions.Add(string.Format(CompositeScoringResources.FormatMissingTheoreticalMassError, componentTraces.GetConfirmingTraceNumber(index)));
            continue;
          }
          var massToCharge = mass.Low;
          observedIsotopes.Add(new DataPoint(massToCharge, peak.Area));
        }

        // The dot product is computed only when every confirming peak was found.
        if (valid)
        {
          var dotProduct = GetDotProduct(component, referenceTrace, observedIsotopes);
          var dotProductLimit = CompositeScoringExtensions.GetIsoDotProductThreshold(parameters).Value.GetValueOrDefault();
          // A strict comparison; a threshold without a value becomes zero, so any positive dot
          // product passes.
          valid = dotProduct > dotProductLimit;
          if (!valid)
          {
            m_ErrorDescriptions.Add(CompositeScoringResources.ErrorDotProduct);
          }
        }
      }
      return valid;
    }

    private static double GetDotProduct(IComponent component, IMassTraceSettings referenceTrace, List<DataPoint> observedIsotopes)
    {
      var scanDefinition = ScanDefinition.FromString(referenceTrace.SignalExtraction.AutoFilter);
      var simulator = new IsotopicSimulator((string)component.Group, (int)component.Charge.Value.Value, scanDefinition.Polarity, true);
      var theoreticalIsotopes = simulator.Simulate();

      // Keeps one entry per observed isotope, in the same order, so both Y series pair up by
      // position; SingleOrDefault throws if more than one theoretical isotope matches a mass.
      var observedIsotopesFiltered = observedIsotopes.Select(isotope => theoreticalIsotopes.SingleOrDefault(item => PeptideHelper.IsotopicMassEquals(item.X, isotope.X)));
      // The first series holds the theoretical intensities and the second holds the observed peak
      // areas.
      var dotProduct = PeptideHelper.DotProduct(observedIsotopesFiltered.Select(item=>item.Y), observedIsotopes.Select(item => item.Y));
      return dotProduct;
    }
    
    public static IReportVariableDescription CreateIsoDotProduct()
    {
      // Takes no parameters, has no unit and is formatted with five decimals.
      IReportVariableDescription plotAreaDescription = new ReportVariableDescription
        (IsoDotProductId,
          CompositeScoringResources.IsoDotProduct,
          CompositeScoringResources.IsoDotProduct_Header,
          ReportValue.ValueType.Number,
          "\"\"",
          "0.00000",
          ReportVariableParameterDescription.NoParameters,
          (int)HelpTopicId.RepVar_Peak_PurityAndIdentification_isoDotProduct);
      return plotAreaDescription;
    }

    public static ReportValue Compute(IChromatogram chromatogram, IComponent component)
    {
      if (component == null)
        return ReportUtilities.Error(CompositeScoringResources.ErrorNoComponent);

      IMassTraceSettings referenceTrace;
      string errorText;
      // Passing true stops at the first missing confirmation peak and leaves that lookup's error
      // text set, so Compute returns it as an error.
      var observedIsotopes = GetObservedIsotopes(true, chromatogram, component, out referenceTrace, out errorText);
      if (!string.IsNullOrEmpty(errorText))
      {
        return ReportUtilities.Error(errorText);
      }

      var dotProduct = GetDotProduct(component, referenceTrace, observedIsotopes);
      return new ReportValue(dotProduct);
    }

    /// <summary>
    /// Always returns a non-null list, and errorText is empty on success. The reference trace is
    /// set once it is found, even if a later step fails.
    /// </summary>
    public static List<DataPoint> GetObservedIsotopes(bool stopOnConfirmingPeakNotFound, IChromatogram chromatogram, IComponent component, out IMassTraceSettings referenceTrace, out string errorText)
    {
      referenceTrace = null;
      errorText = string.Empty;
      var observedIsotopes = new List<DataPoint>();
      if (component == null)
      {
        errorText = CompositeScoringResources.ErrorNoComponent;
        return observedIsotopes;
      }
      if (chromatogram == null)
      {
        errorText = CompositeScoringResources.ErrorNoChromatogram;
        return observedIsotopes;
      }
      var injection = chromatogram.Injection;
      if (injection == null)
      {
        errorText = CompositeScoringResources.ErrorNoInjection;
        return observedIsotopes;
      }
      var settings = component.MassTraceExtractionSettings;
      if (settings == null)
      {
        errorText = CompositeScoringResources.ErrorNoMassTraces;
        return observedIsotopes;
      }
      referenceTrace = settings.QuanPeak ?? settings.MassTraceSettingsList.FirstOrDefault();
      if (referenceTrace == null)
      {
        errorText = CompositeScoringResources.ErrorNoReferenceTrace;
        return observedIsotopes;
      }
      var componentMassTraces = ComponentTraces.CreateComponentMassTraces(component);
      if (componentMassTraces == null)
      {
        errorText = CompositeScoringResources.ErrorNoMassTraces;
        return observedIsotopes;
      }
      for (var index = (componentMassTraces.QuantificationChannel == null) ? 0 : 1; index < componentMassTraces.Channels.Count; ++index)
      {
        // errorText is overwritten by every lookup.
        var peak = CompositeScoringExtensions.GetConfirmationPeak(injection, componentMassTraces, index, out errorText);
        if (peak == null)
        {
          if (stopOnConfirmingPeakNotFound)
            return observedIsotopes;
          // When collection continues, the error is cleared and a NaN point keeps the list
          // position of the missing channel.
          errorText = string.Empty;
          observedIsotopes.Add(new DataPoint(double.NaN, double.NaN));
          continue;
        }

        var traceId = componentMassTraces.Channels[index].TraceId.GetValueOrDefault();
        var msms = component.MassTraceExtractionSettings.MassTraceSettingsList.FirstOrDefault(item => item.Id == traceId);
        // Missing trace settings skip the channel without a placeholder, unlike the NaN entries
        // used for the other gaps.
        if (msms == null)
        {
          continue;
        }
        var mass = msms.SignalExtraction.ProductMassRanges.FirstOrDefault();
        if (mass == null)
        {
          observedIsotopes.Add(new DataPoint(double.NaN, double.NaN));
          continue;
        }
        var massToCharge = mass.Low;
        observedIsotopes.Add(new DataPoint(massToCharge, peak.Area));
      }

      // An empty list counts as an error, for example when the only channel is the quantification
      // channel.
      if (observedIsotopes.Count == 0)
      {
        errorText = CompositeScoringResources.ErrorNoMassTraces;
        return observedIsotopes;
      }
      return observedIsotopes;
    }
  }
}
