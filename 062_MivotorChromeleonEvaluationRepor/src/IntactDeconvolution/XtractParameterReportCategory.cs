/*
 * Describes and supplies the Xtract deconvolution settings of an injection as report variables.
 * XtractParameterReportCategory registers nineteen variables once, in a shared instance. Their
 * labels and descriptions come from the metadata of XtractDeconvParameters properties.
 * XtractParameterReportObject reads the injection's current Xtract parameters and returns the
 * requested field as a ReportValue. It returns an error value when those parameters are absent and
 * an exception-carrying value for an unknown identifier. The string literals in the object's
 * switch repeat the category's Id constants, so the two sets have to be kept equal by hand.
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
  /// There is a single description object, reached through NeutralInstance. The constructor is
  /// private so no second copy is built.
  /// </summary>
  public sealed class XtractParameterReportCategory : ReportCategory
  {
    /// <summary>
    /// These ids are the names that report formulas use. GetValue matches them as literal strings,
    /// so any change here has to be repeated there.
    /// </summary>
    public const string OutputMassLimitLowId = "outputMassLimitLow";
    public const string OutputMassLimitHighId = "outputMassLimitHigh";

    public const string OutputMassTypeId = "outputMassType";

    public const string ThresholdSNId = "thresholdSN";
    public const string RelativeAbundanceThresholdId = "relativeAbundanceThreshold";
    public const string ChargeLowId = "chargeLow";
    public const string ChargeHighId = "chargeHigh";
    public const string MinimumChargeStatesId = "minimumChargeStates";
    public const string CustomDistributionTblId = "customDistributionTbl";
    public const string IsCalculateXICId = "isCalculateXIC";
    public const string FitFactorId = "fitFactor";
    public const string RemainderThresholdId = "remainderThreshold";
    public const string ConsiderOverlapsId = "considerOverlaps";
    public const string ResolutionAt400Id = "resolutionAt400";
    public const string IsNegativeIonId = "isNegativeIon";
    public const string ChargeCarrierTypeId = "chargeCarrierType";
    public const string AdductMassId = "adductMass";
    public const string MinIntensityId = "minIntensity";
    public const string ExpectedIntensityErrId = "expectedIntensityErr";

    /// <summary>
    /// This is the cached description, filled on the first read of NeutralInstance.
    /// </summary>
    private static XtractParameterReportCategory s_NeutralInstance;

    /// <summary>
    /// Every Id constant is registered exactly once below, with its value type, unit, display
    /// format and help topic. Units such as "\"m/z\"" are passed already quoted, like the
    /// descriptions.
    /// </summary>
    private XtractParameterReportCategory()
      : base(IntactDeconvolutionResources.CategoryName, HelpTopicId.HI_REF_IDI_INTACT_MASS)
    {
      AddVariableDescription(OutputMassLimitLowId, GetDisplayName("OutputMassLimitLow"), GetDescription("OutputMassLimitLow"),
        ReportValue.ValueType.Numeric, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_OUTPUT_MIN);
      AddVariableDescription(OutputMassLimitHighId, GetDisplayName("OutputMassLimitHigh"), GetDescription("OutputMassLimitHigh"),
        ReportValue.ValueType.Numeric, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_OUTPUT_MAX);
      // Output mass type is registered as a string, because the report object hands it over as
      // ToString text.
      AddStringVariableDescription(OutputMassTypeId, GetDisplayName("OutputMassType"), GetDescription("OutputMassType"),
        NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_MASS_VALUES);
      AddVariableDescription(ThresholdSNId, GetDisplayName("ThresholdSN"), GetDescription("ThresholdSN"),
        ReportValue.ValueType.Numeric, "\"\"", "0.0000", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_SIGNAL_NOISE);
      AddVariableDescription(RelativeAbundanceThresholdId, GetDisplayName("RelativeAbundanceThreshold"), GetDescription("RelativeAbundanceThreshold"),
        ReportValue.ValueType.Numeric, "\"%\"", "0.00", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_PEAK_INTENSITIES);
      AddVariableDescription(ChargeLowId, GetDisplayName("ChargeLow"), GetDescription("ChargeLow"),
        ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_CHARGE_LOW);
      AddVariableDescription(ChargeHighId, GetDisplayName("ChargeHigh"), GetDescription("ChargeHigh"),
        ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_CHARGE_HIGH);
      AddVariableDescription(MinimumChargeStatesId, GetDisplayName("MinimumChargeStates"), GetDescription("MinimumChargeStates"),
        ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_MIN_CHARGE);
      // This variable takes its label and description from the CustomDistributionTbl property, but
      // GetValue supplies the value from IsotopeTable.
      AddStringVariableDescription(CustomDistributionTblId, GetDisplayName("CustomDistributionTbl"), GetDescription("CustomDistributionTbl"),
        NoParameters, HelpTopicId.HI_REF_IDI_CONFIG_CUSTOM_DIST);
      // Boolean variables use Constants.GeneralFormat and an empty unit, unlike the numeric ones,
      // which carry a fixed decimal pattern.
      AddVariableDescription(IsCalculateXICId, GetDisplayName("IsCalculateXIC"), GetDescription("IsCalculateXIC"),
        ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_XIC);
      AddVariableDescription(FitFactorId, GetDisplayName("FitFactor"), GetDescription("FitFactor"),
        ReportValue.ValueType.Numeric, "\"%\"", "0.00", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_FIT_FACTOR);
      AddVariableDescription(RemainderThresholdId, GetDisplayName("RemainderThreshold"), GetDescription("RemainderThreshold"),
        ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_REMAINDER_THRESHOLD);
      AddVariableDescription(ConsiderOverlapsId, GetDisplayName("ConsiderOverlaps"), GetDescription("ConsiderOverlaps"),
        ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_OVERLAPS);
      AddVariableDescription(ResolutionAt400Id, GetDisplayName("ResolutionAt400"), GetDescription("ResolutionAt400"),
        ReportValue.ValueType.Numeric, "\"ppm\"", "0.0000", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_RESOLUTION);
      AddVariableDescription(IsNegativeIonId, GetDisplayName("IsNegativeIon"), GetDescription("IsNegativeIon"),
        ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_NEGATIVE_CHARGED);
      // The id is chargeCarrierType, but the label and description are looked up under the
      // property name XtractChargeCarrierType.
      AddStringVariableDescription(ChargeCarrierTypeId, GetDisplayName("XtractChargeCarrierType"), GetDescription("XtractChargeCarrierType"),
        NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_CHARGE_CARRIER);
      AddVariableDescription(AdductMassId, GetDisplayName("AdductMass"), GetDescription("AdductMass"),
        ReportValue.ValueType.Numeric, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_ADDUCT);
      AddVariableDescription(MinIntensityId, GetDisplayName("MinIntensity"), GetDescription("MinIntensity"),
        ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_MIN_INTENSITY);
      AddVariableDescription(ExpectedIntensityErrId, GetDisplayName("ExpectedIntensityErr"), GetDescription("ExpectedIntensityErr"),
        ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.HI_REF_IDI_XTRCT_ISOTOPE_ERR_XIC);
    }
    /// <summary>
    /// The instance is created on the first access and shared by every later caller.
    /// </summary>
    public static IReportObjectDescription NeutralInstance
        => s_NeutralInstance ?? (s_NeutralInstance = new XtractParameterReportCategory());

    /// <summary>
    /// propertyName must be a property name on XtractDeconvParameters, because the label is looked
    /// up on that type.
    /// </summary>
    private static string GetDisplayName(string propertyName)
    {
      return ParameterBase.GetDisplayName(typeof(XtractDeconvParameters), propertyName);
    }
    private static string GetDescription(string propertyName)
    {
      // The description is quoted before registration, so it is stored in the same quoted form as
      // the unit text.
      return StringHelper.Quote(ParameterBase.GetDescription(typeof(XtractDeconvParameters), propertyName));
    }
  }

  /// <summary>
  /// Supplies the values behind XtractParameterReportCategory's variables for a single injection.
  /// </summary>
  public class XtractParameterReportObject : ReportObjectBase
  {
    public XtractParameterReportObject(Data.IInjection injection)
    {
      // A null injection is rejected here, so Injection is never null afterwards.
      if (injection == null)
        throw new ArgumentNullException(nameof(injection));
      Injection = injection;
    }

    private Data.IInjection Injection { get; set; }

    /// <summary>
    /// This is evaluated on each read. It yields null when the processing method is null, because
    /// the ?. chain stops there.
    /// </summary>
    private XtractDeconvParameters XtractDeconvParameters => Injection?.ProcessingMethod?.GetIntactDeconvolutionParameters().XtractDeconvParameters;

    public override IReportObjectDescription Description => XtractParameterReportCategory.NeutralInstance;

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // The parameters are read once per call, so every case below sees the same object.
      XtractDeconvParameters deconvParameters = XtractDeconvParameters;
      // This check comes before the identifier is matched. While parameters are missing, any
      // identifier gets this error rather than its value.
      if (deconvParameters == null)
        return ReportUtilities.Error(IntactDeconvolutionResources.ErrorNoXtractDeconvParameters);
      // The literals here equal the Id constants of XtractParameterReportCategory. A case that
      // differs would make its registered variable unreachable.
      switch (identifier)
      {
        case "outputMassLimitLow":
          return new ReportValue(deconvParameters.OutputMassLimitLow);
        case "outputMassLimitHigh":
          return new ReportValue(deconvParameters.OutputMassLimitHigh);
        case "outputMassType":
          // Output mass type and charge carrier type go out as their ToString text, matching their
          // string registrations.
          return new ReportValue(deconvParameters.OutputMassType.ToString());
        case "thresholdSN":
          return new ReportValue(deconvParameters.ThresholdSN);
        case "relativeAbundanceThreshold":
          return new ReportValue(deconvParameters.RelativeAbundanceThreshold);
        case "chargeLow":
          return new ReportValue(deconvParameters.ChargeLow);
        case "chargeHigh":
          return new ReportValue(deconvParameters.ChargeHigh);
        case "minimumChargeStates":
          return new ReportValue(deconvParameters.MinimumChargeStates);
        // The value comes from the IsotopeTable property, although the label is registered under
        // CustomDistributionTbl.
        case "customDistributionTbl":
          return new ReportValue(deconvParameters.IsotopeTable);
        case "isCalculateXIC":
          return new ReportValue(deconvParameters.IsCalculateXIC);
        case "fitFactor":
          return new ReportValue(deconvParameters.FitFactor);
        case "remainderThreshold":
          return new ReportValue(deconvParameters.RemainderThreshold);
        case "considerOverlaps":
          return new ReportValue(deconvParameters.ConsiderOverlaps);
        case "resolutionAt400":
          return new ReportValue(deconvParameters.ResolutionAt400);
        case "isNegativeIon":
          return new ReportValue(deconvParameters.IsNegativeIon);
        case "chargeCarrierType":
          return new ReportValue(deconvParameters.XtractChargeCarrierType.ToString());
        case "adductMass":
          return new ReportValue(deconvParameters.AdductMass);
        case "minIntensity":
          return new ReportValue(deconvParameters.MinIntensity);
        case "expectedIntensityErr":
          return new ReportValue(deconvParameters.ExpectedIntensityErr);
        // An identifier that none of the nineteen cases knows is returned as an error value, not
        // thrown.
        default:
          return new ReportValue(new UnknownReportVariableException(identifier));
      }
    }
  }
}
