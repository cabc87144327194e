/*
 * Describes the variables that report formulas can read from a chromatogram, such as ids, display
 * names, headers, value types or nested categories, unit formulas, number formats, parameter rules
 * and help topics. Two shared instances exist: a neutral one (no algorithm, hint suffix on, Cobra
 * variables included) and a Chromeleon 6 one (Classic algorithm, no suffix, standard variables
 * only). Each is built on first access by its static getter, which runs the constructor and then
 * CreateVariables. GetInstance picks an instance from the processing method's detection algorithm,
 * and CobraInstance returns the same object as NeutralInstance.
 */
using System;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
    using Mivotor.Chromeleon.Help;
    using Mivotor.Common.ReportFormula.Categories;
    using static Mivotor.Common.ReportFormula.ReportValue;
    /// <summary>
    /// ChromatogramReportCategory
    /// The report category for the chromatogram stored in the result objects
    /// </summary>
    public class ChromatogramReportCategory : ReportCategory
    {
        /// <summary>
        /// Each constant is the id under which a variable is added below. The ten ids used only in
        /// CreateCobraVariables (autoNoise, baselineThreshold, curvature, curvatureNoise,
        /// effMinArea, effMinHeight, noiseDetStart, noiseDetEnd, peakThreshold, slope) exist only
        /// on instances that include Cobra variables. Because these are public const, code that
        /// references them embeds the string at compile time, so a changed value reaches other
        /// assemblies only after they are rebuilt.
        /// </summary>
        public const string AutoNoiseId = "autoNoise";
        public const string BaselineDetectionThresholdId = "baselineThreshold";
        public const string ChannelId = "channel";
        public const string ObsoleteMsChannelGuidId = "channelGuid";
        public const string CountIfId = "countIf";
        public const string CurvatureId = "curvature";
        public const string CurvatureNoiseRangeId = "curvatureNoise";
        public const string Cm6DelayTimeDetectorId = "delayTimeDetector";
        public const string DetectorId = "detector";
        public const string Cm6DelayTimeValueId = "delayTimeValue";
        public const string DelayTimeId = "delayTime";
        public const string DriftId = "drift";
        public const string EffectiveMinPeakAreaId = "effMinArea";
        public const string EffectiveMinPeakHeightId = "effMinHeight";
        public const string EndTimeId = "end_time";
        public const string EvaluateId = "evaluate";
        public const string FLSpectrumId = "flSpectrum";
        public const string ModificationOperatorId = "manip_operator";
        public const string ModificationTimeId = "manip_time";
        public const string ManipulatedId = "manipulated";
        public const string NoiseDeterminationRangeEndTimeId = "noiseDetEnd";
        public const string NoiseDeterminationRangeStartTimeId = "noiseDetStart";
        public const string NumberOfPeaksId = "nPeaks";
        public const string PeakDetectionThresholdId = "peakThreshold";
        public const string Cm6RawDataFileId = "rawpath";
        public const string SampleRateId = "sig_rate";
        public const string SampleStepId = "sig_step";
        public const string SelectPeakId = "peak";
        public const string SignalDescriptionId = "signalDesc";
        public const string Cm6SignalDimensionId = "sig_dim";
        public const string SignalNoiseId = "noise";
        public const string SignalStatisticId = "signalStatistic";
        public const string SignalUnitId = "signalUnit";
        public const string Cm6SignalValueId = "sig_value";
        public const string SignalValue2Id = "signalValue";
        public const string SlopeId = "slope";
        public const string StartTimeId = "start_time";
        public const string SumIfId = "sumIf";
        public const string UVSpectrumId = "uvSpectrum";
        public const string VersionId = "version";
        public const string MetadataId = "metadata";
        public const string MassSpectrumId = "massSpectrum";
        public const string ImportTypeId = "import_type";
        public const string MsSignalExtractionParametersId = "msExt";
        public const string DetectionAlgorithmId = "detAlgorithm";
        public const string UrlId = "url";

        /// <summary>
        /// Cached instance built with no algorithm. Both NeutralInstance and CobraInstance return
        /// it, so they share one set of variables.
        /// </summary>
        static private ChromatogramReportCategory s_NeutralInstance;
        /// <summary>
        /// Cached instance built with the Classic algorithm, returned by Chromeleon6Instance.
        /// </summary>
        static private ChromatogramReportCategory s_Chromeleon6Instance;
        /// <summary>
        /// Set to true for the neutral instance and false for the Chromeleon 6 one. It decides
        /// whether Cobra variable display names get the hint suffix.
        /// </summary>
        bool m_UseSuffix;
        /// <summary>
        /// Null means no specific algorithm. AreCobraVariablesIncluded reads it to decide whether
        /// the Cobra variables are added.
        /// </summary>
        DetectionAlgorithmMode? m_Algorithm;

        /// <summary>
        /// Only stores the two settings; the category has no variables until CreateVariables runs,
        /// which both static getters call right after construction.
        /// </summary>
        private ChromatogramReportCategory(DetectionAlgorithmMode? algorithm, bool useSuffix) : base(ChromatogramVariableResources.NAME_CHROMATOGRAM_CATEGORY, HelpTopicId.RepVar_Chromatogram)
        {
            m_UseSuffix = useSuffix;
            m_Algorithm = algorithm;
        }

        /// <summary>
        /// Standard variables are added before the Cobra ones, so the registration order follows
        /// the order of the Add calls in the two methods.
        /// </summary>
        private void CreateVariables()
        {
            CreateStandardVariables();
            if (AreCobraVariablesIncluded)
            {
                CreateCobraVariables();
            }
        }

        /// <summary>
        /// Null gives true, Smart gives true and Classic gives false. With the two shown instances,
        /// the neutral one (null) includes the Cobra variables and the Chromeleon 6 one (Classic)
        /// does not.
        /// </summary>
        private bool AreCobraVariablesIncluded
        {
            get
            {
                if (m_Algorithm.HasValue)
                {
                    return m_Algorithm.Value == DetectionAlgorithmMode.Smart;
                }
                return true;
            }
        }

        private void CreateStandardVariables()
        {
            // Kept in a local and reused by every variable below that takes no parameters.
            IReportVariableParameterDescription noParameters = ReportCategory.NoParameters;
            AddStringVariableDescription(ChannelId, ChromatogramVariableResources.CHANNEL, ChromatogramVariableResources.CHANNEL_HEADER, HelpTopicId.RepVar_Chromatogram_channel);
            // Like the other Cm6 ids and url, this id goes only to AddKnownVariableIdentifier,
            // with no display name, header, type, format or help topic.
            AddKnownVariableIdentifier(ObsoleteMsChannelGuidId);
            // countIf is a Double with an empty unit and format "0". Its auto parameter
            // description uses the bounds 1 and 1 with CountIfParameters as the container.
            AddVariableDescription(CountIfId, ChromatogramVariableResources.COUNT_IF, ChromatogramVariableResources.COUNT_IF_HEADER, ValueType.Double, "\"\"", "0", CreateAutoParameterDescription(1, 1, typeof(CountIfParameters)), HelpTopicId.RepVar_Chromatogram_countIf);
            AddKnownVariableIdentifier(Cm6DelayTimeDetectorId);
            AddStringVariableDescription(DetectorId, ChromatogramVariableResources.DETECTOR, ChromatogramVariableResources.DETECTOR_HEADER, HelpTopicId.RepVar_Chromatogram_detector);
            AddKnownVariableIdentifier(Cm6DelayTimeValueId);
            // Delay time uses the unit formula "min", shows three decimals and takes no
            // parameters.
            AddVariableDescription(DelayTimeId, ChromatogramVariableResources.DELAY_TIME, ChromatogramVariableResources.DELAY_TIME_HEADER, ValueType.Double, "\"min\"", "0.000", noParameters, HelpTopicId.RepVar_Chromatogram_delayTime);
            // Bounds 0 and 2 with OptionalRangeParameters and its editor. The noise variable later
            // builds its own object of the same shape rather than sharing this one.
            ReportVariableParameterDescription driftMinMaxRange = new ReportVariableParameterDescription(0, 2)
            {
                ParameterContainerType = typeof(OptionalRangeParameters),
                EditorControlType = typeof(OptionalRangeParameterEditorControl)
            };
            // The unit is a formula string: chm.signalUnit joined with "/min", so a signal unit U
            // is shown as U/min.
            AddVariableDescription(DriftId, ChromatogramVariableResources.DRIFT, ChromatogramVariableResources.DRIFT_HEADER, ValueType.Double, "chm.signalUnit+\"/min\"", "0.000", driftMinMaxRange, HelpTopicId.RepVar_Chromatogram_drift);
            // This call passes SpectrumReportCategory.FluorescenceInstance where other variables
            // pass a ValueType, so the value is described by that category. The header is the
            // literal formula "_ ".
            AddVariableDescription(FLSpectrumId, ChromatogramVariableResources.FL_SPECTRUM, "\"_ \"", SpectrumReportCategory.FluorescenceInstance, "\"\"", Constants.GeneralFormat, CreateAutoParameterDescription(1, 1, typeof(FLSpectrumParameters)), HelpTopicId.RepVar_Chromatogram_flSpectrum);
            // Only an id and a help topic are passed; AddEvaluateVariable supplies everything
            // else.
            AddEvaluateVariable(EvaluateId, HelpTopicId.RepVar_Chromatogram_evaluate);

            // The only Boolean variable here. It uses an empty unit and the general format.
            AddVariableDescription(ManipulatedId, ChromatogramVariableResources.MANIPULATED, ChromatogramVariableResources.MANIPULATED_HEADER, ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_Chromatogram_manipulated);
            // The operator and time of a modification go through the dedicated user-data and
            // date-time helpers instead of the general AddVariableDescription.
            AddUserDataVariableDescription(ModificationOperatorId, ChromatogramVariableResources.MODIFICATION_OPERATOR, ChromatogramVariableResources.MODIFICATION_OPERATOR_HEADER, HelpTopicId.RepVar_Chromatogram_manip_operator);
            AddDateTimeVariableDescription(ModificationTimeId, ChromatogramVariableResources.MODIFICATION_TIME, ChromatogramVariableResources.MODIFICATION_TIME_HEADER, HelpTopicId.RepVar_Chromatogram_manip_time);
            AddVariableDescription(NumberOfPeaksId, ChromatogramVariableResources.NUMBER_OF_PEAKS, ChromatogramVariableResources.NUMBER_OF_PEAKS_HEADER, ValueType.Double, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Chromatogram_nPeaks);
            AddKnownVariableIdentifier(Cm6RawDataFileId);
            AddKnownVariableIdentifier(UrlId);
            // Sample rate is shown in Hz and sample step in s, both with two decimals. Each has
            // its own one-parameter auto description.
            AddVariableDescription(SampleRateId, ChromatogramVariableResources.SAMPLE_RATE, ChromatogramVariableResources.SAMPLE_RATE_HEADER, ValueType.Double, "\"Hz\"", "0.00", CreateAutoParameterDescription(1, 1, typeof(SampleRateParameters)), HelpTopicId.RepVar_Chromatogram_sig_rate);
            AddVariableDescription(SampleStepId, ChromatogramVariableResources.SAMPLE_STEP, ChromatogramVariableResources.SAMPLE_STEP_HEADER, ValueType.Double, "\"s\"", "0.00", CreateAutoParameterDescription(1, 1, typeof(SampleStepParameters)), HelpTopicId.RepVar_Chromatogram_sig_step);
            // Bounds 2 and 2 with SelectPeakParameters and its editor, used only by the peak
            // variable.
            ReportVariableParameterDescription peakRange = new ReportVariableParameterDescription(2, 2)
            {
                ParameterContainerType = typeof(SelectPeakParameters),
                EditorControlType = typeof(SelectPeakParameterEditorControl)
            };
            // The value of peak is described by PeakReportCategory.NeutralInstance rather than by
            // a ValueType.
            AddVariableDescription(SelectPeakId, ChromatogramVariableResources.SELECT_PEAK, ChromatogramVariableResources.SELECT_PEAK_HEADER, PeakReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, peakRange, HelpTopicId.RepVar_Chromatogram_peak);
            AddStringVariableDescription(SignalDescriptionId, ChromatogramVariableResources.SIGNAL_DESCRIPTION, ChromatogramVariableResources.SIGNAL_DESCRIPTION_HEADER, HelpTopicId.RepVar_Chromatogram_signalDesc);
            AddKnownVariableIdentifier(Cm6SignalDimensionId);
            // The same shape as the drift description (bounds 0 and 2, OptionalRangeParameters),
            // created as a separate object for noise.
            ReportVariableParameterDescription baseLineSampleMinMaxRange = new ReportVariableParameterDescription(0, 2)
            {
                ParameterContainerType = typeof(OptionalRangeParameters),
                EditorControlType = typeof(OptionalRangeParameterEditorControl)
            };
            AddVariableDescription(SignalNoiseId, ChromatogramVariableResources.SIGNAL_NOISE, ChromatogramVariableResources.SIGNAL_NOISE_HEADER, ValueType.Double, "chm.signalUnit", "0.000", baseLineSampleMinMaxRange, HelpTopicId.RepVar_Chromatogram_noise);
            AddKnownVariableIdentifier(Cm6SignalValueId);
            // signalValue uses the same required-time helper as Cobra's curvature and slope. Here
            // it gets its own new object, so the standard list does not depend on the Cobra one.
            AddVariableDescription(SignalValue2Id, ChromatogramVariableResources.SIGNAL_VALUE2, ChromatogramVariableResources.SIGNAL_VALUE2_HEADER, ValueType.Double, "chm.signalUnit", "0.000", CreateRequiredTimeParameterDescription(), HelpTopicId.RepVar_Chromatogram_signalValue);
            // Bounds 0 and 0, yet a container type and an editor are still set for
            // signalStatistic.
            ReportVariableParameterDescription signalStatisticsParameterDescription = new ReportVariableParameterDescription(0, 0)
            {
                ParameterContainerType = typeof(SignalStatisticParameters),
                EditorControlType = typeof(SignalStatisticParameterEditorControl)
            };
            AddVariableDescription(SignalStatisticId, ChromatogramVariableResources.SIGNAL_STATISTIC, ChromatogramVariableResources.SIGNAL_STATISTIC_HEADER, ValueType.Double, "chm.signalUnit", "0.000", signalStatisticsParameterDescription, HelpTopicId.RepVar_Chromatogram_signalStatistic);
            AddStringVariableDescription(SignalUnitId, ChromatogramVariableResources.SIGNAL_UNIT, ChromatogramVariableResources.SIGNAL_UNIT_HEADER, HelpTopicId.RepVar_Chromatogram_signalUnit);
            // Start and end time are in minutes with two decimals, unlike delayTime, which shows
            // three.
            AddVariableDescription(StartTimeId, ChromatogramVariableResources.START_TIME, ChromatogramVariableResources.START_TIME_HEADER, ValueType.Double, "\"min\"", "0.00", noParameters, HelpTopicId.RepVar_Chromatogram_start_time);
            AddVariableDescription(EndTimeId, ChromatogramVariableResources.END_TIME, ChromatogramVariableResources.END_TIME_HEADER, ValueType.Double, "\"min\"", "0.00", noParameters, HelpTopicId.RepVar_Chromatogram_end_time);
            // sumIf takes an auto description with the bounds 2 and 2, where countIf has 1 and 1.
            AddVariableDescription(SumIfId, ChromatogramVariableResources.SUM_IF, ChromatogramVariableResources.SUM_IF_HEADER, ValueType.Double, "\"\"", "0.000", CreateAutoParameterDescription(2, 2, typeof(SumIfParameters)), HelpTopicId.RepVar_Chromatogram_sumIf);
            // uvSpectrum accepts the bounds 1 and 2 and is described by
            // SpectrumReportCategory.UVInstance.
            AddVariableDescription(UVSpectrumId, ChromatogramVariableResources.UV_SPECTRUM, "\"_ \"", SpectrumReportCategory.UVInstance, "\"\"", Constants.GeneralFormat, CreateAutoParameterDescription(1, 2, typeof(UVSpectrumParameters)), HelpTopicId.RepVar_Chromatogram_uvSpectrum);
            // Bounds 1 and 1 with MetadataParameters, used by the only Literal-typed variable
            // below.
            ReportVariableParameterDescription metadataParameters = new ReportVariableParameterDescription(1, 1)
            {
                ParameterContainerType = typeof(MetadataParameters),
                EditorControlType = typeof(MetadataParameterEditorControl)
            };
            AddVariableDescription(MetadataId, ChromatogramVariableResources.METADATA, "\"\"", ValueType.Literal, "\"\"", Constants.GeneralFormat, metadataParameters, HelpTopicId.RepVar_Chromatogram_metadata);
            // msExt is described by MsSignalReportCategory.NeutralInstance, has an empty header
            // and takes no parameters.
            AddVariableDescription(MsSignalExtractionParametersId, ChromatogramVariableResources.Name_MsSigExtractionParamsReportCategory, "\"\"", MsSignalReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Chromatogram_msExt);
            AddVersionVariable(VersionId, HelpTopicId.RepVar_Chromatogram_version);
            AddStringVariableDescription(DetectionAlgorithmId, ChromatogramVariableResources.DETECTION_ALGORITHM, ChromatogramVariableResources.DETECTION_ALGORITHM_HEADER, HelpTopicId.RepVar_Chromatogram_detAlgorithm);
            // Names come from MassSpectrometryVariableResources, not the chromatogram resources.
            // The second bound is int.MaxValue, the widest pair in this category.
            AddVariableDescription(MassSpectrumId, MassSpectrometryVariableResources.MassSpectrum_DisplayName, MassSpectrometryVariableResources.MassSpectrum_ShortName, MassSpectrumReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, CreateAutoParameterDescription(1, int.MaxValue, typeof(ChromatogramMassSpectrumParameters)), HelpTopicId.RepVar_Chromatogram_massSpectrum);
            AddStringVariableDescription(ImportTypeId, ChromatogramVariableResources.IMPORT_TYPE, ChromatogramVariableResources.IMPORT_TYPE_HEADER, HelpTopicId.RepVar_Chromatogram_import_type);
        }


        /// <summary>
        /// Every display name here passes through AppendCobraHint. One optional-time description is
        /// shared by five variables (baselineThreshold, curvatureNoise, effMinArea, effMinHeight,
        /// peakThreshold), and one required-time description is shared by two (curvature, slope).
        /// </summary>
        private void CreateCobraVariables()
        {
            IReportVariableParameterDescription optionalParameters = CreateOptionalTimeParameterDescription();
            IReportVariableParameterDescription requiredParameters = CreateRequiredTimeParameterDescription();
            // autoNoise is the only Cobra variable with its own auto description, with the bounds
            // 2 and 2 and AutoNoiseParameters.
            AddVariableDescription(AutoNoiseId, AppendCobraHint(ChromatogramVariableResources.AUTO_NOISE), ChromatogramVariableResources.AUTO_NOISE_HEADER, ValueType.Double, "chm.signalUnit", "0.000", CreateAutoParameterDescription(2, 2, typeof(AutoNoiseParameters)), HelpTopicId.RepVar_Chromatogram_autoNoise);
            // Threshold and curvature units are the signal unit per min², for example U/min² for a
            // signal unit U.
            AddVariableDescription(BaselineDetectionThresholdId, AppendCobraHint(ChromatogramVariableResources.BASELINE_DETECTION_THRESHOLD), ChromatogramVariableResources.BASELINE_DETECTION_THRESHOLD_HEADER, ValueType.Double, "chm.signalUnit + \"/min²\"", "0.000", optionalParameters, HelpTopicId.RepVar_Chromatogram_baselineThreshold);
            AddVariableDescription(CurvatureId, AppendCobraHint(ChromatogramVariableResources.CURVATURE), ChromatogramVariableResources.CURVATURE_HEADER, ValueType.Double, "chm.signalUnit + \"/min²\"", "0.000", requiredParameters, HelpTopicId.RepVar_Chromatogram_curvature);
            AddVariableDescription(CurvatureNoiseRangeId, AppendCobraHint(ChromatogramVariableResources.CURVATURE_NOISE_RANGE), ChromatogramVariableResources.CURVATURE_NOISE_RANGE_HEADER, ValueType.Double, "chm.signalUnit + \"/min²\"", "0.000", optionalParameters, HelpTopicId.RepVar_Chromatogram_curvatureNoise);
            // The area unit formula is the signal unit times min. Both effective minimum variables
            // show four decimals.
            AddVariableDescription(EffectiveMinPeakAreaId, AppendCobraHint(ChromatogramVariableResources.EFFECTIVE_MIN_PEAK_AREA), ChromatogramVariableResources.EFFECTIVE_MIN_PEAK_AREA_HEADER, ValueType.Double, "chm.signalUnit+\"*min\"", "0.0000", optionalParameters, HelpTopicId.RepVar_Chromatogram_effMinArea);
            AddVariableDescription(EffectiveMinPeakHeightId, AppendCobraHint(ChromatogramVariableResources.EFFECTIVE_MIN_PEAK_HEIGHT), ChromatogramVariableResources.EFFECTIVE_MIN_PEAK_HEIGHT_HEADER, ValueType.Double, "chm.signalUnit", "0.0000", optionalParameters, HelpTopicId.RepVar_Chromatogram_effMinHeight);
            // The noise determination range limits are plain times in minutes and take no
            // parameters.
            AddVariableDescription(NoiseDeterminationRangeStartTimeId, AppendCobraHint(ChromatogramVariableResources.NOISE_DETERMINATION_RANGE_START_TIME), ChromatogramVariableResources.NOISE_DETERMINATION_RANGE_START_TIME_HEADER, ValueType.Double, "\"min\"", "0.000", NoParameters, HelpTopicId.RepVar_Chromatogram_noiseDetStart);
            AddVariableDescription(NoiseDeterminationRangeEndTimeId, AppendCobraHint(ChromatogramVariableResources.NOISE_DETERMINATION_RANGE_END_TIME), ChromatogramVariableResources.NOISE_DETERMINATION_RANGE_END_TIME_HEADER, ValueType.Double, "\"min\"", "0.000", NoParameters, HelpTopicId.RepVar_Chromatogram_noiseDetEnd);
            AddVariableDescription(PeakDetectionThresholdId, AppendCobraHint(ChromatogramVariableResources.PEAK_DETECTION_THRESHOLD), ChromatogramVariableResources.PEAK_DETECTION_THRESHOLD_HEADER, ValueType.Double, "chm.signalUnit + \"/min²\"", "0.000", optionalParameters, HelpTopicId.RepVar_Chromatogram_peakThreshold);
            AddVariableDescription(SlopeId, AppendCobraHint(ChromatogramVariableResources.SLOPE), ChromatogramVariableResources.SLOPE_HEADER, ValueType.Double, "chm.signalUnit+\"/min\"", "0.000", requiredParameters, HelpTopicId.RepVar_Chromatogram_slope);
        }

        /// <summary>
        /// With m_UseSuffix true, a name N and hint H give "N H", with a single space between them.
        /// With it false, N is returned unchanged.
        /// </summary>
        private string AppendHint(string variableName, string hint)
        {
            if (m_UseSuffix)
            {
                return variableName + " " + hint;
            }
            return variableName;
        }

        /// <summary>
        /// Used only for Cobra variable names, so the Chromeleon 6 instance, which has no suffix
        /// and no Cobra variables, never shows the hint.
        /// </summary>
        private string AppendCobraHint(string variableName)
        {
            return AppendHint(variableName, ChromatogramVariableResources.COBRA_ONLY_SUFFIX);
        }

        /// <summary>
        /// Builds a new object on each call with the bounds 1 and 1, the
        /// OptionalTimeParameterDescription container and the Cobra optional-time editor.
        /// </summary>
        private IReportVariableParameterDescription CreateOptionalTimeParameterDescription()
        {
            ReportVariableParameterDescription retVal = new ReportVariableParameterDescription(1, 1)
            {
                ParameterContainerType = typeof(OptionalTimeParameterDescription),
                EditorControlType = typeof(CobraOptionalTimeParameterEditorControl)
            };
            return retVal;
        }

        /// <summary>
        /// Builds a new object on each call with the bounds 1 and 1, the
        /// RetentionTimeWithDefaultParameters container and the generic auto editor.
        /// </summary>
        private IReportVariableParameterDescription CreateRequiredTimeParameterDescription()
        {
            ReportVariableParameterDescription retVal = new ReportVariableParameterDescription(1, 1)
            {
                ParameterContainerType = typeof(RetentionTimeWithDefaultParameters),
                EditorControlType = typeof(AutoParameterEditorControl)
            };
            return retVal;
        }
        // get report category intances for teh three different versions
        static public IReportObjectDescription NeutralInstance
        {
            // On the first read it builds the neutral category (no algorithm, suffix on) and fills
            // in its standard and Cobra variables. Later reads return the cached object.
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new ChromatogramReportCategory(null, true);
                    s_NeutralInstance.CreateVariables();
                }
                return s_NeutralInstance;
            }
        }
        /// <summary>
        /// Built with Classic and no suffix, so it holds only the standard variables and its names
        /// carry no hint.
        /// </summary>
        static public IReportObjectDescription Chromeleon6Instance
        {
            get
            {
                if (s_Chromeleon6Instance == null)
                {
                    s_Chromeleon6Instance = new ChromatogramReportCategory(DetectionAlgorithmMode.Classic, false);
                    s_Chromeleon6Instance.CreateVariables();
                }
                return s_Chromeleon6Instance;
            }
        }
        //even for backward compatibility it is weired, since the class name has nothing to do with the algorithm
        static public IReportObjectDescription CobraInstance => NeutralInstance;

        /// <summary>
        /// A null chromatogram leaves the processing method null, so the call falls through to the
        /// neutral instance.
        /// </summary>
        static public IReportObjectDescription GetInstance(IChromatogram chromatogram)
        {
            IProcessingMethod pm = null;
            if (chromatogram != null)
            {
                pm = chromatogram.ProcessingMethod;
            }
            return GetInstance(pm);
        }

        static public IReportObjectDescription GetInstance(IProcessingMethod processingMethod)
        {
            // A null processing method is treated as an unknown algorithm, which falls to the default branch
            // below and yields the neutral list.
            DetectionAlgorithmMode algorithm = DetectionAlgorithmMode.UnknownEnumValue;
            if (processingMethod != null)
            {
                algorithm = processingMethod.DetectionAlgorithm;
            }
            // Classic returns the Chromeleon 6 list. Smart returns CobraInstance, which is the
            // neutral object, so Smart and every other value, including UnknownEnumValue, end up
            // with the same instance.
            switch (algorithm)
            {
                case DetectionAlgorithmMode.Classic:
                    return Chromeleon6Instance;
                case DetectionAlgorithmMode.Smart:
                    return CobraInstance;
                default:
                    return NeutralInstance;
            }
        }
    }
}
