using System;

using Mivotor.Chromeleon.Functionality.DataItemUtilities;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Injection
{
	/// <summary>
	/// Defines a category that provides specific information about an injection. The category can be queried
	/// at a sequence item level or at an individual chromatogram level.
	/// </summary>
	public class InjectionReportCategory : ReportCategory
	{
		/// <summary>
		/// Variable for Custom Variables
		/// see <see cref="Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.CustomVarVariable{T}"/> 
		/// </summary>
		public const string CustomVarId = "customVar";

		/// <summary>
		/// Variable for String returning the injection name
		/// </summary>
		public const string NameId = "name";

		/// <summary>
		/// Variable for Double returning the injection number
		/// </summary>
		public const string NumberId = "number";

		/// <summary>
		/// Variable for String returning the injection comment
		/// </summary>
		public const string CommentId = "comment";

		/// <summary>
		/// Variable for String returning the injection type
		/// </summary>
		public const string TypeId = "type";

		/// <summary>
		/// Variable for String returning the autosampler position (A, B, C, D)
		/// </summary>
		public const string PositionId = "position";

		/// <summary>
		/// Variable for String returning the replicate number
		/// </summary>
		public const string ReplicateId = "replicate";

		/// <summary>
		/// Variable for String returning the injection status
		/// </summary>
		public const string StatusId = "status";

		/// <summary>
		/// Variable for Date returning the injection time
		/// </summary>
		public const string InjectionTimeId = "time";

		/// <summary>
		/// Variable for Double returning the injection volume in μL
		/// </summary>
		public const string InjectVolumeId = "inject_volume";

		/// <summary>
		/// Variable for double returning the dilution factor
		/// </summary>
		public const string DilutionFactorId = "dilution_factor";

		/// <summary>
		/// Variable for Double returning the sample weight
		/// </summary>
		public const string WeightId = "weight";

		/// <summary>
		/// Variable for Double returning the sample weight from CM6 formulas 
		/// </summary>
		public const string Cm6WeightId = "sample_weight";

		/// <summary>
		/// Variable for Double returning the sample amount
		/// </summary>
		public const string AmountId = "amount";

		/// <summary>
		/// Variable for String returning the instrument method name
		/// </summary>
		public const string InstrumentMethodId = "program";

		/// <summary>
		/// Variable for String returning the spike group name
		/// </summary>
		public const string SpikeGroupId = "spike_group";

		/// <summary>
		/// Variable for String returning the Processing Method name
		/// </summary>
		public const string ProcessingMethodId = "method";

		/// <summary>
		/// Variable for String returning the concentration level level
		/// </summary>
		public const string CalibrationLevelId = "calLevel";

		/// <summary>
		/// Variable for top-level variables (i.e. don't require a data object) 
		/// <see cref="Mivotor.Chromeleon.Data.IChromatogram"/>.
		/// </summary>
		public const string SelectChromatogramId = "chm";

		/// <summary>
		/// Variable for CM6 spectrum object.
		/// <see cref="Mivotor.Chromeleon.Data.ISpectrum"/>.
		/// </summary>
		public const string Cm6SpectrumId = "spectrum";

		/// <summary>
		/// Variable for Evaluate objects
		/// see <see cref="Mivotor.Chromeleon.Data.IEvaluate"/> 
		/// </summary>
		public const string EvaluateId = "evaluate";

		/// <summary>
		/// Variable for the overall result (as String) of the system suitability tests
		/// </summary>
		public const string SstResultId = "sst_result";

		/// <summary>
		/// Variable for a test case (by case-insensitive name or number) of the system suitability tests
		/// </summary>
		public const string SelectSstTestCaseResultId = "sst_tc_result";

		/// <summary>
		/// Variable for returning the SST number of reinjections as String
		/// </summary>
		public const string SSTNumReinjectionsId = "sst_numreinjects";

		/// <summary>
		/// Variable for the CM6 ident string
		/// </summary>
		public const string Cm6IdentId = "ident";

		/// <summary>
		/// Version identifier of injection variable.
		/// </summary>
		/// <seealso cref="VersionVariable"/>
		public const string VersionId = "version";

        /// <summary>
        /// Lock state identifier of injection variable.
        /// </summary>
        public const string LockStatusId = "lockStatus";

        /// <summary>
        /// Lock version identifier of injection variable
        /// </summary>
        public const string LockVersionId = "lockVersion";

        /// <summary>
        /// GUID identifier of injection variable.
        /// </summary>
        public const string GUIDId = "guid";

		/// <summary>
		/// Identifies the calculated mass value.
		/// </summary>
		public const string CalculatedMassId = "cal_mass";

		/// <summary>
		/// Represents a relative position
		/// </summary>
		public const string RelativePositionId = "relativePosition";

        /// <summary>
        /// Automatic dilution ratio of injection
        /// </summary>
        public const string AutoDilutionRatioId = "autoDilutionRatio";

		/// <summary>
		/// Represents the retention time standard status
		/// </summary>
		public const string RetentionTimeStandardStatusId = "retTimeStdStatus";

		/// <summary>
		/// Represents the retention time standard error
		/// </summary>
		public const string RetentionTimeStandardErrorId = "retTimeStdError";

		/// <summary>
		/// Represents the reference retention time standard
		/// </summary>
		public const string ReferenceRetentionTimeStandardId = "referenceRetTimeStd";

		/// <summary>
		/// Represents the levelcheck by the performance verification wizard
		/// </summary>
		public const string LevelCheckId = "levelCheck";

		/// <summary>
		/// String returning the COMPASS dox link
		/// </summary>
		public const string UrlId = "url";

		/// <summary>
		/// Singleton Instance that holds all possible variables.
		/// </summary>
		private static InjectionReportCategory s_NeutralInstance;

		/// <summary>
		/// Singleton Instance that holds all variables for a fixed blank run injection.
		/// </summary>
		private static InjectionReportCategory s_FixedBlankRunInjectionInstance;

		/// <summary>
		/// Private constructor to restrict construction.
		/// </summary>
		private InjectionReportCategory()
			: base( InjectionVariableResources.NAME_INJECTION_CATEGORY, HelpTopicId.RepVar_Injection )
		{
		}

		/// <summary>
		/// Creates the list of available variables
		/// </summary>
		private void CreateVariables( IProcessingMethod processingMethod, VariableType variableType )
		{
			// The order of the Add calls below sets the order the variables are listed and looked
			// up in. The blank-run guards decide which identifiers exist in
			// FixedBlankRunInjectionInstance.
			IReportVariableParameterDescription noParams = ReportVariableParameterDescription.NoParameters;
			var dataItemAttribute = new GlobalizedPropertyAttributeInfo( typeof( Mivotor.Chromeleon.Data.DataItem ) );
			var injectionAttribute = new GlobalizedPropertyAttributeInfo( typeof( Mivotor.Chromeleon.Data.Injection ) );

			// add the injection number (but only if it is not a blank run)
            if (variableType != VariableType.FixedBlankRunInjection )
			AddVariableDescription( NumberId, InjectionVariableResources.NUMBER, InjectionVariableResources.NUMBER_HEADER,
				ReportValue.ValueType.Numeric, "\"\"", "0", noParams, HelpTopicId.RepVar_Injection_number );

			// add the injection name
			AddStringVariableDescription(dataItemAttribute, "Name", NameId, HelpTopicId.RepVar_Injection_name);

			// add the injection comment
			AddStringVariableDescription(injectionAttribute, "Comment", CommentId, HelpTopicId.RepVar_Injection_comment);

			// add the injection evaluate object (but only if it is not a blank run)
            if (variableType != VariableType.FixedBlankRunInjection )
			    AddEvaluateVariable(EvaluateId, HelpTopicId.RepVar_Injection_evaluate);

			// add the identifier for the string returning the CM6 ident string
			AddKnownVariableIdentifier(Cm6IdentId); // explicitly makes CM6 ident known
			
			// add the known Injection Ident variable as a string as it should not be printed as an Integer type
			AddStringVariableDescription( injectionAttribute, "Type", TypeId, HelpTopicId.RepVar_Injection_type );

			// add the string returning the autosampler position (A, B, C, D)
			AddStringVariableDescription(injectionAttribute, "Position", PositionId, HelpTopicId.RepVar_Injection_position);

			// add the string returning the replicate number
			AddStringVariableDescription( injectionAttribute, "ReplicateId", ReplicateId, HelpTopicId.RepVar_Injection_replicate );

			// add the string returning the injection status
			AddStringVariableDescription(injectionAttribute, "Status", StatusId, HelpTopicId.RepVar_Injection_status);

			// add the injection time
			AddVariableDescription(injectionAttribute, "InjectTime", InjectionTimeId, Time.TimeReportCategory.NeutralInstance, "\"\"", Constants.DateTimeFormat, 
				noParams, HelpTopicId.RepVar_Injection_time);

			// add the injection volume in μL
			AddVariableDescription( injectionAttribute, "InjectVolume", InjectVolumeId, ReportValue.ValueType.Numeric, "\"μL\"", "0.00", noParams,
				HelpTopicId.RepVar_Injection_inject_volume);

			// add the dilution factor
			AddVariableDescription(injectionAttribute, "DilutionFactor", DilutionFactorId, ReportValue.ValueType.Numeric, "\"\"", "0.0000",
				noParams, HelpTopicId.RepVar_Injection_dilution_factor);

            // This only registers the identifier without a description, so formulas that use it
            // are still recognized while it is not offered in the variable list. The same applies
            // to the other AddKnownVariableIdentifier calls.
            AddKnownVariableIdentifier(Cm6WeightId); // explicitly makes CM6 weight known

			// add the sample weight
			AddVariableDescription(injectionAttribute, "Weight", WeightId, ReportValue.ValueType.Numeric, "\"\"", "0.0000", noParams,
				HelpTopicId.RepVar_Injection_sample_weight);

			// add the sample amount
			AddVariableDescription(injectionAttribute, "IstdAmount", AmountId, ReportValue.ValueType.Numeric, "\"\"", "0.0000", noParams,
				HelpTopicId.RepVar_Injection_amount);

			// add the instrument method name.
			AddStringVariableDescription(injectionAttribute, "InstrumentMethod", InstrumentMethodId, HelpTopicId.RepVar_Injection_program);

			// add the processing method name.
			AddStringVariableDescription(injectionAttribute, "ProcessingMethod", ProcessingMethodId, HelpTopicId.RepVar_Injection_method);

			// add the concentration level name.
			AddStringVariableDescription( injectionAttribute, "ConcentrationLevel", CalibrationLevelId, HelpTopicId.RepVar_Injection_calib_level );

			// add the spike group name
			AddStringVariableDescription(injectionAttribute, "SpikeGroup", SpikeGroupId, HelpTopicId.RepVar_Injection_spike_group);

			// add the variable for chromatogram object
            var chromatogramParameters = new ReportVariableParameterDescription(0, 2);
            // The chromatogram selector takes 0 to 2 parameters. Its sub-variables depend on
            // processingMethod, which is null for the neutral instances.
            chromatogramParameters.ParameterContainerType = typeof(SelectChromatogramParameters);
            chromatogramParameters.EditorControlType = typeof(SelectChromatogramParameterEditorControl);
			AddVariableDescription( SelectChromatogramId, InjectionVariableResources.SELECT_CHROMATOGRAM,
				InjectionVariableResources.SELECT_CHROMATOGRAM_HEADER, Chromatogram.ChromatogramReportCategory.GetInstance( processingMethod ), "\"\"", Constants.GeneralFormat,
				chromatogramParameters, HelpTopicId.RepVar_Injection_chm );

            // add the Calculated mass variable
            var calculatedMassParameters = new ReportVariableParameterDescription(0, 6);
            // The calculated mass takes 0 to 6 parameters and returns a numeric result formatted
            // as "m/z" with five decimals.
            calculatedMassParameters.ParameterContainerType = typeof(Calculation.CalculatedMassParameters<IInjection>);
            calculatedMassParameters.EditorControlType = typeof(Calculation.CalculatedMassParameterEditorControl);
            AddVariableDescription(CalculatedMassId, Calculation.CalculationResources.CALCULATED_MASS_NAME,
                Calculation.CalculationResources.CALCULATED_MASS_HEADER, ReportValue.ValueType.Numeric, "\"m/z\"", "0.00000",
                calculatedMassParameters, HelpTopicId.RepVar_Injection_calculated_mass);

            // the following variables rely on SST data and do not make sense for a blank run
            if (variableType != VariableType.FixedBlankRunInjection )
            {
			// add the variable for overall result of the system suitability tests.
			AddStringVariableDescription( SstResultId, InjectionVariableResources.TEST_CASE_OVERALL_RESULT,
				InjectionVariableResources.TEST_CASE_OVERALL_RESULT_HEADER, HelpTopicId.RepVar_Injection_sst_result );
			}

            // the following variables rely on SST data and do not make sense for a blank run
            if (variableType != VariableType.FixedBlankRunInjection)
            {
			// add variable for a single test case result of the system suitability tests
                var resultForParameters = new ReportVariableParameterDescription(1, 2);
				// At least one parameter is required here, unlike the other descriptions, because
				// a test case has to be named by its case-insensitive name or by its number. A
				// second parameter is optional.
				resultForParameters.ParameterContainerType = typeof( ByNameOrNumberParameters );
				resultForParameters.EditorControlType = typeof( SystemSuitabilityTest.SelectSSTTestCaseParameterEditorControl );
				AddVariableDescription( SelectSstTestCaseResultId, InjectionVariableResources.TEST_CASE_SPECIFIC_RESULT,
					InjectionVariableResources.TEST_CASE_SPECIFIC_RESULT_HEADER,
					SystemSuitabilityTest.SystemSuitabilityTestResultsReportCategory.NeutralInstance,
					"\"\"", Constants.GeneralFormat, resultForParameters, HelpTopicId.RepVar_Injection_sst_tc_result );
			}

            // the following variables rely on SST data and do not make sense for a blank run
            if (variableType != VariableType.FixedBlankRunInjection)
            {
			// add variable for SST number of reinjections
			AddStringVariableDescription( SSTNumReinjectionsId, InjectionVariableResources.SST_NUM_REINJECTS,
				InjectionVariableResources.SST_NUM_REINJECTS_HEADER, HelpTopicId.RepVar_Injection_sst_num_reinjects );
			}
			
			//Relative Position Variable Start
            var relativeParameters = CreateAutoParameterDescription(1, 1,
			                                                        typeof (RelativePositionParameters));

            // This takes exactly one parameter whose container is built from
            // RelativePositionParameters.
            AddVariableDescription(RelativePositionId, InjectionVariableResources.RELATIVE_POSITION,
                                   InjectionVariableResources.RELATIVE_POSITION_HEADER, ReportValue.ValueType.Boolean,
                                   "\"\"", Constants.GeneralFormat, relativeParameters, HelpTopicId.RepVar_Injection_relativePosition);
			//Relative Position Variable End
            AddVariableDescription(AutoDilutionRatioId, InjectionVariableResources.AUTODILUTION_RATIO,
                                   InjectionVariableResources.AUTODILUTION_RATIO_HEADER, ReportValue.ValueType.Numeric, "\"\"", "0.00",
                                   noParams, HelpTopicId.RepVar_Injection_autodilution_ratio);

			AddVariableDescription( RetentionTimeStandardStatusId, InjectionVariableResources.RETENTIONTIME_STANDARD_STATUS,
				InjectionVariableResources.RETENTIONTIME_STANDARD_STATUS_HEADER, ReportValue.ValueType.Boolean, "\"\"", 
				Constants.GeneralFormat, noParams, HelpTopicId.RepVar_Injection_RetentionTimeStandardStatus );

			AddVariableDescription( RetentionTimeStandardErrorId, InjectionVariableResources.RETENTIONTIME_STANDARD_ERROR,
				InjectionVariableResources.RETENTIONTIME_STANDARD_ERROR_HEADER, ReportValue.ValueType.Boolean, "\"\"",
				Constants.GeneralFormat, noParams, HelpTopicId.RepVar_Injection_RetentionTimeStandardError );

			AddVariableDescription( ReferenceRetentionTimeStandardId, InjectionVariableResources.REFERENCE_RETENTIONTIME_STANDARD,
				InjectionVariableResources.REFERENCE_RETENTIONTIME_STANDARD_HEADER, ReportValue.ValueType.Boolean, "\"\"", 
				Constants.GeneralFormat, noParams, HelpTopicId.RepVar_Injection_ReferenceRetentionTimeStandard );

            // Lock status and lock version come from lock data, which a fixed blank run does not
            // provide, so both are left out of the blank-run set.
            if (variableType != VariableType.FixedBlankRunInjection)
            {
            // add variable that holds the corresponding lock status in the report, e.g. normal, partial, locked, outdated, modified 
            AddVariableDescription(LockStatusId, InjectionVariableResources.LOCK_STATUS,
                                   InjectionVariableResources.LOCK_STATUS_HEADER, ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat,
                                   noParams, HelpTopicId.RepVar_Injection_lockStatus);
			}

            // the version variable rely on lock data and do not make sense for a blank run
			if (variableType != VariableType.FixedBlankRunInjection)
			{
				// add variable that holds the corresponding lock version in the result data, e.g. 3345, -1 (if not available)
				AddVariableDescription(LockVersionId, InjectionVariableResources.LOCK_VERSION, 
					InjectionVariableResources.LOCK_VERSION_HEADER, VersionInfo.VersionInfoReportCategory.NeutralInstance,
					"\"\"", Constants.GeneralFormat, noParams, HelpTopicId.RepVar_Injection_lockVersion);
			}

            // add variable that represents the Injection Version
            AddVersionVariable(VersionId, HelpTopicId.RepVar_Injection_version);

            // The GUID is exposed as a string taken from the Injection "Guid" property, so it is
            // available for blank runs too.
            AddStringVariableDescription(injectionAttribute, "Guid", GUIDId, HelpTopicId.RepVar_Injection_guid);

            // add the variable for CM6 spectrum object.
			AddKnownVariableIdentifier(Cm6SpectrumId); // explicitly makes CM6 spectrum known

            // finally, add custom variables. Do this as the last one because we want the above variables to be priority over the ones in customVar.
            // but only if it is not necessary (expensive when using LCQC automated instruments)
            if (variableType != VariableType.FixedBlankRunInjection )
			this.AddCustomVarVariable<IInjection>( CustomVarId, HelpTopicId.RepVar_Injection_customVar );

			// This is added after the custom variables, so on a name clash it does not get the
			// precedence the earlier variables have over customVar.
			AddVariableDescription( LevelCheckId, Peak.PeakVariableResources.LEVEL_CHECK,
									Peak.PeakVariableResources.LEVEL_CHECK_HEADER,
                                    ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_Injection_levelCheck );

			//url variable
			AddKnownVariableIdentifier( UrlId ); 
		}

		/// <summary>
		/// Returns singleton instance for the Injection variables in context-neutral form.
		/// </summary>
		public static IReportObjectDescription NeutralInstance
		{
			get
			{
				// The lazy initialisation has no locking. Two threads that arrive at the same time
				// may each build an instance, and the last one assigned wins; both hold the same
				// variable set.
				if( s_NeutralInstance == null )
				{
					s_NeutralInstance = new InjectionReportCategory();
					// The neutral set is built with a null processing method, so the chromatogram
					// sub-category does not depend on any particular method.
					s_NeutralInstance.CreateVariables( null, VariableType.Any );
				}

				return s_NeutralInstance;
			}
		}

        /// <summary>
        /// Returns singleton instance for the Injection variables restricted to the case for fixed blank runs
        /// </summary>
		public static IReportObjectDescription FixedBlankRunInjectionInstance
		{
			get
			{
				// The same unsynchronised lazy pattern applies here, built with the reduced
				// variable set that leaves out number, evaluate, SST, lock and custom variables.
				if (s_FixedBlankRunInjectionInstance == null)
				{
					s_FixedBlankRunInjectionInstance = new InjectionReportCategory();
					s_FixedBlankRunInjectionInstance.CreateVariables(null, VariableType.FixedBlankRunInjection);
				}

				return s_FixedBlankRunInjectionInstance;
			}
		}
		
		/// <summary>
		/// Returns the injection variables for the given injection.
		/// </summary>
		public static IReportObjectDescription GetInstance( IInjection injection )
		{
			// A null injection, or one with no processing method on itself or its parent, falls
			// back to the shared neutral singleton.
			IProcessingMethod processingMethod = injection != null ? injection.TryGetProcessingMethodOrParent() : null;
            if (processingMethod == null)
            {
                return NeutralInstance;
            }

			// A new category is built on every call when a processing method exists and is never
			// cached, because the chromatogram variables depend on that method. Building all the
			// descriptions each time has a cost.
			InjectionReportCategory description = new InjectionReportCategory();
			description.CreateVariables( processingMethod, VariableType.Any );
			return description;
		}

		#region enum VariableType

		/// <summary>
		/// This only decides which variables CreateVariables adds. Any adds them all, and
		/// FixedBlankRunInjection skips those that need injection numbering, evaluation, SST, lock
		/// or custom-variable data.
		/// </summary>
		private enum VariableType
		{
            /// <summary>
            /// Any Instance include all possible variables
            /// </summary>
			Any,
            /// <summary>
            /// A variable is allowed only when it makes sense when the Injection is a Fixed Blank Run. 
            /// </summary>
			FixedBlankRunInjection,
		}

		#endregion
	}
}
