/*
 * Describes the processing-method report category. The private constructor registers every report
 * variable with its identifier, display name, header, value type or nested category, unit and
 * format strings, parameter description and help topic. Several variables return another
 * category's instance (component, unidentified peak group, SST test case, sequence, blank-run
 * injection, settings and screening categories), so a formula can continue into that object's
 * variables. Each Cm6 identifier is passed to AddKnownVariableIdentifier just before a related
 * described variable, without a description of its own. NeutralInstance creates the single
 * instance on first access, and GetInstance returns that same instance for any method.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using static Mivotor.Common.ReportFormula.ReportValue;

using Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Help;

using ValueType = Mivotor.Common.ReportFormula.ReportValue.ValueType;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
	/// <summary>
	/// Report category of the ProcessingMethod object.
	/// </summary>
	public class ProcessingMethodReportCategory : DataItemReportCategory
	{
        /// <summary>
        /// Cached instance: null until NeutralInstance is first read, then reused for all later
        /// reads.
        /// </summary>
        private static ProcessingMethodReportCategory s_NeutralInstance;

        /// <summary>
        /// Private, so outside code gets instances only through NeutralInstance and GetInstance.
        /// </summary>
        private ProcessingMethodReportCategory() : 
			base (ProcessingMethodVariableResources.NAME_PROCESSINGMETHOD_CATEGORY, HelpTopicId.RepVar_ProcessingMethod)
		{
            // noParameters is shared by every variable below that takes no arguments.
            IReportVariableParameterDescription noParameters = ReportCategory.NoParameters;
            // One description object is shared by delayTime and delayTimeDetector, so both take
            // the same DetectorDeviceParameters parameter with counts (1, 1).
            IReportVariableParameterDescription detectorParameterDescription = ReportCategory.CreateAutoParameterDescription(1, 1, typeof(DetectorDeviceParameters));

            // These four helpers, like the creation and update helpers further down, come from
            // DataItemReportCategory; only the help topic is specific to this category.
            AddNameVariableDescription (HelpTopicId.RepVar_ProcessingMethod_name);
			AddDirectoryVariableDescription (HelpTopicId.RepVar_ProcessingMethod_directory);
			AddDataVaultVariableDescription (HelpTopicId.RepVar_ProcessingMethod_dataVault);
			AddCommentVariableDescription (HelpTopicId.RepVar_ProcessingMethod_comment);

			// Registers the version variable under VersionId ("version").
			AddVersionVariable (VersionId, HelpTopicId.RepVar_ProcessingMethod_version);

            // The URL variable gets no help topic argument here, unlike the surrounding
            // registrations.
            AddUrlVariableDescription();

			// Only registers the identifier "calFuncType"; it gets no description, display name or
			// value type here. The same pattern of a Cm6 identifier followed by a described
			// variable repeats below.
			base.AddKnownVariableIdentifier (Cm6CalFuncTypeId);
			// AddStringVariableDescription takes no value type, unit or format; the string
			// overloads are used for every text-valued setting.
			AddStringVariableDescription (CurveFittingId, ProcessingMethodVariableResources.CURVE_FITTING, ProcessingMethodVariableResources.CURVE_FITTING_HEADER, 
			    HelpTopicId.RepVar_ProcessingMethod_curveFitting);

            // calMode has no Cm6 identifier registered before it.
            AddStringVariableDescription(CalibrationModeId, ProcessingMethodVariableResources.CALIBRATION_MODE, ProcessingMethodVariableResources.CALIBRATION_MODE_HEADER, 
                HelpTopicId.RepVar_ProcessingMethod_calMode);

            // Plain string variable with no parameters, like most settings in this block.
            AddStringVariableDescription (SeparateCalibrationId, ProcessingMethodVariableResources.DUAL_COLUMN_SEPARATE_CALIBRATION, ProcessingMethodVariableResources.DUAL_COLUMN_SEPARATE_CALIBRATION_HEADER, 
				HelpTopicId.RepVar_ProcessingMethod_sepCalibration);
									
			// "retTimeMode" is registered as known next to the described "retTimeDet" variable.
			base.AddKnownVariableIdentifier (Cm6RetentionTimeDeterminationId);
			AddStringVariableDescription (RetentionTimeDeterminationId, ProcessingMethodVariableResources.RETENTION_TIME_SETTINGS, ProcessingMethodVariableResources.RETENTION_TIME_SETTINGS_HEADER, 
				HelpTopicId.RepVar_ProcessingMethod_retTimeDetermination);

			// Peak width determination is text-valued and takes no parameters.
			AddStringVariableDescription (PeakWidthDeterminationId, ProcessingMethodVariableResources.PEAK_WIDTH_SETTINGS, ProcessingMethodVariableResources.PEAK_WIDTH_SETTINGS_HEADER, 
												HelpTopicId.RepVar_ProcessingMethod_peakWidthDetermination);

			// Dead time is a number with format "0.0", one decimal place, where the count
			// variables below use "0".
			AddVariableDescription (DeadTimeId, ProcessingMethodVariableResources.DEAD_TIME, ProcessingMethodVariableResources.DEAD_TIME_HEADER, ValueType.Number, 
				"\"\"", "0.0", noParameters, HelpTopicId.RepVar_ProcessingMethod_deadTime);									
			
			// "delayTimeValue" is registered as known alongside the described delayTime variable.
			base.AddKnownVariableIdentifier (Cm6DelayTimeValueId);
			// Unlike deadTime, delayTime takes the detector parameter, so the formula names which
			// detector's delay is reported.
			AddVariableDescription (DelayTimeId, ProcessingMethodVariableResources.DELAY_TIME, ProcessingMethodVariableResources.DELAY_TIME_HEADER, ValueType.Number, 
				"\"\"", "0.0", detectorParameterDescription, HelpTopicId.RepVar_ProcessingMethod_delayTime);
			// Shares detectorParameterDescription with delayTime above, so both variables take the
			// same kind of detector argument.
			AddStringVariableDescription (DelayTimeDetectorId, ProcessingMethodVariableResources.DELAY_TIME_DETECTOR, ProcessingMethodVariableResources.DELAY_TIME_DETECTOR_HEADER, 
				detectorParameterDescription, HelpTopicId.RepVar_ProcessingMethod_delayTimeDetector);

			// Blank run subtraction is text; the blank-run injection object itself is exposed
			// further down through blankRunInjection.
			AddStringVariableDescription (BlankRunSubtractionId, ProcessingMethodVariableResources.BLANK_RUN_SUBTRACTION, ProcessingMethodVariableResources.BLANK_RUN_SUBTRACTION_HEADER, 
				HelpTopicId.RepVar_ProcessingMethod_blankRunSubtraction);

            // Registered without any Cm6 identifier before it.
            AddStringVariableDescription(FixedCalibrationStandardsOriginId, ProcessingMethodVariableResources.FIXED_CALIBRATION_STANDARDS_ORIGIN, ProcessingMethodVariableResources.FIXED_CALIBRATION_STANDARDS_ORIGIN_HEADER,
                HelpTopicId.RepVar_ProcessingMethod_fixedCalibrationStandardsOrigin);
            
			// "matrixBlank" is registered as known alongside "matrixCor".
			base.AddKnownVariableIdentifier (Cm6MatrixCorrectionId);			
			AddStringVariableDescription (MatrixCorrectionId, ProcessingMethodVariableResources.MATRIX_CORRECTION, ProcessingMethodVariableResources.MATRIX_CORRECTION_HEADER,
				HelpTopicId.RepVar_ProcessingMethod_matrixCorrection);

			// detAlgorithm is text and takes no parameters; the separate algorithm version
			// variables below take a DetectionAlgorithmVersionParameters argument.
			AddStringVariableDescription (DetectionAlgorithmId, ProcessingMethodVariableResources.DETECTION_ALGORITHM, ProcessingMethodVariableResources.DETECTION_ALGORITHM_HEADER,
				HelpTopicId.RepVar_ProcessingMethod_detAlgorithm);

			// Count variables use format "0", so they show no decimals.
			AddVariableDescription(NumberOfDetectionParameterId, ProcessingMethodVariableResources.NUMBER_OF_DETECTION_PARAMETER, ProcessingMethodVariableResources.NUMBER_OF_DETECTION_PARAMETER_HEADER, ValueType.Number, 
				"\"\"", "0", noParameters, HelpTopicId.RepVar_ProcessingMethod_numOfDetParams);
			// "nPeaks" is registered as known alongside the described "nComp".
			base.AddKnownVariableIdentifier (Cm6NumberOfComponentsParameterId);
			AddVariableDescription(NumberOfComponentsId, ProcessingMethodVariableResources.NUMBER_OF_COMPONENTS, ProcessingMethodVariableResources.NUMBER_OF_COMPONENTS_HEADER, ValueType.Number,
				"\"\"", "0", noParameters, HelpTopicId.RepVar_ProcessingMethod_numOfComponents);

			// "peakTabLine" is registered as known before the component selector.
			base.AddKnownVariableIdentifier (Cm6SelectComponentId);
			// Built by hand instead of with CreateAutoParameterDescription because it also needs a
			// custom editor control.
			ReportVariableParameterDescription reportVariableParameterDescription = new ReportVariableParameterDescription(1, 1);
			reportVariableParameterDescription.ParameterContainerType = typeof(SelectComponentParameters);
			reportVariableParameterDescription.EditorControlType = typeof(SelectComponentParameterEditorControl);
			// The value is ComponentReportCategory.NeutralInstance rather than a ValueType, so the
			// result is a component object whose own variables the formula can read.
			AddVariableDescription(SelectComponentId, ProcessingMethodVariableResources.SELECT_COMPONENT, ProcessingMethodVariableResources.SELECT_COMPONENT_HEADER,
									ComponentReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, reportVariableParameterDescription, HelpTopicId.RepVar_ProcessingMethod_selectComponent);

            // Reference inject volume uses the quoted unit formula "μL" and two decimals ("0.00").
            AddVariableDescription(ReferenceInjectVolumeId, ProcessingMethodVariableResources.REFERENCE_INJECT_VOLUME, ProcessingMethodVariableResources.REFERENCE_INJECT_VOLUME_HEADER, ValueType.Number, 
                "\"μL\"", "0.00", noParameters, HelpTopicId.RepVar_ProcessingMethod_referenceInjectVolume); 

			// nUIPeakGroup has no Cm6 identifier registered before it.
			AddVariableDescription(NumberOfUIPeakGroupId, ProcessingMethodVariableResources.NUMBER_OF_UNIDENTIFIED_PEAK_GROUPS, ProcessingMethodVariableResources.NUMBER_OF_UNIDENTIFIED_PEAK_GROUPS_HEADER, ValueType.Number, 
				"\"\"", "0", noParameters, HelpTopicId.RepVar_ProcessingMethod_numOfUnidentifiedPeakGroups);
			// Same hand-built pattern as the component selector: SelectUIPeakGroupParameters with
			// its own editor control and counts (1, 1).
			ReportVariableParameterDescription uiPgReportVariableParameterDescription = new ReportVariableParameterDescription(1, 1);
			uiPgReportVariableParameterDescription.ParameterContainerType = typeof(SelectUIPeakGroupParameters);
			uiPgReportVariableParameterDescription.EditorControlType = typeof(SelectUIPeakGroupParameterEditorControl);
			// Returns an unidentified peak group object, so the formula can go on into that
			// category's variables.
			AddVariableDescription(SelectUIPeakGroupId, ProcessingMethodVariableResources.SELECT_UI_PEAK_GROUP, ProcessingMethodVariableResources.SELECT_UI_PEAK_GROUP_HEADER,
													UnidentifiedPeakGroupReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, uiPgReportVariableParameterDescription, HelpTopicId.RepVar_ProcessingMethod_uiPeakGroup);

			// The counts here are (1, 2), unlike the (1, 1) of the other selectors; the container
			// is ByNameOrNumberParameters.
			ReportVariableParameterDescription reportVariableByNumberOrNameParameterDescription = new ReportVariableParameterDescription(1, 2);
            reportVariableByNumberOrNameParameterDescription.ParameterContainerType = typeof(ByNameOrNumberParameters); 
			reportVariableByNumberOrNameParameterDescription.EditorControlType = typeof(SelectSSTTestCaseParameterEditorControl);
			// Returns a system suitability test definition object, so its own variables are
			// reachable from this variable.
			AddVariableDescription(SelectSstTestCaseDefinitionId, ProcessingMethodVariableResources.SELECT_TEST_CASE, ProcessingMethodVariableResources.SELECT_TEST_CASE_HEADER,
													SystemSuitabilityTestDefinitionReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, reportVariableByNumberOrNameParameterDescription, HelpTopicId.RepVar_ProcessingMethod_sst_tc);

			// "sst_result" is registered as known before the described "sst_rows" count.
			base.AddKnownVariableIdentifier (Cm6SstResultId);
			AddVariableDescription(SstNumberOfRowsId, ProcessingMethodVariableResources.NUMBER_OF_TEST_CASES, ProcessingMethodVariableResources.NUMBER_OF_TEST_CASES_HEADER, ValueType.Number, 
				"\"\"", "0", noParameters, HelpTopicId.RepVar_ProcessingMethod_sst_rows);  

			// "nAmount" is registered as known next to the described "nCalLevel".
			base.AddKnownVariableIdentifier (Cm6NumberOfCalibrationLevelsId);
			AddVariableDescription(NumberOfCalibrationLevelsId, ProcessingMethodVariableResources.NUMBER_OF_CALIBRATION_LEVELS, ProcessingMethodVariableResources.NUMBER_OF_CALIBRATION_LEVELS_HEADER, ValueType.Number, 
				"\"\"", "0", noParameters, HelpTopicId.RepVar_ProcessingMethod_numOfCalLevels);
			// "amountColName" is registered as known before the level-name variable.
			base.AddKnownVariableIdentifier (Cm6CalibrationLevelNameId);
			// The counts here are (0, 1), the only such pair in this constructor.
			ReportVariableParameterDescription calLevelReportVariableParameterDescription = new ReportVariableParameterDescription(0, 1);
			calLevelReportVariableParameterDescription.ParameterContainerType = typeof(CalibrationLevelNameParameters);
			calLevelReportVariableParameterDescription.EditorControlType = typeof(CalibrationLevelNameParameterEditorControl);
			// Passes the hand-built description to the string overload that accepts a parameter
			// description.
			AddStringVariableDescription (CalibrationLevelNameId, ProcessingMethodVariableResources.CALIBRATION_LEVEL_NAME, ProcessingMethodVariableResources.CALIBRATION_LEVEL_NAME_HEADER,
				calLevelReportVariableParameterDescription, HelpTopicId.RepVar_ProcessingMethod_calLevelName);
			
			// Creation and last-update variables come from base helpers; only the help topics are
			// specific to this category.
			AddCreationDateTimeVariableDescription (HelpTopicId.RepVar_ProcessingMethod_creation_time);
			AddCreationOperatorVariableDescription (HelpTopicId.RepVar_ProcessingMethod_creation_operator);
			AddLastUpdateDateTimeVariableDescription (HelpTopicId.RepVar_ProcessingMethod_update_time);
			AddLastUpdateOperatorVariableDescription (HelpTopicId.RepVar_ProcessingMethod_update_operator);

			// The three settings variables below return nested category instances and take no
			// parameters.
			AddVariableDescription (SpectraLibraryScreeningId, ProcessingMethodVariableResources.SPECTRA_LIBRARY_SCREENING, ProcessingMethodVariableResources.SPECTRA_LIBRARY_SCREENING_HEADER, 
				SpectraLibraryScreeningReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_ProcessingMethod_sls);
			AddVariableDescription (MSLibraryScreeningId, ProcessingMethodVariableResources.MS_LIBRARY_SCREENING, ProcessingMethodVariableResources.MS_LIBRARY_SCREENING_HEADER, 
				MSLibraryScreeningReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_ProcessingMethod_msls);
			AddVariableDescription (UVSettingsId, ProcessingMethodVariableResources.UV_SETTINGS, ProcessingMethodVariableResources.UV_SETTINGS_HEADER, 
				UVSettingsReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_ProcessingMethod_uv_settings);

			// "seq_name" is registered as known alongside "seqName".
			base.AddKnownVariableIdentifier(Cm6ParentSequenceNameId);
			// Resource names are passed as written, including ParentSequeceName_Header.
			AddStringVariableDescription(ParentSequenceNameId, ProcessingMethodVariableResources.ParentSequenceName_DisplayName, ProcessingMethodVariableResources.ParentSequeceName_Header, 
				HelpTopicId.RepVar_ProcessingMethod_seq_name);
			// Uses the literal header formula "\"_ \"" instead of a resource header, like the
			// other object-valued variables that pass it, and returns a sequence object.
			AddVariableDescription(ParentSequenceHeaderRecordId, ProcessingMethodVariableResources.ParentSequenceHeaderRecord_DisplayName, "\"_ \"", 
                                    SequenceReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_ProcessingMethod_sequence);
			
			// "blankRunSample" is registered as known before blankRunInjection.
			base.AddKnownVariableIdentifier(Cm6BlankRunSampleRecordId);
			// Returns InjectionReportCategory.FixedBlankRunInjectionInstance, not that category's
			// neutral instance, so the formula continues into the blank-run injection's variables.
			AddVariableDescription (BlankRunInjectionRecordId, ProcessingMethodVariableResources.BlankRunInjectionRecord_DisplayName, "\"_ \"", 
					InjectionReportCategory.FixedBlankRunInjectionInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_ProcessingMethod_blankRunInjection);

			// MS detection algorithm is a plain string with no parameters.
			AddStringVariableDescription (MsDetectionAlgorithmId, ProcessingMethodVariableResources.MsDetectionAlgorithm_DisplayName, ProcessingMethodVariableResources.MsDetectionAlgorithm_Header,
				HelpTopicId.RepVar_ProcessingMethod_msDetAlgorithm);
			
			// Returns an MS settings object.
			AddVariableDescription (MsSettingsId, ProcessingMethodVariableResources.MsSettings_DisplayName, "\"_ \"", MSSettingsReportCategory.NeutralInstance, 
				"\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.Evaluation_ProcessingMethodVariableMSSettings);

			// Each algorithm version variable gets its own description object, all built from
			// DetectionAlgorithmVersionParameters with counts (1, 1), so each takes the mode
			// choice as its argument.
			IReportVariableParameterDescription detectionAlgorithmParameterDescription = ReportCategory.CreateAutoParameterDescription(1, 1, typeof(DetectionAlgorithmVersionParameters));
            AddStringVariableDescription (EffectiveAlgorithmVersionId, ProcessingMethodVariableResources.EFFECTIVE_ALG_VER, ProcessingMethodVariableResources.EFFECTIVE_ALG_VER_HEADER,
				detectionAlgorithmParameterDescription, HelpTopicId.RepVar_ProcessingMethod_effectiveAlgorithmVersion);
			// A new description object with the same type and counts as effAlgVer's, created
			// separately instead of reusing that one.
			IReportVariableParameterDescription cobraModeParameterDescription = ReportCategory.CreateAutoParameterDescription(1, 1, typeof(DetectionAlgorithmVersionParameters));
			AddStringVariableDescription (AvailableAlgorithmVersionId, ProcessingMethodVariableResources.AVAILABLE_ALG_VER, ProcessingMethodVariableResources.AVAILABLE_ALG_VER_HEADER,
				cobraModeParameterDescription, HelpTopicId.RepVar_ProcessingMethod_availableAlgorithmVersion);
			IReportVariableParameterDescription isLatestAlgorithmVersionParameterDescription = ReportCategory.CreateAutoParameterDescription(1, 1, typeof(DetectionAlgorithmVersionParameters));
            // isLatestAlgVer is Bool-valued, while effAlgVer and availAlgVer are strings.
            AddVariableDescription(IsLatestAlgorithmVersionId, ProcessingMethodVariableResources.IS_LATEST_ALG_VER, ProcessingMethodVariableResources.IS_LATEST_ALG_VER_HEADER,
				ValueType.Bool, "\"\"", Constants.GeneralFormat, isLatestAlgorithmVersionParameterDescription, HelpTopicId.RepVar_ProcessingMethod_isLatestAlgorithmVersion);
			
			// Returns a composite scoring object with no parameters.
			AddVariableDescription (CompositeScoringId, ProcessingMethodVariableResources.COMPOSITE_SCORING, ProcessingMethodVariableResources.COMPOSITE_SCORING_HEADER,
											CompositeScoringReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_ProcessingMethod_compScoring);

			// AddUserDataVariableDescription registers the operator of the last fixed-calibration
			// update.
			AddUserDataVariableDescription(FixedCalibrationUpdateOperatorId, ProcessingMethodVariableResources.LAST_FIXED_CALIBRATION_UPDATE_OPERATOR, ProcessingMethodVariableResources.LAST_FIXED_CALIBRATION_UPDATE_OPERATOR_HEADER, 
                HelpTopicId.RepVar_ProcessingMethod_fixedCalibrationUpdateOperator);
			
			// Registers the time of that update, paired with the operator variable above.
			AddDateTimeVariableDescription(FixedCalibrationUpdateTimeId, ProcessingMethodVariableResources.LAST_FIXED_CALIBRATION_UPDATE_TIME, ProcessingMethodVariableResources.LAST_FIXED_CALIBRATION_UPDATE_TIME_HEADER, 
				HelpTopicId.RepVar_ProcessingMethod_fixedCalibrationUpdateTime);
        }

        ///////////////////////////////////////////////////////////////////////////////////
        #region public static Mivotor.Common.ReportFormula.Categories.IReportObjectDescription NeutralInstance
        /// <summary>
        /// Gets the neutral instance of this class. This is useful if no specific instance is required.
        /// </summary>
        public static Mivotor.Common.ReportFormula.Categories.IReportObjectDescription NeutralInstance
        {
            // Creates the instance only when the field is still null; every read after that
            // returns the same object.
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new ProcessingMethodReportCategory();
                }
                return s_NeutralInstance;
            }
        }

        #endregion
        ///////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////
        #region public static Mivotor.Common.ReportFormula.Categories.IReportObjectDescription GetInstance (Mivotor.Chromeleon.Data.IProcessingMethod method)
        /// <summary>
        /// Gets the concrete instance of this class. This is useful if a specific instance is required.
        /// </summary>
        public static Mivotor.Common.ReportFormula.Categories.IReportObjectDescription GetInstance (Mivotor.Chromeleon.Data.IProcessingMethod method)
        {
            // Ignores the method argument and returns the neutral instance, so every processing
            // method shares one category description.
            return NeutralInstance;
        }
        #endregion
        ///////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////
        #region Known Identifiers

        public const string Cm6CalFuncTypeId = "calFuncType";
        /// <summary>
        /// Each constant is the identifier string passed at registration; renaming one changes the
        /// name under which that variable is registered.
        /// </summary>
        public const string CurveFittingId = "curveFitting";
        public const string SeparateCalibrationId = "separateCal";
        public const string PeakWidthDeterminationId = "peakWidthDet";
        public const string RetentionTimeDeterminationId = "retTimeDet";
        /// <summary>
        /// Cm6 identifiers are usually paired with a described identifier registered right after
        /// them, such as "retTimeMode" with "retTimeDet".
        /// </summary>
        public const string Cm6RetentionTimeDeterminationId = "retTimeMode";
		public const string DeadTimeId = "deadTime";
        public const string Cm6DelayTimeValueId = "delayTimeValue";
        public const string DelayTimeId = "delayTime";
        public const string DelayTimeDetectorId = "delayTimeDetector";
        public const string BlankRunSubtractionId = "blankRunMode";
        public const string MatrixCorrectionId = "matrixCor";
        public const string Cm6MatrixCorrectionId = "matrixBlank";
        public const string NumberOfDetectionParameterId = "nDet";
        public const string NumberOfComponentsId = "nComp";
        /// <summary>
        /// "nPeaks" and "nComp" are distinct strings; only "nComp" gets a description.
        /// </summary>
        public const string Cm6NumberOfComponentsParameterId = "nPeaks";
        public const string DetectionAlgorithmId = "detAlgorithm";
        public const string SelectComponentId = "component";
        /// <summary>
        /// "peakTabLine" is registered with AddKnownVariableIdentifier right before the described
        /// "component" selector.
        /// </summary>
        public const string Cm6SelectComponentId = "peakTabLine";
        public const string NumberOfCalibrationLevelsId = "nCalLevel";
        public const string Cm6NumberOfCalibrationLevelsId = "nAmount";
        public const string CalibrationLevelNameId = "calLevelName";
        /// <summary>
        /// "amountColName" is registered right before the described "calLevelName".
        /// </summary>
        public const string Cm6CalibrationLevelNameId = "amountColName";
        public const string SstNumberOfRowsId = "sst_rows";
        public const string Cm6SstResultId = "sst_result";
        /// <summary>
        /// "sst_tc" is the selector that takes ByNameOrNumberParameters.
        /// </summary>
        public const string SelectSstTestCaseDefinitionId = "sst_tc";
        public const string SpectraLibraryScreeningId = "sls";
        public const string MSLibraryScreeningId = "msls";
        public const string UVSettingsId = "uv_settings";
        public const string SelectUIPeakGroupId = "uiPeakGroup";
        public const string NumberOfUIPeakGroupId = "nUIPeakGroup";
        public const string FixedCalibrationStandardsOriginId = "fixedCalibrationStandardsOrigin";
        public const string ReferenceInjectVolumeId = "referenceInjectVolume";
        public const string CalibrationModeId = "calMode";
        public const string VersionId = "version";
        /// <summary>
        /// "seq_name" and "seqName" differ only by an underscore and letter case, so both spellings
        /// are registered.
        /// </summary>
        public const string Cm6ParentSequenceNameId = "seq_name";
        public const string ParentSequenceNameId = "seqName";
        public const string ParentSequenceHeaderRecordId = "sequence";
        /// <summary>
        /// "blankRunSample" is the known identifier registered before "blankRunInjection".
        /// </summary>
        public const string Cm6BlankRunSampleRecordId = "blankRunSample";
        public const string BlankRunInjectionRecordId = "blankRunInjection";
        public const string MsDetectionAlgorithmId = "msDetAlgorithm";
        public const string MsSettingsId = "msSettings";
		/// <summary>
		/// These three identifiers are the ones that take DetectionAlgorithmVersionParameters.
		/// </summary>
		public const string EffectiveAlgorithmVersionId = "effAlgVer";
		public const string AvailableAlgorithmVersionId = "availAlgVer";
		public const string IsLatestAlgorithmVersionId = "isLatestAlgVer";
		public const string CompositeScoringId = "compScoring";
		/// <summary>
		/// The operator and time identifiers for the last fixed-calibration update are registered
		/// last in the constructor.
		/// </summary>
		public const string FixedCalibrationUpdateOperatorId = "fixedCalibrationUpdateOperator";
		public const string FixedCalibrationUpdateTimeId = "fixedCalibrationUpdateTime";
		#endregion
        ///////////////////////////////////////////////////////////////////////////////////
	}
}
