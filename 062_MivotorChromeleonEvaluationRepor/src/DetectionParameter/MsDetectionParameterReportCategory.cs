/*
 * Builds the catalogue of report variables that describe the MS peak detection settings of a
 * processing method, with one group of variables for each detection algorithm. The private
 * constructor reads the algorithm from the method and calls one Add… method per algorithm group,
 * and each group registers its variables only when that algorithm is active. When there is no
 * method, the algorithm is null, every group registers, and each display name gets an "only for …"
 * hint so that users can tell the groups apart. The nested Builder is created once per instance
 * and shared by all groups. It holds the value-type tables, the enum-to-text converters and one
 * shared retention-time parameter description, and it adds each finished description back to its
 * owning category. Callers get instances through NeutralInstance, which is cached, or GetInstance,
 * which builds a new instance for each method.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation;
using Mivotor.Common.ReportFormula;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
    /// <summary>
    /// A report category to describe the MS detection parameters relevant for the given processing method.
    /// This report category implements the <see cref="IReportObjectDescription"/> interface
    /// to provide a dynamic description of available data points.
    /// </summary>
    public class MsDetectionParameterReportCategory : ReportCategory
    {
        /// <summary>
        /// Private, so the only ways in are NeutralInstance and GetInstance. With a null method the
        /// instance describes every algorithm's variables, and useSuffix controls whether display
        /// names carry an algorithm hint. Groups register in the order called below, and the
        /// algorithm variable comes first.
        /// </summary>
        private MsDetectionParameterReportCategory(IProcessingMethod method, bool useSuffix)
            : base(DetectionParameterVariableResources.NAME_MSDETECTIONPARAMETERS_CATEGORY, HelpTopicId.RepVar_MsDetectionParameters)
        {
            // A null method gives a null algorithm, and every group guard treats that as
            // "include". A real method gives a concrete mode, which is lifted to nullable so that
            // one parameter type serves both cases.
            var algorithm = method == null ? (DetectionAlgorithmMode?)null : method.MsDetection.Algorithm;
            // The builder must exist before any group runs, because it loads the value-type tables
            // that the enum-based variables look up. The tables come from the method, or from the
            // default tables when the method is null.
            Builder builder=new Builder(this,method,useSuffix);
            #region General
            // Registered for every instance whatever the algorithm, as a text value with an empty
            // unit and no parameters, and with no hint because it applies to all algorithms.
            AddVariableDescription(AlgorithmId, DetectionParameterVariableResources.Algorithm_DisplayName,DetectionParameterVariableResources.Algorithm_ShortName,ReportValue.ValueType.Text,"\"\"",Constants.GeneralFormat,NoParameters,HelpTopicId.RepVar_MsDetectionParameters_algorithm);
            #endregion

            #region CM6, Cobra

            // Classic and Smart share these variables, so they are added once under a combined
            // hint instead of once in each algorithm group.
            AddCm6CobraVariables(algorithm, builder);

            #endregion

            #region CM6

            AddCm6Variables(algorithm,builder);

            #endregion
            
            #region Cobra
            // Unlike the other groups, the Cobra group needs the method itself, because several of
            // its value types come from the method's Cobra settings object rather than the
            // parameter type table.
            AddCobraVariables(method, algorithm, builder);

            #endregion

            #region Genesis, ICIS
            AddGenesisAndIcisVariables(algorithm, builder);

            #endregion


            #region Genesis
            AddGenisisVariables(algorithm,builder);

            #endregion


            #region ICIS
            AddIcisVariables(algorithm,builder);

            #endregion
        }

        /// <summary>
        /// Registers the ICIS-only settings as plain descriptions with fixed units and formats, not
        /// looked up from a type table. Numeric ones use unit "\"\"" (an empty quoted formula
        /// string) and format "0", and text ones use the general format.
        /// </summary>
        private void AddIcisVariables(DetectionAlgorithmMode? algorithm, Builder builder)
        {
            // Runs for the neutral instance (no algorithm) or when the method's algorithm is ICIS.
            // For a method using any other algorithm these variables are not registered at all.
            if (!algorithm.HasValue || algorithm.Value == DetectionAlgorithmMode.ICIS)
            {
                // Each name is built right before its description is added, and the same local is
                // reused for the next one. With useSuffix off this is just the resource display
                // name.
                string name = builder.AppendHint(DetectionParameterVariableResources.AreaNoiseFactor_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                AddVariableDescription(AreaNoiseFactorId, name, DetectionParameterVariableResources.AreaNoiseFactor_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_areaNoiseFac);
                name = builder.AppendHint(DetectionParameterVariableResources.PeakNoiseFactor_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                AddVariableDescription(PeakNoiseFactorId, name, DetectionParameterVariableResources.PeakNoiseFactor_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_peakNoiseFac);
                name = builder.AppendHint(DetectionParameterVariableResources.BaselineWindow_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                AddVariableDescription(BaselineWindowId, name, DetectionParameterVariableResources.BaselineWindow_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_bslineWin);
                name = builder.AppendHint(DetectionParameterVariableResources.NoiseMethod_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                AddVariableDescription(NoiseMethodId, name, DetectionParameterVariableResources.NoiseMethod_ShortName,
                                       ReportValue.ValueType.Text, "\"\"", Constants.GeneralFormat,
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_noiseMeth);
                name = builder.AppendHint(DetectionParameterVariableResources.MinimumPeakWidth_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                AddVariableDescription(MinimumPeakWidthId, name, DetectionParameterVariableResources.MinimumPeakWidth_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_minPeakWidth);
                name = builder.AppendHint(DetectionParameterVariableResources.MultipletResolution_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                AddVariableDescription(MultipletResolutionId, name, DetectionParameterVariableResources.MultipletResolution_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_multipletRes);
                name = builder.AppendHint(DetectionParameterVariableResources.AreaTailExtension_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                AddVariableDescription(AreaTailExtensionId, name, DetectionParameterVariableResources.AreaTailExtension_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_areaTailExt);
                name = builder.AppendHint(DetectionParameterVariableResources.AreaScanWindow_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                AddVariableDescription(AreaScanWindowId, name, DetectionParameterVariableResources.AreaScanWindow_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_areaScanWin);
                name = builder.AppendHint(DetectionParameterVariableResources.RMS_DisplayName, DetectionParameterVariableResources.OnlyForICISDetectionAlgorithm);
                // RMS is registered as text with the general format, not as a number, unlike most
                // of the other ICIS settings.
                AddVariableDescription(RmsId, name, DetectionParameterVariableResources.RMS_ShortName,
                                       ReportValue.ValueType.Text, "\"\"", Constants.GeneralFormat,
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_rms);
            }
        }

        /// <summary>
        /// Genesis-only counterpart of the ICIS group: fixed units and formats, most numerics shown
        /// with one decimal ("0.0").
        /// </summary>
        private void AddGenisisVariables(DetectionAlgorithmMode? algorithm, Builder builder)
        {
            if (!algorithm.HasValue || algorithm.Value == DetectionAlgorithmMode.Genesis)
            {
                string name = builder.AppendHint(DetectionParameterVariableResources.SNThreshold_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(SnThresholdId, name, DetectionParameterVariableResources.SNThreshold_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_snThreshold);
                name = builder.AppendHint(DetectionParameterVariableResources.EnableValleyDetection_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(EnableValleyDetectionId, name, DetectionParameterVariableResources.EnableValleyDetection_ShortName,
                                       ReportValue.ValueType.Text, "\"\"", Constants.GeneralFormat,
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_enableValDet);
                name = builder.AppendHint(DetectionParameterVariableResources.ExpectedWidth_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                // Expected width is the only Genesis value with a real unit: the unit argument is
                // the quoted formula literal "\"s\"", and it is formatted to two decimals.
                AddVariableDescription(ExpectedWidthId, name, DetectionParameterVariableResources.ExpectedWidth_ShortName,
                                       ReportValue.ValueType.Numeric, "\"s\"", "0.00",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_expWidth);
                name = builder.AppendHint(DetectionParameterVariableResources.PeakSnCutoff_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(PeakSnCutoffId, name, DetectionParameterVariableResources.PeakSnCutoff_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_peakSnCutoff);
                name = builder.AppendHint(DetectionParameterVariableResources.RisePercentage_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(RisePercentageId, name, DetectionParameterVariableResources.RisePercentage_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_risePct);
                name = builder.AppendHint(DetectionParameterVariableResources.ValleyDepth_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(ValleyDepthId, name, DetectionParameterVariableResources.ValleyDepth_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_valDepth);
                name = builder.AppendHint(DetectionParameterVariableResources.CalculateNoiseAs_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(CalculateNoiseAsId, name, DetectionParameterVariableResources.CalculateNoiseAs_ShortName,
                                       ReportValue.ValueType.Text, "\"\"", Constants.GeneralFormat,
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_calcNoiseAs);
                name = builder.AppendHint(DetectionParameterVariableResources.BaselineNoiseTolerance_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(BaselineNoiseToleranceId, name, DetectionParameterVariableResources.BaselineNoiseTolerance_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_bslineNoiseTolerance);
                name = builder.AppendHint(DetectionParameterVariableResources.MinimumScansInBaseline_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(MinimumScansInBaselineId, name, DetectionParameterVariableResources.MinimumScansInBaseline_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_minBslineScans);
                name = builder.AppendHint(DetectionParameterVariableResources.BaselineNoiseRejectionFactor_DisplayName, DetectionParameterVariableResources.OnlyForGenesisDetectionAlgorithm);
                AddVariableDescription(BaselineNoiseRejectionFactorId, name, DetectionParameterVariableResources.BaselineNoiseRejectionFactor_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_bslineNoiseRjFac);
            }
        }

        /// <summary>
        /// Settings used by both Genesis and ICIS, added under a combined hint. Their ids are
        /// distinct from the Classic/Cobra ids.
        /// </summary>
        private void AddGenesisAndIcisVariables(DetectionAlgorithmMode? algorithm, Builder builder)
        {
            if (!algorithm.HasValue || algorithm.Value == DetectionAlgorithmMode.Genesis || algorithm.Value == DetectionAlgorithmMode.ICIS)
            {
                string name = builder.AppendHint(DetectionParameterVariableResources.ConstrainPeakWidth_DisplayName, DetectionParameterVariableResources.OnlyForGenesisAndICISDetectionAlgorithm);
                AddVariableDescription(ConstrainPeakWidthId, name, DetectionParameterVariableResources.ConstrainPeakWidth_ShortName,
                                       ReportValue.ValueType.Text, "\"\"", Constants.GeneralFormat,
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_cstrPeakWidth);
                name = builder.AppendHint(DetectionParameterVariableResources.PeakHeight_DisplayName, DetectionParameterVariableResources.OnlyForGenesisAndICISDetectionAlgorithm);
                // Peak height is a percentage: its unit is the quoted literal "\"%\"".
                AddVariableDescription(PeakHeightId, name, DetectionParameterVariableResources.PeakHeight_ShortName,
                                       ReportValue.ValueType.Numeric, "\"%\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_MsDetectionParameters_peakHeight);
                name = builder.AppendHint(DetectionParameterVariableResources.TailingFactor_DisplayName, DetectionParameterVariableResources.OnlyForGenesisAndICISDetectionAlgorithm);
                // The id here is TailingFactorId ("tailingFac"). The Classic/Cobra tailing
                // variable uses "tailFac" with the same help topic, so both can coexist in the
                // neutral instance where every group is present.
                AddVariableDescription(TailingFactorId, name, DetectionParameterVariableResources.TailingFactor_ShortName,
                                       ReportValue.ValueType.Numeric, "\"\"", "0.0",
                                       NoParameters, HelpTopicId.RepVar_DetectionParameter_tailFac);
            }
        }

        /// <summary>
        /// Cobra settings come in two kinds: enum-keyed entries whose value type is looked up in
        /// the builder's Cobra type table, and named properties of the smart-detection and
        /// baseline-noise-range objects whose value types are gathered locally below.
        /// </summary>
        private void AddCobraVariables(IProcessingMethod method, DetectionAlgorithmMode? algorithm, Builder builder)
        {
            // Cobra corresponds to the Smart mode. Any other known mode skips the whole group, and
            // a null algorithm (neutral instance) falls through.
            if (algorithm.HasValue && algorithm != DetectionAlgorithmMode.Smart) return;
            var parameterChromType = typeof (SmartDetection);
            // These attribute infos supply the localized display and short names of properties by
            // property name. They are used with the property-name overload of AddCobraVariable
            // below.
            var parameterGpa = new GlobalizedPropertyAttributeInfo(parameterChromType);
            var brcPropertyGpa = new GlobalizedPropertyAttributeInfo(typeof (BaselineNoiseRange));
            ISmartDetection parameter;
            IType startTimeType, endTimeType, widthType,voidPeakType;
            // With a method, the value types come from the method's actual Cobra settings, so
            // units and digit counts match what the method holds. Without one, the static
            // default-type factories stand in for them.
            if (method != null)
            {
                parameter = method.MsDetection.Cobra;
                var brcProperty = parameter.BaselineNoiseRange;
                startTimeType = brcProperty.StartTime.ChromeleonType;
                endTimeType = brcProperty.EndTime.ChromeleonType;
                widthType = parameter.CobraSmoothingWidth.ChromeleonType;
                voidPeakType = parameter.ConsiderVoidPeak.ChromeleonType;
            }
            else
            {
                startTimeType = BaselineNoiseRange.CreateStartTimeDefaultType();
                endTimeType = BaselineNoiseRange.CreateEndTimeDefaultType();
                widthType = SmartDetection.CreateCobraSmoothingWidthDefaultType();
                voidPeakType = SmartDetection.CreateConsiderVoidPeakDefaultType();
            }

            // The property-based overload is called with hasParameters true and timeDependent
            // false, and that combination resolves to NoParameters. So these values are not tied
            // to a retention time, unlike the enum-based Cobra variables.
            builder.AddCobraVariable("baselineNoiseStartTime",startTimeType,DisplayType.Numeric,brcPropertyGpa,"StartTime",HelpTopicId.RepVar_DetectionParameter_baselineNoiseStartTime,true,false);
            builder.AddCobraVariable("baselineNoiseEndTime", endTimeType, DisplayType.Numeric, brcPropertyGpa, "EndTime", HelpTopicId.RepVar_DetectionParameter_baselineNoiseEndTime, true, false);
            // The display name uses the property's DisplayName and the caption uses its
            // ShortName. This matches what the Builder overload does for the other property-based
            // Cobra settings.
            string name =
                builder.AppendHint(brcPropertyGpa.GetPropertyAttributeValue("AutoRange", GlobalizedPropertyAttributeType.DisplayName), DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm);
            // The caption is the short name with the same hint appended, wrapped by QuoteHeader in
            // the same way the builder does for its own captions.
            string caption = ReportUtilities.QuoteHeader(
                builder.AppendHint(brcPropertyGpa.GetPropertyAttributeValue("AutoRange", GlobalizedPropertyAttributeType.ShortName), DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm));
            // AutoRange has no value type gathered above, so it cannot go through the builder. It
            // is built directly as text with an empty unit and the general format, and the help
            // topic is cast to int as the constructor expects.
            var setting = new ReportVariableDescription("baselineNoiseAutoRange", name, caption,
                                               ReportValue.ValueType.Text, "\"\"", Constants.GeneralFormat,
                                               NoParameters,
                                               (int) HelpTopicId.RepVar_DetectionParameter_baselineNoiseAutoRange);
            AddVariableDescription(setting);
            // Enum-keyed overload: the value type is looked up by the enum's name in the Cobra
            // type table, and timeDependent true attaches the shared retention-time parameters.
            builder.AddCobraVariable("baselineType", DisplayType.Enum, HelpTopicId.RepVar_DetectionParameter_baselineType, SmartDetectionParameterName.BaselineType,true);
            builder.AddCobraVariable("minBaselineBoxWidth", DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minBaselineBoxWidth, SmartDetectionParameterName.MinimumBaselineBoxWidth, true);
            builder.AddCobraVariable("minSignalNoiseRatio", DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minSignalNoiseRatio, SmartDetectionParameterName.MinimumSignalNoiseRatio, true);
            builder.AddCobraVariable("minRelativeHeight", DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minRelativeHeight, SmartDetectionParameterName.MinimumRelativeHeight, true);
            builder.AddCobraVariable("minRelativeArea", DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minRelativeArea, SmartDetectionParameterName.MinimumRelativeArea, true);
            builder.AddCobraVariable("detShoulderPeaks", DisplayType.Enum, HelpTopicId.RepVar_DetectionParameter_detShoulderPeaks, SmartDetectionParameterName.DetectShoulderPeaks, true);
            builder.AddCobraVariable("minRiderRatio", DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minRiderRatio, SmartDetectionParameterName.MinimumRiderRatio, true);
            // Void-peak and smoothing-width settings use the value types chosen in the
            // method/default branch above, and like the baseline noise times they end up with no
            // parameters.
            builder.AddCobraVariable("considerVoidPeak", voidPeakType, DisplayType.Enum, parameterGpa, "ConsiderVoidPeak", HelpTopicId.RepVar_DetectionParameter_considerVoidPeak, true, false);
            builder.AddCobraVariable("smoothingWidth",widthType,DisplayType.Enum,parameterGpa,"CobraSmoothingWidth",HelpTopicId.RepVar_DetectionParameter_smoothingWidth,true,false);
            builder.AddCobraVariable("riderDetection",DisplayType.Enum,HelpTopicId.RepVar_DetectionParameter_riderDetection,SmartDetectionParameterName.RiderDetection,true);
            builder.AddCobraVariable("snapBaseline", DisplayType.Enum, HelpTopicId.RepVar_DetectionParameter_snapBaseline, SmartDetectionParameterName.SnapBaseline, true);
            

        }

        /// <summary>
        /// Static because it only works through the builder. Classic mode variables are all
        /// enum-keyed, time-dependent lookups in the Chromeleon 6 type table, with the Classic-only
        /// hint.
        /// </summary>
        private static void AddCm6Variables(DetectionAlgorithmMode? algorithm, Builder builder)
        {
            // Classic is the mode for this group, and a null algorithm (neutral instance) also
            // includes it.
            if (!algorithm.HasValue || algorithm.Value == DetectionAlgorithmMode.Classic)
            {
                builder.AddChromeleon6Variable("maxAreaRj",DisplayType.Numeric,DetectionParameterName.MaximumAreaReject,HelpTopicId.RepVar_DetectionParameter_maxAreaRj,true);
                builder.AddChromeleon6Variable("maxHeightRj", DisplayType.Numeric, DetectionParameterName.MaximumHeightReject, HelpTopicId.RepVar_DetectionParameter_maxHeightRj, true);
                builder.AddChromeleon6Variable("riderMin", DisplayType.Numeric, DetectionParameterName.RiderThreshold, HelpTopicId.RepVar_DetectionParameter_riderMin, true);
                builder.AddChromeleon6Variable("shoulderThrshld", DisplayType.Numeric, DetectionParameterName.PeakShoulderThreshold, HelpTopicId.RepVar_DetectionParameter_shoulderThrshld, true);
                builder.AddChromeleon6Variable("frontRiderToMain", DisplayType.Enum, DetectionParameterName.FrontRidersToMainPeak, HelpTopicId.RepVar_DetectionParameter_frontRiderToMain, true);
                builder.AddChromeleon6Variable("lockBl", DisplayType.Enum, DetectionParameterName.LockBaseline, HelpTopicId.RepVar_DetectionParameter_lockBl, true);
                builder.AddChromeleon6Variable("valval", DisplayType.Enum, DetectionParameterName.ValleyToValley, HelpTopicId.RepVar_DetectionParameter_valval, true);
                builder.AddChromeleon6Variable("noise", DisplayType.Numeric, DetectionParameterName.Sensitivity, HelpTopicId.RepVar_DetectionParameter_noise, true);
                builder.AddChromeleon6Variable("filter", DisplayType.Numeric, DetectionParameterName.PeakSlice, HelpTopicId.RepVar_DetectionParameter_filter, true);
                builder.AddChromeleon6Variable("voidVolumeTreatment", DisplayType.Enum, DetectionParameterName.VoidVolumeTreatment, HelpTopicId.RepVar_DetectionParameter_voidVolumeTreatment, true);
            }
        }

        /// <summary>
        /// Settings valid for both the Classic and Smart modes. The builder's AddVariable takes
        /// their value types from the Chromeleon 6 type table and tags them with the combined
        /// Classic/Cobra hint.
        /// </summary>
        private void AddCm6CobraVariables(DetectionAlgorithmMode? algorithm, Builder builder)
        {
            if (!algorithm.HasValue || algorithm.Value == DetectionAlgorithmMode.Classic || algorithm.Value == DetectionAlgorithmMode.Smart)
            {
                builder.AddVariable("minArea", DisplayType.Numeric, DetectionParameterName.MinimumArea, HelpTopicId.RepVar_DetectionParameter_minArea, true);
                builder.AddVariable("minHeight", DisplayType.Numeric, DetectionParameterName.MinimumHeight, HelpTopicId.RepVar_DetectionParameter_minHeight, true);
                builder.AddVariable("minWidth", DisplayType.Numeric, DetectionParameterName.MinimumWidth, HelpTopicId.RepVar_DetectionParameter_minWidth, true);
                builder.AddVariable("maxWidth", DisplayType.Numeric, DetectionParameterName.MaximumWidth, HelpTopicId.RepVar_DetectionParameter_maxWidth, true);
                builder.AddVariable("riderRatio", DisplayType.Numeric, DetectionParameterName.MaximumRiderRatio, HelpTopicId.RepVar_DetectionParameter_riderRatio, true);
                builder.AddVariable("riderSkim", DisplayType.Enum, DetectionParameterName.RiderSkimming, HelpTopicId.RepVar_DetectionParameter_riderSkim, true);
                builder.AddVariable("negDetect", DisplayType.Enum, DetectionParameterName.DetectNegativePeaks, HelpTopicId.RepVar_DetectionParameter_negDetect, true);
                builder.AddVariable("noInteg", DisplayType.Enum, DetectionParameterName.InhibitIntegration, HelpTopicId.RepVar_DetectionParameter_noInteg, true);
                builder.AddVariable("frontFac", DisplayType.Numeric, DetectionParameterName.FrontingSensitivityFactor, HelpTopicId.RepVar_DetectionParameter_frontFac, true);
                builder.AddVariable("tailFac",DisplayType.Numeric,DetectionParameterName.TailingSensitivityFactor,HelpTopicId.RepVar_DetectionParameter_tailFac,true);
                // The peak-group flag has no entry in the type table, so it is built by hand as
                // text. It still takes the builder's retention-time parameters, so unlike the
                // hand-built variables elsewhere it is evaluated per retention time.
                string name = builder.AppendHint(DetectionParameterVariableResources.PartOfPeakGroup_DisplayName, DetectionParameterVariableResources.OnlyForClassicAndCobraDetectionAlgorithm);
                IReportVariableDescription setting = new ReportVariableDescription("isInGroup", name, DetectionParameterVariableResources.PartOfPeakGroup_ShortName,
                                       ReportValue.ValueType.Text, "\"\"", Constants.GeneralFormat,
                                       builder.TimeParameters, (int)HelpTopicId.RepVar_DetectionParameter_isInGroup);
                AddVariableDescription(setting);
            }
        }

        #region instantiation

        /// <summary>
        /// Shared instance for the no-method case: built on first access with a null method and
        /// useSuffix true, then reused by every later call.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                    s_NeutralInstance = new MsDetectionParameterReportCategory(null, true);

                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// A null method returns the cached neutral instance. Otherwise each call builds a new
        /// instance, and the second argument is evaluated in the branch where the method is
        /// non-null, so it is false and names carry no algorithm hints.
        /// </summary>
        public static IReportObjectDescription GetInstance(IProcessingMethod processingMethod)
        {
            return processingMethod == null
                       ? NeutralInstance
                       : new MsDetectionParameterReportCategory(processingMethod, processingMethod == null);
        }

        #endregion

        #region Help
        /// <summary>
        /// Helper shared by one category's constructor: it turns parameter identifiers into
        /// variable descriptions and adds them to that category. It must be built before the group
        /// methods run, because they depend on its type tables and the shared time-parameter
        /// description.
        /// </summary>
        private class Builder
        {
            private readonly bool m_UseSuffix;
            private readonly MsDetectionParameterReportCategory m_Category;
            /// <summary>
            /// Converters turn detection-parameter enum values into their display text, which
            /// becomes the variable's name and, through QuoteHeader, its caption.
            /// </summary>
            private readonly TypeConverter m_Chromeleon6Converter;
            private readonly TypeConverter m_CobraConverter;
            /// <summary>
            /// One retention-time parameter description, shared by every time-dependent variable of
            /// this category rather than created per variable.
            /// </summary>
            private readonly ReportVariableParameterDescription m_TimeParameters;
            /// <summary>
            /// Maps a parameter's enum name (via ToString) to its value type, which supplies unit
            /// and digits for numeric variables.
            /// </summary>
            private readonly ReadOnlyDictionary<String, IType> m_Chromeleon6Types, m_CobraTypes;
            public IReportVariableParameterDescription TimeParameters
            {
                get { return m_TimeParameters; }
            }

            public Builder(MsDetectionParameterReportCategory category,IProcessingMethod method, bool useSuffix)
            {
                m_UseSuffix = useSuffix;
                m_Category = category;
                // Set up so that time-dependent variables take a retention time as their
                // parameter, with the parameter container type and editor control type needed for
                // editing it.
                m_TimeParameters = new ReportVariableParameterDescription(ReportVariableParameterDescription.ParameterKind.RetentionTime);
                m_TimeParameters.ParameterContainerType = typeof(MsDetectionParameterParameters);
                m_TimeParameters.EditorControlType = typeof(MsDetectionParameterRetTimeParameterControl);
                m_Chromeleon6Converter = TypeDescriptor.GetConverter(typeof(DetectionParameterName));
                m_CobraConverter = TypeDescriptor.GetConverter(typeof(SmartDetectionParameterName));
                if (method != null)
                {
                    // With a method, the type tables are the type definitions of the
                    // "ParameterValue" field of the method's Classic and Cobra setting
                    // collections, so units and digits reflect that method.
                    IField cm6parameter = method.MsDetection.ChromeleonClassic.FieldCollection["ParameterValue"];
                    m_Chromeleon6Types = cm6parameter.TypeDefinitionCollection;
                    IField cobraParameter = method.MsDetection.Cobra.SmartDetectionSettings.FieldCollection["ParameterValue"];
                    m_CobraTypes = cobraParameter.TypeDefinitionCollection;
                }
                else
                {
                    // With no method, the same "ParameterValue" tables are taken from the shared
                    // default instances for classic and smart detection.
                    m_Chromeleon6Types = DetectionDefaults.Instance.FieldTypes["ParameterValue"];
                    m_CobraTypes = SmartDetectionDefaults.Instance.FieldTypes["ParameterValue"];
                }
            }
            /// <summary>
            /// With useSuffix on, the hint is appended after one space, for example "Minimum Area"
            /// plus the Classic/Cobra hint. With it off the name is returned unchanged, which is
            /// the case for every instance built for a real method.
            /// </summary>
            public string AppendHint(string variableName, string hint)
            {
                return m_UseSuffix ? variableName + " " + hint : variableName;
            }
            /// <summary>
            /// Defaults are an empty quoted unit and the general format. Only numeric value types
            /// change them, so a null or non-numeric type keeps the defaults whatever the display
            /// type.
            /// </summary>
            private void GetUnitAndFormat(IType type,DisplayType valueType, out string unit,out string format)
            {
                unit="\"\"";
                format=Constants.GeneralFormat;
                ITypeNumeric numeric=type as ITypeNumeric;
                if(numeric!=null)
                {
                    switch (valueType)
                    {
                        case DisplayType.Numeric:
                            
                            // For Numeric display the unit comes from the type's default unit, and
                            // the format from its digit count, even when the unit is empty.
                            string chromeleonUnit = numeric.DefaultUnit;
                            if (!string.IsNullOrEmpty(chromeleonUnit))
                            {
                                // if it's a signal unit only we have to display it with a quotation mark before the unit
                                // otherwise the opening brackets looks weird
                                // eg "] Fluorescence Intensity Unit)" insted of "] "Fluorescence Intensity Unit")
                                if (chromeleonUnit.StartsWith("Signal", StringComparison.Ordinal))
                                {
                                    // Example: "Signal*min" leaves "*min" and becomes the formula
                                    // chm.signalUnit+"*min", while a unit of exactly "Signal"
                                    // leaves an empty rest and becomes chm.signalUnit alone.
                                    chromeleonUnit = chromeleonUnit.Substring("Signal".Length);
                                    if (chromeleonUnit.Length > 0)
                                    {
                                        unit = string.Format("{0}+\"{1}\"", "chm.signalUnit", chromeleonUnit);
                                    }
                                    else
                                    {
                                        unit = "chm.signalUnit"; // unit is "Signal Unit" only
                                    }
                                }
                                else
                                {
                                    // Any other unit is quoted as a plain string literal for the
                                    // formula.
                                    unit = StringHelper.Quote(chromeleonUnit);
                                }
                            }
                            format = FormatUtilities.GetFormat(numeric.Digits);
                            break;
                        // Enum display keeps the general format and the empty unit even when the
                        // underlying type is numeric.
                        case DisplayType.Enum:
                            format=Constants.GeneralFormat;
                            break;
                    }
                }
            }
            /// <summary>
            /// Adds a setting shared by Classic and Cobra. It differs from AddChromeleon6Variable
            /// only in the hint text. The value type is always registered as Numeric, and
            /// DisplayType only affects unit and format. The caption is the quoted name, so it
            /// includes the hint when one is appended.
            /// </summary>
            public void AddVariable(string id, DisplayType valueType, DetectionParameterName parameter, HelpTopicId helpTopicId, bool timeDependent)
            {
                IType type = m_Chromeleon6Types[parameter.ToString()];
                var name = AppendHint(m_Chromeleon6Converter.ConvertToString(parameter),DetectionParameterVariableResources.OnlyForClassicAndCobraDetectionAlgorithm);
                string unit, format;
                GetUnitAndFormat(type,valueType, out unit, out format);
                IReportVariableParameterDescription parameters = timeDependent
                                                                     ? m_TimeParameters
                                                                 : NoParameters;
                IReportVariableDescription setting = new ReportVariableDescription(id, name,
                                                                   ReportUtilities.QuoteHeader(name),
                                                                   ReportValue.ValueType.Numeric, unit, format,
                                                                   parameters, (int) helpTopicId);
                m_Category.AddVariableDescription(setting);
            }

            /// <summary>
            /// Classic-only version of AddVariable: same Chromeleon 6 type lookup and converter,
            /// with the Classic-only hint.
            /// </summary>
            public void AddChromeleon6Variable(string id, DisplayType valueType, DetectionParameterName parameter, HelpTopicId helpTopicId, bool timeDependent)
            {
                IType type = m_Chromeleon6Types[parameter.ToString()];
                var name = AppendHint(m_Chromeleon6Converter.ConvertToString(parameter), DetectionParameterVariableResources.OnlyForClassicDetectionAlgorithnm);
                string unit, format;
                GetUnitAndFormat(type, valueType, out unit, out format);
                IReportVariableParameterDescription parameters = timeDependent
                                                                     ? m_TimeParameters
                                                                 : NoParameters;
                IReportVariableDescription setting = new ReportVariableDescription(id, name,
                                                                   ReportUtilities.QuoteHeader(name),
                                                                   ReportValue.ValueType.Numeric, unit, format,
                                                                   parameters, (int)helpTopicId);
                m_Category.AddVariableDescription(setting);
            }
            /// <summary>
            /// Enum-keyed Cobra settings: the value type comes from the Cobra type table and the
            /// name from the Cobra enum converter. Like the Chromeleon 6 methods, the value is
            /// registered as Numeric, and the variable uses the time parameters when timeDependent
            /// is set.
            /// </summary>
            public void AddCobraVariable(string id,DisplayType valueType,HelpTopicId helpTopicId, SmartDetectionParameterName parameter, bool timeDependent)
            {
                IType type = m_CobraTypes[parameter.ToString()];
                var name = AppendHint(m_CobraConverter.ConvertToString(parameter), DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm);
                string unit, format;
                GetUnitAndFormat(type, valueType, out unit, out format);
                IReportVariableParameterDescription parameters = timeDependent
                                                                     ? m_TimeParameters
                                                                 : NoParameters;
                IReportVariableDescription setting = new ReportVariableDescription(id, name,
                                                                   ReportUtilities.QuoteHeader(name),
                                                                   ReportValue.ValueType.Numeric, unit, format,
                                                                   parameters, (int)helpTopicId);
                m_Category.AddVariableDescription(setting);
            }
            /// <summary>
            /// Property-based Cobra settings: the caller supplies the value type, and the name and
            /// caption come from the property's localized DisplayName and ShortName attributes,
            /// each with the hint. The value is registered as Text.
            /// </summary>
            public void AddCobraVariable(string id, IType type, DisplayType valueType, GlobalizedPropertyAttributeInfo attributeInfo, string propertyName, HelpTopicId helpTopic, bool hasParameters, bool timeDependent) 
            {
                string unit, format;
                GetUnitAndFormat(type,valueType, out unit, out format);
                IReportVariableParameterDescription parameters = NoParameters;
                // Parameters are attached only when both flags are true. Every call in this class
                // passes true and false, which gives NoParameters.
                if (hasParameters)
                {
                    parameters = timeDependent
                                     ? m_TimeParameters
                                     : NoParameters;
                }
                string name = AppendHint(attributeInfo.GetPropertyAttributeValue(propertyName, GlobalizedPropertyAttributeType.DisplayName), DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm);
                string caption = ReportUtilities.QuoteHeader(AppendHint(attributeInfo.GetPropertyAttributeValue(propertyName, GlobalizedPropertyAttributeType.ShortName),DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm));
                IReportVariableDescription setting = new ReportVariableDescription(id, name, caption,
                                                                   ReportValue.ValueType.Text, unit, format,
                                                                   parameters, (int) helpTopic);             
                m_Category.AddVariableDescription(setting);
            }
        }
        /// <summary>
        /// Chooses how GetUnitAndFormat treats a value type: Numeric takes unit and digits from the
        /// type, and Enum keeps the empty unit and general format.
        /// </summary>
        private enum DisplayType
        {
            Numeric,
            Enum,
        }
        #endregion
        #region Fields

        /// <summary>
        /// Public ids of the variables registered by hand above. The variables added through the
        /// builder use inline string ids instead.
        /// </summary>
        public const string AlgorithmId = "algorithm";
        public const string SnThresholdId = "snThreshold";
        public const string EnableValleyDetectionId = "enableValDet";
        public const string ExpectedWidthId = "expWidth";
        public const string PeakSnCutoffId = "peakSnCutoff";
        public const string RisePercentageId = "risePct";
        public const string ValleyDepthId = "valDepth";
        public const string CalculateNoiseAsId = "calcNoiseAs";
        public const string BaselineNoiseToleranceId = "bslineNoiseTolerance";
        public const string MinimumScansInBaselineId = "minBslineScans";
        public const string BaselineNoiseRejectionFactorId = "bslineNoiseRjFac";
        public const string AreaNoiseFactorId = "areaNoiseFac";
        public const string PeakNoiseFactorId = "peakNoiseFac";
        public const string BaselineWindowId = "bslineWin";
        public const string NoiseMethodId = "noiseMeth";
        public const string MinimumPeakWidthId = "minPeakWidth";
        public const string MultipletResolutionId = "multipletRes";
        public const string AreaTailExtensionId = "areaTailExt";
        public const string AreaScanWindowId = "areaScanWin";
        public const string RmsId = "rms";
        public const string ConstrainPeakWidthId = "cstrPeakWidth";
        public const string PeakHeightId = "peakHeight";
        public const string TailingFactorId = "tailingFac";

        /// <summary>
        /// Backing field for NeutralInstance, null until first access.
        /// </summary>
        private static MsDetectionParameterReportCategory s_NeutralInstance;
        #endregion
    }
}
