/*
 * Produces values for the composite score report variables of one component, injection and
 * chromatogram. GetValue first requires a component and a chromatogram, then branches on the
 * identifier. For amountDifference it picks a confirmation channel and computes the value here
 * through AmountRatioScoring. The other score identifiers go to their scoring classes. Any
 * identifier not handled here is passed to the global functions, and if none of them recognises
 * it, an unknown-variable error value is returned.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
  public class CompositeScoreReportObject : ReportObjectBase
  {
    private readonly IComponent m_Component;
    private readonly IInjection m_Injection;
    private IChromatogram m_Chromatogram;

    public CompositeScoreReportObject(IComponent component, IInjection injection, IChromatogram chromatogram)
      : base()
    {
      m_Component = component;
      m_Injection = injection;
      m_Chromatogram = chromatogram;
    }

    #region IReportObject Members

    public override IReportObjectDescription Description
    {
      get
      {
        // No description object is supplied for this report object.
        return null;
      }
    }

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // These checks run before the identifier switch, so a missing component or chromatogram
      // gives an error value even for global-function identifiers.
      if (m_Component == null)
        return ReportUtilities.Error(PeakVariableResources.ERR_NO_COMPONENT);

      if (m_Chromatogram == null)
        return ReportUtilities.Error(PeakVariableResources.ERR_NO_CHROMATOGRAM);

      ReportValue retVal;

      switch (identifier)
      {
        case "amountDifference":
          // Only amountDifference needs the injection, which it uses to look up other channels.
          if (m_Injection == null)
            return ReportUtilities.Error(PeakVariableResources.ERR_NO_INJECTION);

          // Starts from the report's own chromatogram; with more than one argument this choice is
          // kept unchanged.
          var confChannel = m_Chromatogram;

          // If channel was explicitly set in the variable, use it
          if (arguments.Count == 1)
          {
            // Quotes are stripped from the argument, so "\"UV\"" becomes UV; if that name matches
            // the current channel, the current chromatogram is kept, and otherwise the injection
            // is searched.
            var channelName = arguments[0].ToString();
            channelName = channelName != null ? channelName.Replace("\"", string.Empty) : string.Empty;
            if (confChannel != null && confChannel.Channel.ChannelName != channelName)
              confChannel = AmountRatioScoring.GetChromatogram(m_Injection, channelName);
          }
          // if not take the channel that's configured for the AmountRatio in the processingn method of the chromatogram
          else if (arguments.Count == 0 && m_Chromatogram != null && m_Chromatogram.ProcessingMethod != null &&
                   m_Chromatogram.ProcessingMethod.CompositeScoring != null)
          {
            // With no argument, the confirmation channel configured for amount ratio scoring in
            // this chromatogram's processing method is looked up in the injection.
            var channelName = m_Chromatogram.ProcessingMethod.CompositeScoring.GetAmountRatioConfChannel().ToString();
            confChannel = AmountRatioScoring.GetChromatogram(m_Injection, channelName);
          }

          // The chosen channel must have its own composite scoring settings, because the partner
          // channel is read from them; otherwise the no-chromatogram error is reused.
          if (confChannel == null || confChannel.ProcessingMethod == null ||
              confChannel.ProcessingMethod.CompositeScoring == null)
            return ReportUtilities.Error(PeakVariableResources.ERR_NO_CHROMATOGRAM);

          var compositeScoring = confChannel.ProcessingMethod.CompositeScoring;
          // First throws InvalidOperationException if the AmountRatio entry has no string
          // parameter.
          var param = (compositeScoring[ScoringType.AmountRatio]).Parameters.OfType<IStringValue>().First();
          var amountRatioChannelName = param.ToString();
          var otherChannel = AmountRatioScoring.GetChromatogram(m_Injection, amountRatioChannelName);

          var scoreName = string.Empty;
          var amountDifference =
            AmountRatioScoring.Get2DChannelPeakAmountDifference(m_Injection, m_Component,
              confChannel, otherChannel, out scoreName);

          // An empty scoreName returns the difference rounded to one decimal, so 3.14 becomes 3.1;
          // any scoreName returns an empty string instead.
          retVal = string.IsNullOrEmpty(scoreName) ?
            new ReportValue(Math.Round(amountDifference, 1)) :
            new ReportValue(string.Empty);

          break;

        case "score":
          retVal = CompScoreReportVariable.Compute(arguments, m_Chromatogram, m_Component);
          break;
        case "isoDotProduct":
          retVal = IsoDotProductScoring.Compute(m_Chromatogram, m_Component);
          break;
        case "massAccuracy":
          retVal = MassAccuracyScoring.Compute(arguments, m_Chromatogram, m_Component);
          break;
        case "peakApexStdDev":
          retVal = ApexAlignmentScoring.Compute(arguments, m_Chromatogram, m_Component);
          break;
        default:
          // A null result from the global functions means the identifier is unknown, which becomes
          // an error value wrapping UnknownReportVariableException.
          retVal = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);

          if (retVal == null)
          {
            retVal = new ReportValue(new UnknownReportVariableException(identifier));
          }
          break;
      }

      return retVal;
    }

    #endregion
  }
}
