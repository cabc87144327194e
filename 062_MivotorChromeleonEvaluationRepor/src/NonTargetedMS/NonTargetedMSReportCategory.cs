namespace Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS
{
  using System;

  using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
  using Mivotor.Chromeleon.Help;

  //****************************************************************
  //*                                                              *
  //*          NonTargetedMS ReportCategory                        *
  //*          ==============================                      *
  //*______________________________________________________________*
  //*                                                              *
  //****************************************************************
  /// <summary>
  /// NonTargetedMSReportCategory provides report variables and functions for NonTargeted analysis of mass spectrometer data.
  /// </summary>
  public sealed class NonTargetedMSReportCategory : ReportCategory
  {
    // eg ${NonTargetedMSReport[index].referenceIndex}

    /// <summary>
    /// Gets the variable the name of the reference mode that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string ReferenceModeId = "referenceMode";

    /// <summary>
    /// Gets the variable the file path to the reference data set that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string ReferenceUriId = "referenceUri";

    /// <summary>
    /// Gets the variable the index to the reference data set that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string ReferenceIndexId = "referenceIndex";

    /// <summary>
    /// Gets the variable the SIEVE experiment name that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string NameId = "name";

    /// <summary>
    /// Gets the variable the SIEVE type that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string TypeId = "type";

    /// <summary>
    /// Gets the variable the SIEVE algorithm that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string AlgorithmId = "algorithm";

    /// <summary>
    /// Gets the variable the SIEVE maximum number of threads that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string MaxThreadsId = "maxThreads";

    /// <summary>
    /// Gets the variable the SIEVE experiment description that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string DescriptionId = "description";

    /// <summary>
    /// Gets the variable the SIEVE tile size that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string TileSizeId = "tileSize";

    /// <summary>
    /// Gets the variable the SIEVE tile maximum that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string TileMaximumId = "tileMaximum";

    /// <summary>
    /// Gets the variable the SIEVE tile increment that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string TileIncrementId = "tileIncrement";

    /// <summary>
    /// Gets the variable the SIEVE tile threshold that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string TileThresholdId = "tileThreshold";

    /// <summary>
    /// Gets the variable the SIEVE alignment bypass that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string AlignmentBypassId = "alignmentBypass";

    /// <summary>
    /// Gets the variable the SIEVE correlation bin width that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string CorrelationBinWidthId = "correlationBinWidth";

    /// <summary>
    /// Gets the variable the SIEVE alignment minimum intensity that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string AlignmentMinIntensityId = "alignmentMinIntensity";

    /// <summary>
    /// Gets the variable the SIEVE alignment RT limit that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string RtAlignmentLimitsId = "rtAlignmentLimits";

    /// <summary>
    /// Gets the variable the SIEVE frame parameter m/z minimum that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string MzMinId = "mzMin";

    /// <summary>
    /// Gets the variable the SIEVE frame parameter m/z maximum that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string MzMaxId = "mzMax";

    /// <summary>
    /// Gets the variable the SIEVE frame parameter m/z width that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string MzWidthId = "mzWidth";

    /// <summary>
    /// Gets the variable the SIEVE frame parameter time start that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string TimeStartId = "timeStart";

    /// <summary>
    /// Gets the variable the SIEVE frame parameter time stop that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string TimeStopId = "timeStop";

    /// <summary>
    /// Gets the variable the SIEVE frame parameter time width that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string TimeWidthId = "timeWidth";

    /// <summary>
    /// Gets the variable the maximum number of frames per experiment that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string MaxFramesId = "maxFrames";

    /// <summary>
    /// Gets the variable the peak intensity threshold that was used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string PeakIntensityThresholdId = "peakIntensityThreshold";

    /// <summary>
    /// Gets the variable the scan filters that were used in the NonTargeted analysis of the mass spectrometer data.
    /// </summary>
    public const string ScanFiltersId = "scanFilters";

    /// <summary>
    /// Gets the variable name of the frame category.
    /// </summary>
    public const string Frame = "frame";

    /// <summary>
    /// Gets the variable name of the result status.
    /// </summary>
    public const string ResultStatusId = "resultStatus";

    /// <summary>
    /// Gets the variable name of the version.
    /// </summary>
    public const string VersionId = "version";

    #region Singleton

    static NonTargetedMSReportCategory s_NeutralInstance;

    /// <summary>
    /// Private so that NeutralInstance is the only way to obtain this category; every report object
    /// shares the variable descriptions built here.
    /// </summary>
    NonTargetedMSReportCategory() // private ctor ensures this category is singleton
      : base(NonTargetedMSResources.CategoryName, HelpTopicId.RepVar_NonTargetedMS)
    {
      // Each identifier registered here has to match a case in NonTargetedMSReportObject.GetValue,
      // otherwise a variable that appears in the report editor evaluates to an unknown-variable
      // error.
      this.AddStringVariableDescription(ReferenceModeId, NonTargetedMSResources.ReferenceMode_Name, NonTargetedMSResources.ReferenceMode_Header, HelpTopicId.RepVar_NonTargetedMS_ReferenceMode);
      this.AddStringVariableDescription(ReferenceUriId, NonTargetedMSResources.ReferenceUri_Name, NonTargetedMSResources.ReferenceUri_Header, HelpTopicId.RepVar_NonTargetedMS_ReferenceUri);
      // The index is registered as a double, but GetValue returns it as a string from
      // RelativeReferenceIndex.ToString(), so the "0" number format may not be applied to it.
      this.AddVariableDescription(ReferenceIndexId, NonTargetedMSResources.ReferenceIndex_Name, NonTargetedMSResources.ReferenceIndex_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_ReferenceIndex);
      this.AddStringVariableDescription(NameId, NonTargetedMSResources.ExperimentName_Name, NonTargetedMSResources.ExperimentName_Header, HelpTopicId.RepVar_NonTargetedMS_ExperimentName);
      this.AddStringVariableDescription(TypeId, NonTargetedMSResources.Type_Name, NonTargetedMSResources.Type_Header, HelpTopicId.RepVar_NonTargetedMS_Type);
      this.AddStringVariableDescription(AlgorithmId, NonTargetedMSResources.Algorithm_Name, NonTargetedMSResources.Algorithm_Header, HelpTopicId.RepVar_NonTargetedMS_Algorithm);
      // Numeric variables use ValueType.RV_DOUBLE with an empty unit and a format string; the
      // format sets the displayed decimals, so "0" shows whole numbers and "0.00" shows two
      // places.
      this.AddVariableDescription(MaxThreadsId, NonTargetedMSResources.MaxThreads_Name, NonTargetedMSResources.MaxThreads_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_MaxThreads);
      this.AddStringVariableDescription(DescriptionId, NonTargetedMSResources.Description_Name, NonTargetedMSResources.Description_Header, HelpTopicId.RepVar_NonTargetedMS_Description);
      this.AddVariableDescription(TileSizeId, NonTargetedMSResources.TileSize_Name, NonTargetedMSResources.TileSize_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_TileSize);
      this.AddVariableDescription(TileMaximumId, NonTargetedMSResources.TileMaximum_Name, NonTargetedMSResources.TileMaximum_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_TileMaximum);
      this.AddVariableDescription(TileIncrementId, NonTargetedMSResources.TileIncrement_Name, NonTargetedMSResources.TileIncrement_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_TileIncrement);
      this.AddVariableDescription(TileThresholdId, NonTargetedMSResources.TileThreshold_Name, NonTargetedMSResources.TileThreshold_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0.00", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_TileThreshold);
      // Registered as a boolean; the "0" format string is passed for consistency with the numeric
      // entries.
      this.AddVariableDescription(AlignmentBypassId, NonTargetedMSResources.AlignmentBypass_Name, NonTargetedMSResources.AlignmentBypass_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_BOOLEAN, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_AlignmentBypass);
      this.AddVariableDescription(CorrelationBinWidthId, NonTargetedMSResources.CorrelationBinWidth_Name, NonTargetedMSResources.CorrelationBinWidth_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0.00", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_CorrelationBinWidth);
      this.AddVariableDescription(AlignmentMinIntensityId, NonTargetedMSResources.AlignmentMinIntensity_Name, NonTargetedMSResources.AlignmentMinIntensity_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0.00", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_AlignmentMinIntensity);
      // RT alignment limits are exposed as a boolean flag and not as a range, matching
      // RTLimitsForAlignment in GetValue.
      this.AddVariableDescription(RtAlignmentLimitsId, NonTargetedMSResources.RtAlignmentLimits_Name, NonTargetedMSResources.RtAlignmentLimits_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_BOOLEAN, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_RtAlignmentLimits);
      // The m/z bounds carry the "m/z" unit and four decimals, so 150.12345 is shown as 150.1235.
      this.AddVariableDescription(MzMinId, NonTargetedMSResources.MzMin_Name, NonTargetedMSResources.MzMin_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""m/z""", "0.0000", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_MzMin);
      this.AddVariableDescription(MzMaxId, NonTargetedMSResources.MzMax_Name, NonTargetedMSResources.MzMax_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""m/z""", "0.0000", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_MzMax);
      // The width is in ppm and not in m/z; GetValue reads it from MZWidthPPM.
      this.AddVariableDescription(MzWidthId, NonTargetedMSResources.MzWidth_Name, NonTargetedMSResources.MzWidth_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""ppm""", "0.0000", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_MzWidth);
      // Retention-time start, stop and width share the "min" unit and a two-decimal format.
      this.AddVariableDescription(TimeStartId, NonTargetedMSResources.TimeStart_Name, NonTargetedMSResources.TimeStart_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""min""", "0.00", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_TimeStart);
      this.AddVariableDescription(TimeStopId, NonTargetedMSResources.TimeStop_Name, NonTargetedMSResources.TimeStop_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""min""", "0.00", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_TimeStop);
      this.AddVariableDescription(TimeWidthId, NonTargetedMSResources.TimeWidth_Name, NonTargetedMSResources.TimeWidth_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""min""", "0.00", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_TimeWidth);
      // MaxFrames and the peak intensity threshold use the "0" format, so fractional values are
      // rounded in the report.
      this.AddVariableDescription(MaxFramesId, NonTargetedMSResources.MaximumFrames_Name, NonTargetedMSResources.MaximumFrames_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_MaxFrames);
      this.AddVariableDescription(PeakIntensityThresholdId, NonTargetedMSResources.PeakIntensityThreshold_Name, NonTargetedMSResources.PeakIntensityThreshold_Header, Mivotor.Common.ReportFormula.ReportValue.ValueType.RV_DOUBLE, @"""""", "0", NonTargetedMSReportCategory.NoParameters, HelpTopicId.RepVar_NonTargetedMS_PeakIntensityThreshold);
      this.AddStringVariableDescription(ScanFiltersId, NonTargetedMSResources.ScanFilters_Name, NonTargetedMSResources.ScanFilters_Header, HelpTopicId.RepVar_NonTargetedMS_ScanFilters);
      // The frame variable takes exactly one parameter (minimum 1, maximum 1), which GetFrame
      // reads as the frame number and edits through the automatic parameter dialog.
      var frameDescription = new Mivotor.Common.ReportFormula.Categories.ReportVariableParameterDescription(1, 1)
      {
        ParameterContainerType = typeof(FrameParameterContainer),
        EditorControlType = typeof(Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.AutoParameterEditorControl)
      };
      // Unlike the scalar variables, this one yields a nested object described by
      // FrameReportCategory, so frame variables can be chained after it.
      this.AddVariableDescription(NonTargetedMSReportCategory.Frame, NonTargetedMSResources.Frame_CategoryName, NonTargetedMSResources.Frame_Header, FrameReportCategory.NeutralInstance, @"""""", Constants.GeneralFormat, frameDescription, HelpTopicId.RepVar_NonTargetedMS_Frame);
      this.AddStringVariableDescription(NonTargetedMSReportCategory.ResultStatusId, NonTargetedMSResources.ResultStatus_Name, NonTargetedMSResources.ResultStatus_Header, HelpTopicId.RepVar_NonTargetedMS_ResultStatus);
      this.AddStringVariableDescription(VersionId, NonTargetedMSResources.Version_Name, NonTargetedMSResources.Version_Header, HelpTopicId.RepVar_NonTargetedMS_Version);
    }

    /// <summary>
    ///   Gets a neutral instance, which can be used to describe the report object without instantiating a full report object instance.
    /// </summary>
    public static Mivotor.Common.ReportFormula.Categories.IReportObjectDescription NeutralInstance
    {
      get
      {
        // The check and assignment are not synchronized; concurrent first calls can each build an
        // instance, and only the last one assigned is kept.
        if (s_NeutralInstance == null)
        {
          s_NeutralInstance = new NonTargetedMSReportCategory();
        }
        return s_NeutralInstance;
      }
    }

    #endregion
  }
}
