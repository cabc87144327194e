namespace Mivotor.Chromeleon.Data.Interfaces.Resources {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Enums {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public Enums() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Data.Interfaces.Resources.Enums", typeof(Enums).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abort Queue.
        /// </summary>
        public static string AbortQueue {
            get {
                return ResourceManager.GetString("AbortQueue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative Standard Deviation.
        /// </summary>
        public static string AggregationMode_RelativeStandardDeviation {
            get {
                return ResourceManager.GetString("AggregationMode_RelativeStandardDeviation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All Identified Peaks.
        /// </summary>
        public static string AllIdentifiedPeaks {
            get {
                return ResourceManager.GetString("AllIdentifiedPeaks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All Injections.
        /// </summary>
        public static string AllInjections {
            get {
                return ResourceManager.GetString("AllInjections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alternating Bracket.
        /// </summary>
        public static string AlternatingBracket {
            get {
                return ResourceManager.GetString("AlternatingBracket", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Approved For Use.
        /// </summary>
        public static string ApprovedForUse {
            get {
                return ResourceManager.GetString("ApprovedForUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Average.
        /// </summary>
        public static string Average {
            get {
                return ResourceManager.GetString("Average", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Between.
        /// </summary>
        public static string Between {
            get {
                return ResourceManager.GetString("Between", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bracket.
        /// </summary>
        public static string Bracket {
            get {
                return ResourceManager.GetString("Bracket", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Custom Condition.
        /// </summary>
        public static string ByCustomCondition {
            get {
                return ResourceManager.GetString("ByCustomCondition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Highest Property Value.
        /// </summary>
        public static string ByHighestPropertyValue {
            get {
                return ResourceManager.GetString("ByHighestPropertyValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Injection Type.
        /// </summary>
        public static string ByInjectionType {
            get {
                return ResourceManager.GetString("ByInjectionType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Lowest Property Value.
        /// </summary>
        public static string ByLowestPropertyValue {
            get {
                return ResourceManager.GetString("ByLowestPropertyValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Name.
        /// </summary>
        public static string ByName {
            get {
                return ResourceManager.GetString("ByName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Number.
        /// </summary>
        public static string ByNumber {
            get {
                return ResourceManager.GetString("ByNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Property.
        /// </summary>
        public static string ByProperty {
            get {
                return ResourceManager.GetString("ByProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calibration Condition Disabled.
        /// </summary>
        public static string CalibrationConditionDisabled {
            get {
                return ResourceManager.GetString("CalibrationConditionDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calibration Condition Enabled.
        /// </summary>
        public static string CalibrationConditionEnabled {
            get {
                return ResourceManager.GetString("CalibrationConditionEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calibration Condition Enabled With Restriction.
        /// </summary>
        public static string CalibrationConditionEnabledWithRestriction {
            get {
                return ResourceManager.GetString("CalibrationConditionEnabledWithRestriction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Classic Detection Algorithm.
        /// </summary>
        public static string ClassicDetectionAlgorithm {
            get {
                return ResourceManager.GetString("ClassicDetectionAlgorithm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contains.
        /// </summary>
        public static string Contains {
            get {
                return ResourceManager.GetString("Contains", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue To Next Action.
        /// </summary>
        public static string ContinueToNextAction {
            get {
                return ResourceManager.GetString("ContinueToNextAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue To Next Injection.
        /// </summary>
        public static string ContinueToNextInjection {
            get {
                return ResourceManager.GetString("ContinueToNextInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue To Next Test Case.
        /// </summary>
        public static string ContinueToNextTestCase {
            get {
                return ResourceManager.GetString("ContinueToNextTestCase", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Correlation.
        /// </summary>
        public static string Correlation {
            get {
                return ResourceManager.GetString("Correlation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default Channel.
        /// </summary>
        public static string DefaultChannel {
            get {
                return ResourceManager.GetString("DefaultChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ends With.
        /// </summary>
        public static string EndsWith {
            get {
                return ResourceManager.GetString("EndsWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Equal.
        /// </summary>
        public static string Equal {
            get {
                return ResourceManager.GetString("Equal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed.
        /// </summary>
        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to First Derivative.
        /// </summary>
        public static string FirstDerivative {
            get {
                return ResourceManager.GetString("FirstDerivative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to GC.
        /// </summary>
        public static string GC {
            get {
                return ResourceManager.GetString("GC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Genesis Algorithm.
        /// </summary>
        public static string GenesisAlgorithm {
            get {
                return ResourceManager.GetString("GenesisAlgorithm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Greater.
        /// </summary>
        public static string Greater {
            get {
                return ResourceManager.GetString("Greater", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Greater Equal.
        /// </summary>
        public static string GreaterEqual {
            get {
                return ResourceManager.GetString("GreaterEqual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to HPLC.
        /// </summary>
        public static string HPLC {
            get {
                return ResourceManager.GetString("HPLC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IC.
        /// </summary>
        public static string IC {
            get {
                return ResourceManager.GetString("IC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ICIS Algorithm.
        /// </summary>
        public static string ICISAlgorithm {
            get {
                return ResourceManager.GetString("ICISAlgorithm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In Development.
        /// </summary>
        public static string InDevelopment {
            get {
                return ResourceManager.GetString("InDevelopment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incos.
        /// </summary>
        public static string Incos {
            get {
                return ResourceManager.GetString("Incos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Blank.
        /// </summary>
        public static string InjectionTypeBlank {
            get {
                return ResourceManager.GetString("InjectionTypeBlank", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Matrix.
        /// </summary>
        public static string InjectionTypeMatrix {
            get {
                return ResourceManager.GetString("InjectionTypeMatrix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spiked.
        /// </summary>
        public static string InjectionTypeSpiked {
            get {
                return ResourceManager.GetString("InjectionTypeSpiked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Standard.
        /// </summary>
        public static string InjectionTypeStandard {
            get {
                return ResourceManager.GetString("InjectionTypeStandard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string InjectionTypeUnknown {
            get {
                return ResourceManager.GetString("InjectionTypeUnknown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unspiked.
        /// </summary>
        public static string InjectionTypeUnspiked {
            get {
                return ResourceManager.GetString("InjectionTypeUnspiked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validation Check Standard.
        /// </summary>
        public static string InjectionTypeValidationCheckStandard {
            get {
                return ResourceManager.GetString("InjectionTypeValidationCheckStandard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validation QC Sample.
        /// </summary>
        public static string InjectionTypeValidationQCSample {
            get {
                return ResourceManager.GetString("InjectionTypeValidationQCSample", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Least Square.
        /// </summary>
        public static string LeastSquare {
            get {
                return ResourceManager.GetString("LeastSquare", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Less.
        /// </summary>
        public static string Less {
            get {
                return ResourceManager.GetString("Less", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Less Equal.
        /// </summary>
        public static string LessEqual {
            get {
                return ResourceManager.GetString("LessEqual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AMU.
        /// </summary>
        public static string MassToleranceUnit_AMU {
            get {
                return ResourceManager.GetString("MassToleranceUnit_AMU", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to MMU.
        /// </summary>
        public static string MassToleranceUnit_MMU {
            get {
                return ResourceManager.GetString("MassToleranceUnit_MMU", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PPM.
        /// </summary>
        public static string MassToleranceUnit_PPM {
            get {
                return ResourceManager.GetString("MassToleranceUnit_PPM", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        public static string MassToleranceUnit_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MassToleranceUnit_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum.
        /// </summary>
        public static string Maximum {
            get {
                return ResourceManager.GetString("Maximum", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum.
        /// </summary>
        public static string Minimum {
            get {
                return ResourceManager.GetString("Minimum", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Subtraction.
        /// </summary>
        public static string MsBaselineCorrection_FixedSubtraction {
            get {
                return ResourceManager.GetString("MsBaselineCorrection_FixedSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No Subtraction.
        /// </summary>
        public static string MsBaselineCorrection_NoSubtraction {
            get {
                return ResourceManager.GetString("MsBaselineCorrection_NoSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peak Dependent Subtraction.
        /// </summary>
        public static string MsBaselineCorrection_PeakDependentSubtraction {
            get {
                return ResourceManager.GetString("MsBaselineCorrection_PeakDependentSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        public static string MsBaselineCorrection_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MsBaselineCorrection_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Threshold.
        /// </summary>
        public static string MsNoiseReduction_FixedThreshold {
            get {
                return ResourceManager.GetString("MsNoiseReduction_FixedThreshold", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string MsNoiseReduction_None {
            get {
                return ResourceManager.GetString("MsNoiseReduction_None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative Threshold.
        /// </summary>
        public static string MsNoiseReduction_RelativeThreshold {
            get {
                return ResourceManager.GetString("MsNoiseReduction_RelativeThreshold", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        public static string MsNoiseReduction_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MsNoiseReduction_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hybrid.
        /// </summary>
        public static string MsSearchMode_Hybrid {
            get {
                return ResourceManager.GetString("MsSearchMode_Hybrid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loss.
        /// </summary>
        public static string MsSearchMode_Loss {
            get {
                return ResourceManager.GetString("MsSearchMode_Loss", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        public static string MsSearchMode_Normal {
            get {
                return ResourceManager.GetString("MsSearchMode_Normal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Penalize.
        /// </summary>
        public static string MsSearchMode_Penalize {
            get {
                return ResourceManager.GetString("MsSearchMode_Penalize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peptide.
        /// </summary>
        public static string MsSearchMode_Peptide {
            get {
                return ResourceManager.GetString("MsSearchMode_Peptide", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quick.
        /// </summary>
        public static string MsSearchMode_Quick {
            get {
                return ResourceManager.GetString("MsSearchMode_Quick", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple.
        /// </summary>
        public static string MsSearchMode_Simple {
            get {
                return ResourceManager.GetString("MsSearchMode_Simple", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        public static string MsSearchMode_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MsSearchMode_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Identity.
        /// </summary>
        public static string MsSearchType_Identitiy {
            get {
                return ResourceManager.GetString("MsSearchType_Identitiy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Similarity.
        /// </summary>
        public static string MsSearchType_Similarity {
            get {
                return ResourceManager.GetString("MsSearchType_Similarity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        public static string MsSearchType_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MsSearchType_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Between.
        /// </summary>
        public static string NotBetween {
            get {
                return ResourceManager.GetString("NotBetween", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Contain.
        /// </summary>
        public static string NotContain {
            get {
                return ResourceManager.GetString("NotContain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not End With.
        /// </summary>
        public static string NotEndWith {
            get {
                return ResourceManager.GetString("NotEndWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Equal.
        /// </summary>
        public static string NotEqual {
            get {
                return ResourceManager.GetString("NotEqual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Start With.
        /// </summary>
        public static string NotStartWith {
            get {
                return ResourceManager.GetString("NotStartWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Passed.
        /// </summary>
        public static string Passed {
            get {
                return ResourceManager.GetString("Passed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pause Queue.
        /// </summary>
        public static string PauseQueue {
            get {
                return ResourceManager.GetString("PauseQueue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range.
        /// </summary>
        public static string Range {
            get {
                return ResourceManager.GetString("Range", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ready For Use.
        /// </summary>
        public static string ReadyForUse {
            get {
                return ResourceManager.GetString("ReadyForUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative Range.
        /// </summary>
        public static string RelativeRange {
            get {
                return ResourceManager.GetString("RelativeRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat Completed Injections.
        /// </summary>
        public static string RepeatCompletedInjections {
            get {
                return ResourceManager.GetString("RepeatCompletedInjections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat Current Injection.
        /// </summary>
        public static string RepeatCurrentInjection {
            get {
                return ResourceManager.GetString("RepeatCurrentInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat From Most Recent Block.
        /// </summary>
        public static string RepeatFromMostRecentBlock {
            get {
                return ResourceManager.GetString("RepeatFromMostRecentBlock", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat From Most Recent Injection.
        /// </summary>
        public static string RepeatFromMostRecentInjection {
            get {
                return ResourceManager.GetString("RepeatFromMostRecentInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repetitive.
        /// </summary>
        public static string Repetitive {
            get {
                return ResourceManager.GetString("Repetitive", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retired.
        /// </summary>
        public static string Retired {
            get {
                return ResourceManager.GetString("Retired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sample Block.
        /// </summary>
        public static string SampleBlock {
            get {
                return ResourceManager.GetString("SampleBlock", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Second Derivative.
        /// </summary>
        public static string SecondDerivative {
            get {
                return ResourceManager.GetString("SecondDerivative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sequence Footer.
        /// </summary>
        public static string SequenceFooter {
            get {
                return ResourceManager.GetString("SequenceFooter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sequence Header.
        /// </summary>
        public static string SequenceHeader {
            get {
                return ResourceManager.GetString("SequenceHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart Detection Algorithm.
        /// </summary>
        public static string SmartDetectionAlgorithm {
            get {
                return ResourceManager.GetString("SmartDetectionAlgorithm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Standard Deviation.
        /// </summary>
        public static string StandardDeviation {
            get {
                return ResourceManager.GetString("StandardDeviation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Starts With.
        /// </summary>
        public static string StartsWith {
            get {
                return ResourceManager.GetString("StartsWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit.
        /// </summary>
        public static string Submit {
            get {
                return ResourceManager.GetString("Submit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit Approve.
        /// </summary>
        public static string SubmitApprove {
            get {
                return ResourceManager.GetString("SubmitApprove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit Review.
        /// </summary>
        public static string SubmitReview {
            get {
                return ResourceManager.GetString("SubmitReview", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit Review Approve.
        /// </summary>
        public static string SubmitReviewApprove {
            get {
                return ResourceManager.GetString("SubmitReviewApprove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Weighted Least Square.
        /// </summary>
        public static string WeightedLeastSquare {
            get {
                return ResourceManager.GetString("WeightedLeastSquare", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Absolute.
        /// </summary>
        public static string Absolute {
            get {
                return ResourceManager.GetString("Absolute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Additional.
        /// </summary>
        public static string Additional {
            get {
                return ResourceManager.GetString("Additional", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto.
        /// </summary>
        public static string Auto {
            get {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline Main.
        /// </summary>
        public static string BaselineMain {
            get {
                return ResourceManager.GetString("BaselineMain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline Main Baseline.
        /// </summary>
        public static string BaselineMainBaseline {
            get {
                return ResourceManager.GetString("BaselineMainBaseline", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed.
        /// </summary>
        public static string Fixed {
            get {
                return ResourceManager.GetString("Fixed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Subtraction.
        /// </summary>
        public static string FixedSubtraction {
            get {
                return ResourceManager.GetString("FixedSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inverted.
        /// </summary>
        public static string Inverted {
            get {
                return ResourceManager.GetString("Inverted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main.
        /// </summary>
        public static string Main {
            get {
                return ResourceManager.GetString("Main", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main Baseline.
        /// </summary>
        public static string MainBaseline {
            get {
                return ResourceManager.GetString("MainBaseline", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No Blank Run Subtraction.
        /// </summary>
        public static string NoBlankRunSubtraction {
            get {
                return ResourceManager.GetString("NoBlankRunSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No Subtraction.
        /// </summary>
        public static string NoSubtraction {
            get {
                return ResourceManager.GetString("NoSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        public static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peak Dependant Subtraction.
        /// </summary>
        public static string PeakDependantSubtraction {
            get {
                return ResourceManager.GetString("PeakDependantSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative.
        /// </summary>
        public static string Relative {
            get {
                return ResourceManager.GetString("Relative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rider.
        /// </summary>
        public static string Rider {
            get {
                return ResourceManager.GetString("Rider", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Standard Addition.
        /// </summary>
        public static string StandardAddition {
            get {
                return ResourceManager.GetString("StandardAddition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Subtract Fixed Injection.
        /// </summary>
        public static string SubtractFixedInjection {
            get {
                return ResourceManager.GetString("SubtractFixedInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Subtract Recent Injection.
        /// </summary>
        public static string SubtractRecentInjection {
            get {
                return ResourceManager.GetString("SubtractRecentInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total.
        /// </summary>
        public static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unresolved Peaks Extension.
        /// </summary>
        public static string UnresolvedPeaksExtension {
            get {
                return ResourceManager.GetString("UnresolvedPeaksExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use First Standard Volume.
        /// </summary>
        public static string UseFirstStandardVolume {
            get {
                return ResourceManager.GetString("UseFirstStandardVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use Fixed Volume.
        /// </summary>
        public static string UseFixedVolume {
            get {
                return ResourceManager.GetString("UseFixedVolume", resourceCulture);
            }
        }
    }
}
