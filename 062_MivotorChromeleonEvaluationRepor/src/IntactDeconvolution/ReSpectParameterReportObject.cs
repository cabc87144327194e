/*
 * Exposes the ReSpect deconvolution settings of one injection's processing method as named report
 * variables. The report engine calls GetValue with a variable identifier, and the matching field
 * of the current ReSpectDeconvParameters is wrapped in a ReportValue. Labels and formats come from
 * ReSpectParameterReportCategory.NeutralInstance, so the identifiers handled here need to match
 * the ones that category declares. If there are no parameters, the call returns an error value. An
 * unrecognised identifier returns a value that carries an UnknownReportVariableException.
 */
using System;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.IntactDeconvolutionData.Parameters;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
  /// <summary>
  /// Holds only the injection. The parameters are looked up again on every GetValue call, so a
  /// changed processing method shows up at once.
  /// </summary>
  public class ReSpectParameterReportObject : ReportObjectBase
  {
    public ReSpectParameterReportObject(Data.IInjection injection)
    {
      // The injection is required up front so that every later lookup has a source to read from.
      if (injection == null)
        throw new ArgumentNullException(nameof(injection));
      Injection = injection;
    }

    private Data.IInjection Injection { get; set; }

    public override IReportObjectDescription Description => ReSpectParameterReportCategory.NeutralInstance;

    /// <summary>
    /// This is evaluated on each access, not cached. When the processing method is null, the ?.
    /// chain short-circuits and the result is null.
    /// </summary>
    private ReSpectDeconvParameters RespectDeconvParameters => Injection?.ProcessingMethod?.GetIntactDeconvolutionParameters().ReSpectDeconvParameters;

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // The parameters are read once into a local, so the lookup chain runs once per call and
      // every case reads the same object.
      ReSpectDeconvParameters deconvParameters = RespectDeconvParameters;
      // This check runs before the identifier is matched. While parameters are absent, every
      // identifier, including an unknown one, gets this missing-parameters error.
      if (deconvParameters == null)
        return ReportUtilities.Error(IntactDeconvolutionResources.ErrorNoRespectDeconvParameters);
      switch (identifier)
      {
        case "outputMassLimitLow":
          return new ReportValue(deconvParameters.OutputMassLimitLow);
        case "outputMassLimitHigh":
          return new ReportValue(deconvParameters.OutputMassLimitHigh);
        case "doUseIsotopicProfiles":
          return new ReportValue(deconvParameters.DoUseIsotopicProfiles);
        case "massTolerance":
          return new ReportValue(deconvParameters.MassTolerance);
        case "isPpmTolerance":
          return new ReportValue(deconvParameters.IsPpmTolerance);
        // This value, the noise rejection and the charge carrier type are turned into text with
        // ToString. The report therefore shows their names rather than numbers.
        case "choiceOfPeakModelIndex":
          return new ReportValue(deconvParameters.ChoiceOfPeakModelIndex.ToString());
        case "resolutionAt400":
          return new ReportValue(deconvParameters.ResolutionAt400);
        case "isCalculateXIC":
          return new ReportValue(deconvParameters.IsCalculateXIC);
        case "outputMassLow":
          return new ReportValue(deconvParameters.OutputMassLow);
        case "outputMassHigh":
          return new ReportValue(deconvParameters.OutputMassHigh);
        case "chargeLow":
          return new ReportValue(deconvParameters.ChargeLow);
        case "chargeHigh":
          return new ReportValue(deconvParameters.ChargeHigh);
        case "lowNumberAdjacentCharges":
          return new ReportValue(deconvParameters.LowNumberAdjacentCharges);
        case "highNumberAdjacentCharges":
          return new ReportValue(deconvParameters.HighNumberAdjacentCharges);
        case "relativeAbundanceThreshold":
          return new ReportValue(deconvParameters.RelativeAbundanceThreshold);
        case "qualityScoreThreshold":
          return new ReportValue(deconvParameters.QualityScoreThreshold);
        case "targetPeakMass":
          return new ReportValue(deconvParameters.TargetPeakMass);
        case "numberOfPeakModels":
          return new ReportValue(deconvParameters.NumberOfPeakModels);
        case "targetPeakShapeL":
          return new ReportValue(deconvParameters.TargetPeakShapeL);
        case "targetPeakShapeR":
          return new ReportValue(deconvParameters.TargetPeakShapeR);
        case "minPeakSignificance":
          return new ReportValue(deconvParameters.MinPeakSignificance);
        case "noiseRejection":
          return new ReportValue(deconvParameters.NoiseRejection.ToString());
        case "peakModelWidthScale":
          return new ReportValue(deconvParameters.PeakModelWidthScale);
        case "intensityThresholdScale":
          return new ReportValue(deconvParameters.IntensityThresholdScale);
        case "noiseCompensation":
          return new ReportValue(deconvParameters.NoiseCompensation);
        case "chargeCarrierType":
          return new ReportValue(deconvParameters.RespectChargeCarrierType.ToString());
        case "adductMass":
          return new ReportValue(deconvParameters.AdductMass);
        case "negativeCharge":
          return new ReportValue(deconvParameters.NegativeCharge);
        // An unknown identifier is returned as an error value rather than thrown, so one bad
        // variable does not stop the rest of the report.
        default:
          return new ReportValue(new UnknownReportVariableException(identifier));
      }
    }    
  }
}
