/*
 * Describes and supplies the sliding-window deconvolution settings of an injection as report
 * variables. The category class registers ten variables once, in a single shared instance. Their
 * labels and descriptions are read from the metadata of the matching SlidingWindowParameters
 * properties, so the property names passed in must exist on that type. The report object uses the
 * category's Id constants as switch cases, so both classes key on the same strings. It reads the
 * values from the injection's current processing method and answers with an error value when those
 * parameters are missing.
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
  /// The constructor is private and the class is sealed, so NeutralInstance is the only way to
  /// obtain this description.
  /// </summary>
  public sealed class SlidingWindowParameterReportCategory : ReportCategory
  {
    public const string StartTimeId = "startTime"; // start time of window
    public const string StopTimeId = "stopTime"; // stop time of window
    public const string OffsetTypeId = "offsetType"; // offset type, either scans, percent, etc
    public const string OffsetScansId = "offsetScans"; // numbers of scans for window offset
    public const string OffsetPercentId = "offsetPercent"; // percentage for window offset
    public const string AveragingWidthRTId = "averagingWidthRT"; // averaging width in minutes for the sliding window to to be adjusted.
    public const string MergeToleranceId = "mergeTolerance"; // merge tolerance for neighboring results
    public const string MergeToleranceTypeId = "mergeToleranceType"; // merge tolerance type for neighboring results
    public const string BiggestGapRTId = "biggestGapRT"; // the maximum gap in minutes that is allowed between neighboring results in the final result
    public const string MinCyclesId = "minCycles"; // minimum number of cycles to merge

    /// <summary>
    /// This is the cached description, built on the first read of NeutralInstance and reused after
    /// that.
    /// </summary>
    private static SlidingWindowParameterReportCategory s_NeutralInstance;

    /// <summary>
    /// Each registration passes an id, a display name, a quoted description, a value type, a unit,
    /// a display format, no parameters and a help topic. A unit of "\"min\"" is passed already
    /// quoted, like the descriptions. A format of "0.00" asks for two decimal places.
    /// </summary>
    private SlidingWindowParameterReportCategory()
      : base(IntactDeconvolutionResources.CategoryName, HelpTopicId.HI_REF_IDI_SLIDING_WINDOW)
    {
      AddVariableDescription(StartTimeId, GetDisplayName("StartTime"), GetDescription("StartTime"),
        ReportValue.ValueType.Numeric, "\"min\"", "0.00", NoParameters, HelpTopicId.HI_REF_IDI_SW_START_TIME);
      AddVariableDescription(StopTimeId, GetDisplayName("StopTime"), GetDescription("StopTime"),
        ReportValue.ValueType.Numeric, "\"min\"", "0.00", NoParameters, HelpTopicId.HI_REF_IDI_SW_STOP_TIME);
      // Offset type is registered as a string with no unit or format, because the report object
      // turns it into text with ToString.
      AddStringVariableDescription(OffsetTypeId, GetDisplayName("OffsetType"), GetDescription("OffsetType"),
        NoParameters, HelpTopicId.HI_REF_IDI_SW_OFFSET_TYPE);
      // Scan counts use the format "0" and an empty unit, so they show as whole numbers with no
      // suffix.
      AddVariableDescription(OffsetScansId, GetDisplayName("OffsetScans"), GetDescription("OffsetScans"),
        ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.HI_REF_IDI_SW_OFFSET_SCANS);
      AddVariableDescription(OffsetPercentId, GetDisplayName("OffsetPercent"), GetDescription("OffsetPercent"),
        ReportValue.ValueType.Numeric, "\"%\"", "0.00", NoParameters, HelpTopicId.HI_REF_IDI_SW_OFFSET_PRC);
      AddVariableDescription(AveragingWidthRTId, GetDisplayName("AveragingWidthRT"), GetDescription("AveragingWidthRT"),
        ReportValue.ValueType.Numeric, "\"min\"", "0.00", NoParameters, HelpTopicId.HI_REF_IDI_SW_AVERAGING_WIDTH);
      // Merge tolerance has an empty unit, because its meaning depends on the separate
      // mergeToleranceType variable. It shows four decimal places.
      AddVariableDescription(MergeToleranceId, GetDisplayName("MergeTolerance"), GetDescription("MergeTolerance"),
        ReportValue.ValueType.Numeric, "\"\"", "0.0000", NoParameters, HelpTopicId.HI_REF_IDI_SW_MERGE_TOLERANCE);
      AddStringVariableDescription(MergeToleranceTypeId, GetDisplayName("MergeToleranceType"), GetDescription("MergeToleranceType"),
        NoParameters, HelpTopicId.HI_REF_IDI_SW_MERGE_TOLERANCE_TYPE);
      AddVariableDescription(BiggestGapRTId, GetDisplayName("BiggestGapRT"), GetDescription("BiggestGapRT"),
        ReportValue.ValueType.Numeric, "\"min\"", "0.00", NoParameters, HelpTopicId.HI_REF_IDI_SW_BIGGEST_GAP);
      AddVariableDescription(MinCyclesId, GetDisplayName("MinCycles"), GetDescription("MinCycles"),
        ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.HI_REF_IDI_SW_MIN_CYCLES);
    }
    /// <summary>
    /// The instance is created on the first access. Later accesses return the same object.
    /// </summary>
    public static IReportObjectDescription NeutralInstance
      => s_NeutralInstance ?? (s_NeutralInstance = new SlidingWindowParameterReportCategory());

    /// <summary>
    /// propertyName must name a property of SlidingWindowParameters, because its label is looked up
    /// by reflection-style name on that type.
    /// </summary>
    private static string GetDisplayName(string propertyName)
    {
      return ParameterBase.GetDisplayName(typeof(SlidingWindowParameters), propertyName);
    }
    private static string GetDescription(string propertyName)
    {
      // The description is quoted with StringHelper.Quote before it is registered, in the same
      // quoted form as the unit arguments.
      return StringHelper.Quote(ParameterBase.GetDescription(typeof(SlidingWindowParameters), propertyName));
    }
  }

  /// <summary>
  /// Serves the values for the variables that SlidingWindowParameterReportCategory describes,
  /// reading them from the injection passed in.
  /// </summary>
  public class SlidingWindowParameterReportObject : ReportObjectBase
  {
    public SlidingWindowParameterReportObject(Data.IInjection injection)
    {
      if (injection == null)
        throw new ArgumentNullException(nameof(injection));
      // The injection is the only stored state. The parameters themselves are fetched again on
      // each request.
      Injection = injection;
    }

    private Data.IInjection Injection { get; set; }

    /// <summary>
    /// This returns null when the injection has no processing method, because ?. short-circuits the
    /// rest of the chain.
    /// </summary>
    private SlidingWindowParameters SlidingWindowParameters => Injection?.ProcessingMethod?.GetIntactDeconvolutionParameters().SlidingWindowDeconvParameters;

    public override IReportObjectDescription Description => SlidingWindowParameterReportCategory.NeutralInstance;

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      SlidingWindowParameters deconvParameters = SlidingWindowParameters;
      // Missing parameters give a single error value for every identifier, before any identifier
      // is matched.
      if (deconvParameters == null)
        return ReportUtilities.Error(IntactDeconvolutionResources.ErrorNoSlidingWindowParameters);
      switch (identifier)
      {
        // The cases use the category's constants, so renaming an id in the category updates the
        // lookup here too. The order of the cases does not matter.
        case SlidingWindowParameterReportCategory.StartTimeId:
          return new ReportValue(deconvParameters.StartTime);
        case SlidingWindowParameterReportCategory.StopTimeId:
          return new ReportValue(deconvParameters.StopTime);
        case SlidingWindowParameterReportCategory.OffsetTypeId:
          // Both enum-like settings, this one and the merge tolerance type, are sent as text, to
          // match their string registration in the category.
          return new ReportValue(deconvParameters.OffsetType.ToString());
        case SlidingWindowParameterReportCategory.OffsetScansId:
          return new ReportValue(deconvParameters.OffsetScans);
        case SlidingWindowParameterReportCategory.OffsetPercentId:
          return new ReportValue(deconvParameters.OffsetPercent);
        case SlidingWindowParameterReportCategory.AveragingWidthRTId:
          return new ReportValue(deconvParameters.AveragingWidthRT);
        case SlidingWindowParameterReportCategory.MinCyclesId:
          return new ReportValue(deconvParameters.MinCycles);
        case SlidingWindowParameterReportCategory.MergeToleranceId:
          return new ReportValue(deconvParameters.MergeTolerance);
        case SlidingWindowParameterReportCategory.MergeToleranceTypeId:
          return new ReportValue(deconvParameters.MergeToleranceType.ToString());
        case SlidingWindowParameterReportCategory.BiggestGapRTId:
          return new ReportValue(deconvParameters.BiggestGapRT);
        // An identifier that none of the ten cases knows is returned as an error value, not
        // thrown.
        default:
          return new ReportValue(new UnknownReportVariableException(identifier));
      }
    }
  }
}
