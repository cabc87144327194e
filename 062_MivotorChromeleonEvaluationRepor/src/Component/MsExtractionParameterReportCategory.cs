/*
 * Describes the report variables for a component's MS extraction parameters as a single lazily
 * built category object. Callers reach it only through NeutralInstance. The first access runs the
 * private constructor and then CreateVariables, which registers one variable description for each
 * identifier constant. Each description carries a value type, a quoted text argument, a format
 * pattern and a help topic. The public constants are the registration keys, so other code can
 * refer to these variables by the same strings.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
  /// <summary>
  /// Category object whose only instance is the cached one built by NeutralInstance; its variable
  /// list is filled after construction, not inside the constructor.
  /// </summary>
  public class MsExtractionParameterReportCategory : ReportCategory
  {
    /// <summary>
    /// Private so that instances come only from NeutralInstance, which always follows construction
    /// with CreateVariables; the base receives the localized category name and the category help
    /// topic.
    /// </summary>
    private MsExtractionParameterReportCategory()
      : base(ExtractionParametersResources.Name_MsExtractionParamsReportCategory, HelpTopicId.RepVar_MsCompExtractionParams)
    {
    }

    /// <summary>
    /// Identifier strings used as keys in CreateVariables; renaming a value changes the key under
    /// which that variable is registered, so any lookup by the old string would no longer match.
    /// </summary>
    public const string TraceTypeId = "traceType";
    public const string MassRangesId = "massRanges";
    public const string FilterId = "filter";
    public const string SmoothingAlgorithmId = "smoothingAlgorithm";
    public const string NumberOfSmoothingPointsId = "nSmoothingPoints";
    public const string ExtractionWindowId = "extractionWindow";
    public const string UseRetentionWindowId = "useRetentionWindow";
    public const string UseRetentionTimeId = "useRetentionTime";
    public const string UseDefaultSmoothingId = "useDefaultSmoothing";
    public const string ExtractionTimeId = "extractionTime";
    public const string StartTimeId = "startTime";
    public const string EndTimeId = "endTime";
    public const string RatioEnabledId = "ratioEnabled";
    public const string TargetRatioId = "targetRatio";
    public const string RatioWindowTypeId = "ratioWindowType";
    public const string RatioWindowId = "ratioWindow";
    public const string IonCoelutionId = "ionCoelution";
    public const string PrecursorMassId = "precursorMass";
    public const string CollisionEnergyId = "collisionEnergy";

    /// <summary>
    /// Cached instance; null until NeutralInstance is first read, then reused for the lifetime of
    /// the process.
    /// </summary>
    private static MsExtractionParameterReportCategory s_NeutralInstance;

    /// <summary>
    /// Exposed as IReportObjectDescription, so callers see only the description interface and not
    /// the concrete category.
    /// </summary>
    public static IReportObjectDescription NeutralInstance
    {
      get
      {
        // Creation and registration happen together only on the first read; later reads return the
        // same object without registering the variables again.
        if (s_NeutralInstance == null)
        {
          s_NeutralInstance = new MsExtractionParameterReportCategory();
          s_NeutralInstance.CreateVariables();
        }
        return s_NeutralInstance;
      }
    }

    /// <summary>
    /// Registers all 19 identifier constants, each exactly once; none of them take parameters.
    /// </summary>
    private void CreateVariables()
    {
      // One shared "no parameters" description is reused for every variable, because none of them
      // accepts arguments.
      IReportVariableParameterDescription noParams = ReportVariableParameterDescription.NoParameters;
      // String variables use the general format, and most of them pass empty quoted text as their
      // text argument.
      AddVariableDescription(MsExtractionParameterReportCategory.FilterId, ExtractionParametersResources.AutoFilter_DisplayName, ExtractionParametersResources.AutoFilter_ShortName, ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_Filter);
      // MassRanges is the one String variable whose text argument is "m/z" rather than empty.
      AddVariableDescription(MsExtractionParameterReportCategory.MassRangesId, ExtractionParametersResources.MassRanges_DisplayName, ExtractionParametersResources.MassRanges_ShortName, ReportValue.ValueType.String, "\"m/z\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_MassRanges);
      AddVariableDescription(MsExtractionParameterReportCategory.TraceTypeId, ExtractionParametersResources.TraceType_DisplayName, ExtractionParametersResources.TraceType_ShortName, ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_TraceType);
      AddVariableDescription(MsExtractionParameterReportCategory.SmoothingAlgorithmId, ExtractionParametersResources.SmoothingAlgorithm_DisplayName, ExtractionParametersResources.SmoothingAlgorithm_ShortName, ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_SmoothingAlgorithm);
      // Number variables get explicit format patterns, either "0" or "0.000", instead of the
      // general format; the smoothing point count uses "0" with empty text.
      AddVariableDescription(MsExtractionParameterReportCategory.NumberOfSmoothingPointsId, ExtractionParametersResources.NumberOfSmoothingPoints_DisplayName, ExtractionParametersResources.NumberOfSmoothingPoints_ShortName, ReportValue.ValueType.Number, "\"\"", "0", noParams, HelpTopicId.RepVar_MsCompExtractionParams_SmoothingPoints);
      // Time-like values such as the extraction window and extraction time pair "min" text with
      // the "0.000" pattern.
      AddVariableDescription(MsExtractionParameterReportCategory.ExtractionWindowId, ExtractionParametersResources.ExtractionWindow_DisplayName, ExtractionParametersResources.ExtractionWindow_ShortName, ReportValue.ValueType.Number, "\"min\"", "0.000", noParams, HelpTopicId.RepVar_MsCompExtractionParams_ExtractionWindow);
      AddVariableDescription(MsExtractionParameterReportCategory.ExtractionTimeId, ExtractionParametersResources.ExtractionTime_DisplayName, ExtractionParametersResources.ExtractionTime_ShortName, ReportValue.ValueType.Number, "\"min\"", "0.000", noParams, HelpTopicId.RepVar_MsCompExtractionParams_ExtractionTime);
      // Boolean flags are registered like strings, with empty quoted text and the general format.
      AddVariableDescription(MsExtractionParameterReportCategory.UseRetentionTimeId, ExtractionParametersResources.UseRetentionTime_DisplayName, ExtractionParametersResources.UseRetentionTime_ShortName, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_UseRetentionTime);
      AddVariableDescription(MsExtractionParameterReportCategory.UseRetentionWindowId, ExtractionParametersResources.UseRetentionWindow_DisplayName, ExtractionParametersResources.UseRetentionWindow_ShortName, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_UseRetentionWindow);
      AddVariableDescription(MsExtractionParameterReportCategory.UseDefaultSmoothingId, ExtractionParametersResources.UseDefaultSmoothing_DisplayName, ExtractionParametersResources.UseDefaultSmoothing_ShortName, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_UseDefaultSmoothing);
      AddVariableDescription(MsExtractionParameterReportCategory.RatioEnabledId, ExtractionParametersResources.RatioEnabled_DisplayName, ExtractionParametersResources.RatioEnabled_ShortName, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_RatioEnabled);
      AddVariableDescription(MsExtractionParameterReportCategory.StartTimeId, ExtractionParametersResources.StartTime_DisplayName, ExtractionParametersResources.StartTime_ShortName, ReportValue.ValueType.Number, "\"min\"", "0.000", noParams, HelpTopicId.RepVar_MsCompExtractionParams_StartTime);
      AddVariableDescription(MsExtractionParameterReportCategory.EndTimeId, ExtractionParametersResources.EndTime_DisplayName, ExtractionParametersResources.EndTime_ShortName, ReportValue.ValueType.Number, "\"min\"", "0.000", noParams, HelpTopicId.RepVar_MsCompExtractionParams_EndTime);
      // TargetRatio and RatioWindow both use "%" text with the "0" pattern, unlike the time
      // values.
      AddVariableDescription(MsExtractionParameterReportCategory.TargetRatioId, ExtractionParametersResources.TargetRatio_DisplayName, ExtractionParametersResources.TargetRatio_ShortName, ReportValue.ValueType.Number, "\"%\"", "0", noParams, HelpTopicId.RepVar_MsCompExtractionParams_TargetRatio);
      // RatioWindowType is registered as a String, while RatioWindow is a Number.
      AddVariableDescription(MsExtractionParameterReportCategory.RatioWindowTypeId, ExtractionParametersResources.RatioWindowType_DisplayName, ExtractionParametersResources.RatioWindowType_ShortName, ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_MsCompExtractionParams_RatioWindowType);
      AddVariableDescription(MsExtractionParameterReportCategory.RatioWindowId, ExtractionParametersResources.RatioWindow_DisplayName, ExtractionParametersResources.RatioWindow_ShortName, ReportValue.ValueType.Number, "\"%\"", "0", noParams, HelpTopicId.RepVar_MsCompExtractionParams_RatioWindow);
      AddVariableDescription(MsExtractionParameterReportCategory.IonCoelutionId, ExtractionParametersResources.IonCoelution_DisplayName, ExtractionParametersResources.IonCoelution_ShortName, ReportValue.ValueType.Number, "\"min\"", "0.000", noParams, HelpTopicId.RepVar_MsCompExtractionParams_IonCoelution);
      AddVariableDescription(MsExtractionParameterReportCategory.PrecursorMassId, ExtractionParametersResources.PrecursorMass_DisplayName, ExtractionParametersResources.PrecursorMass_ShortName, ReportValue.ValueType.Number, "\"m/z\"", "0.000", noParams, HelpTopicId.RepVar_MsCompExtractionParams_PrecursorMass);
      // CollisionEnergy is the only variable with "V" text; PrecursorMass, like MassRanges, uses
      // "m/z".
      AddVariableDescription(MsExtractionParameterReportCategory.CollisionEnergyId, ExtractionParametersResources.CollisionEnergy_DisplayName, ExtractionParametersResources.CollisionEnergy_ShortName, ReportValue.ValueType.Number, "\"V\"", "0.000", noParams, HelpTopicId.RepVar_MsCompExtractionParams_CollisionEnergy);
    }
  }
}
