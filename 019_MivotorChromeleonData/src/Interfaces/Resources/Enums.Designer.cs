namespace Mivotor.Chromeleon.Data.Interfaces.Resources {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Enums {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Enums() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Data.Interfaces.Resources.Enums", typeof(Enums).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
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
        internal static string AbortQueue {
            get {
                return ResourceManager.GetString("AbortQueue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative Standard Deviation.
        /// </summary>
        internal static string AggregationMode_RelativeStandardDeviation {
            get {
                return ResourceManager.GetString("AggregationMode_RelativeStandardDeviation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All Identified Peaks.
        /// </summary>
        internal static string AllIdentifiedPeaks {
            get {
                return ResourceManager.GetString("AllIdentifiedPeaks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All Injections.
        /// </summary>
        internal static string AllInjections {
            get {
                return ResourceManager.GetString("AllInjections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alternating Bracket.
        /// </summary>
        internal static string AlternatingBracket {
            get {
                return ResourceManager.GetString("AlternatingBracket", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Approved For Use.
        /// </summary>
        internal static string ApprovedForUse {
            get {
                return ResourceManager.GetString("ApprovedForUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Average.
        /// </summary>
        internal static string Average {
            get {
                return ResourceManager.GetString("Average", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Between.
        /// </summary>
        internal static string Between {
            get {
                return ResourceManager.GetString("Between", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bracket.
        /// </summary>
        internal static string Bracket {
            get {
                return ResourceManager.GetString("Bracket", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Custom Condition.
        /// </summary>
        internal static string ByCustomCondition {
            get {
                return ResourceManager.GetString("ByCustomCondition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Highest Property Value.
        /// </summary>
        internal static string ByHighestPropertyValue {
            get {
                return ResourceManager.GetString("ByHighestPropertyValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Injection Type.
        /// </summary>
        internal static string ByInjectionType {
            get {
                return ResourceManager.GetString("ByInjectionType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Lowest Property Value.
        /// </summary>
        internal static string ByLowestPropertyValue {
            get {
                return ResourceManager.GetString("ByLowestPropertyValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Name.
        /// </summary>
        internal static string ByName {
            get {
                return ResourceManager.GetString("ByName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Number.
        /// </summary>
        internal static string ByNumber {
            get {
                return ResourceManager.GetString("ByNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to By Property.
        /// </summary>
        internal static string ByProperty {
            get {
                return ResourceManager.GetString("ByProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calibration Condition Disabled.
        /// </summary>
        internal static string CalibrationConditionDisabled {
            get {
                return ResourceManager.GetString("CalibrationConditionDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calibration Condition Enabled.
        /// </summary>
        internal static string CalibrationConditionEnabled {
            get {
                return ResourceManager.GetString("CalibrationConditionEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calibration Condition Enabled With Restriction.
        /// </summary>
        internal static string CalibrationConditionEnabledWithRestriction {
            get {
                return ResourceManager.GetString("CalibrationConditionEnabledWithRestriction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Classic Detection Algorithm.
        /// </summary>
        internal static string ClassicDetectionAlgorithm {
            get {
                return ResourceManager.GetString("ClassicDetectionAlgorithm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contains.
        /// </summary>
        internal static string Contains {
            get {
                return ResourceManager.GetString("Contains", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue To Next Action.
        /// </summary>
        internal static string ContinueToNextAction {
            get {
                return ResourceManager.GetString("ContinueToNextAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue To Next Injection.
        /// </summary>
        internal static string ContinueToNextInjection {
            get {
                return ResourceManager.GetString("ContinueToNextInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue To Next Test Case.
        /// </summary>
        internal static string ContinueToNextTestCase {
            get {
                return ResourceManager.GetString("ContinueToNextTestCase", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Correlation.
        /// </summary>
        internal static string Correlation {
            get {
                return ResourceManager.GetString("Correlation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default Channel.
        /// </summary>
        internal static string DefaultChannel {
            get {
                return ResourceManager.GetString("DefaultChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ends With.
        /// </summary>
        internal static string EndsWith {
            get {
                return ResourceManager.GetString("EndsWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Equal.
        /// </summary>
        internal static string Equal {
            get {
                return ResourceManager.GetString("Equal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed.
        /// </summary>
        internal static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to First Derivative.
        /// </summary>
        internal static string FirstDerivative {
            get {
                return ResourceManager.GetString("FirstDerivative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to GC.
        /// </summary>
        internal static string GC {
            get {
                return ResourceManager.GetString("GC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Genesis Algorithm.
        /// </summary>
        internal static string GenesisAlgorithm {
            get {
                return ResourceManager.GetString("GenesisAlgorithm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Greater.
        /// </summary>
        internal static string Greater {
            get {
                return ResourceManager.GetString("Greater", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Greater Equal.
        /// </summary>
        internal static string GreaterEqual {
            get {
                return ResourceManager.GetString("GreaterEqual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to HPLC.
        /// </summary>
        internal static string HPLC {
            get {
                return ResourceManager.GetString("HPLC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IC.
        /// </summary>
        internal static string IC {
            get {
                return ResourceManager.GetString("IC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ICIS Algorithm.
        /// </summary>
        internal static string ICISAlgorithm {
            get {
                return ResourceManager.GetString("ICISAlgorithm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In Development.
        /// </summary>
        internal static string InDevelopment {
            get {
                return ResourceManager.GetString("InDevelopment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incos.
        /// </summary>
        internal static string Incos {
            get {
                return ResourceManager.GetString("Incos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Blank.
        /// </summary>
        internal static string InjectionTypeBlank {
            get {
                return ResourceManager.GetString("InjectionTypeBlank", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Matrix.
        /// </summary>
        internal static string InjectionTypeMatrix {
            get {
                return ResourceManager.GetString("InjectionTypeMatrix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spiked.
        /// </summary>
        internal static string InjectionTypeSpiked {
            get {
                return ResourceManager.GetString("InjectionTypeSpiked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Standard.
        /// </summary>
        internal static string InjectionTypeStandard {
            get {
                return ResourceManager.GetString("InjectionTypeStandard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        internal static string InjectionTypeUnknown {
            get {
                return ResourceManager.GetString("InjectionTypeUnknown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unspiked.
        /// </summary>
        internal static string InjectionTypeUnspiked {
            get {
                return ResourceManager.GetString("InjectionTypeUnspiked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validation Check Standard.
        /// </summary>
        internal static string InjectionTypeValidationCheckStandard {
            get {
                return ResourceManager.GetString("InjectionTypeValidationCheckStandard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validation QC Sample.
        /// </summary>
        internal static string InjectionTypeValidationQCSample {
            get {
                return ResourceManager.GetString("InjectionTypeValidationQCSample", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Least Square.
        /// </summary>
        internal static string LeastSquare {
            get {
                return ResourceManager.GetString("LeastSquare", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Less.
        /// </summary>
        internal static string Less {
            get {
                return ResourceManager.GetString("Less", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Less Equal.
        /// </summary>
        internal static string LessEqual {
            get {
                return ResourceManager.GetString("LessEqual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AMU.
        /// </summary>
        internal static string MassToleranceUnit_AMU {
            get {
                return ResourceManager.GetString("MassToleranceUnit_AMU", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to MMU.
        /// </summary>
        internal static string MassToleranceUnit_MMU {
            get {
                return ResourceManager.GetString("MassToleranceUnit_MMU", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PPM.
        /// </summary>
        internal static string MassToleranceUnit_PPM {
            get {
                return ResourceManager.GetString("MassToleranceUnit_PPM", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        internal static string MassToleranceUnit_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MassToleranceUnit_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum.
        /// </summary>
        internal static string Maximum {
            get {
                return ResourceManager.GetString("Maximum", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum.
        /// </summary>
        internal static string Minimum {
            get {
                return ResourceManager.GetString("Minimum", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Subtraction.
        /// </summary>
        internal static string MsBaselineCorrection_FixedSubtraction {
            get {
                return ResourceManager.GetString("MsBaselineCorrection_FixedSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No Subtraction.
        /// </summary>
        internal static string MsBaselineCorrection_NoSubtraction {
            get {
                return ResourceManager.GetString("MsBaselineCorrection_NoSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peak Dependent Subtraction.
        /// </summary>
        internal static string MsBaselineCorrection_PeakDependentSubtraction {
            get {
                return ResourceManager.GetString("MsBaselineCorrection_PeakDependentSubtraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        internal static string MsBaselineCorrection_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MsBaselineCorrection_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Threshold.
        /// </summary>
        internal static string MsNoiseReduction_FixedThreshold {
            get {
                return ResourceManager.GetString("MsNoiseReduction_FixedThreshold", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string MsNoiseReduction_None {
            get {
                return ResourceManager.GetString("MsNoiseReduction_None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative Threshold.
        /// </summary>
        internal static string MsNoiseReduction_RelativeThreshold {
            get {
                return ResourceManager.GetString("MsNoiseReduction_RelativeThreshold", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        internal static string MsNoiseReduction_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MsNoiseReduction_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hybrid.
        /// </summary>
        internal static string MsSearchMode_Hybrid {
            get {
                return ResourceManager.GetString("MsSearchMode_Hybrid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loss.
        /// </summary>
        internal static string MsSearchMode_Loss {
            get {
                return ResourceManager.GetString("MsSearchMode_Loss", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        internal static string MsSearchMode_Normal {
            get {
                return ResourceManager.GetString("MsSearchMode_Normal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Penalize.
        /// </summary>
        internal static string MsSearchMode_Penalize {
            get {
                return ResourceManager.GetString("MsSearchMode_Penalize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peptide.
        /// </summary>
        internal static string MsSearchMode_Peptide {
            get {
                return ResourceManager.GetString("MsSearchMode_Peptide", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quick.
        /// </summary>
        internal static string MsSearchMode_Quick {
            get {
                return ResourceManager.GetString("MsSearchMode_Quick", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple.
        /// </summary>
        internal static string MsSearchMode_Simple {
            get {
                return ResourceManager.GetString("MsSearchMode_Simple", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        internal static string MsSearchMode_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MsSearchMode_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Identity.
        /// </summary>
        internal static string MsSearchType_Identitiy {
            get {
                return ResourceManager.GetString("MsSearchType_Identitiy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Similarity.
        /// </summary>
        internal static string MsSearchType_Similarity {
            get {
                return ResourceManager.GetString("MsSearchType_Similarity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown Enum Value.
        /// </summary>
        internal static string MsSearchType_UnknownEnumValue {
            get {
                return ResourceManager.GetString("MsSearchType_UnknownEnumValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Between.
        /// </summary>
        internal static string NotBetween {
            get {
                return ResourceManager.GetString("NotBetween", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Contain.
        /// </summary>
        internal static string NotContain {
            get {
                return ResourceManager.GetString("NotContain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not End With.
        /// </summary>
        internal static string NotEndWith {
            get {
                return ResourceManager.GetString("NotEndWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Equal.
        /// </summary>
        internal static string NotEqual {
            get {
                return ResourceManager.GetString("NotEqual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Start With.
        /// </summary>
        internal static string NotStartWith {
            get {
                return ResourceManager.GetString("NotStartWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Passed.
        /// </summary>
        internal static string Passed {
            get {
                return ResourceManager.GetString("Passed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pause Queue.
        /// </summary>
        internal static string PauseQueue {
            get {
                return ResourceManager.GetString("PauseQueue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range.
        /// </summary>
        internal static string Range {
            get {
                return ResourceManager.GetString("Range", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ready For Use.
        /// </summary>
        internal static string ReadyForUse {
            get {
                return ResourceManager.GetString("ReadyForUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative Range.
        /// </summary>
        internal static string RelativeRange {
            get {
                return ResourceManager.GetString("RelativeRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat Completed Injections.
        /// </summary>
        internal static string RepeatCompletedInjections {
            get {
                return ResourceManager.GetString("RepeatCompletedInjections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat Current Injection.
        /// </summary>
        internal static string RepeatCurrentInjection {
            get {
                return ResourceManager.GetString("RepeatCurrentInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat From Most Recent Block.
        /// </summary>
        internal static string RepeatFromMostRecentBlock {
            get {
                return ResourceManager.GetString("RepeatFromMostRecentBlock", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat From Most Recent Injection.
        /// </summary>
        internal static string RepeatFromMostRecentInjection {
            get {
                return ResourceManager.GetString("RepeatFromMostRecentInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repetitive.
        /// </summary>
        internal static string Repetitive {
            get {
                return ResourceManager.GetString("Repetitive", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retired.
        /// </summary>
        internal static string Retired {
            get {
                return ResourceManager.GetString("Retired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sample Block.
        /// </summary>
        internal static string SampleBlock {
            get {
                return ResourceManager.GetString("SampleBlock", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Second Derivative.
        /// </summary>
        internal static string SecondDerivative {
            get {
                return ResourceManager.GetString("SecondDerivative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sequence Footer.
        /// </summary>
        internal static string SequenceFooter {
            get {
                return ResourceManager.GetString("SequenceFooter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sequence Header.
        /// </summary>
        internal static string SequenceHeader {
            get {
                return ResourceManager.GetString("SequenceHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart Detection Algorithm.
        /// </summary>
        internal static string SmartDetectionAlgorithm {
            get {
                return ResourceManager.GetString("SmartDetectionAlgorithm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Standard Deviation.
        /// </summary>
        internal static string StandardDeviation {
            get {
                return ResourceManager.GetString("StandardDeviation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Starts With.
        /// </summary>
        internal static string StartsWith {
            get {
                return ResourceManager.GetString("StartsWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit.
        /// </summary>
        internal static string Submit {
            get {
                return ResourceManager.GetString("Submit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit Approve.
        /// </summary>
        internal static string SubmitApprove {
            get {
                return ResourceManager.GetString("SubmitApprove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit Review.
        /// </summary>
        internal static string SubmitReview {
            get {
                return ResourceManager.GetString("SubmitReview", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit Review Approve.
        /// </summary>
        internal static string SubmitReviewApprove {
            get {
                return ResourceManager.GetString("SubmitReviewApprove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Weighted Least Square.
        /// </summary>
        internal static string WeightedLeastSquare {
            get {
                return ResourceManager.GetString("WeightedLeastSquare", resourceCulture);
            }
        }
    }
}
