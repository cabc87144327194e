namespace Mivotor.Chromeleon.Data.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ProcessingMethodResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ProcessingMethodResources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources", typeof(ProcessingMethodResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All Ionizations.
        /// </summary>
        internal static string AllIonizations {
            get {
                return ResourceManager.GetString("AllIonizations", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Base Peak Prefix.
        /// </summary>
        internal static string BasePeakPrefix {
            get {
                return ResourceManager.GetString("BasePeakPrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot map version 6 qnt layout..
        /// </summary>
        internal static string CM6_ERR_CannotMapCm6QntLayout {
            get {
                return ResourceManager.GetString("CM6_ERR_CannotMapCm6QntLayout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could not get version 6 qnt layout..
        /// </summary>
        internal static string CM6_ERR_CouldNotGetCm6QntLayout {
            get {
                return ResourceManager.GetString("CM6_ERR_CouldNotGetCm6QntLayout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The value {0} of the detection parameter {1} could not be read; {2} is used..
        /// </summary>
        internal static string CM6_ERR_DetectionSettingParseError {
            get {
                return ResourceManager.GetString("CM6_ERR_DetectionSettingParseError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Duplicate qnt layout pane: {0}..
        /// </summary>
        internal static string CM6_ERR_DuplicateQntLayoutPane {
            get {
                return ResourceManager.GetString("CM6_ERR_DuplicateQntLayoutPane", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty name component..
        /// </summary>
        internal static string CM6_ERR_EmptyName_Component {
            get {
                return ResourceManager.GetString("CM6_ERR_EmptyName_Component", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty name unidentified peak group..
        /// </summary>
        internal static string CM6_ERR_EmptyName_UnidentifiedPeakGroup {
            get {
                return ResourceManager.GetString("CM6_ERR_EmptyName_UnidentifiedPeakGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The wavelength range of the reference spectrum of component {0} does not fit the range of the processing method and was adjusted..
        /// </summary>
        internal static string CM6_ERR_IncompatibleWavelenthRange {
            get {
                return ResourceManager.GetString("CM6_ERR_IncompatibleWavelenthRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid version 6 layout template..
        /// </summary>
        internal static string CM6_ERR_InvalidCm6LayoutTemplate {
            get {
                return ResourceManager.GetString("CM6_ERR_InvalidCm6LayoutTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The response factor {0} of component {1} is not valid and was not imported..
        /// </summary>
        internal static string CM6_ERR_InvalidResponseFactor_Component {
            get {
                return ResourceManager.GetString("CM6_ERR_InvalidResponseFactor_Component", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The response factor {0} of the unidentified peak group {1} is not valid and was not imported..
        /// </summary>
        internal static string CM6_ERR_InvalidResponseFactor_UnidentifiedPeakGroup {
            get {
                return ResourceManager.GetString("CM6_ERR_InvalidResponseFactor_UnidentifiedPeakGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing page in processing method layout template..
        /// </summary>
        internal static string CM6_ERR_MissingPageInProcessingMethodLayoutTemplate {
            get {
                return ResourceManager.GetString("CM6_ERR_MissingPageInProcessingMethodLayoutTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing UI peak group page in processing method layout..
        /// </summary>
        internal static string CM6_ERR_MissingUIPeakGroupPageInProcessingMethodLayout {
            get {
                return ResourceManager.GetString("CM6_ERR_MissingUIPeakGroupPageInProcessingMethodLayout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Too long name component..
        /// </summary>
        internal static string CM6_ERR_TooLongName_Component {
            get {
                return ResourceManager.GetString("CM6_ERR_TooLongName_Component", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Too long name unidentified peak group..
        /// </summary>
        internal static string CM6_ERR_TooLongName_UnidentifiedPeakGroup {
            get {
                return ResourceManager.GetString("CM6_ERR_TooLongName_UnidentifiedPeakGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to access blank run subtraction injection..
        /// </summary>
        internal static string CM6_ERR_UnableToAccessBlankRunSubtractionInjection {
            get {
                return ResourceManager.GetString("CM6_ERR_UnableToAccessBlankRunSubtractionInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to access fixed calibration standards..
        /// </summary>
        internal static string CM6_ERR_UnableToAccessFixedCalibrationStandards {
            get {
                return ResourceManager.GetString("CM6_ERR_UnableToAccessFixedCalibrationStandards", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown calibration table column: {0}..
        /// </summary>
        internal static string CM6_ERR_UnknownCalibrationTableColumn {
            get {
                return ResourceManager.GetString("CM6_ERR_UnknownCalibrationTableColumn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown detection setting column: {0}..
        /// </summary>
        internal static string CM6_ERR_UnknownDetectionSettingColumn {
            get {
                return ResourceManager.GetString("CM6_ERR_UnknownDetectionSettingColumn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown peak table column: {0}..
        /// </summary>
        internal static string CM6_ERR_UnknownPeakTableColumn {
            get {
                return ResourceManager.GetString("CM6_ERR_UnknownPeakTableColumn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown QNT layout pane: {0}..
        /// </summary>
        internal static string CM6_ERR_UnknownQNTLayoutPane {
            get {
                return ResourceManager.GetString("CM6_ERR_UnknownQNTLayoutPane", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown SST table column: {0}..
        /// </summary>
        internal static string CM6_ERR_UnknownSSTTableColumn {
            get {
                return ResourceManager.GetString("CM6_ERR_UnknownSSTTableColumn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unsupported calibration table column..
        /// </summary>
        internal static string CM6_ERR_UnsupportedCalibrationTableColumn {
            get {
                return ResourceManager.GetString("CM6_ERR_UnsupportedCalibrationTableColumn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The name {0} cannot be used; it was imported as {1}..
        /// </summary>
        internal static string CM6_ERR_UnusableName {
            get {
                return ResourceManager.GetString("CM6_ERR_UnusableName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disabled Standards.
        /// </summary>
        internal static string Calibration_DisabledStandards_DisplayName {
            get {
                return ResourceManager.GetString("Calibration_DisabledStandards_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Injection List Update Date Time Offset.
        /// </summary>
        internal static string Calibration_FixedInjectionList_UpdateDateTimeOffset_DisplayName {
            get {
                return ResourceManager.GetString("Calibration_FixedInjectionList_UpdateDateTimeOffset_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Injection List Update Operator.
        /// </summary>
        internal static string Calibration_FixedInjectionList_UpdateOperator_DisplayName {
            get {
                return ResourceManager.GetString("Calibration_FixedInjectionList_UpdateOperator_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Injection {0}.
        /// </summary>
        internal static string Calibration_FixedInjection_Format {
            get {
                return ResourceManager.GetString("Calibration_FixedInjection_Format", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cobra Detection Parameters.
        /// </summary>
        internal static string CobraDetectionParameters {
            get {
                return ResourceManager.GetString("CobraDetectionParameters", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Component.
        /// </summary>
        internal static string Component {
            get {
                return ResourceManager.GetString("Component", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirming Peaks.
        /// </summary>
        internal static string Component_ConfirmingPeaks_ShortName {
            get {
                return ResourceManager.GetString("Component_ConfirmingPeaks_ShortName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quan Peak.
        /// </summary>
        internal static string Component_QuanPeak_ShortName {
            get {
                return ResourceManager.GetString("Component_QuanPeak_ShortName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Amount Ratio.
        /// </summary>
        internal static string CompositeScoring_AmountRatio_DisplayName {
            get {
                return ResourceManager.GetString("CompositeScoring_AmountRatio_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Apex Align.
        /// </summary>
        internal static string CompositeScoring_ApexAlign_DisplayName {
            get {
                return ResourceManager.GetString("CompositeScoring_ApexAlign_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm Ion Ratio.
        /// </summary>
        internal static string CompositeScoring_ConfirmIonRatio_DisplayName {
            get {
                return ResourceManager.GetString("CompositeScoring_ConfirmIonRatio_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fail Score Threshold.
        /// </summary>
        internal static string CompositeScoring_FailScoreThreshold_DisplayName {
            get {
                return ResourceManager.GetString("CompositeScoring_FailScoreThreshold_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Iso Dot Product.
        /// </summary>
        internal static string CompositeScoring_IsoDotProduct_DisplayName {
            get {
                return ResourceManager.GetString("CompositeScoring_IsoDotProduct_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mass Accuracy.
        /// </summary>
        internal static string CompositeScoring_MassAccuracy_DisplayName {
            get {
                return ResourceManager.GetString("CompositeScoring_MassAccuracy_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pass Score Threshold.
        /// </summary>
        internal static string CompositeScoring_PassScoreThreshold_DisplayName {
            get {
                return ResourceManager.GetString("CompositeScoring_PassScoreThreshold_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Concentration Level.
        /// </summary>
        internal static string ConcentrationLevel {
            get {
                return ResourceManager.GetString("ConcentrationLevel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The concentration level {0} already exists..
        /// </summary>
        internal static string ConcentrationLevelAlreadyExists {
            get {
                return ResourceManager.GetString("ConcentrationLevelAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The concentration level {0} already exists as a custom field..
        /// </summary>
        internal static string ConcentrationLevelAlreadyExistsInCustomField {
            get {
                return ResourceManager.GetString("ConcentrationLevelAlreadyExistsInCustomField", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The name {0} is reserved and cannot be used for a concentration level..
        /// </summary>
        internal static string ConcentrationLevelIsReserved {
            get {
                return ResourceManager.GetString("ConcentrationLevelIsReserved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Concentration Level Tolerance.
        /// </summary>
        internal static string ConcentrationLevelTolerance {
            get {
                return ResourceManager.GetString("ConcentrationLevelTolerance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chromeleon Formula.
        /// </summary>
        internal static string CustomSpectraFilter_ChromeleonFormula_DisplayName {
            get {
                return ResourceManager.GetString("CustomSpectraFilter_ChromeleonFormula_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is Active.
        /// </summary>
        internal static string CustomSpectraFilter_IsActive_DisplayName {
            get {
                return ResourceManager.GetString("CustomSpectraFilter_IsActive_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Detection Algorithm Version Upgrade.
        /// </summary>
        internal static string DetectionAlgorithmVersionUpgrade {
            get {
                return ResourceManager.GetString("DetectionAlgorithmVersionUpgrade", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Detection Settings.
        /// </summary>
        internal static string DetectionSettings {
            get {
                return ResourceManager.GetString("DetectionSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unsupported parameter name..
        /// </summary>
        internal static string ERR_UnsupportedParameterName {
            get {
                return ResourceManager.GetString("ERR_UnsupportedParameterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty Channel Name Error.
        /// </summary>
        internal static string EmptyChannelNameError {
            get {
                return ResourceManager.GetString("EmptyChannelNameError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error component with quan peak expected..
        /// </summary>
        internal static string ErrorComponentWithQuanPeakExpected {
            get {
                return ResourceManager.GetString("ErrorComponentWithQuanPeakExpected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error invalid processing method compressed additional data..
        /// </summary>
        internal static string ErrorInvalidProcessingMethodCompressedAdditionalData {
            get {
                return ResourceManager.GetString("ErrorInvalidProcessingMethodCompressedAdditionalData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Calibration Injections.
        /// </summary>
        internal static string FixedCalibrationInjections {
            get {
                return ResourceManager.GetString("FixedCalibrationInjections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline Noise Rejection Factor.
        /// </summary>
        internal static string Genesis_BaselineNoiseRejectionFactor_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_BaselineNoiseRejectionFactor_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline Noise Tolerance.
        /// </summary>
        internal static string Genesis_BaselineNoiseTolerance_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_BaselineNoiseTolerance_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculate Noise As Rms.
        /// </summary>
        internal static string Genesis_CalculateNoiseAsRms_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_CalculateNoiseAsRms_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Constrain Peak.
        /// </summary>
        internal static string Genesis_ConstrainPeak_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_ConstrainPeak_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expected Peak Width.
        /// </summary>
        internal static string Genesis_ExpectedPeakWidth_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_ExpectedPeakWidth_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min Scans In Baseline.
        /// </summary>
        internal static string Genesis_MinScansInBaseline_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_MinScansInBaseline_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peak Height.
        /// </summary>
        internal static string Genesis_PeakHeight_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_PeakHeight_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peak Signal To Noise Ratio Cutoff.
        /// </summary>
        internal static string Genesis_PeakSignalToNoiseRatioCutoff_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_PeakSignalToNoiseRatioCutoff_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rise Percent.
        /// </summary>
        internal static string Genesis_RisePercent_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_RisePercent_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signal To Noise Threshold.
        /// </summary>
        internal static string Genesis_SignalToNoiseThreshold_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_SignalToNoiseThreshold_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tailing Factor.
        /// </summary>
        internal static string Genesis_TailingFactor_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_TailingFactor_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Valley Depth.
        /// </summary>
        internal static string Genesis_ValleyDepth_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_ValleyDepth_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Valley Detection.
        /// </summary>
        internal static string Genesis_ValleyDetection_DisplayName {
            get {
                return ResourceManager.GetString("Genesis_ValleyDetection_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Error At Least 1 Reinjection.
        /// </summary>
        internal static string IRCActionError_AtLeast1Reinjection {
            get {
                return ResourceManager.GetString("IRCActionError_AtLeast1Reinjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Error Derivative 1 or 2.
        /// </summary>
        internal static string IRCActionError_Derivative1or2 {
            get {
                return ResourceManager.GetString("IRCActionError_Derivative1or2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Error Filter Size At Least 1.
        /// </summary>
        internal static string IRCActionError_FilterSizeAtLeast1 {
            get {
                return ResourceManager.GetString("IRCActionError_FilterSizeAtLeast1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Error Power Factor Between 1 and 2.
        /// </summary>
        internal static string IRCActionError_PowerFactorBetween1and2 {
            get {
                return ResourceManager.GetString("IRCActionError_PowerFactorBetween1and2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Arithmetic Processing.
        /// </summary>
        internal static string IRCActionName_ArithmeticProcessing {
            get {
                return ResourceManager.GetString("IRCActionName_ArithmeticProcessing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Auto Dilution.
        /// </summary>
        internal static string IRCActionName_AutoDilution {
            get {
                return ResourceManager.GetString("IRCActionName_AutoDilution", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Copy Channel.
        /// </summary>
        internal static string IRCActionName_CopyChannel {
            get {
                return ResourceManager.GetString("IRCActionName_CopyChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Derivative.
        /// </summary>
        internal static string IRCActionName_Derivative {
            get {
                return ResourceManager.GetString("IRCActionName_Derivative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Extract From 3 D.
        /// </summary>
        internal static string IRCActionName_ExtractFrom3D {
            get {
                return ResourceManager.GetString("IRCActionName_ExtractFrom3D", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Extract From Amperometry.
        /// </summary>
        internal static string IRCActionName_ExtractFromAmperometry {
            get {
                return ResourceManager.GetString("IRCActionName_ExtractFromAmperometry", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Extract MS Channel.
        /// </summary>
        internal static string IRCActionName_ExtractMSChannel {
            get {
                return ResourceManager.GetString("IRCActionName_ExtractMSChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Extract Optimum Integration Channel.
        /// </summary>
        internal static string IRCActionName_ExtractOptimumIntegrationChannel {
            get {
                return ResourceManager.GetString("IRCActionName_ExtractOptimumIntegrationChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Insert Injection.
        /// </summary>
        internal static string IRCActionName_InsertInjection {
            get {
                return ResourceManager.GetString("IRCActionName_InsertInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Pause.
        /// </summary>
        internal static string IRCActionName_Pause {
            get {
                return ResourceManager.GetString("IRCActionName_Pause", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Power Law.
        /// </summary>
        internal static string IRCActionName_PowerLaw {
            get {
                return ResourceManager.GetString("IRCActionName_PowerLaw", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Reinject.
        /// </summary>
        internal static string IRCActionName_Reinject {
            get {
                return ResourceManager.GetString("IRCActionName_Reinject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IRC Action Name Smooth Channel.
        /// </summary>
        internal static string IRCActionName_SmoothChannel {
            get {
                return ResourceManager.GetString("IRCActionName_SmoothChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AD Automatic Mode.
        /// </summary>
        internal static string IRC_AD_Automatic_Mode {
            get {
                return ResourceManager.GetString("IRC_AD_Automatic_Mode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AD Dilution Technique.
        /// </summary>
        internal static string IRC_AD_Dilution_Technique {
            get {
                return ResourceManager.GetString("IRC_AD_Dilution_Technique", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bandwidth.
        /// </summary>
        internal static string IRC_Bandwidth {
            get {
                return ResourceManager.GetString("IRC_Bandwidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel A.
        /// </summary>
        internal static string IRC_ChannelA {
            get {
                return ResourceManager.GetString("IRC_ChannelA", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel B.
        /// </summary>
        internal static string IRC_ChannelB {
            get {
                return ResourceManager.GetString("IRC_ChannelB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current Sample Channel.
        /// </summary>
        internal static string IRC_CurrentSampleChannel {
            get {
                return ResourceManager.GetString("IRC_CurrentSampleChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current Sample Selected.
        /// </summary>
        internal static string IRC_CurrentSampleSelected {
            get {
                return ResourceManager.GetString("IRC_CurrentSampleSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Derivative.
        /// </summary>
        internal static string IRC_Derivative {
            get {
                return ResourceManager.GetString("IRC_Derivative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel Name.
        /// </summary>
        internal static string IRC_EXMS_ChannelName {
            get {
                return ResourceManager.GetString("IRC_EXMS_ChannelName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        internal static string IRC_EXMS_Filter {
            get {
                return ResourceManager.GetString("IRC_EXMS_Filter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mass Range.
        /// </summary>
        internal static string IRC_EXMS_MassRange {
            get {
                return ResourceManager.GetString("IRC_EXMS_MassRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Precursor.
        /// </summary>
        internal static string IRC_EXMS_Precursor {
            get {
                return ResourceManager.GetString("IRC_EXMS_Precursor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smoothing.
        /// </summary>
        internal static string IRC_EXMS_Smoothing {
            get {
                return ResourceManager.GetString("IRC_EXMS_Smoothing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smoothing Points.
        /// </summary>
        internal static string IRC_EXMS_SmoothingPoints {
            get {
                return ResourceManager.GetString("IRC_EXMS_SmoothingPoints", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trace.
        /// </summary>
        internal static string IRC_EXMS_Trace {
            get {
                return ResourceManager.GetString("IRC_EXMS_Trace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extract Integrated Data.
        /// </summary>
        internal static string IRC_ExtractIntegratedData {
            get {
                return ResourceManager.GetString("IRC_ExtractIntegratedData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Factor A.
        /// </summary>
        internal static string IRC_FactorA {
            get {
                return ResourceManager.GetString("IRC_FactorA", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Factor B.
        /// </summary>
        internal static string IRC_FactorB {
            get {
                return ResourceManager.GetString("IRC_FactorB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fail Error Action.
        /// </summary>
        internal static string IRC_FailErrorAction {
            get {
                return ResourceManager.GetString("IRC_FailErrorAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter Size.
        /// </summary>
        internal static string IRC_FilterSize {
            get {
                return ResourceManager.GetString("IRC_FilterSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter Type.
        /// </summary>
        internal static string IRC_FilterType {
            get {
                return ResourceManager.GetString("IRC_FilterType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed Sample And Channel.
        /// </summary>
        internal static string IRC_FixedSampleAndChannel {
            get {
                return ResourceManager.GetString("IRC_FixedSampleAndChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Formula.
        /// </summary>
        internal static string IRC_Formula {
            get {
                return ResourceManager.GetString("IRC_Formula", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No Actions.
        /// </summary>
        internal static string IRC_NoActions {
            get {
                return ResourceManager.GetString("IRC_NoActions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number Of Reinjections.
        /// </summary>
        internal static string IRC_NumberOfReinjections {
            get {
                return ResourceManager.GetString("IRC_NumberOfReinjections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operation.
        /// </summary>
        internal static string IRC_Operation {
            get {
                return ResourceManager.GetString("IRC_Operation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Original Channel.
        /// </summary>
        internal static string IRC_OriginalChannel {
            get {
                return ResourceManager.GetString("IRC_OriginalChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pass Error Action.
        /// </summary>
        internal static string IRC_PassErrorAction {
            get {
                return ResourceManager.GetString("IRC_PassErrorAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Power Factor.
        /// </summary>
        internal static string IRC_PowerFactor {
            get {
                return ResourceManager.GetString("IRC_PowerFactor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reinjection Type.
        /// </summary>
        internal static string IRC_ReinjectionType {
            get {
                return ResourceManager.GetString("IRC_ReinjectionType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Result Channel.
        /// </summary>
        internal static string IRC_ResultChannel {
            get {
                return ResourceManager.GetString("IRC_ResultChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sample To Reinject From.
        /// </summary>
        internal static string IRC_SampleToReinjectFrom {
            get {
                return ResourceManager.GetString("IRC_SampleToReinjectFrom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scan.
        /// </summary>
        internal static string IRC_Scan {
            get {
                return ResourceManager.GetString("IRC_Scan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Source Injection.
        /// </summary>
        internal static string IRC_SourceInjection {
            get {
                return ResourceManager.GetString("IRC_SourceInjection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spectral Field Name.
        /// </summary>
        internal static string IRC_SpectralFieldName {
            get {
                return ResourceManager.GetString("IRC_SpectralFieldName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use Interpolation.
        /// </summary>
        internal static string IRC_UseInterpolation {
            get {
                return ResourceManager.GetString("IRC_UseInterpolation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Area Noise Factor.
        /// </summary>
        internal static string IcisDetection_AreaNoiseFactor_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_AreaNoiseFactor_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Area Scan Window.
        /// </summary>
        internal static string IcisDetection_AreaScanWindow_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_AreaScanWindow_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Area Tail Extension.
        /// </summary>
        internal static string IcisDetection_AreaTailExtension_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_AreaTailExtension_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline Window.
        /// </summary>
        internal static string IcisDetection_BaselineWindow_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_BaselineWindow_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculate Noise As Rms.
        /// </summary>
        internal static string IcisDetection_CalculateNoiseAsRms_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_CalculateNoiseAsRms_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Constrain Peak Width.
        /// </summary>
        internal static string IcisDetection_ConstrainPeakWidth_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_ConstrainPeakWidth_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum Peak Width.
        /// </summary>
        internal static string IcisDetection_MinimumPeakWidth_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_MinimumPeakWidth_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Multiplet Resolution.
        /// </summary>
        internal static string IcisDetection_MultipletResolution_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_MultipletResolution_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Noise Method.
        /// </summary>
        internal static string IcisDetection_NoiseMethod_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_NoiseMethod_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peak Height.
        /// </summary>
        internal static string IcisDetection_PeakHeight_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_PeakHeight_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Peak Noise Factor.
        /// </summary>
        internal static string IcisDetection_PeakNoiseFactor_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_PeakNoiseFactor_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tailing Factor.
        /// </summary>
        internal static string IcisDetection_TailingFactor_DisplayName {
            get {
                return ResourceManager.GetString("IcisDetection_TailingFactor_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up the additional data (compressed) a processing method of version 7.2.0.3765 started with; older hashes include it.
        /// </summary>
        internal static byte[] InitialAdditionalData_7_2_0_3765 {
            get {
                // Held as Base64 text: the build takes string resources only.
                return global::System.Convert.FromBase64String(ResourceManager.GetString("InitialAdditionalData_7_2_0_3765", resourceCulture) ?? string.Empty);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Injection {0}.
        /// </summary>
        internal static string InjectionNumber {
            get {
                return ResourceManager.GetString("InjectionNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layout.
        /// </summary>
        internal static string Layout_DisplayName {
            get {
                return ResourceManager.GetString("Layout_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is Enabled.
        /// </summary>
        internal static string MassTolerance_IsEnabled_DisplayName {
            get {
                return ResourceManager.GetString("MassTolerance_IsEnabled_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tolerance.
        /// </summary>
        internal static string MassTolerance_Tolerance_DisplayName {
            get {
                return ResourceManager.GetString("MassTolerance_Tolerance_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unit.
        /// </summary>
        internal static string MassTolerance_Unit_DisplayName {
            get {
                return ResourceManager.GetString("MassTolerance_Unit_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirming Peak {0}.
        /// </summary>
        internal static string MassTraceExtractionSettings_ConfirmingPeakFormat {
            get {
                return ResourceManager.GetString("MassTraceExtractionSettings_ConfirmingPeakFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Algorithm.
        /// </summary>
        internal static string MsDetection_Algorithm_DisplayName {
            get {
                return ResourceManager.GetString("MsDetection_Algorithm_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chromeleon Classic.
        /// </summary>
        internal static string MsDetection_ChromeleonClassic_DisplayName {
            get {
                return ResourceManager.GetString("MsDetection_ChromeleonClassic_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cobra.
        /// </summary>
        internal static string MsDetection_Cobra_DisplayName {
            get {
                return ResourceManager.GetString("MsDetection_Cobra_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Genesis.
        /// </summary>
        internal static string MsDetection_Genesis_DisplayName {
            get {
                return ResourceManager.GetString("MsDetection_Genesis_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Icis.
        /// </summary>
        internal static string MsDetection_Icis_DisplayName {
            get {
                return ResourceManager.GetString("MsDetection_Icis_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Library References.
        /// </summary>
        internal static string MsLibraryScreening_LibraryReferences_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_LibraryReferences_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Match Threshold.
        /// </summary>
        internal static string MsLibraryScreening_MatchThreshold_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_MatchThreshold_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mol Weight.
        /// </summary>
        internal static string MsLibraryScreening_MolWeight_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_MolWeight_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Probability Threshold.
        /// </summary>
        internal static string MsLibraryScreening_ProbabilityThreshold_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_ProbabilityThreshold_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reverse Match Threshold.
        /// </summary>
        internal static string MsLibraryScreening_ReverseMatchThreshold_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_ReverseMatchThreshold_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reverse Search.
        /// </summary>
        internal static string MsLibraryScreening_ReverseSearch_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_ReverseSearch_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search Mode.
        /// </summary>
        internal static string MsLibraryScreening_SearchMode_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_SearchMode_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search Type.
        /// </summary>
        internal static string MsLibraryScreening_SearchType_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_SearchType_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search With Mol Weight.
        /// </summary>
        internal static string MsLibraryScreening_SearchWithMolWeight_DisplayName {
            get {
                return ResourceManager.GetString("MsLibraryScreening_SearchWithMolWeight_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number Of Points.
        /// </summary>
        internal static string MsSmoothing_NumberOfPoints_DisplayName {
            get {
                return ResourceManager.GetString("MsSmoothing_NumberOfPoints_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Used Algorithm.
        /// </summary>
        internal static string MsSmoothing_UsedAlgorithm_DisplayName {
            get {
                return ResourceManager.GetString("MsSmoothing_UsedAlgorithm_DisplayName", resourceCulture);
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
        ///   Looks up a localized string similar to Normality Unit.
        /// </summary>
        internal static string NormalityUnit_DisplayName {
            get {
                return ResourceManager.GetString("NormalityUnit_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty string not allowed..
        /// </summary>
        internal static string ParseERR_EmptyStringNotAllowed {
            get {
                return ResourceManager.GetString("ParseERR_EmptyStringNotAllowed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Integration option could not parsed..
        /// </summary>
        internal static string ParseERR_Integration_OptionCouldNotParsed {
            get {
                return ResourceManager.GetString("ParseERR_Integration_OptionCouldNotParsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The integration type {0} does not take options..
        /// </summary>
        internal static string ParseERR_Integration_TypeMayNotHaveOptions {
            get {
                return ResourceManager.GetString("ParseERR_Integration_TypeMayNotHaveOptions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Previous retention could not parsed..
        /// </summary>
        internal static string ParseERR_PreviousRetention_CouldNotParsed {
            get {
                return ResourceManager.GetString("ParseERR_PreviousRetention_CouldNotParsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Previous retention mode could not parsed..
        /// </summary>
        internal static string ParseERR_PreviousRetention_ModeCouldNotParsed {
            get {
                return ResourceManager.GetString("ParseERR_PreviousRetention_ModeCouldNotParsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Previous retention option could not parsed..
        /// </summary>
        internal static string ParseERR_PreviousRetention_OptionCouldNotParsed {
            get {
                return ResourceManager.GetString("ParseERR_PreviousRetention_OptionCouldNotParsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Standard method could not parsed..
        /// </summary>
        internal static string ParseERR_StandardMethodCouldNotParsed {
            get {
                return ResourceManager.GetString("ParseERR_StandardMethodCouldNotParsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Standard method associate ISTD component was not found..
        /// </summary>
        internal static string ParseERR_StandardMethod_AssociateISTDComponentWasNotFound {
            get {
                return ResourceManager.GetString("ParseERR_StandardMethod_AssociateISTDComponentWasNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Standard method internal standard type could not parsed..
        /// </summary>
        internal static string ParseERR_StandardMethod_InternalStandardTypeCouldNotParsed {
            get {
                return ResourceManager.GetString("ParseERR_StandardMethod_InternalStandardTypeCouldNotParsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plus Or Minus.
        /// </summary>
        internal static string PlusOrMinus_ShortName {
            get {
                return ResourceManager.GetString("PlusOrMinus_ShortName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Precursor Product Separator.
        /// </summary>
        internal static string PrecursorProductSeparator {
            get {
                return ResourceManager.GetString("PrecursorProductSeparator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Previous Retention In Use Retention Standard Not Allowed.
        /// </summary>
        internal static string PreviousRetentionInUse_RetentionStandardNotAllowed {
            get {
                return ResourceManager.GetString("PreviousRetentionInUse_RetentionStandardNotAllowed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retention Standard In Use Previous Retention Not Allowed.
        /// </summary>
        internal static string RetentionStandardInUse_PreviousRetentionNotAllowed {
            get {
                return ResourceManager.GetString("RetentionStandardInUse_PreviousRetentionNotAllowed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The retention time standard component {0} matches more than one peak on channel {1}..
        /// </summary>
        internal static string RetentionTimeStandard_Err_ComponentMatchesMultiplePeaks {
            get {
                return ResourceManager.GetString("RetentionTimeStandard_Err_ComponentMatchesMultiplePeaks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The retention time standard component {0} matches no peak on channel {1}..
        /// </summary>
        internal static string RetentionTimeStandard_Err_ComponentNotMatched {
            get {
                return ResourceManager.GetString("RetentionTimeStandard_Err_ComponentNotMatched", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The retention time standard component {0} is assigned to the channel {1}, which the injection does not have..
        /// </summary>
        internal static string RetentionTimeStandard_Err_InvalidChannelAssigned {
            get {
                return ResourceManager.GetString("RetentionTimeStandard_Err_InvalidChannelAssigned", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retention time standard no evaluated channel..
        /// </summary>
        internal static string RetentionTimeStandard_Err_NoEvaluatedChannel {
            get {
                return ResourceManager.GetString("RetentionTimeStandard_Err_NoEvaluatedChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retention Time.
        /// </summary>
        internal static string RetentionTime_ShortName {
            get {
                return ResourceManager.GetString("RetentionTime_ShortName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retention Window.
        /// </summary>
        internal static string RetentionWindow_ShortName {
            get {
                return ResourceManager.GetString("RetentionWindow_ShortName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The component {0} is a reference component and cannot refer to another component..
        /// </summary>
        internal static string Retention_ErrorSetIsReferenceComponent {
            get {
                return ResourceManager.GetString("Retention_ErrorSetIsReferenceComponent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is Reference Component.
        /// </summary>
        internal static string Retention_IsReferenceComponent_DisplayName {
            get {
                return ResourceManager.GetString("Retention_IsReferenceComponent_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The fail actions..
        /// </summary>
        internal static string SST_FailActions_Description {
            get {
                return ResourceManager.GetString("SST_FailActions_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The pass actions..
        /// </summary>
        internal static string SST_PassActions_Description {
            get {
                return ResourceManager.GetString("SST_PassActions_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter.
        /// </summary>
        internal static string ScoringMethod_Parameter_DisplayName {
            get {
                return ResourceManager.GetString("ScoringMethod_Parameter_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The required..
        /// </summary>
        internal static string ScoringMethod_Required_Description {
            get {
                return ResourceManager.GetString("ScoringMethod_Required_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is Active.
        /// </summary>
        internal static string ScreeningLibraryReference_IsActive_DisplayName {
            get {
                return ResourceManager.GetString("ScreeningLibraryReference_IsActive_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Url.
        /// </summary>
        internal static string ScreeningLibraryReference_Url_DisplayName {
            get {
                return ResourceManager.GetString("ScreeningLibraryReference_Url_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sieve Settings.
        /// </summary>
        internal static string SieveSettings_DisplayName {
            get {
                return ResourceManager.GetString("SieveSettings_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline Noise Auto Range.
        /// </summary>
        internal static string SmartDetection_BaselineNoiseAutoRange_DisplayName {
            get {
                return ResourceManager.GetString("SmartDetection_BaselineNoiseAutoRange_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline Noise End Time.
        /// </summary>
        internal static string SmartDetection_BaselineNoiseEndTime_DisplayName {
            get {
                return ResourceManager.GetString("SmartDetection_BaselineNoiseEndTime_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline Noise Start Time.
        /// </summary>
        internal static string SmartDetection_BaselineNoiseStartTime_DisplayName {
            get {
                return ResourceManager.GetString("SmartDetection_BaselineNoiseStartTime_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global Settings.
        /// </summary>
        internal static string SmartDetection_GlobalSettings_DisplayName {
            get {
                return ResourceManager.GetString("SmartDetection_GlobalSettings_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spectra Library Reference.
        /// </summary>
        internal static string SpectraLibraryReference {
            get {
                return ResourceManager.GetString("SpectraLibraryReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The component {0} is an internal standard and cannot use another internal standard..
        /// </summary>
        internal static string StandardMethod_ErrorSetIsISTDComponent {
            get {
                return ResourceManager.GetString("StandardMethod_ErrorSetIsISTDComponent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unidentified Peak Group.
        /// </summary>
        internal static string UnidentifiedPeakGroup {
            get {
                return ResourceManager.GetString("UnidentifiedPeakGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unspecified Mass Range.
        /// </summary>
        internal static string UnspecifiedMassRange {
            get {
                return ResourceManager.GetString("UnspecifiedMassRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The components of the fixed injection sequence do not match: {0}.
        /// </summary>
        internal static string FixedInjectionComponentsDoNotMatch {
            get {
                return ResourceManager.GetString("FixedInjectionComponentsDoNotMatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The fixed injection sequence {0} cannot be opened.
        /// </summary>
        internal static string FixedInjectionSequenceNotFound {
            get {
                return ResourceManager.GetString("FixedInjectionSequenceNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No fixed injection sequence is set for the processing method.
        /// </summary>
        internal static string FixedInjectionSequenceNotSet {
            get {
                return ResourceManager.GetString("FixedInjectionSequenceNotSet", resourceCulture);
            }
        }
    }
}
