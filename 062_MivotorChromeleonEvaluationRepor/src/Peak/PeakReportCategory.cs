/*
 * Builds the catalogue of peak variables that report formulas can name: for each identifier it
 * registers a display name, a header, a value type, a unit expression, a number format, a
 * parameter description and a help topic through the base class's add methods. A private flag enum
 * splits the catalogue into three parts: results, calibration, and purity and identification.
 * Lazily built static instances each fill in one part, and the public neutral instance fills in
 * all three. CreateVariables first sets the object name and help topic, then adds the selected
 * parts in a fixed order. CreateGroupedVariableDescriptions wraps the three single-part instances
 * under one peak identifier, and several purity variables nest other categories, including the
 * neutral peak instance itself.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MSSearchHit;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula.Categories;
using static Mivotor.Common.ReportFormula.ReportValue;
using System;
using System.Collections.Generic;
using ValueType = Mivotor.Common.ReportFormula.ReportValue.ValueType;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    /// <summary>
    /// Instances come only from the private constructor inside the static getters. Each getter
    /// caches what it builds in its own static field and returns that field on later calls, so the
    /// variable lists are filled once per cached instance rather than per use.
    /// </summary>
    public class PeakReportCategory : ReportCategory
    {
        /// <summary>
        /// Each member is a separate bit, so a combined value can be tested one part at a time with
        /// a bitwise AND in Is. The neutral instance passes 1 | 2 | 8 = 11, which carries all three
        /// bits.
        /// </summary>
        [Flags]
        private enum SubCategory
        {
            /// <summary>
            /// No bits set: passed to CreateVariables, every Is test would fail and no variables
            /// would be added, and both name and help lookups would fall through to their defaults.
            /// </summary>
            None = 0,
            Results = 1,
            Calibration = 2,
            PurityAndIdentification = 8
        }

        /// <summary>
        /// Each constant is the identifier passed to AddVariableDescription,
        /// AddStringVariableDescription, AddEvaluateVariable or AddKnownVariableIdentifier below.
        /// Because they are public, other code can name the same keys, so changing a string changes
        /// the key that gets registered and every lookup that goes through the constant.
        /// </summary>
        public const string AmountId = "amount";
        public const string AmountDeviationId = "amount_deviation";
        public const string AreaId = "area";
        public const string CEAreaId = "ceArea";
        public const string AssignedId = "assigned";
        public const string AsymmetryId = "asymmetry";

        public const string BaselineValueAtPeakEndId = "stop_value_baseline";
        public const string BaselineValueAtPeakRetentionId = "sig_value_baseline";
        public const string BaselineValueAtPeakStartId = "start_value_baseline";

        public const string CalibrationCoefficientId = "calCoefficient";
        public const string CalibrationModeId = "calMode";
        public const string CalibrationPointFXId = "calPointFX";
        public const string CalibrationPointStatusId = "calPointStatus";
        public const string CalibrationPointWeightId = "calPointWeight";
        public const string CalibrationPointXId = "calPointX";
        public const string CalibrationPointYId = "calPointY";
        public const string CalibrationResidualId = "calPointDist";
        public const string CalibrationTypeId = "calibration_type";
        public const string CalibrationWeightsId = "calibration_weight";
        public const string ConcentrationId = "concentration";
        public const string CorrelationCoefficientId = "correlation_coefficient";
        /// <summary>
        /// The Cm6-prefixed identifiers (cubic, curve, linkCount, modified, offset, rQuadrat,
        /// rQuadratAdj, slope, spectrum) are only ever passed to AddKnownVariableIdentifier. They
        /// get no display name, unit, format, parameters or help topic here.
        /// </summary>
        public const string Cm6CubicId = "cubic";
        public const string Cm6CurveId = "curve";

        public const string DetectionCodeAtPeakEndId = "stop_detection_code";
        public const string DetectionCodeAtPeakStartId = "start_detection_code";

        public const string EvaluateId = "evaluate";

        public const string FLSpectrumId = "flSpectrum";

        public const string GroupId = "group";
        public const string GroupAmountId = "groupAmount";
        public const string GroupAreaId = "groupArea";
        public const string GroupHeightId = "groupHeight";
        public const string HeightId = "height";

        public const string HubauxVosLimitOfDetectionId = "hvlod";

        public const string KValueId = "kValue";

        public const string LeftWidthId = "left_width";
        public const string Cm6LinkCountId = "linkCount";
        public const string LowerConfidenceLimitId = "confLowerLimit";
        public const string LowerPredictionLimitId = "predLowerLimit";

        public const string MatchId = "match";

        public const string Cm6ModifiedId = "modified";
        public const string ManipulatedId = "manipulated";

        public const string NameId = "name";
        public const string NumberId = "number";
        public const string NumberCalibrationPointsId = "nCalpoints";
        public const string NumberDisabledCalibrationPointsId = "nCalDisabled";

        public const string Cm6OffsetId = "offset";

        public const string PpiId = "ppi";
        public const string PeakToValleyRatioId = "peakToValleyRatio";

        public const string ReferenceInjectVolumeId = "reference_inject_volume";
        public const string RefMatchId = "refMatch";
        public const string RelativeAmountId = "rel_amount";
        public const string RelativeAreaId = "rel_area";
        public const string RelativeHeightId = "rel_height";
        public const string RelativeCEAreaId = "rel_ce_area";
        public const string RelativeRetentionTimeId = "rel_retention_time";
        public const string RelativeStandardDeviationId = "rel_standard_deviation";
        public const string ResolutionId = "resolution";
        public const string RetentionDeviationId = "retention_deviation";
        public const string RetentionIndexId = "ri";
        public const string RetentionTimeId = "retention_time";
        public const string RetentionWindowWidthId = "retention_window";
        public const string RFValueId = "rf_value";
        public const string RightWidthId = "right_width";

        /// <summary>
        /// rQuadrat is registered as a known identifier immediately before coeffOfDet gets its full
        /// description, and rQuadratAdj immediately before coeffOfDetAdj, both in
        /// CreateCalibrationVariables.
        /// </summary>
        public const string Cm6RQuadratId = "rQuadrat";
        public const string CoeffOfDetId = "coeffOfDet";
        public const string Cm6RQuadratAdjId = "rQuadratAdj";
        public const string CoeffOfDetAdjId = "coeffOfDetAdj";
        
        public const string RsdMatchId = "rsd_match";
        public const string RsdPpiId = "rsd_ppi";

        public const string SignalToNoiseRatioId = "sn";
        public const string SignalToNoiseIntermediateResultsId = "sn_intermediate";
        public const string SignalValueAtPeakEndId = "stop_value";
        public const string SignalValueAtPeakRetentionId = "sig_value";
        public const string SignalValueAtPeakStartId = "start_value";
        public const string SkewnessId = "skewness";
        public const string Cm6SlopeId = "slope";

        /// <summary>
        /// The hit identifiers hold nested category objects, while nSlsHits and nMSlsHits are plain
        /// numbers formatted with no decimals.
        /// </summary>
        public const string SlsHitId = "hitSpec";
        public const string SlsHitsId = "nSlsHits";

        public const string MSlsHitId = "hitMassSpec";
        public const string MSlsHitsId = "nMSlsHits";

        public const string Cm6SpectrumId = "spectrum";
        public const string UVSpectrumId = "uvSpectrum";

        public const string StandardDeviationId = "standard_deviation";
        public const string StartTimeId = "start_time";
        public const string StatisticalMomentsId = "moment";
        public const string StopTimeId = "stop_time";

        public const string TheoreticalPlatesId = "theoretical_plates";
        public const string TypeId = "type";

        public const string UpperConfidenceLimitId = "confUpperLimit";
        public const string UpperPredictionLimitId = "predUpperLimit";

        public const string VarianceId = "variance";

        public const string VarianceCoefficientId = "variance_coefficient";

        public const string WidthId = "width";

        public const string RatioId = "ratio";
        public const string RsdRatioId = "rsd_ratio";

        public const string MassSpectrumId = "mspec";
        public const string PeakConfirmationRatioId = "confirmationRatio";
        public const string PeakConfirmationResultId = "confirmationResult";
        public const string ConfirmationPeakId = "confirmationPeak";
        public const string ConfirmationChromatogramId = "confirmationChm";

        /// <summary>
        /// istdPeak nests the neutral peak category, and istdChm nests the neutral chromatogram
        /// category. Both take no parameters.
        /// </summary>
        public const string IstdPeakId = "istdPeak";
        public const string IstdChromatogramId = "istdChm";

        public const string CompositeScoringId = "compScoring";
        public const string TentativeIdentificationId = "tentativeId";

        /// <summary>
        /// These are registered in the results part. The amount bounds use the component amount
        /// unit, the response bounds use signal unit times minutes, and levelCheck is an ErrorType
        /// value.
        /// </summary>
        public const string LevelToleranceLowAmountId = "levelToleranceLowAmount";
        public const string LevelToleranceHighAmountId = "levelToleranceHighAmount";
        public const string LevelToleranceLowResponseId = "levelToleranceLowResponse";
        public const string LevelToleranceHighResponseId = "levelToleranceHighResponse";
        public const string LevelCheckId = "levelCheck";

        /// <summary>
        /// These static fields stay null until the matching getter first runs. s_NeutralInstance
        /// holds all three parts and each of the others holds exactly one.
        /// </summary>
        private static PeakReportCategory s_NeutralInstance;
        private static PeakReportCategory s_CalibrationInstance;
        private static PeakReportCategory s_PurityAndIdentificationInstance;
        private static PeakReportCategory s_ResultInstance;
        /// <summary>
        /// The flag value this instance was built with. It is stored before the name and help
        /// lookups read it and is not changed afterwards in this class.
        /// </summary>
        private PeakReportCategory.SubCategory m_SubCategory;

        /// <summary>
        /// This is the only public accessor, and it returns the instance carrying results,
        /// calibration, and purity and identification variables together. The purity part of this
        /// class also uses it as the nested value type of confirmationPeak and istdPeak.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if(s_NeutralInstance == null)
                {
                    // The field is assigned before CreateVariables runs because
                    // CreatePurityAndIdentificationVariables reads NeutralInstance. With the field
                    // already set, that read returns this half-built instance, so the peak
                    // description nests itself and the construction stops there. Assigning after
                    // the call would make every nested read construct another instance, and the
                    // calls would never return.
                    s_NeutralInstance = new PeakReportCategory();
                    // The value 1 | 2 | 8 = 11 passes all three Is tests. It matches no single
                    // case in GetObjectName or GetHelpTopic, so this instance gets the generic
                    // peak category name and HelpTopicId.None.
                    s_NeutralInstance.CreateVariables(SubCategory.Results | SubCategory.Calibration | SubCategory.PurityAndIdentification);
                }
                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// This getter is private and is read only by CreateGroupedVariableDescriptions. Its
        /// instance holds calibration variables alone and gets the calibration name and help topic,
        /// because Calibration is an exact switch case.
        /// </summary>
        private static IReportObjectDescription CalibrationInstance
        {
            get
            {
                if(s_CalibrationInstance == null)
                {
                    s_CalibrationInstance = new PeakReportCategory();
                    s_CalibrationInstance.CreateVariables(SubCategory.Calibration);
                }
                return s_CalibrationInstance;
            }
        }

        /// <summary>
        /// Building this instance reads NeutralInstance through the confirmationPeak and istdPeak
        /// variables. The first access here therefore also builds the full neutral instance, if it
        /// does not exist yet, before this one finishes.
        /// </summary>
        private static IReportObjectDescription PurityAndIdentificationInstance
        {
            get
            {
                if(s_PurityAndIdentificationInstance == null)
                {
                    s_PurityAndIdentificationInstance = new PeakReportCategory();
                    s_PurityAndIdentificationInstance.CreateVariables(SubCategory.PurityAndIdentification);
                }
                return s_PurityAndIdentificationInstance;
            }
        }

        /// <summary>
        /// This instance holds only the results variables, named and given a help topic through the
        /// Results switch cases.
        /// </summary>
        private static IReportObjectDescription ResultsInstance
        {
            get
            {
                if(s_ResultInstance == null)
                {
                    s_ResultInstance = new PeakReportCategory();
                    s_ResultInstance.CreateVariables(SubCategory.Results);
                }
                return s_ResultInstance;
            }
        }

        /// <summary>
        /// A bare instance has no variables, name or help topic until CreateVariables runs on it,
        /// which is why only the getters construct instances and each one calls CreateVariables
        /// straight away.
        /// </summary>
        private PeakReportCategory()
        {
        }

        /// <summary>
        /// The name and help topic are set first, then the parts are added in the order results,
        /// calibration, purity. For the neutral instance, the base add methods are therefore called
        /// in that order.
        /// </summary>
        private void CreateVariables(PeakReportCategory.SubCategory subCategory)
        {
            InitializeObjectNameAndHelpTopic(subCategory);

            // SUB CATEGORY: RESULTS
            if(Is(subCategory, SubCategory.Results))
            {
                CreateResultVariables();
            }

            // SUB CATEGORY: CALIBRATION
            if(Is(subCategory, SubCategory.Calibration))
            {
                CreateCalibrationVariables();
            }

            // SUB CATEGORY: PURITY AND IDENTIFICATION
            if(Is(subCategory, SubCategory.PurityAndIdentification))
            {
                CreatePurityAndIdentificationVariables();
            }
        }

        /// <summary>
        /// The result is true when the two values share any bit. Argument order makes no
        /// difference, because AND is commutative. For example, Is(11, Calibration) gives 11 &amp;
        /// 2 = 2 &gt; 0, which is true, while Is(Results, Calibration) gives 1 &amp; 2 = 0, which
        /// is false.
        /// </summary>
        private static bool Is(PeakReportCategory.SubCategory bit, PeakReportCategory.SubCategory subCategory)
        {
            return (bit & subCategory) > 0;
        }

        private void InitializeObjectNameAndHelpTopic(PeakReportCategory.SubCategory subCategory)
        {
            m_SubCategory = subCategory;
            // GetObjectName reads the value just stored in m_SubCategory.
            ObjectName = GetObjectName(m_SubCategory);
            // GetHelpTopic returns a HelpTopicId, and it is stored as its integer value because
            // HelpTopic is assigned an int here.
            HelpTopic = (int)PeakReportCategory.GetHelpTopic(m_SubCategory);
        }

        /// <summary>
        /// The switch matches exact values, so only a single-bit value finds its topic. A combined
        /// value such as 11, or None, falls through to HelpTopicId.None.
        /// </summary>
        private static HelpTopicId GetHelpTopic(PeakReportCategory.SubCategory subCategory)
        {
            switch(subCategory)
            {
                case SubCategory.Results:
                    return HelpTopicId.RepVar_Peak_Results;
                case SubCategory.Calibration:
                    return HelpTopicId.RepVar_Peak_Calibration;
                case SubCategory.PurityAndIdentification:
                    return HelpTopicId.RepVar_Peak_PurityAndIdentification;
            }
            return HelpTopicId.None;
        }

        /// <summary>
        /// Same exact-match rule as GetHelpTopic: a single part gets its own category name, and
        /// anything else, including the combined neutral value, gets NAME_PEAK_CATEGORY.
        /// </summary>
        private static string GetObjectName(PeakReportCategory.SubCategory subCategory)
        {
            switch(subCategory)
            {
                case SubCategory.Results:
                    return PeakVariableResources.NAME_PEAK_RESULTS_CATEGORY;
                case SubCategory.Calibration:
                    return PeakVariableResources.NAME_PEAK_CALIBRATION_CATEGORY;
                case SubCategory.PurityAndIdentification:
                    return PeakVariableResources.NAME_PEAK_PURITY_AND_IDENTIFICATION_CATEGORY;
            }
            return PeakVariableResources.NAME_PEAK_CATEGORY;
        }

        /// <summary>
        /// Several parameter descriptions are built once at the top and handed to more than one
        /// variable, so those variables share the same description object.
        /// </summary>
        private void CreateResultVariables()
        {
            IReportVariableParameterDescription noParameters = ReportCategory.NoParameters;
            // This description is shared by rel_area, rel_ce_area and rel_height.
            IReportVariableParameterDescription reportVariableParameterDescription1 = ReportCategory.CreateAutoParameterDescription(1, 1, typeof(RelativeHeightAreaParameters));
            // This description is shared by left_width, right_width and width.
            IReportVariableParameterDescription widthParameterDescriptions = CreateWidthParameterDescriptions();
            // This standard-addition description is shared by amount, concentration and
            // groupAmount.
            IReportVariableParameterDescription reportVariableParameterDescription2 = ReportCategory.CreateAutoParameterDescription(1, 1, typeof(StandardAdditionParameters));
            // The unit argument is written as formula text. Literals carry their own escaped
            // quotes, such as "min" or "%", and names like component.amount_unit or chm.signalUnit
            // are joined with +, as in chm.signalUnit+"*min"; an empty literal gives no unit. The
            // format "0.0000" prints four decimals, so 12.3 shows as 12.3000.
            AddVariableDescription(AmountId, PeakVariableResources.AMOUNT, PeakVariableResources.AMOUNT_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", reportVariableParameterDescription2, HelpTopicId.RepVar_Peak_Results_amount);
            AddVariableDescription(AmountDeviationId, PeakVariableResources.AMOUNT_DEVIATION, PeakVariableResources.AMOUNT_DEVIATION_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", ReportCategory.CreateAutoParameterDescription(1, 1, typeof(AmountDeviationParameters)), HelpTopicId.RepVar_Peak_Results_amount_deviation);
            // Area builds its own description with both a container type and an editor control
            // type. CreateAutoParameterDescription, by contrast, is given only a container type.
            ReportVariableParameterDescription variableParameterDescription1 = new ReportVariableParameterDescription(0, 2);
            variableParameterDescription1.ParameterContainerType = typeof(OptionalRangeParameters);
            variableParameterDescription1.EditorControlType = typeof(OptionalRangeParameterEditorControl);
            // The area unit is the signal unit followed by *min. groupArea and the two
            // level-tolerance responses use the same expression.
            AddVariableDescription(AreaId, PeakVariableResources.AREA, PeakVariableResources.AREA_HEADER, ValueType.NumberType, "chm.signalUnit+\"*min\"", "0.000", variableParameterDescription1, HelpTopicId.RepVar_Peak_Results_area);
            // CE area uses the plain signal unit and takes no parameters, unlike area.
            AddVariableDescription(CEAreaId, PeakVariableResources.CE_AREA, PeakVariableResources.CE_AREA_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_ceArea);
            AddVariableDescription(AsymmetryId, PeakVariableResources.ASYMMETRY, PeakVariableResources.ASYMMETRY_HEADER, ValueType.NumberType, "\"\"", "0.00", ReportCategory.CreateAutoParameterDescription(1, 1, typeof(AsymmetryParameters)), HelpTopicId.RepVar_Peak_Results_asymmetry);
            AddVariableDescription(BaselineValueAtPeakEndId, PeakVariableResources.BASELINE_VALUE_AT_PEAK_END, PeakVariableResources.BASELINE_VALUE_AT_PEAK_END_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_stop_value_baseline);
            AddVariableDescription(BaselineValueAtPeakRetentionId, PeakVariableResources.BASELINE_VALUE_AT_PEAK_RETENTION, PeakVariableResources.BASELINE_VALUE_AT_PEAK_RETENTION_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_sig_value_baseline);
            AddVariableDescription(BaselineValueAtPeakStartId, PeakVariableResources.BASELINE_VALUE_AT_PEAK_START, PeakVariableResources.BASELINE_VALUE_AT_PEAK_START_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_start_value_baseline);
            AddVariableDescription(ConcentrationId, PeakVariableResources.CONCENTRATION, PeakVariableResources.CONCENTRATION_HEADER, ValueType.NumberType, "component.amount_unit+\"/μL\"", "0.0000", reportVariableParameterDescription2, HelpTopicId.RepVar_Peak_Results_concentration);
            // The detection codes are numbers shown with Constants.GeneralFormat and an empty
            // unit, rather than a fixed-decimal pattern.
            AddVariableDescription(DetectionCodeAtPeakEndId, PeakVariableResources.DETECTION_CODE_AT_PEAK_END, PeakVariableResources.DETECTION_CODE_AT_PEAK_END_HEADER, ValueType.NumberType, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_Results_stop_detection_code);
            AddVariableDescription(DetectionCodeAtPeakStartId, PeakVariableResources.DETECTION_CODE_AT_PEAK_START, PeakVariableResources.DETECTION_CODE_AT_PEAK_START_HEADER, ValueType.NumberType, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_Results_start_detection_code);
            // evaluate is registered through AddEvaluateVariable with only its identifier and help
            // topic. It supplies no name, unit, format or parameters here.
            AddEvaluateVariable(EvaluateId, HelpTopicId.RepVar_Peak_Results_evaluate);
            // String variables are added through AddStringVariableDescription, which receives no
            // value type, unit, format or parameter description.
            AddStringVariableDescription(GroupId, PeakVariableResources.GROUP, PeakVariableResources.GROUP_HEADER, HelpTopicId.RepVar_Peak_Results_group);
            AddVariableDescription(GroupAmountId, PeakVariableResources.GROUP_AMOUNT, PeakVariableResources.GROUP_AMOUNT_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", reportVariableParameterDescription2, HelpTopicId.RepVar_Peak_Results_groupAmount);
            AddVariableDescription(GroupAreaId, PeakVariableResources.GROUP_AREA, PeakVariableResources.GROUP_AREA_HEADER, ValueType.NumberType, "chm.signalUnit+\"*min\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_groupArea);
            AddVariableDescription(GroupHeightId, PeakVariableResources.GROUP_HEIGHT, PeakVariableResources.GROUP_HEIGHT_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_groupHeight);
            AddVariableDescription(HeightId, PeakVariableResources.HEIGHT, PeakVariableResources.HEIGHT_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_height);
            // kValue gets its own description, using an optional time container and a dedicated
            // editor control.
            ReportVariableParameterDescription variableParameterDescription2 = new ReportVariableParameterDescription(0, 1);
            variableParameterDescription2.ParameterContainerType = typeof(OptionalTimeParameterDescription);
            variableParameterDescription2.EditorControlType = typeof(KValueParameterEditorControl);
            AddVariableDescription(KValueId, PeakVariableResources.KVALUE, PeakVariableResources.KVALUE_HEADER, ValueType.NumberType, "\"\"", "0.00", variableParameterDescription2, HelpTopicId.RepVar_Peak_Results_kValue);
            AddVariableDescription(LeftWidthId, PeakVariableResources.LEFT_WIDTH, PeakVariableResources.LEFT_WIDTH_HEADER, ValueType.NumberType, "\"min\"", "0.00", widthParameterDescriptions, HelpTopicId.RepVar_Peak_Results_left_width);
            // linkCount is registered here, between left_width and assigned; modified is
            // registered just before manipulated.
            AddKnownVariableIdentifier(Cm6LinkCountId);
            // assigned and manipulated are the only LogicalType variables in this catalogue.
            AddVariableDescription(AssignedId, PeakVariableResources.ASSIGNED, PeakVariableResources.ASSIGNED_HEADER, ValueType.LogicalType, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_Results_assigned);
            AddKnownVariableIdentifier(Cm6ModifiedId);
            AddVariableDescription(ManipulatedId, PeakVariableResources.MANIPULATED, PeakVariableResources.MANIPULATED_HEADER, ValueType.LogicalType, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_Results_manipulated);
            AddStringVariableDescription(NameId, PeakVariableResources.NAME, PeakVariableResources.NAME_HEADER, HelpTopicId.RepVar_Peak_Results_name);
            AddVariableDescription(NumberId, PeakVariableResources.NUMBER, PeakVariableResources.NUMBER_HEADER, ValueType.NumberType, "\"\"", "0", noParameters, HelpTopicId.RepVar_Peak_Results_number);
            AddVariableDescription(StartTimeId, PeakVariableResources.START_TIME, PeakVariableResources.START_TIME_HEADER, ValueType.NumberType, "\"min\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_Results_start_time);
            AddVariableDescription(StopTimeId, PeakVariableResources.STOP_TIME, PeakVariableResources.STOP_TIME_HEADER, ValueType.NumberType, "\"min\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_Results_stop_time);
            AddVariableDescription(PeakToValleyRatioId, PeakVariableResources.PEAK_TO_VALLEY_RATIO, PeakVariableResources.PEAK_TO_VALLEY_RATIO_HEADER, ValueType.NumberType, "\"\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_Results_peakToValleyRatio);
            AddVariableDescription(RelativeAmountId, PeakVariableResources.RELATIVE_AMOUNT, PeakVariableResources.RELATIVE_AMOUNT_HEADER, ValueType.NumberType, "\"%\"", "0.00", ReportCategory.CreateAutoParameterDescription(1, 1, typeof(RelativeAmountParameters)), HelpTopicId.RepVar_Peak_Results_rel_amount);
            AddVariableDescription(RelativeAreaId, PeakVariableResources.RELATIVE_AREA, PeakVariableResources.RELATIVE_AREA_HEADER, ValueType.NumberType, "\"%\"", "0.00", reportVariableParameterDescription1, HelpTopicId.RepVar_Peak_Results_rel_area);
            AddVariableDescription(RelativeCEAreaId, PeakVariableResources.RELATIVE_CE_AREA, PeakVariableResources.RELATIVE_CE_AREA_HEADER, ValueType.NumberType, "\"%\"", "0.00", reportVariableParameterDescription1, HelpTopicId.RepVar_Peak_Results_rel_ce_area);
            AddVariableDescription(RelativeHeightId, PeakVariableResources.RELATIVE_HEIGHT, PeakVariableResources.RELATIVE_HEIGHT_HEADER, ValueType.NumberType, "\"%\"", "0.00", reportVariableParameterDescription1, HelpTopicId.RepVar_Peak_Results_rel_height);
            // rel_retention_time and retention_time call CreateAutoParameterDescription with (1,
            // 2), where most auto descriptions in this method use (1, 1).
            AddVariableDescription(RelativeRetentionTimeId, PeakVariableResources.RELATIVE_RETENTION_TIME, PeakVariableResources.RELATIVE_RETENTION_TIME_HEADER, ValueType.NumberType, "\"%\"", "0.00", ReportCategory.CreateAutoParameterDescription(1, 2, typeof(RelativeRetentionTimeParameters)), HelpTopicId.RepVar_Peak_Results_rel_retention_time);
            // resolution passes (0, 0) with its container type, like several calibration
            // descriptions below.
            AddVariableDescription(ResolutionId, PeakVariableResources.RESOLUTION, PeakVariableResources.RESOLUTION_HEADER, ValueType.NumberType, "\"\"", "0.00", ReportCategory.CreateAutoParameterDescription(0, 0, typeof(ResolutionParameters)), HelpTopicId.RepVar_Peak_Results_resolution);
            // The header argument here is the empty formula literal, not a resource string as for
            // its neighbours.
            AddVariableDescription(RetentionDeviationId, PeakVariableResources.RETENTION_DEVIATION, "\"\"", ValueType.NumberType, "\"\"", "0.000", ReportCategory.CreateAutoParameterDescription(1, 1, typeof(RetentionDeviationParameters)), HelpTopicId.RepVar_Peak_Results_retention_deviation);
            // Retention index gets its own description with the pair (3, 4) and a dedicated
            // container and editor control.
            ReportVariableParameterDescription variableParameterDescription3 = new ReportVariableParameterDescription(3, 4);
            variableParameterDescription3.ParameterContainerType = typeof(RetentionIndexParameters);
            variableParameterDescription3.EditorControlType = typeof(RetentionIndexParameterEditorControl);
            AddVariableDescription(RetentionIndexId, PeakVariableResources.RETENTION_INDEX, PeakVariableResources.RETENTION_INDEX_HEADER, ValueType.NumberType, "\"\"", "0", variableParameterDescription3, HelpTopicId.RepVar_Peak_Results_ri);
            AddVariableDescription(RetentionTimeId, PeakVariableResources.RETENTION_TIME, PeakVariableResources.RETENTION_TIME_HEADER, ValueType.NumberType, "\"min\"", "0.00", ReportCategory.CreateAutoParameterDescription(1, 2, typeof(RetentionTimeParameters)), HelpTopicId.RepVar_Peak_Results_retention_time);
            AddVariableDescription(RetentionWindowWidthId, PeakVariableResources.RETENTION_WINDOW_WIDTH, PeakVariableResources.RETENTION_WINDOW_WIDTH_HEADER, ValueType.NumberType, "\"min\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_Results_retention_window);
            AddVariableDescription(RightWidthId, PeakVariableResources.RIGHT_WIDTH, PeakVariableResources.RIGHT_WIDTH_HEADER, ValueType.NumberType, "\"min\"", "0.00", widthParameterDescriptions, HelpTopicId.RepVar_Peak_Results_right_width);
            AddVariableDescription(SignalValueAtPeakEndId, PeakVariableResources.SIGNAL_VALUE_AT_PEAK_END, PeakVariableResources.SIGNAL_VALUE_AT_PEAK_END_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_stop_value);
            AddVariableDescription(SignalValueAtPeakRetentionId, PeakVariableResources.SIGNAL_VALUE_AT_PEAK_RETENTION, PeakVariableResources.SIGNAL_VALUE_AT_PEAK_RETENTION_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_sig_value);
            AddVariableDescription(SignalValueAtPeakStartId, PeakVariableResources.SIGNAL_VALUE_AT_PEAK_START, PeakVariableResources.SIGNAL_VALUE_AT_PEAK_START_HEADER, ValueType.NumberType, "chm.signalUnit", "0.000", noParameters, HelpTopicId.RepVar_Peak_Results_start_value);
            // This description uses the constructor with no arguments. It is shared by sn and
            // sn_intermediate, so both variables use the same container and editor.
            ReportVariableParameterDescription variableParameterDescription4 = new ReportVariableParameterDescription();
            variableParameterDescription4.ParameterContainerType = typeof(SignalToNoiseRatioParameters);
            variableParameterDescription4.EditorControlType = typeof(SignalToNoiseRatioParameterEditorControl);
            AddVariableDescription(SignalToNoiseRatioId, PeakVariableResources.SIGNAL_TO_NOISE_RATIO, PeakVariableResources.SIGNAL_TO_NOISE_RATIO_HEADER, ValueType.NumberType, "\"\"", "0.0", variableParameterDescription4, HelpTopicId.RepVar_Peak_Results_sn);
            // Instead of a ValueType, this variable's type is another category's neutral instance,
            // read here; that read builds that category if it has not been built yet.
            AddVariableDescription(SignalToNoiseIntermediateResultsId, PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS, PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_HEADER, SignalToNoiseIntermediateResultsReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, variableParameterDescription4, HelpTopicId.RepVar_Peak_Results_sn_intermediate);
            AddVariableDescription(SkewnessId, PeakVariableResources.SKEWNESS, PeakVariableResources.SKEWNESS_HEADER, ValueType.NumberType, "\"\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_Results_skewness);
            AddVariableDescription(StatisticalMomentsId, PeakVariableResources.STATISTICAL_MOMENTS, PeakVariableResources.STATISTICAL_MOMENTS_HEADER, ValueType.NumberType, "\"\"", "0.000", ReportCategory.CreateAutoParameterDescription(1, 1, typeof(StatisticalMomentsParameters)), HelpTopicId.RepVar_Peak_Results_moment);
            AddVariableDescription(TheoreticalPlatesId, PeakVariableResources.THEORETICAL_PLATES, PeakVariableResources.THEORETICAL_PLATES_HEADER, ValueType.NumberType, "\"\"", Constants.GeneralFormat, ReportCategory.CreateAutoParameterDescription(1, 1, typeof(TheoreticalPlatesParameters)), HelpTopicId.RepVar_Peak_Results_theoretical_plates);
            AddStringVariableDescription(TypeId, PeakVariableResources.TYPE, PeakVariableResources.TYPE_HEADER, HelpTopicId.RepVar_Peak_Results_type);
            AddVariableDescription(WidthId, PeakVariableResources.WIDTH, PeakVariableResources.WIDTH_HEADER, ValueType.NumberType, "\"min\"", "0.00", widthParameterDescriptions, HelpTopicId.RepVar_Peak_Results_width);
            // The level-tolerance variables pass ReportCategory.NoParameters directly. That is the
            // same value the local noParameters was set from.
            AddVariableDescription(LevelToleranceLowAmountId, PeakVariableResources.LEVEL_TOLERANCE_LOW_AMOUNT, PeakVariableResources.LEVEL_TOLERANCE_LOW_AMOUNT_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", ReportCategory.NoParameters, HelpTopicId.RepVar_Peak_levelToleranceLowAmount);
            AddVariableDescription(LevelToleranceHighAmountId, PeakVariableResources.LEVEL_TOLERANCE_HIGH_AMOUNT, PeakVariableResources.LEVEL_TOLERANCE_HIGH_AMOUNT_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", ReportCategory.NoParameters, HelpTopicId.RepVar_Peak_levelToleranceHighAmount);
            AddVariableDescription(LevelToleranceLowResponseId, PeakVariableResources.LEVEL_TOLERANCE_LOW_RESPONSE, PeakVariableResources.LEVEL_TOLERANCE_LOW_RESPONSE_HEADER, ValueType.NumberType, "chm.signalUnit+\"*min\"", "0.0000", ReportCategory.NoParameters, HelpTopicId.RepVar_Peak_levelToleranceLowResponse);
            AddVariableDescription(LevelToleranceHighResponseId, PeakVariableResources.LEVEL_TOLERANCE_HIGH_RESPONSE, PeakVariableResources.LEVEL_TOLERANCE_HIGH_RESPONSE_HEADER, ValueType.NumberType, "chm.signalUnit+\"*min\"", "0.0000", ReportCategory.NoParameters, HelpTopicId.RepVar_Peak_levelToleranceHighResponse);
            // levelCheck is an ErrorType variable, as are calPointStatus, calibration_type and
            // confirmationResult.
            AddVariableDescription(LevelCheckId, PeakVariableResources.LEVEL_CHECK, PeakVariableResources.LEVEL_CHECK_HEADER, ValueType.ErrorType, "\"\"", Constants.GeneralFormat, ReportCategory.NoParameters, HelpTopicId.RepVar_Peak_levelCheck);
        }

        /// <summary>
        /// Each call returns a new object. CreateResultVariables calls it once, so the three width
        /// variables share one instance.
        /// </summary>
        private IReportVariableParameterDescription CreateWidthParameterDescriptions()
        {
            return new ReportVariableParameterDescription(1, 1)
            {
                ParameterContainerType = typeof(WidthParameters),
                EditorControlType = typeof(WidthParameterEditorControl)
            };
        }

        /// <summary>
        /// The calibration part has the same layout as the results part: shared descriptions first,
        /// then one add call per identifier, with known identifiers interleaved.
        /// </summary>
        private void CreateCalibrationVariables()
        {
            IReportVariableParameterDescription noParameters = ReportCategory.NoParameters;
            // This description is shared by calPointStatus, calPointWeight, calPointX, calPointY,
            // calPointFX and calPointDist.
            IReportVariableParameterDescription parameterDescription1 = ReportCategory.CreateAutoParameterDescription(0, 0, typeof(CalibrationPointParameters));
            // This description is shared by the lower and upper confidence limits and the lower
            // and upper prediction limits, all four in the component amount unit.
            IReportVariableParameterDescription parameterDescription2 = ReportCategory.CreateAutoParameterDescription(2, 2, typeof(ConfLimitParameters));
            AddVariableDescription(CalibrationCoefficientId, PeakVariableResources.CALIBRATION_COEFFICIENT, PeakVariableResources.CALIBRATION_COEFFICIENT_HEADER, ValueType.NumberType, "\"\"", "0.000", ReportCategory.CreateAutoParameterDescription(0, 0, typeof(CalibrationCoefficientParameters)), HelpTopicId.RepVar_Peak_Calibration_calCoefficient);
            AddStringVariableDescription(CalibrationModeId, PeakVariableResources.CALIBRATION_MODE, PeakVariableResources.CALIBRATION_MODE_HEADER, HelpTopicId.RepVar_Peak_Calibration_calMode);
            // calPointStatus is an ErrorType value, yet it is given the "0.0000" format pattern.
            AddVariableDescription(CalibrationPointStatusId, PeakVariableResources.CALIBRATION_POINT_STATUS, PeakVariableResources.CALIBRATION_POINT_STATUS_HEADER, ValueType.ErrorType, "\"\"", "0.0000", parameterDescription1, HelpTopicId.RepVar_Peak_Calibration_calPointStatus);
            AddVariableDescription(CalibrationPointWeightId, PeakVariableResources.CALIBRATION_POINT_WEIGHT, PeakVariableResources.CALIBRATION_POINT_WEIGHT_HEADER, ValueType.NumberType, "\"\"", "0.0000", parameterDescription1, HelpTopicId.RepVar_Peak_Calibration_calPointWeight);
            AddVariableDescription(CalibrationPointXId, PeakVariableResources.CALIBRATION_POINT_X, PeakVariableResources.CALIBRATION_POINT_X_HEADER, ValueType.NumberType, "\"\"", "0.0000", parameterDescription1, HelpTopicId.RepVar_Peak_Calibration_calPointX);
            AddVariableDescription(CalibrationPointYId, PeakVariableResources.CALIBRATION_POINT_Y, PeakVariableResources.CALIBRATION_POINT_Y_HEADER, ValueType.NumberType, "\"\"", "0.0000", parameterDescription1, HelpTopicId.RepVar_Peak_Calibration_calPointY);
            AddVariableDescription(CalibrationTypeId, PeakVariableResources.CALIBRATION_TYPE, PeakVariableResources.CALIBRATION_TYPE_HEADER, ValueType.ErrorType, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_Calibration_calibration_type);
            AddKnownVariableIdentifier(Cm6RQuadratId);
            // coeffOfDet and correlation_coefficient both show a percent unit with three decimals.
            AddVariableDescription(CoeffOfDetId, PeakVariableResources.COEFF_OF_DET, PeakVariableResources.COEFF_OF_DET_HEADER, ValueType.NumberType, "\"%\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Calibration_coeffOfDet);
            AddVariableDescription(CorrelationCoefficientId, PeakVariableResources.CORRELATION_COEFFICIENT, PeakVariableResources.CORRELATION_COEFFICIENT_HEADER, ValueType.NumberType, "\"%\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Calibration_correlation_coefficient);
            AddKnownVariableIdentifier(Cm6CubicId);
            AddKnownVariableIdentifier(Cm6CurveId);
            AddKnownVariableIdentifier(Cm6RQuadratAdjId);
            AddVariableDescription(CoeffOfDetAdjId, PeakVariableResources.COEFF_OF_DET_ADJ, PeakVariableResources.COEFF_OF_DET_ADJ_HEADER, ValueType.NumberType, "\"%\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Calibration_coeffOfDetAdj);
            AddVariableDescription(CalibrationPointFXId, PeakVariableResources.CALIBRATION_POINT_FX, PeakVariableResources.CALIBRATION_POINT_FX_HEADER, ValueType.NumberType, "\"\"", "0.0000", parameterDescription1, HelpTopicId.RepVar_Peak_Calibration_calPointFX);
            AddVariableDescription(HubauxVosLimitOfDetectionId, PeakVariableResources.HUBAUX_VOS_LIMIT_OF_DETECTION, PeakVariableResources.HUBAUX_VOS_LIMIT_OF_DETECTION_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", ReportCategory.CreateAutoParameterDescription(0, 0, typeof(HubauxVosLimitOfDetectionParameters)), HelpTopicId.RepVar_Peak_Calibration_hvlod);
            AddVariableDescription(LowerConfidenceLimitId, PeakVariableResources.LOWER_CONFIDENCE_LIMIT, PeakVariableResources.LOWER_CONFIDENCE_LIMIT_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", parameterDescription2, HelpTopicId.RepVar_Peak_Calibration_confLowerLimit);
            AddVariableDescription(LowerPredictionLimitId, PeakVariableResources.LOWER_PREDICTION_LIMIT, PeakVariableResources.LOWER_PREDICTION_LIMIT_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", parameterDescription2, HelpTopicId.RepVar_Peak_Calibration_predLowerLimit);
            // This description is created partway through the method but before its only two
            // users, nCalpoints and nCalDisabled.
            IReportVariableParameterDescription parameterDescription3 = ReportCategory.CreateAutoParameterDescription(0, 1, typeof(CalibrationPointNumberParameters));
            AddVariableDescription(NumberCalibrationPointsId, PeakVariableResources.NUMBER_CALIBRATION_POINTS, PeakVariableResources.NUMBER_CALIBRATION_POINTS_HEADER, ValueType.NumberType, "\"\"", "0", parameterDescription3, HelpTopicId.RepVar_Peak_Calibration_nCalpoints);
            AddVariableDescription(NumberDisabledCalibrationPointsId, PeakVariableResources.NUMBER_DISABLED_CALIBRATION_POINTS, PeakVariableResources.NUMBER_DISABLED_CALIBRATION_POINTS_HEADER, ValueType.NumberType, "\"\"", "0", parameterDescription3, HelpTopicId.RepVar_Peak_Calibration_nCalDisabled);
            AddKnownVariableIdentifier(Cm6OffsetId);
            AddVariableDescription(ReferenceInjectVolumeId, PeakVariableResources.REFERENCE_INJECT_VOLUME, PeakVariableResources.REFERENCE_INJECT_VOLUME_HEADER, ValueType.NumberType, "\"\"", "0.0", noParameters, HelpTopicId.RepVar_Peak_Calibration_reference_inject_volume);
            AddVariableDescription(RelativeStandardDeviationId, PeakVariableResources.RELATIVE_STANDARD_DEVIATION, PeakVariableResources.RELATIVE_STANDARD_DEVIATION_HEADER, ValueType.NumberType, "\"%\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Calibration_rel_standard_deviation);
            AddVariableDescription(CalibrationResidualId, PeakVariableResources.CALIBRATION_RESIDUAL, PeakVariableResources.CALIBRATION_RESIDUAL_HEADER, ValueType.NumberType, "\"\"", "0.0000", parameterDescription1, HelpTopicId.RepVar_Peak_Calibration_calPointDist);
            AddVariableDescription(RFValueId, PeakVariableResources.RF_VALUE, PeakVariableResources.RF_VALUE_HEADER, ValueType.NumberType, "\"\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Calibration_rf_value);
            AddKnownVariableIdentifier(Cm6SlopeId);
            AddVariableDescription(StandardDeviationId, PeakVariableResources.STANDARD_DEVIATION, PeakVariableResources.STANDARD_DEVIATION_HEADER, ValueType.NumberType, "\"\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Calibration_standard_deviation);
            AddVariableDescription(UpperConfidenceLimitId, PeakVariableResources.UPPER_CONFIDENCE_LIMIT, PeakVariableResources.UPPER_CONFIDENCE_LIMIT_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", parameterDescription2, HelpTopicId.RepVar_Peak_Calibration_confUpperLimit);
            AddVariableDescription(UpperPredictionLimitId, PeakVariableResources.UPPER_PREDICTION_LIMIT, PeakVariableResources.UPPER_PREDICTION_LIMIT_HEADER, ValueType.NumberType, "component.amount_unit", "0.0000", parameterDescription2, HelpTopicId.RepVar_Peak_Calibration_predUpperLimit);
            AddVariableDescription(VarianceId, PeakVariableResources.VARIANCE, PeakVariableResources.VARIANCE_HEADER, ValueType.NumberType, "\"\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Calibration_variance);
            AddVariableDescription(VarianceCoefficientId, PeakVariableResources.VARIANCE_COEFFICIENT, PeakVariableResources.VARIANCE_COEFFICIENT_HEADER, ValueType.NumberType, "\"%\"", "0.000", noParameters, HelpTopicId.RepVar_Peak_Calibration_variance_coefficient);
            // calibration_weight is a string variable, so it carries no unit, format or
            // parameters.
            AddStringVariableDescription(CalibrationWeightsId, PeakVariableResources.CALIBRATION_WEIGHTS, PeakVariableResources.CALIBRATION_WEIGHTS_HEADER, HelpTopicId.RepVar_Peak_Calibration_calibration_weight);
        }

        /// <summary>
        /// Besides plain numbers, most entries in this part nest other categories (spectra, search
        /// hits, mass spectra, chromatograms, peaks, scoring, tentative identifications) as their
        /// value type.
        /// </summary>
        private void CreatePurityAndIdentificationVariables()
        {
            IReportVariableParameterDescription noParameters = ReportCategory.NoParameters;
            // Both hit counts are whole numbers, shown with format "0".
            AddVariableDescription(SlsHitsId, PeakVariableResources.SLS_HITS, PeakVariableResources.SLS_HITS_HEADER, ValueType.NumberType, "\"\"", "0", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_nSlsHits);
            AddVariableDescription(MSlsHitsId, PeakVariableResources.MSLS_HITS, PeakVariableResources.SLS_HITS_HEADER, ValueType.NumberType, "\"\"", "0", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_nMSlsHits);
            AddVariableDescription(PpiId, PeakVariableResources.PPI, PeakVariableResources.PPI_HEADER, ValueType.NumberType, "nm", "0.0", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_ppi);
            AddVariableDescription(MatchId, PeakVariableResources.MATCH, PeakVariableResources.MATCH_HEADER, ValueType.NumberType, "\"\"", "0", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_match);
            // spectrum is registered just before the fluorescence and UV spectrum variables.
            AddKnownVariableIdentifier(Cm6SpectrumId);
            // flSpectrum, uvSpectrum, hitSpec, hitMassSpec and mspec all pass the same "_ "
            // literal as their header. The two spectra nest different instances of
            // SpectrumReportCategory.
            AddVariableDescription(FLSpectrumId, PeakVariableResources.FL_SPECTRUM, "\"_ \"", SpectrumReportCategory.FluorescenceInstance, "\"\"", Constants.GeneralFormat, ReportCategory.CreateAutoParameterDescription(1, 1, typeof(FLSpectrumParameters)), HelpTopicId.RepVar_Peak_PurityAndIdentification_flSpectrum);
            AddVariableDescription(UVSpectrumId, PeakVariableResources.UV_SPECTRUM, "\"_ \"", SpectrumReportCategory.UVInstance, "\"\"", Constants.GeneralFormat, ReportCategory.CreateAutoParameterDescription(1, 1, typeof(UVSpectrumParameters)), HelpTopicId.RepVar_Peak_PurityAndIdentification_uvSpectrum);
            AddVariableDescription(RefMatchId, PeakVariableResources.REF_MATCH, PeakVariableResources.REF_MATCH_HEADER, ValueType.NumberType, "\"\"", "0", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_refMatch);
            AddVariableDescription(RsdPpiId, PeakVariableResources.RSD_PPI, PeakVariableResources.RSD_PPI_HEADER, ValueType.NumberType, "\"%\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_rsd_ppi);
            AddVariableDescription(RsdMatchId, PeakVariableResources.RSD_MATCH, PeakVariableResources.RSD_MATCH_HEADER, ValueType.NumberType, "\"%\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_rsd_match);
            // hitSpec and hitMassSpec each get their own auto description with the same
            // SlsHitParameters container. They nest different hit categories.
            AddVariableDescription(SlsHitId, PeakVariableResources.SLS_HIT, "\"_ \"", LibrarySearchHitReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, ReportCategory.CreateAutoParameterDescription(1, 1, typeof(SlsHitParameters)), HelpTopicId.RepVar_Peak_PurityAndIdentification_hitSpec);
            AddVariableDescription(MSlsHitId, PeakVariableResources.MSLS_HIT, "\"_ \"", MSSearchHitReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, ReportCategory.CreateAutoParameterDescription(1, 1, typeof(SlsHitParameters)), HelpTopicId.RepVar_Peak_PurityAndIdentification_hitMassSpec);
            AddVariableDescription(RatioId, PeakVariableResources.Ratio_DisplayName, PeakVariableResources.Ratio_Header, ValueType.NumberType, "\"\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_ratio);
            AddVariableDescription(RsdRatioId, PeakVariableResources.RSDRatio_DisplayName, PeakVariableResources.RSDRatio_Header, ValueType.NumberType, "\"%\"", "0.00", noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_rsd_ratio);
            // The mass spectrum passes int.MaxValue as the second argument, the largest such value
            // given to any variable here.
            AddVariableDescription(MassSpectrumId, PeakVariableResources.MASS_SPECTRUM, "\"_ \"", MassSpectrumReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, ReportCategory.CreateAutoParameterDescription(1, int.MaxValue, typeof(PeakMassSpectrumParameters)), HelpTopicId.RepVar_Peak_PurityAndIdentification_massSpectrum);
            // confirmationRatio, confirmationResult, confirmationPeak and confirmationChm each get
            // a new (0, 1) description. The last two use the same container and editor types but
            // separate objects.
            ReportVariableParameterDescription variableParameterDescription1 = new ReportVariableParameterDescription(0, 1);
            variableParameterDescription1.ParameterContainerType = typeof(PeakConfirmationRatioParameters);
            variableParameterDescription1.EditorControlType = typeof(PeakConfRatioParametersControl);
            AddVariableDescription(PeakConfirmationRatioId, PeakVariableResources.PeakConfirmationRatio_DisplayName, PeakVariableResources.PeakConfirmationRatio_Header, ValueType.NumberType, "\"%\"", "0.00", variableParameterDescription1, HelpTopicId.RepVar_Peak_PurityAndIdentification_confirmationRatio);
            ReportVariableParameterDescription variableParameterDescription2 = new ReportVariableParameterDescription(0, 1);
            variableParameterDescription2.ParameterContainerType = typeof(PeakConfirmationResultParameters);
            variableParameterDescription2.EditorControlType = typeof(PeakConfResultParametersControl);
            AddVariableDescription(PeakConfirmationResultId, PeakVariableResources.PeakConfirmationResult_DisplayName, PeakVariableResources.PeakConfirmationResult_Header, ValueType.ErrorType, "\"\"", Constants.GeneralFormat, variableParameterDescription2, HelpTopicId.RepVar_Peak_PurityAndIdentification_confirmationResult);
            ReportVariableParameterDescription variableParameterDescription3 = new ReportVariableParameterDescription(0, 1);
            variableParameterDescription3.ParameterContainerType = typeof(ConfirmationTraceParameters);
            variableParameterDescription3.EditorControlType = typeof(ConfirmationTraceParametersControl);
            // The value type is the neutral peak instance. While the neutral instance is being
            // built, this returns that same object; while the purity-only instance is being built,
            // it returns or builds the full neutral one.
            AddVariableDescription(ConfirmationPeakId, PeakVariableResources.ConfirmationPeak_DisplayName, PeakVariableResources.ConfirmationPeak_Header, NeutralInstance, "\"\"", Constants.GeneralFormat, variableParameterDescription3, HelpTopicId.RepVar_Peak_PurityAndIdentification_confirmationPeak);
            ReportVariableParameterDescription variableParameterDescription4 = new ReportVariableParameterDescription(0, 1);
            variableParameterDescription4.ParameterContainerType = typeof(ConfirmationTraceParameters);
            variableParameterDescription4.EditorControlType = typeof(ConfirmationTraceParametersControl);
            AddVariableDescription(ConfirmationChromatogramId, PeakVariableResources.ConfirmationChm_DisplayName, PeakVariableResources.ConfirmationChm_Header, ChromatogramReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, variableParameterDescription4, HelpTopicId.RepVar_Peak_PurityAndIdentification_confirmationChm);
            // istdPeak and istdChm pass the empty literal as header and take no parameters.
            AddVariableDescription(IstdPeakId, PeakVariableResources.Istd_Peak_DisplayName, "\"\"", NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_istdPeak);
            AddVariableDescription(IstdChromatogramId, PeakVariableResources.Istd_Chromatogram_DisplayName, "\"\"", ChromatogramReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_istdChm);
            // compScoring and tentativeId nest their own categories' neutral instances and take no
            // parameters.
            AddVariableDescription(CompositeScoringId, PeakVariableResources.CompositeScoring, PeakVariableResources.CompositeScoringHeader, CompositeScoreReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_compositeScoring);
            AddVariableDescription(TentativeIdentificationId, PeakVariableResources.TentativeIdentification, PeakVariableResources.TentativeIdentificationHeader, TentativeIdReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_Peak_PurityAndIdentification_tentativeId);
        }

        /// <summary>
        /// Returns three descriptions in the order results, calibration, purity. All three share
        /// peakId, each points at its part's cached instance, and each takes that instance's help
        /// topic. The first call builds all three instances, plus the neutral one through the
        /// purity part. A new list is made per call, but the instances are shared between calls.
        /// </summary>
        public static IEnumerable<IReportVariableDescription> CreateGroupedVariableDescriptions(
            string peakId)
        {
            List<IReportVariableDescription> objList = new List<IReportVariableDescription>();
            // ResultsInstance is read twice: the first read builds it and the second returns the
            // cached field. Its HelpTopic is the integer value of RepVar_Peak_Results, because
            // Results matches a switch case exactly.
            ReportVariableDescription variableDescription1 = new ReportVariableDescription(peakId, PeakReportCategory.ResultsInstance, ReportVariableParameterDescription.NoParameters, PeakReportCategory.ResultsInstance.HelpTopic);
            objList.Add(variableDescription1);
            ReportVariableDescription variableDescription2 = new ReportVariableDescription(peakId, PeakReportCategory.CalibrationInstance, ReportVariableParameterDescription.NoParameters, PeakReportCategory.CalibrationInstance.HelpTopic);
            objList.Add(variableDescription2);
            ReportVariableDescription variableDescription3 = new ReportVariableDescription(peakId, PeakReportCategory.PurityAndIdentificationInstance, ReportVariableParameterDescription.NoParameters, PeakReportCategory.PurityAndIdentificationInstance.HelpTopic);
            objList.Add(variableDescription3);
            return objList;
        }
    }
}
