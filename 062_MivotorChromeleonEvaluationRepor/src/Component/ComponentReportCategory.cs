/*
 * Describes the component category of report variables. It declares the string identifiers of its
 * variables and registers one description for each in the private constructor. Each description
 * pairs an identifier with a display name and header, a value type, a unit expression, a format
 * string, a parameter description and a help topic. Many descriptions read their names from
 * globalized attributes of the Component, Integration, CalibrationType and spectrum settings
 * types. A single instance is created lazily and handed out by NeutralInstance and GetInstance.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    using System;

    using Mivotor.Chromeleon.Help;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

    /// <summary>
    /// Category for a component of a compound
    /// </summary>
    public class ComponentReportCategory : ReportCategory
    {
        #region Constants

        /// <summary>
        /// These identifiers are the keys under which the constructor registers the variables; the
        /// value of AmountUnitId also appears inside the unit expression "component.amount_unit"
        /// used further down.
        /// </summary>
        public const string AmountId = "amount";
        /// <summary>
        /// Registered only through AddKnownVariableIdentifier, so this identifier is known to the
        /// category but gets no description of its own.
        /// </summary>
        public const string Cm6AmountDimensionId = "amount_dimension";
        public const string AmountUnitId = "amount_unit";
        public const string C0ValueId = "C0";
        public const string C1ValueId = "C1";
        public const string C2ValueId = "C2";
        public const string C3ValueId = "C3";
        public const string CalibrationTypeId = "calibration_type";
        public const string ChannelId = "channel";
        public const string CommentId = "comment";
        public const string GroupId = "group";
        public const string CustomVarId = "customVar";
        /// <summary>
        /// Like Cm6AmountDimensionId, this is only registered as a known identifier; the registered
        /// integration type variable uses EvaluationTypeId.
        /// </summary>
        public const string Cm6EvaluationTypeId = "integration_type";
        public const string EvaluationTypeId = "evaluation_type";
        public const string LeftLimitId = "left_limit";
        public const string LowerConfidenceProbabilityId = "confLowerProbability";
        public const string NameId = "name";
        public const string NumberId = "number";
        public const string PeakTypeId = "type";
        public const string ReferenceSpectrumId = "reference_spectrum";
        public const string ResponseFactorId = "response_factor";
        public const string RetentionIndexId = "ri";
        public const string RetentionTimeId = "retention_time";
        public const string RetentionTypeId = "retention_type";
        public const string RightLimitId = "right_limit";
        public const string SpecCheckExtremaId = "spec_check_extrema";
        public const string SpecCompareMethodId = "spec_compare_method";
        public const string SpecDerivativeId = "spec_derivative";
        public const string SpecMaxWavelengthId = "spec_max_wavelength";
        public const string SpecMinWavelengthId = "spec_min_wavelength";
        public const string SpecRelMaxDevId = "spec_relmaxdev";
        public const string SpecThresholdId = "spec_threshold";
        public const string StandardMethodId = "standard_method";
        public const string UsePreviousRetentionTimeId = "use_previous_rettime";
        public const string UpperConfidenceProbabilityId = "confUpperProbability";
        public const string WindowId = "window";
        public const string MsDetectionParametersId = "msDet";
        public const string IndividualMsDetectionParametersId = "indvMsDet";
        public const string MsExtractionParametersId = "msExt";
        public const string CasNumberId = "casNumber";
        public const string ChemFormulaId = "chemFormula";
        public const string MassToChargeRatioId = "massToChargeRatio";

        /// <summary>
        /// These four identifiers are the only ones whose descriptions use a
        /// ConcentrationLevelParameter description or a calculated mass parameter container.
        /// </summary>
        public const string CalculatedMassId = "cal_mass";
        public const string LevelToleranceId = "levelTolerance";
        public const string LevelToleranceLowAmountId = "levelToleranceLowAmount";
        public const string LevelToleranceHighAmountId = "levelToleranceHighAmount";
        #endregion

        #region Constructor

        /// <summary>
        /// Private, so the only way to obtain the category is through NeutralInstance, which builds
        /// it once.
        /// </summary>
        private ComponentReportCategory() :
            base(ComponentVariableResources.NAME_COMPONENT_CATEGORY,HelpTopicId.RepVar_Component)
        {
            // Each attribute info object wraps one type; overloads that take one of them plus a
            // property name string draw the display texts from that type's globalized property
            // attributes.
            var noParameters = ReportCategory.NoParameters;
            var componentAttributeDescription = new GlobalizedPropertyAttributeInfo(typeof(Component));
            var integrationAttributeDescription = new GlobalizedPropertyAttributeInfo( typeof( Integration ) );
            var calibrationAttributeDescription = new GlobalizedPropertyAttributeInfo(typeof(CalibrationType));
            var spectrumSettingsAttributeDescription = new GlobalizedPropertyAttributeInfo(typeof(ReferenceSpectrumSettings));
            var spectraMatchConditionsAttributeDescription = new GlobalizedPropertyAttributeInfo(typeof(SpectraMatchConditions));
            var spectraCompareConditionsAttributeDescription = new GlobalizedPropertyAttributeInfo(typeof(SpectraCompareConditions));

            // Amount accepts between zero and two optional parameters, edited with
            // AmountParameterEditorControl and stored in AmountParameters. Its unit is the
            // expression "component.amount_unit", so the unit shown follows the component's amount
            // unit variable.
            AddVariableDescription(AmountId, ComponentVariableResources.AMOUNT,
                ComponentVariableResources.AMOUNT_HEADER, ReportValue.ValueType.Value,
                "component.amount_unit", "0.0000", new ReportVariableParameterDescription(minOptional: 0, maxOptional: 2) { ParameterContainerType = typeof(AmountParameters), EditorControlType = typeof(AmountParameterEditorControl) },
                HelpTopicId.RepVar_Component_amount);

            // Known identifier only; no description is added for it.
            AddKnownVariableIdentifier(Cm6AmountDimensionId);

            AddStringVariableDescription(componentAttributeDescription, "ConcentrationUnit", AmountUnitId, HelpTopicId.RepVar_Component_amount_unit);
            // C0 to C3 read their texts from the ManualC0 to ManualC3 properties of
            // CalibrationType. Each takes no parameters and uses a quoted string literal as its
            // unit and four decimals as its format.
            AddVariableDescription(calibrationAttributeDescription, "ManualC0", C0ValueId, ReportValue.ValueType.Value, "\"\"", "0.0000", noParameters,
                HelpTopicId.RepVar_Component_C0);
            AddVariableDescription(calibrationAttributeDescription, "ManualC1", C1ValueId, ReportValue.ValueType.Value, "\"\"", "0.0000", noParameters,
                HelpTopicId.RepVar_Component_C1);
            AddVariableDescription(calibrationAttributeDescription, "ManualC2", C2ValueId, ReportValue.ValueType.Value, "\"\"", "0.0000", noParameters,
                HelpTopicId.RepVar_Component_C2);
            AddVariableDescription(calibrationAttributeDescription, "ManualC3", C3ValueId, ReportValue.ValueType.Value, "\"\"", "0.0000", noParameters,
                HelpTopicId.RepVar_Component_C3);
            AddStringVariableDescription(componentAttributeDescription, "CalibrationType", CalibrationTypeId, HelpTopicId.RepVar_Component_calibration_type);

            AddStringVariableDescription(componentAttributeDescription, "Channel", ChannelId, HelpTopicId.RepVar_Component_channel);

            // The spectrum derivative and extrema check variables read their texts from the
            // spectra compare conditions and reference spectrum settings types rather than from
            // Component.
            AddStringVariableDescription(spectraCompareConditionsAttributeDescription, "SpectrumDerivative", SpecDerivativeId, HelpTopicId.RepVar_Component_spec_derivative);
            AddStringVariableDescription(spectrumSettingsAttributeDescription, "CheckNumberOfRelativeExtrema", SpecCheckExtremaId, HelpTopicId.RepVar_Component_spec_check_extrema);
            AddStringVariableDescription(componentAttributeDescription, "Comment", CommentId, HelpTopicId.RepVar_Component_comment);
            AddStringVariableDescription(componentAttributeDescription, "Group", GroupId, HelpTopicId.RepVar_Component_group);

            // Known identifier only, paired with EvaluationTypeId below, which does get a
            // description.
            AddKnownVariableIdentifier(Cm6EvaluationTypeId);

            // The texts come from the Type property of Integration, not from Component.
            AddStringVariableDescription(integrationAttributeDescription, "Type", EvaluationTypeId, HelpTopicId.RepVar_Component_integration_type);
            // Left and right limits use the quoted unit "min" and three decimals, the same as
            // retention time.
            AddVariableDescription(componentAttributeDescription, "LeftLimit", LeftLimitId, ReportValue.ValueType.Value, "\"min\"", "0.000", noParameters,
                HelpTopicId.RepVar_Component_left_limit);

            // The lower and upper confidence variables use the quoted unit "%" but value type
            // Value, unlike level tolerance, which uses ValueType.Percent.
            AddVariableDescription(componentAttributeDescription, "LowerConfidenceLimit", LowerConfidenceProbabilityId, ReportValue.ValueType.Value,
                "\"%\"", "0.000", noParameters, HelpTopicId.RepVar_Component_confLowerProbability);

            AddStringVariableDescription(spectraMatchConditionsAttributeDescription, "MatchCriterion", SpecCompareMethodId, HelpTopicId.RepVar_Component_spec_compare_method);
            // The wavelength bounds take their texts directly from ComponentVariableResources
            // instead of from a globalized attribute, and are formatted with one decimal.
            AddVariableDescription(SpecMaxWavelengthId, ComponentVariableResources.SPEC_MAX_WAVELENGTH,
                    ComponentVariableResources.SPEC_MAX_WAVELENGTH_HEADER, ReportValue.ValueType.Value, "\"\"", "0.0", noParameters,
                HelpTopicId.RepVar_Component_spec_max_wavelength);
            AddVariableDescription(SpecMinWavelengthId, ComponentVariableResources.SPEC_MIN_WAVELENGTH,
                    ComponentVariableResources.SPEC_MIN_WAVELENGTH_HEADER, ReportValue.ValueType.Value, "\"\"", "0.0", noParameters,
                HelpTopicId.RepVar_Component_spec_min_wavelength);

            AddStringVariableDescription(componentAttributeDescription, "Name", NameId, HelpTopicId.RepVar_Component_name);

            // Number is formatted as "0", so it is shown without decimals.
            AddVariableDescription(NumberId, ComponentVariableResources.NUMBER,
                ComponentVariableResources.NUMBER_HEADER, ReportValue.ValueType.Value, "\"\"", "0", noParameters, HelpTopicId.RepVar_Component_number);

            AddStringVariableDescription(componentAttributeDescription, "ComponentType", PeakTypeId, HelpTopicId.RepVar_Component_type);

            // The value type is the UV spectrum category instance rather than a plain value, so
            // this variable yields an object described by that category; it uses the general
            // format constant.
            AddVariableDescription(ReferenceSpectrumId, ComponentVariableResources.REFERENCE_SPECTRUM,
                    ComponentVariableResources.REFERENCE_SPECTRUM_HEADER, SpectrumReportCategory.UVInstance, "\"\"", Constants.GeneralFormat, noParameters,
                HelpTopicId.RepVar_Component_reference_spectrum);

            AddVariableDescription(spectrumSettingsAttributeDescription, "RelativeMaximumDeviation", SpecRelMaxDevId, ReportValue.ValueType.Value,
                "\"\"", "0.0", noParameters, HelpTopicId.RepVar_Component_spec_relmaxdev);
            AddVariableDescription(componentAttributeDescription, "Factor", ResponseFactorId, ReportValue.ValueType.Value, "\"\"", "0.0000", noParameters,
                HelpTopicId.RepVar_Component_response_factor);
            AddVariableDescription(componentAttributeDescription, "RetentionIndex", RetentionIndexId, ReportValue.ValueType.Value, "\"\"", "0", noParameters,
                HelpTopicId.RepVar_Component_ri);

            // Retention time is built as an explicit ReportVariableDescription so the help topic
            // can be passed as an int. It allows zero to two optional parameters but sets no
            // container or editor type.
            var retentionParameterDescription = new ReportVariableParameterDescription(minOptional: 0, maxOptional: 2);
            var retentionTimeDescription = new ReportVariableDescription(RetentionTimeId, ComponentVariableResources.RETENTION_TIME,
                ComponentVariableResources.RETENTION_TIME_HEADER, ReportValue.ValueType.Value, "\"min\"", "0.000", retentionParameterDescription,helpTopicId: (int)HelpTopicId.RepVar_Component_retention_time);
            this.AddVariableDescription(retentionTimeDescription);
            // The retention type is a string variable whose texts come from the retention time
            // interpretation resources.
            AddStringVariableDescription(RetentionTypeId, ComponentVariableResources.RETENTION_TIME_INTERPRETATION,
                ComponentVariableResources.RETENTION_TIME_INTERPRETATION_HEADER, HelpTopicId.RepVar_Component_retention_type);
            // RightLimit mirrors LeftLimit, with the unit "min" and the format "0.000".
            AddVariableDescription(componentAttributeDescription, "RightLimit", RightLimitId, ReportValue.ValueType.Value, "\"min\"", "0.000", noParameters,
                HelpTopicId.RepVar_Component_right_limit);
            // StandardMethod, PreviousRetention and Window are read as strings from Component
            // attributes and take no parameters.
            AddStringVariableDescription(componentAttributeDescription, "StandardMethod", StandardMethodId, HelpTopicId.RepVar_Component_standard_method);
            AddVariableDescription(spectraMatchConditionsAttributeDescription, "Threshold", SpecThresholdId, ReportValue.ValueType.Value, "\"\"", "0",
                noParameters, HelpTopicId.RepVar_Component_spec_threshold);
            AddStringVariableDescription(componentAttributeDescription, "PreviousRetention", UsePreviousRetentionTimeId, HelpTopicId.RepVar_Component_use_previous_rettime);
            AddVariableDescription(componentAttributeDescription, "UpperConfidenceLimit", UpperConfidenceProbabilityId, ReportValue.ValueType.Value,
                "\"%\"", "0.000", noParameters, HelpTopicId.RepVar_Component_confUpperProbability);
            AddStringVariableDescription(componentAttributeDescription, "Window", WindowId, HelpTopicId.RepVar_Component_window);

            // The custom variable is typed on IComponent, so its values are resolved against
            // component objects.
            AddCustomVarVariable<IComponent>(CustomVarId, HelpTopicId.RepVar_Component_customVar);

            // MS detection requires one to two parameters, stored in
            // ComponentMsDetParamsCategoryParameters and edited with
            // MsDetectionParameterParameterControl. Its value is an object described by the MS
            // detection parameter category.
            var msDetectorCategoryParameter = new ReportVariableParameterDescription(minOptional: 1, maxOptional: 2);
            msDetectorCategoryParameter.ParameterContainerType = typeof(ComponentMsDetParamsCategoryParameters);
            msDetectorCategoryParameter.EditorControlType = typeof(MsDetectionParameterParameterControl);
            AddVariableDescription(MsDetectionParametersId, ComponentVariableResources.MS_DETECTION_PARAMETERS_DISPLAYNAME,
                 ComponentVariableResources.MS_DETECTION_PARAMETERS_SHORTNAME, MsDetectionParameterReportCategory.NeutralInstance,
                 "\"\"", Constants.GeneralFormat, msDetectorCategoryParameter, HelpTopicId.RepVar_Component_msDetectionParameters);


            // MS extraction also needs one to two parameters. It stores them in
            // IndvMsDetParamsParameters, edits them with MsExtractionParamsParameterControl, and
            // its values are described by the MS extraction category.
            var msExtractionCategoryParameter = new ReportVariableParameterDescription(minOptional: 1, maxOptional: 2);
            msExtractionCategoryParameter.ParameterContainerType = typeof(IndvMsDetParamsParameters);
            msExtractionCategoryParameter.EditorControlType = typeof(MsExtractionParamsParameterControl);
            AddVariableDescription(MsExtractionParametersId, ComponentVariableResources.MS_EXTRACTION_PARAMETERS_DISPLAYNAME,
                 ComponentVariableResources.MS_EXTRACTION_PARAMETERS_SHORTNAME, MsExtractionParameterReportCategory.NeutralInstance,
                 "\"\"", Constants.GeneralFormat, msExtractionCategoryParameter, HelpTopicId.MS_Extraction_param);

            // Individual MS detection settings use the same container type as MS extraction but
            // their own editor, and are registered as a string variable.
            var individualMsDetCategoryParameter = new ReportVariableParameterDescription(minOptional: 1, maxOptional: 2);
            individualMsDetCategoryParameter.ParameterContainerType = typeof(IndvMsDetParamsParameters);
            individualMsDetCategoryParameter.EditorControlType = typeof(IndvMsDetParamsParameterControl);
            AddStringVariableDescription(IndividualMsDetectionParametersId,
                 ComponentVariableResources.INDV_MS_DETECTION_SETTINGS_DISPLAYNAME, ComponentVariableResources.INDV_MS_DETECTION_SETTNIGS_SHORTNAME,
                 individualMsDetCategoryParameter, HelpTopicId.RepVar_Component_indvMsDet);

            AddStringVariableDescription(componentAttributeDescription, "CasId", CasNumberId, HelpTopicId.RepVar_Component_casNumber);
            AddStringVariableDescription(componentAttributeDescription, "ChemicalFormula", ChemFormulaId, HelpTopicId.RepVar_Component_chemFormula);
            // The value registered under MassToChargeRatioId is read from the MolecularWeight
            // property of Component and formatted with three decimals.
            AddVariableDescription(componentAttributeDescription, "MolecularWeight", MassToChargeRatioId, ReportValue.ValueType.Value, "\"\"", "0.000", noParameters,
                HelpTopicId.RepVar_Component_massToChargeRatio);

            // Calculated mass takes zero to six parameters held in a CalculatedMassParameters
            // container over IComponent. It uses the unit "m/z" and five decimals.
            var calculatedMassParameters = new ReportVariableParameterDescription( 0, 6 );
            calculatedMassParameters.ParameterContainerType = typeof(CalculatedMassParameters<IComponent>);
            calculatedMassParameters.EditorControlType = typeof(CalculatedMassParameterEditorControl);
            AddVariableDescription( CalculatedMassId,
                Calculation.CalculationResources.CALCULATED_MASS_NAME,
                Calculation.CalculationResources.CALCULATED_MASS_HEADER,
                ReportValue.ValueType.Value, "\"m/z\"", "0.00000", calculatedMassParameters,
                HelpTopicId.RepVar_Component_calculated_mass);

            // Level tolerance is a percentage with two decimals. Its parameter description comes
            // from ConcentrationLevelParameter.CreateDescription, which is called once per
            // variable so each of the three variables gets its own description object.
            AddVariableDescription(LevelToleranceId,
                ComponentVariableResources.Level_Tolerance,
                ComponentVariableResources.Level_Tolerance_Header,
                ReportValue.ValueType.Percent, "\"%\"", "0.00",
                ConcentrationLevelParameter.CreateDescription(),
                HelpTopicId.RepVar_Component_levelTolerance );

            // The low and high tolerance amounts take their texts from PeakVariableResources. They
            // share Amount's unit expression and four-decimal format, so they are shown in the
            // same unit as Amount.
            AddVariableDescription(LevelToleranceLowAmountId,
                PeakVariableResources.LEVEL_TOLERANCE_LOW_AMOUNT,
                PeakVariableResources.LEVEL_TOLERANCE_LOW_AMOUNT_HEADER,
                ReportValue.ValueType.Value, "component.amount_unit", "0.0000",
                ConcentrationLevelParameter.CreateDescription(),
                HelpTopicId.RepVar_Component_levelToleranceLowAmount );

            AddVariableDescription(LevelToleranceHighAmountId,
                PeakVariableResources.LEVEL_TOLERANCE_HIGH_AMOUNT,
                PeakVariableResources.LEVEL_TOLERANCE_HIGH_AMOUNT_HEADER,
                ReportValue.ValueType.Value, "component.amount_unit", "0.0000",
                ConcentrationLevelParameter.CreateDescription(),
                HelpTopicId.RepVar_Component_levelToleranceHighAmount );
        }
        #endregion

        /// <summary>
        /// Cache for the single category object; it stays null until NeutralInstance is first read.
        /// </summary>
        private static ComponentReportCategory s_NeutralInstance;

        /// <summary>
        /// The first read runs the private constructor and registers every description; each later
        /// read returns that same object.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new ComponentReportCategory();
                }

                return s_NeutralInstance;
            }
        }


        /// <summary>
        /// The custom field collection is not used; every call returns the same neutral instance.
        /// </summary>
        public static IReportObjectDescription GetInstance( ICustomFieldCollection customFields )
        {
            return NeutralInstance;
        }
      
    }
}
