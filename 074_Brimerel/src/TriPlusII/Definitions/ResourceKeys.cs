/*
 * Defines one flat set of public string constants, grouped by a leading prefix such as General,
 * VirInstStatus, eWorkingMode, ConfigurationCtrl, PageName, Manager or Method_Parameter. The class
 * holds no state and no methods, so there is no call order to keep; callers read each constant
 * through the type name. Nearly every value repeats its own identifier letter for letter, so the
 * text a caller receives can be read straight off the name, and the few exceptions are marked
 * where they occur. The using directive is what lets the field type be written as String; without
 * it each declaration would need the string keyword instead.
 */
using System;

namespace Brimerel.TriPlusII.Definitions
{
	/// <summary>
	/// Every member is a const field, and const fields are implicitly static, so nothing here needs
	/// an instance; callers write ResourceKeys.General_None and get the literal text. Because these
	/// are compile-time constants, C# copies each value into every assembly that references it when
	/// that assembly is built. Changing a value therefore takes effect in another assembly only
	/// after that assembly is rebuilt. Renaming an identifier breaks each reference at compile time
	/// instead. Being const also lets these names appear as switch case labels and attribute
	/// arguments, which static readonly fields could not do.
	/// </summary>
	public class ResourceKeys
	{
		/// <summary>
		/// General_DeviceName and General_DeviceName_LS are two separate strings that differ only
		/// by the trailing _LS, so wherever these keys are resolved each one needs its own entry.
		/// The same text-plus-_LS pairing recurs later for eMenuCommandID_None,
		/// SelectModulesCtrl_Title, ConfigurationDialog_Title and ShowSyringeConfiguration_Title.
		/// </summary>
		public const String General_DeviceName = "General_DeviceName";
		public const String General_DeviceName_LS = "General_DeviceName_LS";
		public const String General_None = "General_None";
		public const String General_LastError = "General_LastError";
		public const String General_Program = "General_Program";
		public const String General_Fast = "General_Fast";
		public const String General_Liquid = "General_Liquid";
		/// <summary>
		/// The two internal-standard keys differ only in their last segment, OnWashStation versus
		/// OnRack, so code choosing between them must pick the constant and not build the text by
		/// hand; a misspelt segment would produce a string that matches neither.
		/// </summary>
		public const String General_Liquid_Int_Std_OnWashStation = "General_Liquid_Int_Std_OnWashStation";
		public const String General_Liquid_Int_Std_OnRack = "General_Liquid_Int_Std_OnRack";
		public const String General_Liquid_Solvent = "General_Liquid_Solvent";
		/// <summary>
		/// These technique keys are not the same strings as the eWorkingMode keys further down. For
		/// example General_HS has the value "General_HS", while the working-mode constant for the
		/// same technique is "eWorkingMode_GC_HeadSpace", so looking one up never returns the
		/// other's entry.
		/// </summary>
		public const String General_HS = "General_HS";
		public const String General_HS_MHE = "General_HS_MHE";
		public const String General_SPME = "General_SPME";
		public const String General_SPMEArrow = "General_SPMEArrow";
		public const String General_ITEX = "General_ITEX";
		/// <summary>
		/// Several disconnected-state keys exist in different groups: this one,
		/// VirInstStatus_NotConnected, Service_Message_Disconnected and
		/// TemplateCtrl_WarningMessage_Disconnected. Each is a distinct string, and swapping one
		/// for another changes which entry is read.
		/// </summary>
		public const String General_Status_Disconnected = "General_Status_Disconnected";
		/// <summary>
		/// Each of these injection-mode keys has a partner lower down whose value is the same text
		/// followed by _Image. For example InjectionMode_Basic pairs with
		/// InjectionMode_Basic_Image. A new mode added here needs its _Image partner added as well
		/// to keep the two sets the same size.
		/// </summary>
		public const String InjectionMode_Basic = "InjectionMode_Basic";
		public const String InjectionMode_Enrichment = "InjectionMode_Enrichment";
		public const String InjectionMode_Enrichment_Needle_Solvent_Wash = "InjectionMode_Enrichment_Needle_Solvent_Wash";
		public const String InjectionMode_Internal_Standard_Double = "InjectionMode_Internal_Standard_Double";
		public const String InjectionMode_Internal_Standard_Post = "InjectionMode_Internal_Standard_Post";
		public const String InjectionMode_Needle_Solvent_Wash = "InjectionMode_Needle_Solvent_Wash";
		public const String InjectionMode_Solvent_Flush_Double = "InjectionMode_Solvent_Flush_Double";
		public const String InjectionMode_Solvent_Flush_Post = "InjectionMode_Solvent_Flush_Post";
		/// <summary>
		/// One key per instrument status, each prefixed VirInstStatus. The suffix is the only part
		/// that varies, so "VirInstStatus_" + "Running" gives the same text as
		/// VirInstStatus_Running; code that builds the key from a status word only finds a constant
		/// here when the word matches one of these suffixes exactly, including case.
		/// </summary>
		public const String VirInstStatus_Initializing = "VirInstStatus_Initializing";
		public const String VirInstStatus_ReadyToDownload = "VirInstStatus_ReadyToDownload";
		public const String VirInstStatus_Downloading = "VirInstStatus_Downloading";
		public const String VirInstStatus_PreparingForRun = "VirInstStatus_PreparingForRun";
		public const String VirInstStatus_ReadyForRun = "VirInstStatus_ReadyForRun";
		public const String VirInstStatus_WaitingForContactClosure = "VirInstStatus_WaitingForContactClosure";
		public const String VirInstStatus_Running = "VirInstStatus_Running";
		public const String VirInstStatus_PostRun = "VirInstStatus_PostRun";
		public const String VirInstStatus_Error = "VirInstStatus_Error";
		public const String VirInstStatus_Busy = "VirInstStatus_Busy";
		public const String VirInstStatus_NotConnected = "VirInstStatus_NotConnected";
		public const String VirInstStatus_Standby = "VirInstStatus_Standby";
		public const String VirInstStatus_Off = "VirInstStatus_Off";
		public const String VirInstStatus_ServerFailed = "VirInstStatus_ServerFailed";
		public const String VirInstStatus_LampWarmup = "VirInstStatus_LampWarmup";
		public const String VirInstStatus_NotReady = "VirInstStatus_NotReady";
		public const String VirInstStatus_DirectControl = "VirInstStatus_DirectControl";
		/// <summary>
		/// The numbered serial-port keys stop at COM_8, and ThroughGC is the only other choice in
		/// the group. For port 3 the text is "eSerialPort_COM_3"; a port number above 8 has no key
		/// here, and one would have to be added before it could be named.
		/// </summary>
		public const String eSerialPort_COM_1 = "eSerialPort_COM_1";
		public const String eSerialPort_COM_2 = "eSerialPort_COM_2";
		public const String eSerialPort_COM_3 = "eSerialPort_COM_3";
		public const String eSerialPort_COM_4 = "eSerialPort_COM_4";
		public const String eSerialPort_COM_5 = "eSerialPort_COM_5";
		public const String eSerialPort_COM_6 = "eSerialPort_COM_6";
		public const String eSerialPort_COM_7 = "eSerialPort_COM_7";
		public const String eSerialPort_COM_8 = "eSerialPort_COM_8";
		public const String eSerialPort_ThroughGC = "eSerialPort_ThroughGC";
		/// <summary>
		/// Constants starting with a lowercase e follow a single pattern: the group name, an
		/// underscore, then one choice, as in eInstrumentMode_Main and eInstrumentMode_Virtual. The
		/// group name is repeated in the value, so two groups can share a choice name such as None
		/// without producing the same string.
		/// </summary>
		public const String eInstrumentMode_Main = "eInstrumentMode_Main";
		public const String eInstrumentMode_Virtual = "eInstrumentMode_Virtual";
		/// <summary>
		/// Three error-handling choices. Skip_Missing_Vial is a separate key from Skip_All, not a
		/// part of it, so each needs its own entry.
		/// </summary>
		public const String eErrorHandleMode_Skip_All = "eErrorHandleMode_Skip_All";
		public const String eErrorHandleMode_Skip_Missing_Vial = "eErrorHandleMode_Skip_Missing_Vial";
		public const String eErrorHandleMode_Stop = "eErrorHandleMode_Stop";
		/// <summary>
		/// The handshake choices are written as H_L, L_H and None; the underscores are part of the
		/// value, so "eHandShakeSignal_H_L" and "eHandShakeSignal_HL" are different strings.
		/// </summary>
		public const String eHandShakeSignal_H_L = "eHandShakeSignal_H_L";
		public const String eHandShakeSignal_L_H = "eHandShakeSignal_L_H";
		public const String eHandShakeSignal_None = "eHandShakeSignal_None";
		/// <summary>
		/// eEnableDisable_Enable and eEnableDisable_Disable are distinct from
		/// ConfigParameter_Enabled and ConfigParameter_Disabled further down; the spelling differs
		/// in both the prefix and the past tense.
		/// </summary>
		public const String eEnableDisable_Disable = "eEnableDisable_Disable";
		public const String eEnableDisable_Enable = "eEnableDisable_Enable";
		public const String eInjectionType_Single = "eInjectionType_Single";
		public const String eInjectionType_Double = "eInjectionType_Double";
		/// <summary>
		/// The SPME conditioning-port group lists injectors A to D, a separate Fiber_Conditioning
		/// choice and None, while the injection-port group below it lists only injectors A to D
		/// with no None key.
		/// </summary>
		public const String eSPMEConditioningPort_Injector_A = "eSPMEConditioningPort_Injector_A";
		public const String eSPMEConditioningPort_Injector_B = "eSPMEConditioningPort_Injector_B";
		public const String eSPMEConditioningPort_Injector_C = "eSPMEConditioningPort_Injector_C";
		public const String eSPMEConditioningPort_Injector_D = "eSPMEConditioningPort_Injector_D";
		public const String eSPMEConditioningPort_Fiber_Conditioning = "eSPMEConditioningPort_Fiber_Conditioning";
		public const String eSPMEConditioningPort_None = "eSPMEConditioningPort_None";
		public const String eInjectionPort_Injector_A = "eInjectionPort_Injector_A";
		public const String eInjectionPort_Injector_B = "eInjectionPort_Injector_B";
		public const String eInjectionPort_Injector_C = "eInjectionPort_Injector_C";
		public const String eInjectionPort_Injector_D = "eInjectionPort_Injector_D";
		/// <summary>
		/// Working-mode keys include Unknown as their first choice. GC_HeadSpace and GC_Liquids
		/// carry a GC_ segment that the LC, SPME and ITEX keys do not, so the text cannot be built
		/// from one fixed pattern across all modes.
		/// </summary>
		public const String eWorkingMode_Unknown = "eWorkingMode_Unknown";
		public const String eWorkingMode_GC_HeadSpace = "eWorkingMode_GC_HeadSpace";
		public const String eWorkingMode_GC_Liquids = "eWorkingMode_GC_Liquids";
		public const String eWorkingMode_LC = "eWorkingMode_LC";
		public const String eWorkingMode_SPME = "eWorkingMode_SPME";
		public const String eWorkingMode_SPMEArrow = "eWorkingMode_SPMEArrow";
		public const String eWorkingMode_ITEX = "eWorkingMode_ITEX";
		public const String eWorkingMode_CustomMethod = "eWorkingMode_CustomMethod";
		public const String eWorkingMode_Dilution = "eWorkingMode_Dilution";
		public const String eWorkingMode_Sequential_Dilution = "eWorkingMode_Sequential_Dilution";
		public const String eWorkingMode_Derivatization = "eWorkingMode_Derivatization";
		/// <summary>
		/// Each menu-command key names one command. eMenuCommandID_ShowSyringeConfigurationLS,
		/// further down this group, joins LS to the name without an underscore, unlike the _LS keys
		/// elsewhere, so its value ends "ConfigurationLS" and must be matched with that exact
		/// spelling.
		/// </summary>
		public const String eMenuCommandID_None = "eMenuCommandID_None";
		public const String eMenuCommandID_None_LS = "eMenuCommandID_None_LS";
		public const String eMenuCommandID_GetMethodFromAS = "eMenuCommandID_GetMethodFromAS";
		public const String eMenuCommandID_SendMethodToAS = "eMenuCommandID_SendMethodToAS";
		public const String eMenuCommandID_NewMethodTemplate = "eMenuCommandID_NewMethodTemplate";
		public const String eMenuCommandID_LoadMethodTemplate = "eMenuCommandID_LoadMethodTemplate";
		public const String eMenuCommandID_SaveMethodTemplate = "eMenuCommandID_SaveMethodTemplate";
		public const String eMenuCommandID_LoadCustomMethod = "eMenuCommandID_LoadCustomMethod";
		public const String eMenuCommandID_StartSyringeOfflineCleanCycle = "eMenuCommandID_StartSyringeOfflineCleanCycle";
		public const String eMenuCommandID_InjectOfflineSample = "eMenuCommandID_InjectOfflineSample";
		public const String eMenuCommandID_StopASOperation = "eMenuCommandID_StopASOperation";
		public const String eMenuCommandID_ManualOfflineCommand = "eMenuCommandID_ManualOfflineCommand";
		public const String eMenuCommandID_ValidateMethod = "eMenuCommandID_ValidateMethod";
		public const String eMenuCommandID_EditMethodConfiguration = "eMenuCommandID_EditMethodConfiguration";
		public const String eMenuCommandID_ShowStatusView = "eMenuCommandID_ShowStatusView";
		public const String eMenuCommandID_ShowVirtualTerminal = "eMenuCommandID_ShowVirtualTerminal";
		public const String eMenuCommandID_ShowSamplerView = "eMenuCommandID_ShowSamplerView";
		public const String eMenuCommandID_ShowTrayConfiguration = "eMenuCommandID_ShowTrayConfiguration";
		public const String eMenuCommandID_ShowSyringeConfiguration = "eMenuCommandID_ShowSyringeConfiguration";
		public const String eMenuCommandID_ShowSyringeConfigurationLS = "eMenuCommandID_ShowSyringeConfigurationLS";
		public const String eMenuCommandID_StartLCInjPortCleanCycleOffline = "eMenuCommandID_StartLCInjPortCleanCycleOffline";
		public const String eMenuCommandID_StartFiberConditioningCycleOffline = "eMenuCommandID_StartFiberConditioningCycleOffline";
		public const String eMenuCommandID_ReadBarCode = "eMenuCommandID_ReadBarCode";
		public const String eMenuCommandID_StartITEXConditioningCycleOffline = "eMenuCommandID_StartITEXConditioningCycleOffline";
		/// <summary>
		/// Injector types include Merlin and LV variants for SSL and PTV, plus positional choices
		/// Front, Back, Front2 and Back2, and Other, Present and Conditioning. For example
		/// PTV_LV_Merlin is one key with that full value, not a combination of the PTV_LV and
		/// PTV_Merlin keys.
		/// </summary>
		public const String eInjectorType_None = "eInjectorType_None";
		public const String eInjectorType_SSL = "eInjectorType_SSL";
		public const String eInjectorType_SSL_Merlin = "eInjectorType_SSL_Merlin";
		public const String eInjectorType_OC = "eInjectorType_OC";
		public const String eInjectorType_OC_LV = "eInjectorType_OC_LV";
		public const String eInjectorType_PTV = "eInjectorType_PTV";
		public const String eInjectorType_PTV_Merlin = "eInjectorType_PTV_Merlin";
		public const String eInjectorType_PTV_LV = "eInjectorType_PTV_LV";
		public const String eInjectorType_PTV_LV_Merlin = "eInjectorType_PTV_LV_Merlin";
		public const String eInjectorType_PKD = "eInjectorType_PKD";
		public const String eInjectorType_PPKD = "eInjectorType_PPKD";
		public const String eInjectorType_Front = "eInjectorType_Front";
		public const String eInjectorType_Back = "eInjectorType_Back";
		public const String eInjectorType_Front2 = "eInjectorType_Front2";
		public const String eInjectorType_Back2 = "eInjectorType_Back2";
		public const String eInjectorType_Other = "eInjectorType_Other";
		public const String eInjectorType_Present = "eInjectorType_Present";
        public const String eInjectorType_Conditioning = "eInjectorType_Conditioning";
		
		/// <summary>
		/// Primary_Secondary is its own key alongside Primary and Secondary, so the both-trays case
		/// has its own string rather than being formed from the other two.
		/// </summary>
		public const String eCooledHeatedTrayType_None = "eCooledHeatedTrayType_None";
		public const String eCooledHeatedTrayType_Primary = "eCooledHeatedTrayType_Primary";
		public const String eCooledHeatedTrayType_Secondary = "eCooledHeatedTrayType_Secondary";
		public const String eCooledHeatedTrayType_Primary_Secondary = "eCooledHeatedTrayType_Primary_Secondary";
		/// <summary>
		/// Syringe-type keys start with Unknown and then list Liquid, Gas, Fiber and ITEX.
		/// </summary>
		public const String eSyringeType_Unknown = "eSyringeType_Unknown";
		public const String eSyringeType_Liquid = "eSyringeType_Liquid";
		public const String eSyringeType_Gas = "eSyringeType_Gas";
		public const String eSyringeType_Fiber = "eSyringeType_Fiber";
		public const String eSyringeType_ITEX = "eSyringeType_ITEX";
		public const String eSamplingMode_Auto = "eSamplingMode_Auto";
		public const String eSamplingMode_Custom = "eSamplingMode_Custom";
		/// <summary>
		/// Headspace depth modes have only Standard and Custom, while the injection-depth group
		/// that follows adds Minimum, giving three choices there.
		/// </summary>
		public const String eSamplingDepthModeHS_Standard = "eSamplingDepthModeHS_Standard";
		public const String eSamplingDepthModeHS_Custom = "eSamplingDepthModeHS_Custom";
		public const String eInjectionDepthMode_Standard = "eInjectionDepthMode_Standard";
		public const String eInjectionDepthMode_Minimum = "eInjectionDepthMode_Minimum";
		public const String eInjectionDepthMode_Custom = "eInjectionDepthMode_Custom";
		/// <summary>
		/// Disable is the first rapid-mode choice; the other three name the point in the cycle,
		/// After_Sample_Rinse, After_Bubble_Elimination and At_Injector_Port.
		/// </summary>
		public const String eRapidMode_Disable = "eRapidMode_Disable";
		public const String eRapidMode_After_Sample_Rinse = "eRapidMode_After_Sample_Rinse";
		public const String eRapidMode_After_Bubble_Elimination = "eRapidMode_After_Bubble_Elimination";
		public const String eRapidMode_At_Injector_Port = "eRapidMode_At_Injector_Port";
		public const String eConfirmationMode_Confirmation = "eConfirmationMode_Confirmation";
		public const String eConfirmationMode_Double_Pro = "eConfirmationMode_Double_Pro";
		public const String eSolventNumber_Single = "eSolventNumber_Single";
		public const String eSolventNumber_Multiple = "eSolventNumber_Multiple";
		/// <summary>
		/// Four separate sync-mode groups follow, each with its own prefix and choice set. The
		/// general group has Standard, Anticipated, Delayed and None; ITEX lacks None; headspace
		/// has Normal and Anticipated; SPME has WhenNeedleEnterInj and Delayed. The same choice
		/// word in two groups, such as Anticipated, still gives two different strings.
		/// </summary>
		public const String eGCSyncMode_Standard = "eGCSyncMode_Standard";
		public const String eGCSyncMode_Anticipated = "eGCSyncMode_Anticipated";
		public const String eGCSyncMode_Delayed = "eGCSyncMode_Delayed";
		public const String eGCSyncMode_None = "eGCSyncMode_None";
		public const String eITEXGCSyncMode_Standard = "eITEXGCSyncMode_Standard";
		public const String eITEXGCSyncMode_Anticipated = "eITEXGCSyncMode_Anticipated";
		public const String eITEXGCSyncMode_Delayed = "eITEXGCSyncMode_Delayed";
		public const String eHSGCSyncMode_Normal = "eHSGCSyncMode_Normal";
		public const String eHSGCSyncMode_Anticipated = "eHSGCSyncMode_Anticipated";
		public const String eSPMEGCSyncMode_WhenNeedleEnterInj = "eSPMEGCSyncMode_WhenNeedleEnterInj";
		public const String eSPMEGCSyncMode_Delayed = "eSPMEGCSyncMode_Delayed";
		/// <summary>
		/// The tray-type keys include Standard, Large_Volume and Fast_Wash, which also appear as
		/// choices in the wash-station groups below; because the prefix is part of each value,
		/// "eTrayType_Standard" and "eWashStationType_Standard" do not collide.
		/// </summary>
		public const String eTrayType_Tray = "eTrayType_Tray";
		public const String eTrayType_Standard = "eTrayType_Standard";
		public const String eTrayType_Large_Volume = "eTrayType_Large_Volume";
		public const String eTrayType_Fast_Wash = "eTrayType_Fast_Wash";
		/// <summary>
		/// Wash-frequency keys encode the count in the value: WF_1, WF_5, WF_10, WF_25 and WF_50,
		/// plus WF_Never. A count of 25 maps to "eWashFrequency_WF_25"; a count not in that list,
		/// for example 20, has no key here.
		/// </summary>
		public const String eWashFrequency_WF_Never = "eWashFrequency_WF_Never";
		public const String eWashFrequency_WF_1 = "eWashFrequency_WF_1";
		public const String eWashFrequency_WF_5 = "eWashFrequency_WF_5";
		public const String eWashFrequency_WF_10 = "eWashFrequency_WF_10";
		public const String eWashFrequency_WF_25 = "eWashFrequency_WF_25";
		public const String eWashFrequency_WF_50 = "eWashFrequency_WF_50";
		/// <summary>
		/// eOnOff_On and eOnOff_Off are separate from Method_Parameter_On and Method_Parameter_Off
		/// defined near the end of the class; the four strings are all different.
		/// </summary>
		public const String eOnOff_On = "eOnOff_On";
		public const String eOnOff_Off = "eOnOff_Off";
		/// <summary>
		/// The general incubation group has four choices, while the SPME incubation group right
		/// after it has only Constant and Progressive.
		/// </summary>
		public const String eIncubationMode_Constant = "eIncubationMode_Constant";
		public const String eIncubationMode_Progressive = "eIncubationMode_Progressive";
		public const String eIncubationMode_Multiple_Extraction = "eIncubationMode_Multiple_Extraction";
		public const String eIncubationMode_Double_Pro = "eIncubationMode_Double_Pro";
		public const String eSPMEIncubationMode_Constant = "eSPMEIncubationMode_Constant";
		public const String eSPMEIncubationMode_Progressive = "eSPMEIncubationMode_Progressive";
		public const String eITEXMode_Constant = "eITEXMode_Constant";
		public const String eITEXMode_Advanced = "eITEXMode_Advanced";
		/// <summary>
		/// The plain solvent-sequence group has None plus A to D, while the SPME group right after
		/// it has A to D only and no None.
		/// </summary>
		public const String eSolventSeqNumber_None = "eSolventSeqNumber_None";
		public const String eSolventSeqNumber_A = "eSolventSeqNumber_A";
		public const String eSolventSeqNumber_B = "eSolventSeqNumber_B";
		public const String eSolventSeqNumber_C = "eSolventSeqNumber_C";
		public const String eSolventSeqNumber_D = "eSolventSeqNumber_D";
		public const String eSolventSeqNumberSPME_A = "eSolventSeqNumberSPME_A";
		public const String eSolventSeqNumberSPME_B = "eSolventSeqNumberSPME_B";
		public const String eSolventSeqNumberSPME_C = "eSolventSeqNumberSPME_C";
		public const String eSolventSeqNumberSPME_D = "eSolventSeqNumberSPME_D";
		/// <summary>
		/// The module wash-station group repeats the three wash-station choices and adds None, so
		/// code going from one group to the other by suffix has no wash-station key to land on for
		/// None.
		/// </summary>
		public const String eWashStationType_Standard = "eWashStationType_Standard";
		public const String eWashStationType_Large_Volume = "eWashStationType_Large_Volume";
		public const String eWashStationType_Fast_Wash = "eWashStationType_Fast_Wash";
		public const String eModuleWashStationType_None = "eModuleWashStationType_None";
		public const String eModuleWashStationType_Standard = "eModuleWashStationType_Standard";
		public const String eModuleWashStationType_Large_Volume = "eModuleWashStationType_Large_Volume";
		public const String eModuleWashStationType_Fast_Wash = "eModuleWashStationType_Fast_Wash";
		/// <summary>
		/// Water-removal station choices: None, WasteVial and ItemPosition.
		/// </summary>
		public const String eModuleWaterRemovalStationType_None = "eModuleWaterRemovalStationType_None";
		public const String eModuleWaterRemovalStationType_WasteVial = "eModuleWaterRemovalStationType_WasteVial";
		public const String eModuleWaterRemovalStationType_ItemPosition = "eModuleWaterRemovalStationType_ItemPosition";
		/// <summary>
		/// Liquid sampling-depth choices Bottom, Half and Custom differ from the headspace Standard
		/// and Custom choices above, and the two groups use different prefixes.
		/// </summary>
		public const String eSamplingDepthMode_Bottom = "eSamplingDepthMode_Bottom";
		public const String eSamplingDepthMode_Half = "eSamplingDepthMode_Half";
		public const String eSamplingDepthMode_Custom = "eSamplingDepthMode_Custom";
		/// <summary>
		/// Non_Viscous is written with an underscore, so the value is "eSampleType_Non_Viscous".
		/// </summary>
		public const String eSampleType_Non_Viscous = "eSampleType_Non_Viscous";
		public const String eSampleType_Viscous = "eSampleType_Viscous";
		public const String eSampleType_Custom = "eSampleType_Custom";
		/// <summary>
		/// Image partners of the eight injection-mode keys defined near the top of the class: each
		/// value here is that key's text with _Image appended. Keeping both lists in step means a
		/// lookup built as mode key plus "_Image" finds a constant for every mode.
		/// </summary>
		public const String InjectionMode_Basic_Image = "InjectionMode_Basic_Image";
		public const String InjectionMode_Enrichment_Image = "InjectionMode_Enrichment_Image";
		public const String InjectionMode_Enrichment_Needle_Solvent_Wash_Image = "InjectionMode_Enrichment_Needle_Solvent_Wash_Image";
		public const String InjectionMode_Internal_Standard_Double_Image = "InjectionMode_Internal_Standard_Double_Image";
		public const String InjectionMode_Internal_Standard_Post_Image = "InjectionMode_Internal_Standard_Post_Image";
		public const String InjectionMode_Needle_Solvent_Wash_Image = "InjectionMode_Needle_Solvent_Wash_Image";
		public const String InjectionMode_Solvent_Flush_Double_Image = "InjectionMode_Solvent_Flush_Double_Image";
		public const String InjectionMode_Solvent_Flush_Post_Image = "InjectionMode_Solvent_Flush_Post_Image";
		/// <summary>
		/// LeftArrow has no group prefix; its value is just "LeftArrow".
		/// </summary>
		public const String LeftArrow = "LeftArrow";
		/// <summary>
		/// ConfigurationMatchCtrl keys are named by the kind of check they report: syringe type per
		/// technique, syringe volume, needle length and wash-station type. The identifiers and
		/// values spell Syring without a trailing e, and that spelling is part of each value.
		/// </summary>
		public const String ConfigurationMatchCtrl_Title = "ConfigurationMatchCtrl_Title";
		//Liquid Syringe
		public const String ConfigurationMatchCtrl_ErrorMessage_SyringType_Liquid = "ConfigurationMatchCtrl_ErrorMessage_SyringType_Liquid";
		//Headspace Syringe
		public const String ConfigurationMatchCtrl_ErrorMessage_SyringType_HS = "ConfigurationMatchCtrl_ErrorMessage_SyringType_HS";
		/// <summary>
		/// The ITEX syringe-type key sits among the other technique-specific syringe-type keys and
		/// follows the same naming.
		/// </summary>
		public const String ConfigurationMatchCtrl_ErrorMessage_SyringType_ITEX = "ConfigurationMatchCtrl_ErrorMessage_SyringType_ITEX";
		//SPME Syringe
		public const String ConfigurationMatchCtrl_ErrorMessage_SyringType_SPME = "ConfigurationMatchCtrl_ErrorMessage_SyringType_SPME";
		//SPMEArrow Syringe
		public const String ConfigurationMatchCtrl_ErrorMessage_SyringType_SPMEArrow = "ConfigurationMatchCtrl_ErrorMessage_SyringType_SPMEArrow";
		//Headspace Needle
		public const String ConfigurationMatchCtrl_ErrorMessage_SyringVolume_HS = "ConfigurationMatchCtrl_ErrorMessage_SyringVolume_HS";
		/// <summary>
		/// Headspace needle-length key; the non-headspace volume and needle-length keys follow with
		/// no _HS suffix.
		/// </summary>
		public const String ConfigurationMatchCtrl_ErrorMessage_NeedleLength_HS = "ConfigurationMatchCtrl_ErrorMessage_NeedleLength_HS";
		//Liquid need length
		public const String ConfigurationMatchCtrl_ErrorMessage_SyringVolume = "ConfigurationMatchCtrl_ErrorMessage_SyringVolume";
		/// <summary>
		/// Unlike its neighbours, this constant's value is not its identifier: the identifier ends
		/// in NeedleLength, while the text ends in NeedLength. Whatever resolves it must therefore
		/// use the NeedLength spelling, and a search for the identifier's spelling will not find
		/// that entry.
		/// </summary>
		public const String ConfigurationMatchCtrl_ErrorMessage_NeedleLength = "ConfigurationMatchCtrl_ErrorMessage_NeedLength";
		//WashStationType
		public const String ConfigurationMatchCtrl_ErrorMessage_WashStationTypeOverwrite = "ConfigurationMatchCtrl_ErrorMessage_WashStationTypeOverwrite";
		public const String ConfigurationMatchCtrl_ErrorMessage_WashStationType = "ConfigurationMatchCtrl_ErrorMessage_WashStationType";

		/// <summary>
		/// ConfigurationCtrl keys cover the title, working-mode errors for HS, SPME and SPMEArrow,
		/// a ThroughGC warning, device-name checks, syringe mismatches and missing modules. No ITEX
		/// working-mode key is defined in this group.
		/// </summary>
		public const String ConfigurationCtrl_Title = "ConfigurationCtrl_Title";
        public const String ConfigurationCtrl_ErrorMessage_WorkingMode_HS = "ConfigurationCtrl_ErrorMessage_WorkingMode_HS";
        public const String ConfigurationCtrl_ErrorMessage_WorkingMode_SPME = "ConfigurationCtrl_ErrorMessage_WorkingMode_SPME";
        public const String ConfigurationCtrl_ErrorMessage_WorkingMode_SPMEArrow = "ConfigurationCtrl_ErrorMessage_WorkingMode_SPMEArrow";
		public const String ConfigurationCtrl_WarningMessage_ThroughGC = "ConfigurationCtrl_WarningMessage_ThroughGC";
		/// <summary>
		/// Three separate device-name keys: Empty, Invalid and TooLong. Code reporting one of these
		/// conditions needs the matching constant, since the three values share only the prefix.
		/// </summary>
		public const String ConfigurationCtrl_DeviceNameEmpty = "ConfigurationCtrl_DeviceNameEmpty";
		public const String ConfigurationCtrl_DeviceNameInvalid = "ConfigurationCtrl_DeviceNameInvalid";
		public const String ConfigurationCtrl_DeviceNameTooLong = "ConfigurationCtrl_DeviceNameTooLong";
		/// <summary>
		/// The syringe-mismatch keys form a small grid. The long forms cover all four combinations
		/// of with or without Needle and with or without Overwrite: SyringeMismatch,
		/// SyringeMismatchOverwrite, SyringeMismatchNeedle and SyringeMismatchNeedleOverwrite. The
		/// Short forms exist only for the two Overwrite cases, so there is no SyringeMismatchShort
		/// or SyringeMismatchNeedleShort key.
		/// </summary>
		public const String ConfigurationCtrl_SyringeMismatchOverwriteShort = "ConfigurationCtrl_SyringeMismatchOverwriteShort";
		public const String ConfigurationCtrl_SyringeMismatchNeedleOverwriteShort = "ConfigurationCtrl_SyringeMismatchNeedleOverwriteShort";
		public const String ConfigurationCtrl_SyringeMismatchOverwrite = "ConfigurationCtrl_SyringeMismatchOverwrite";
		public const String ConfigurationCtrl_SyringeMismatch = "ConfigurationCtrl_SyringeMismatch";
		public const String ConfigurationCtrl_SyringeMismatchNeedleOverwrite = "ConfigurationCtrl_SyringeMismatchNeedleOverwrite";
		public const String ConfigurationCtrl_SyringeMismatchNeedle = "ConfigurationCtrl_SyringeMismatchNeedle";
		/// <summary>
		/// One missing-module key each for the wash station, derivatization, fiber and
		/// water-removal station.
		/// </summary>
		public const String ConfigurationCtrl_MissingModuleWashStation = "ConfigurationCtrl_MissingModuleWashStation";
		public const String ConfigurationCtrl_MissingModuleDerivatization = "ConfigurationCtrl_MissingModuleDerivatization"; 
		public const String ConfigurationCtrl_MissingModuleFiber = "ConfigurationCtrl_MissingModuleFiber";
        public const String ConfigurationCtrl_MissingModuleWaterRemovalStation = "ConfigurationCtrl_MissingModuleWaterRemovalStation";

		/// <summary>
		/// ConfigParameter keys name configuration settings, plus ChangedFromTo and the Enabled and
		/// Disabled words, which are distinct from the eEnableDisable keys above.
		/// </summary>
		public const String ConfigParameter_InstrumentConnection = "ConfigParameter_InstrumentConnection";
		public const String ConfigParameter_HandheldControl = "ConfigParameter_HandheldControl";
		public const String ConfigParameter_ReadBarcode = "ConfigParameter_ReadBarcode";
		public const String ConfigParameter_NetworkIP = "ConfigParameter_NetworkIP";
		public const String ConfigParameter_ErrorMode = "ConfigParameter_ErrorMode";
		public const String ConfigParameter_ChangedFromTo = "ConfigParameter_ChangedFromTo";
		public const String ConfigParameter_Disabled = "ConfigParameter_Disabled";
		public const String ConfigParameter_Enabled = "ConfigParameter_Enabled";

		/// <summary>
		/// MethodBaseCtrl has a single key.
		/// </summary>
		public const String MethodBaseCtrl_ErrorMessage_SelectValidValue = "MethodBaseCtrl_ErrorMessage_SelectValidValue";

		/// <summary>
		/// Two separate system-template keys: one for a delete that cannot proceed and one for a
		/// delete that asks for confirmation; the disconnected warning follows in the same
		/// TemplateCtrl group.
		/// </summary>
		public const String TemplateCtrl_ErrorMessage_CannotDeleteSystemTemplate = "TemplateCtrl_ErrorMessage_CannotDeleteSystemTemplate";
		public const String TemplateCtrl_ErrorMessage_ConfirmDeleteSystemTemplate = "TemplateCtrl_ErrorMessage_ConfirmDeleteSystemTemplate";
		public const String TemplateCtrl_WarningMessage_Disconnected = "TemplateCtrl_WarningMessage_Disconnected";

		/// <summary>
		/// CustomMethodCtrl keys: a description text and two error messages, one for an invalid
		/// method and one for the offline case.
		/// </summary>
		public const String CustomMethodCtrl_Text_MethodDescription = "CustomMethodCtrl_Text_MethodDescription";
		public const String CustomMethodCtrl_ErrorMessage_InvalidMethod = "CustomMethodCtrl_ErrorMessage_InvalidMethod";
        public const String CustomMethodCtrl_ErrorMessage_Offline = "CustomMethodCtrl_ErrorMessage_Offline";

		/// <summary>
		/// This LVInjectionSpeedCtrl key uses the Text_ segment even though it reads as
		/// invalid-data text; a second LVInjectionSpeedCtrl key, ErrorMessage_TotalVolume, appears
		/// a few entries further down.
		/// </summary>
		public const String LVInjectionSpeedCtrl_Text_InvalidData = "LVInjectionSpeedCtrl_Text_InvalidData";

        /// <summary>
        /// Each station has a name key and a matching key ending in ID, so IntStdStation and
        /// IntStdStationID are two different strings, as are SolventStation and SolventStationID.
        /// </summary>
        public const String MethodConfigurationCtrl_Text_IntStdStation = "MethodConfigurationCtrl_Text_IntStdStation";
        public const String MethodConfigurationCtrl_Text_IntStdStationID = "MethodConfigurationCtrl_Text_IntStdStationID";
        public const String MethodConfigurationCtrl_Text_SolventStation = "MethodConfigurationCtrl_Text_SolventStation";
        public const String MethodConfigurationCtrl_Text_SolventStationID = "MethodConfigurationCtrl_Text_SolventStationID";

		/// <summary>
		/// The headspace error key names both parameters it compares, TimeBetweenInjections and
		/// IncubationTime, in one value.
		/// </summary>
		public const String HSMethodGeneralCtrl_ErrorMessage_TimeBetweenInjections_IncubationTime = "HSMethodGeneralCtrl_ErrorMessage_TimeBetweenInjections_IncubationTime";
		public const String LVInjectionSpeedCtrl_ErrorMessage_TotalVolume = "LVInjectionSpeedCtrl_ErrorMessage_TotalVolume";

		/// <summary>
		/// SelectModulesCtrl_Title and its _LS variant are separate keys.
		/// </summary>
		public const String SelectModulesCtrl_Title = "SelectModulesCtrl_Title";
		public const String SelectModulesCtrl_Title_LS = "SelectModulesCtrl_Title_LS";

		/// <summary>
		/// The VolumeMax keys run as: a plain VolumeMax key, InternalStandard and Solvent keys for
		/// Injector1, and a base key plus InternalStandard and Solvent keys for Injector2. There is
		/// no VolumeMax_Injector1 key without a further qualifier, so the first injector's base
		/// case has only the plain VolumeMax key.
		/// </summary>
		public const String MethodGeneralCtrl_ErrorMessage_VolumeMax = "MethodGeneralCtrl_ErrorMessage_VolumeMax";
        public const String MethodGeneralCtrl_ErrorMessage_VolumeMax_InternalStandard_Injector1 = "MethodGeneralCtrl_ErrorMessage_VolumeMax_InternalStandard_Injector1";
        public const String MethodGeneralCtrl_ErrorMessage_VolumeMax_Solvent_Injector1 = "MethodGeneralCtrl_ErrorMessage_VolumeMax_Solvent_Injector1";
        public const String MethodGeneralCtrl_ErrorMessage_VolumeMax_Injector2 = "MethodGeneralCtrl_ErrorMessage_VolumeMax_Injector2";
        public const String MethodGeneralCtrl_ErrorMessage_VolumeMax_InternalStandard_Injector2 = "MethodGeneralCtrl_ErrorMessage_VolumeMax_InternalStandard_Injector2";
        public const String MethodGeneralCtrl_ErrorMessage_VolumeMax_Solvent_Injector2 = "MethodGeneralCtrl_ErrorMessage_VolumeMax_Solvent_Injector2";

        /// <summary>
        /// Two same-station keys, one for the solvent and one for the internal standard; their
        /// values differ at Solvent versus InternalStd.
        /// </summary>
        public const String MethodGeneralCtrl_ErrorMessage_Same_Solvent_WashStation = "MethodGeneralCtrl_ErrorMessage_Same_Solvent_WashStation";
        public const String MethodGeneralCtrl_ErrorMessage_Same_InternalStd_WashStation = "MethodGeneralCtrl_ErrorMessage_Same_InternalStd_WashStation";

		/// <summary>
		/// PageName keys name method pages per technique: plain names for liquid injection, then
		/// HS_, SPME_, SPMEArrow_ and ITEX_ sets, followed by the module-selection and
		/// custom-method pages.
		/// </summary>
		public const String PageName_General = "PageName_General";
		public const String PageName_Washes = "PageName_Washes";
		public const String PageName_Sync = "PageName_Sync";
		public const String PageName_SyncSolventFlush = "PageName_SyncSolventFlush";
		public const String PageName_SyncIntStd = "PageName_SyncIntStd";
		public const String PageName_SecondInjectorPort = "PageName_SecondInjectorPort";
		public const String PageName_Enrichment = "PageName_Enrichment";
		public const String PageName_Advanced = "PageName_Advanced";
		public const String PageName_CoolTray = "PageName_CoolTray";
		public const String PageName_HS_General = "PageName_HS_General";
		public const String PageName_HS_Syringe = "PageName_HS_Syringe";
		public const String PageName_HS_Washes = "PageName_HS_Washes";
		public const String PageName_HS_Sync = "PageName_HS_Sync";
		public const String PageName_HS_Advanced = "PageName_HS_Advanced";
		public const String PageName_SPME_General = "PageName_SPME_General";
		public const String PageName_SPME_FiberConditioning = "PageName_SPME_FiberConditioning";
		public const String PageName_SPMEArrow_General = "PageName_SPMEArrow_General";
		public const String PageName_SPMEArrow_FiberConditioning = "PageName_SPMEArrow_FiberConditioning";
        /// <summary>
        /// These three ITEX constants have the same values as the HS page keys above:
        /// PageName_ITEX_General is "PageName_HS_General", and likewise for Syringe and Sync. Any
        /// lookup by an ITEX page key returns the HS entry. Because the strings are equal, an ITEX
        /// key and its HS counterpart cannot both be case labels in one switch, and adding both to
        /// one Dictionary keyed by these strings throws on the second Add.
        /// </summary>
        public const String PageName_ITEX_General = "PageName_HS_General";
        public const String PageName_ITEX_Syringe = "PageName_HS_Syringe";
        public const String PageName_ITEX_Sync = "PageName_HS_Sync";

		/// <summary>
		/// Page key used for the module-selection page under the Unknown prefix.
		/// </summary>
		public const String PageName_Unknown_SelectModules = "PageName_Unknown_SelectModules";

		public const String PageName_CustomMethod = "PageName_CustomMethod";

		/// <summary>
		/// View titles for the status monitor and the virtual terminal.
		/// </summary>
		public const String View_Text_StatusMonitor = "View_Text_StatusMonitor";
		public const String View_Text_VirtualTerminal = "View_Text_VirtualTerminal";

		/// <summary>
		/// Service message keys cover vial validity, the disconnected state, not being ready to
		/// download, a runtime error and invalid method or vial.
		/// </summary>
		public const String Service_Message_ValidVialNumber = "Service_Message_ValidVialNumber";
		public const String Service_Message_Disconnected = "Service_Message_Disconnected";
		public const String Service_Message_NotReadyToDownload = "Service_Message_NotReadyToDownload";
		public const String Service_Message_HasRunTimeError = "Service_Message_HasRunTimeError";
		public const String Service_Message_InvalidMethod = "Service_Message_InvalidMethod";
		public const String Service_Message_InvalidVial = "Service_Message_InvalidVial";

		/// <summary>
		/// ValidateMethod outcomes as three keys: LoadFail, ValidateFail and Valid.
		/// </summary>
		public const String ValidateMethod_LoadFail = "ValidateMethod_LoadFail";
		public const String ValidateMethod_ValidateFail = "ValidateMethod_ValidateFail";
		public const String ValidateMethod_Valid = "ValidateMethod_Valid";

		/// <summary>
		/// Configuration availability keys: a plain failure message, a confirmation variant, and a
		/// second failure message ending in 2.
		/// </summary>
		public const String Configuration_CheckAvailabilityFail = "Configuration_CheckAvailabilityFail";
		public const String Configuration_CheckAvailabilityFailConfirm = "Configuration_CheckAvailabilityFailConfirm";
		public const String Configuration_CheckAvailabilityFail2 = "Configuration_CheckAvailabilityFail2";

		/// <summary>
		/// Single-key groups for the audit-comment, sample-injection and template-name dialogs.
		/// </summary>
		public const String AuditCommentDialog_EnterComment = "AuditCommentDialog_EnterComment";

		public const String SampleInjectionDialog_EnterValidVial = "SampleInjectionDialog_EnterValidVial";

		public const String TemplateDialog_InvalidTemplateName = "TemplateDialog_InvalidTemplateName";

		/// <summary>
		/// Configuration dialog and syringe configuration titles, each with an _LS variant that is
		/// a separate string.
		/// </summary>
		public const String ConfigurationDialog_Title = "ConfigurationDialog_Title";
		public const String ConfigurationDialog_Title_LS = "ConfigurationDialog_Title_LS";
		public const String ShowSyringeConfiguration_Title = "ShowSyringeConfiguration_Title";
		public const String ShowSyringeConfiguration_Title_LS = "ShowSyringeConfiguration_Title_LS";

		/// <summary>
		/// Manager keys report operations that could not complete: loading, running samples, lost
		/// data, the maintenance lock, syringe exchange, offline commands and injection, printing,
		/// opening views, and saving.
		/// </summary>
		public const String Manager_CannotLoadFile = "Manager_CannotLoadFile";
		public const String Manager_CannotRunSamples = "Manager_CannotRunSamples";
		public const String Manager_LostData = "Manager_LostData";
		public const String Manager_CannotGetMaintenanceLock = "Manager_CannotGetMaintenanceLock";
		public const String Manager_CannotRunExchangeSyringeCommand = "Manager_CannotRunExchangeSyringeCommand";
		public const String Manager_CannotRunOfflineCommand = "Manager_CannotRunOfflineCommand";
		public const String Manager_CannotRunOfflineInjection = "Manager_CannotRunOfflineInjection";
		/// <summary>
		/// The offline-command key is split per technique: a general one, then SPME, SPMEArrow and
		/// ITEX variants, so code reporting an offline-command failure must pick the variant for
		/// the current technique.
		/// </summary>
		public const String Manager_CannotRunOfflineCommandSPME = "Manager_CannotRunOfflineCommandSPME";
		public const String Manager_CannotRunOfflineCommandSPMEArrow = "Manager_CannotRunOfflineCommandSPMEArrow";
		public const String Manager_CannotRunOfflineCommandITEX = "Manager_CannotRunOfflineCommandITEX";
		/// <summary>
		/// Three barcode keys: none present, present but not readable, and one for showing the
		/// value that was read.
		/// </summary>
		public const String Manager_NoBarcode = "Manager_NoBarcode";
		public const String Manager_BarcodeNotReadable = "Manager_BarcodeNotReadable";
		public const String Manager_BarcodeValue = "Manager_BarcodeValue";
		public const String Manager_UnableToSave = "Manager_UnableToSave";
		public const String Manager_ConfirmSave = "Manager_ConfirmSave";
		public const String Manager_CannotPrintDocument = "Manager_CannotPrintDocument";
		public const String Manager_CannotOpenStatusMonitor = "Manager_CannotOpenStatusMonitor";
		public const String Manager_CannotOpenVirtualTerminal = "Manager_CannotOpenVirtualTerminal";
		public const String Manager_ExistVirtualTerminal = "Manager_ExistVirtualTerminal";
		public const String Manager_CannotSaveData = "Manager_CannotSaveData";
		public const String Manager_CannotSaveTextData = "Manager_CannotSaveTextData";
		//Method Parameter
		public const String Method_Parameter_IncubationMode = "Method_Parameter_IncubationMode";
		public const String Method_Parameter_InjectionPort = "Method_Parameter_InjectionPort";
		public const String Method_Parameter_AnalysisTime = "Method_Parameter_AnalysisTime";
		public const String Method_Parameter_ProgressiveIncTime = "Method_Parameter_ProgressiveIncTime";
		public const String Method_Parameter_ExtractionTemperature = "Method_Parameter_ExtractionTemperature";
		public const String Method_Parameter_AgitatorSpeed = "Method_Parameter_AgitatorSpeed";
		public const String Method_Parameter_StirrerSpeed = "Method_Parameter_StirrerSpeed";
		public const String Method_Parameter_SamplingDepthInVial = "Method_Parameter_SamplingDepthInVial";
		public const String Method_Parameter_SamplingVialDepth = "Method_Parameter_SamplingVialDepth";
		public const String Method_Parameter_InjectionDepth = "Method_Parameter_InjectionDepth";
		public const String Method_Parameter_InjectionTemperature = "Method_Parameter_InjectionTemperature";
		public const String Method_Parameter_IncubationTemperature = "Method_Parameter_IncubationTemperature";
		public const String Method_Parameter_AgitatorOn = "Method_Parameter_AgitatorOn";
		public const String Method_Parameter_AgitatorOff = "Method_Parameter_AgitatorOff";
		/// <summary>
		/// Incubation, extraction and desorption times are three separate keys.
		/// </summary>
		public const String Method_Parameter_IncubationTime = "Method_Parameter_IncubationTime";
		public const String Method_Parameter_ExtractionTime = "Method_Parameter_ExtractionTime";
		public const String Method_Parameter_DesorptionTime = "Method_Parameter_DesorptionTime";
		public const String Method_Parameter_ConditioningStation = "Method_Parameter_ConditioningStation";
		public const String Method_Parameter_FiberCondPortTemperature = "Method_Parameter_FiberCondPortTemperature";
		public const String Method_Parameter_StartSyncMode = "Method_Parameter_StartSyncMode";
		/// <summary>
		/// Derivatization vial, adsorption time and depth keys.
		/// </summary>
		public const String Method_Parameter_DerivatizationVial = "Method_Parameter_DerivatizationVial";
		public const String Method_Parameter_DerivatizationAdsTime = "Method_Parameter_DerivatizationAdsTime";
		public const String Method_Parameter_DerivatizationDepth = "Method_Parameter_DerivatizationDepth";
		public const String Method_Parameter_NeedleSpeedIntoVial = "Method_Parameter_NeedleSpeedIntoVial";
		public const String Method_Parameter_AgitatorWaitForReadiness = "Method_Parameter_AgitatorWaitForReadiness";
		public const String Method_Parameter_HeatAgitator = "Method_Parameter_HeatAgitator";
		/// <summary>
		/// Standby temperatures come in Flag and value pairs for the agitator, syringe and trap:
		/// for example AgitatorStandbyTempFlag and AgitatorStandbyTemp are two keys, one for the
		/// on/off choice and one for the temperature.
		/// </summary>
		public const String Method_Parameter_AgitatorStandbyTempFlag = "Method_Parameter_AgitatorStandbyTempFlag";
		public const String Method_Parameter_AgitatorStandbyTemp = "Method_Parameter_AgitatorStandbyTemp";
		public const String Method_Parameter_SyringeStandbyTempFlag = "Method_Parameter_SyringeStandbyTempFlag";
		public const String Method_Parameter_SyringeStandbyTemp = "Method_Parameter_SyringeStandbyTemp";
		public const String Method_Parameter_TrapStandbyTempFlag = "Method_Parameter_TrapStandbyTempFlag";
		public const String Method_Parameter_TrapStandbyTemp = "Method_Parameter_TrapStandbyTemp";
		/// <summary>
		/// Water-removal keys: a parameter-group key, the trap temperature and the purge time.
		/// </summary>
		public const String Method_Parameter_WaterRemovalParameters = "Method_Parameter_WaterRemovalParameters";
		public const String Method_Parameter_WaterRemovalTrapTemp = "Method_Parameter_WaterRemovalTrapTemp";
		public const String Method_Parameter_WaterRemovalPurgeTime = "Method_Parameter_WaterRemovalPurgeTime";

		/// <summary>
		/// StBySyringeFlush abbreviates standby in the value exactly as written here.
		/// </summary>
		public const String Method_Parameter_StBySyringeFlush = "Method_Parameter_StBySyringeFlush";
		public const String Method_Parameter_AnticipatedTime = "Method_Parameter_AnticipatedTime";
		public const String Method_Parameter_SampleDraw = "Method_Parameter_SampleDraw";
		/// <summary>
		/// EnrichmentsCount and EnrichmentsDelay are separate keys from NumberOfEnrichments and
		/// TimeBetweenEnrichments defined later in this group.
		/// </summary>
		public const String Method_Parameter_EnrichmentsCount = "Method_Parameter_EnrichmentsCount";
		public const String Method_Parameter_EnrichmentsDelay = "Method_Parameter_EnrichmentsDelay";
		public const String Method_Parameter_MultipleExtVentingTime = "Method_Parameter_MultipleExtVentingTime";
		public const String Method_Parameter_SecondInjectionPort = "Method_Parameter_SecondInjectionPort";
		public const String Method_Parameter_SecondSampleVialDelta = "Method_Parameter_SecondSampleVialDelta";
		public const String Method_Parameter_TimeBetweenInjections = "Method_Parameter_TimeBetweenInjections";
		public const String Method_Parameter_EnableSyringeTemperature = "Method_Parameter_EnableSyringeTemperature";
		public const String Method_Parameter_SyringeTemperature = "Method_Parameter_SyringeTemperature";
		/// <summary>
		/// Trap keys run in order of use: pre-cleaning temperature and time, extraction
		/// temperature, purge time, post-cleaning temperature and time.
		/// </summary>
		public const String Method_Parameter_TrapPreCleaningTemp = "Method_Parameter_TrapPreCleaningTemp";
		public const String Method_Parameter_TrapPreCleaningTime = "Method_Parameter_TrapPreCleaningTime";
		public const String Method_Parameter_TrapExtractionTemp = "Method_Parameter_TrapExtractionTemp";
		public const String Method_Parameter_TrapPurgeTime = "Method_Parameter_TrapPurgeTime";
		public const String Method_Parameter_TrapPostCleaningTemp = "Method_Parameter_TrapPostCleaningTemp";
		public const String Method_Parameter_TrapPostCleaningTime = "Method_Parameter_TrapPostCleaningTime";
		public const String Method_Parameter_EnablePrefilling = "Method_Parameter_EnablePrefilling";
		public const String Method_Parameter_EnableWaterRemoval = "Method_Parameter_EnableWaterRemoval";
		public const String Method_Parameter_FillingCounts = "Method_Parameter_FillingCounts";
		public const String Method_Parameter_FillingDelay = "Method_Parameter_FillingDelay";
		public const String Method_Parameter_PreInjectionSyringeFlush = "Method_Parameter_PreInjectionSyringeFlush";
		public const String Method_Parameter_PostInjectionSyringeFlush = "Method_Parameter_PostInjectionSyringeFlush";
		public const String Method_Parameter_FillingSpeed = "Method_Parameter_FillingSpeed";
		public const String Method_Parameter_PreInjectionDelay = "Method_Parameter_PreInjectionDelay";
		public const String Method_Parameter_PostInjectionDelay = "Method_Parameter_PostInjectionDelay";
		/// <summary>
		/// PostInjSolventWashSequence is a different key from PostInjectionSolventsWashSequence
		/// defined further on; the shortened Inj and the missing plural s both change the value.
		/// </summary>
		public const String Method_Parameter_PostInjSolventWashSequence = "Method_Parameter_PostInjSolventWashSequence";
		public const String Method_Parameter_SolventCycles = "Method_Parameter_SolventCycles";
		public const String Method_Parameter_SolventVolume = "Method_Parameter_SolventVolume";
		public const String Method_Parameter_DryTime = "Method_Parameter_DryTime";
		public const String Method_Parameter_WashFrequency = "Method_Parameter_WashFrequency";
		public const String Method_Parameter_SyringeWaitForReadiness = "Method_Parameter_SyringeWaitForReadiness";
		public const String Method_Parameter_InjectionMode = "Method_Parameter_InjectionMode";
		public const String Method_Parameter_ExtractionVolume = "Method_Parameter_ExtractionVolume";
		public const String Method_Parameter_ExtractionAspirateFlow = "Method_Parameter_ExtractionAspirateFlow";
		public const String Method_Parameter_ExtractionDispenseFlow = "Method_Parameter_ExtractionDispenseFlow";
		public const String Method_Parameter_ExtractionPullupDelay = "Method_Parameter_ExtractionPullupDelay";
		public const String Method_Parameter_ExtractionNumberOfStrokes = "Method_Parameter_ExtractionNumberOfStrokes";
		public const String Method_Parameter_PrefillRatio = "Method_Parameter_PrefillRatio";
		public const String Method_Parameter_SampleVolume = "Method_Parameter_SampleVolume";
		public const String Method_Parameter_PlungerStrokes = "Method_Parameter_PlungerStrokes";
		public const String Method_Parameter_AirVolume = "Method_Parameter_AirVolume";
		public const String Method_Parameter_FillingVolume = "Method_Parameter_FillingVolume";
		public const String Method_Parameter_BottomSense = "Method_Parameter_BottomSense";
		public const String Method_Parameter_HeightFromBottom = "Method_Parameter_HeightFromBottom";
		public const String Method_Parameter_VialDepth = "Method_Parameter_VialDepth";
		public const String Method_Parameter_InjectionDepthMode = "Method_Parameter_InjectionDepthMode";
		public const String Method_Parameter_FastInjection = "Method_Parameter_FastInjection";
		public const String Method_Parameter_PreInjectionDwellTime = "Method_Parameter_PreInjectionDwellTime";
		public const String Method_Parameter_PostInjectionDwellTime = "Method_Parameter_PostInjectionDwellTime";
		public const String Method_Parameter_InjectionSpeed = "Method_Parameter_InjectionSpeed";
		public const String Method_Parameter_PenetrationSpeed = "Method_Parameter_PenetrationSpeed";
		/// <summary>
		/// Injection-phase keys cover Phase1 depth, volume and speed, a TransientPhaseSpeed, and
		/// Phase3 volume and speed; no Phase2 key is defined.
		/// </summary>
		public const String Method_Parameter_Phase1Depth = "Method_Parameter_Phase1Depth";
		public const String Method_Parameter_Phase1Volume = "Method_Parameter_Phase1Volume";
		public const String Method_Parameter_Phase1Speed = "Method_Parameter_Phase1Speed";
		public const String Method_Parameter_TransientPhaseSpeed = "Method_Parameter_TransientPhaseSpeed";
		public const String Method_Parameter_Phase3Volume = "Method_Parameter_Phase3Volume";
		public const String Method_Parameter_Phase3Speed = "Method_Parameter_Phase3Speed";
		public const String Method_Parameter_Viscosity = "Method_Parameter_Viscosity";
		public const String Method_Parameter_SamplePullUpSpeed = "Method_Parameter_SamplePullUpSpeed";
		public const String Method_Parameter_DelayAfterBubbleElimination = "Method_Parameter_DelayAfterBubbleElimination";
		public const String Method_Parameter_ViscosityDelay = "Method_Parameter_ViscosityDelay";
		/// <summary>
		/// Pre-injection and post-injection wash keys mirror each other: each side has a wash
		/// sequence, solvent cycles, solvent volume, IsWash, wash solvent depth and wash time, with
		/// the PreInjection or PostInjection prefix as the only difference.
		/// </summary>
		public const String Method_Parameter_PreInjectionSolventsWashSequence = "Method_Parameter_PreInjectionSolventsWashSequence";
		public const String Method_Parameter_PreInjectionSolventCycles = "Method_Parameter_PreInjectionSolventCycles";
		public const String Method_Parameter_PreInjectionSolventVolume = "Method_Parameter_PreInjectionSolventVolume";
		public const String Method_Parameter_PreInjectionIsWash = "Method_Parameter_PreInjectionIsWash";
		public const String Method_Parameter_PreInjectionWashSolventDepth = "Method_Parameter_PreInjectionWashSolventDepth";
		public const String Method_Parameter_PreInjectionWashTime = "Method_Parameter_PreInjectionWashTime";
		public const String Method_Parameter_SampleRinsesCycles = "Method_Parameter_SampleRinsesCycles";
		public const String Method_Parameter_SampleRinsesVolume = "Method_Parameter_SampleRinsesVolume";
		public const String Method_Parameter_PostInjectionSolventsWashSequence = "Method_Parameter_PostInjectionSolventsWashSequence";
		public const String Method_Parameter_PostInjectionSolventCycles = "Method_Parameter_PostInjectionSolventCycles";
		public const String Method_Parameter_PostInjectionSolventVolume = "Method_Parameter_PostInjectionSolventVolume";
		public const String Method_Parameter_PostInjectionIsWash = "Method_Parameter_PostInjectionIsWash";
		public const String Method_Parameter_PostInjectionWashSolventDepth = "Method_Parameter_PostInjectionWashSolventDepth";
		public const String Method_Parameter_PostInjectionWashTime = "Method_Parameter_PostInjectionWashTime";
		/// <summary>
		/// Internal-standard keys repeat the sample settings that apply to the standard vial:
		/// volume, air gap, tray type, vial position, bottom sense, height from bottom and vial
		/// depth.
		/// </summary>
		public const String Method_Parameter_InternalStandardVolume = "Method_Parameter_InternalStandardVolume";
		public const String Method_Parameter_InternalStandardAirGapVolume = "Method_Parameter_InternalStandardAirGapVolume";
		public const String Method_Parameter_TrayType = "Method_Parameter_TrayType";
		public const String Method_Parameter_InternalStandardTrayType = "Method_Parameter_InternalStandardTrayType";
		public const String Method_Parameter_InternalStandardVialPosition = "Method_Parameter_InternalStandardVialPosition";
		public const String Method_Parameter_VialPosition = "Method_Parameter_VialPosition";
		public const String Method_Parameter_InternalStandardBottomSense = "Method_Parameter_InternalStandardBottomSense";
		public const String Method_Parameter_InternalStandardHeightFromBottom = "Method_Parameter_InternalStandardHeightFromBottom";
		public const String Method_Parameter_InternalStandardVialDepth = "Method_Parameter_InternalStandardVialDepth";
		public const String Method_Parameter_SolventWashMethodSolventVolume = "Method_Parameter_SolventWashMethodSolventVolume";
		public const String Method_Parameter_SolventWashMethodAirGapVolume = "Method_Parameter_SolventWashMethodAirGapVolume";
		/// <summary>
		/// This identifier and its value both lack the underscore after Parameter, unlike every
		/// other key in this group, so the text is "Method_ParameterSolventWashMethodVial".
		/// </summary>
		public const String Method_ParameterSolventWashMethodVial = "Method_ParameterSolventWashMethodVial";
		public const String Method_Parameter_SolventVialDepth = "Method_Parameter_SolventVialDepth";
		/// <summary>
		/// Second-injection keys use a 2nd prefix and mostly repeat a first-injection key, for
		/// example Method_Parameter_2ndInjectionSampleVolume beside Method_Parameter_SampleVolume.
		/// 2ndFastInjection drops the word Injection before Fast, so its value is not formed by the
		/// same rule as its neighbours.
		/// </summary>
		public const String Method_Parameter_SingleDoubleInjectionType = "Method_Parameter_SingleDoubleInjectionType";
		public const String Method_Parameter_2ndInjectionPort = "Method_Parameter_2ndInjectionPort";
		public const String Method_Parameter_2ndInjectionMode = "Method_Parameter_2ndInjectionMode";
		public const String Method_Parameter_2ndInjectionTimeBetweenInjections = "Method_Parameter_2ndInjectionTimeBetweenInjections";
		public const String Method_Parameter_SpecificParameters = "Method_Parameter_SpecificParameters";
		public const String Method_Parameter_SameOfFirst = "Method_Parameter_SameOfFirst";
		public const String Method_Parameter_ParametersOf2ndInjection = "Method_Parameter_ParametersOf2ndInjection";
		public const String Method_Parameter_2ndInjectionSampleVolume = "Method_Parameter_2ndInjectionSampleVolume";
		public const String Method_Parameter_2ndInjectionPlungerStrokes = "Method_Parameter_2ndInjectionPlungerStrokes";
		public const String Method_Parameter_2ndInjectionAirVolume = "Method_Parameter_2ndInjectionAirVolume";
		public const String Method_Parameter_2ndInjectionFillingVolume = "Method_Parameter_2ndInjectionFillingVolume";
		public const String Method_Parameter_2ndInjectionBottomSense = "Method_Parameter_2ndInjectionBottomSense";
		public const String Method_Parameter_2ndInjectionHeightFromBottom = "Method_Parameter_2ndInjectionHeightFromBottom";
		public const String Method_Parameter_2ndInjectionVialDepth = "Method_Parameter_2ndInjectionVialDepth";
		public const String Method_Parameter_2ndInjectionInjectionDepthMode = "Method_Parameter_2ndInjectionInjectionDepthMode";
		public const String Method_Parameter_2ndFastInjection = "Method_Parameter_2ndFastInjection";
		public const String Method_Parameter_2ndInjectionPreInjectionDwellTime = "Method_Parameter_2ndInjectionPreInjectionDwellTime";
		public const String Method_Parameter_2ndInjectionPostInjectionDwellTime = "Method_Parameter_2ndInjectionPostInjectionDwellTime";
		public const String Method_Parameter_2ndInjectionInjectionDepth = "Method_Parameter_2ndInjectionInjectionDepth";
		public const String Method_Parameter_2ndInjectionPenetrationSpeed = "Method_Parameter_2ndInjectionPenetrationSpeed";
		public const String Method_Parameter_2ndInjectionInjectionSpeed = "Method_Parameter_2ndInjectionInjectionSpeed";
		public const String Method_Parameter_2ndInjectionViscosity = "Method_Parameter_2ndInjectionViscosity";
		public const String Method_Parameter_2ndInjectionSamplePullUpSpeed = "Method_Parameter_2ndInjectionSamplePullUpSpeed";
		public const String Method_Parameter_2ndInjectionDelayAfterBubbleElimination = "Method_Parameter_2ndInjectionDelayAfterBubbleElimination";
		public const String Method_Parameter_2ndInjectionViscosityDelay = "Method_Parameter_2ndInjectionViscosityDelay";
		/// <summary>
		/// NumberOfEnrichments and TimeBetweenEnrichments sit apart from the EnrichmentsCount and
		/// EnrichmentsDelay keys earlier in the group and have different values.
		/// </summary>
		public const String Method_Parameter_NumberOfEnrichments = "Method_Parameter_NumberOfEnrichments";
		public const String Method_Parameter_TimeBetweenEnrichments = "Method_Parameter_TimeBetweenEnrichments";
		public const String Method_Parameter_WashSolventDepth = "Method_Parameter_WashSolventDepth";
		public const String Method_Parameter_WashTime = "Method_Parameter_WashTime";
		public const String Method_Parameter_IsWash = "Method_Parameter_IsWash";
		public const String Method_Parameter_WasteDepth = "Method_Parameter_WasteDepth";
		public const String Method_Parameter_SolventFillingPullUpSpeed = "Method_Parameter_SolventFillingPullUpSpeed";
		public const String Method_Parameter_BubbleEliminPullUpSpeed = "Method_Parameter_BubbleEliminPullUpSpeed";
		public const String Method_Parameter_DelayBetweenStrokes = "Method_Parameter_DelayBetweenStrokes";
		/// <summary>
		/// Cooled-heated tray keys come in run-temperature and wait-for-readiness pairs for the
		/// primary and secondary trays.
		/// </summary>
		public const String Method_Parameter_CooledHeatedPrimaryRunTemperature = "Method_Parameter_CooledHeatedPrimaryRunTemperature";
		public const String Method_Parameter_CooledHeatedPrimaryWaitForReadiness = "Method_Parameter_CooledHeatedPrimaryWaitForReadiness";
		public const String Method_Parameter_CooledHeatedSecondaryRunTemperature = "Method_Parameter_CooledHeatedSecondaryRunTemperature";
		public const String Method_Parameter_CooledHeatedSecondaryWaitForReadiness = "Method_Parameter_CooledHeatedSecondaryWaitForReadiness";
		/// <summary>
		/// Yes and No are Method_Parameter keys of their own, separate from any On/Off or
		/// Enable/Disable key.
		/// </summary>
		public const String Method_Parameter_Yes = "Method_Parameter_Yes";
		public const String Method_Parameter_No = "Method_Parameter_No";
		public const String Method_Parameter_WorkingMode = "Method_Parameter_WorkingMode";
		public const String Method_Parameter_AnalysisType = "Method_Parameter_AnalysisType";
		public const String Method_Parameter_ModeInjectorRapidSync = "Method_Parameter_ModeInjectorRapidSync";
		public const String Method_Parameter_InjectorPort = "Method_Parameter_InjectorPort";
		public const String Method_Parameter_RapidMode = "Method_Parameter_RapidMode";
		public const String Method_Parameter_SyringeType = "Method_Parameter_SyringeType";
		public const String Method_Parameter_SyringeVolume = "Method_Parameter_SyringeVolume";
		public const String Method_Parameter_NeedleLength = "Method_Parameter_NeedleLength";
		/// <summary>
		/// From here many keys end in Parameters, naming a group of settings rather than a single
		/// one, such as SamplingParameters and EnrichmentParameters; the 2ndInjector and
		/// 2ndInjection spellings both occur and give different strings.
		/// </summary>
		public const String Method_Parameter_SamplingParameters = "Method_Parameter_SamplingParameters";
		public const String Method_Parameter_AirAndFillingVolume = "Method_Parameter_AirAndFillingVolume";
		public const String Method_Parameter_Auto = "Method_Parameter_Auto";
		public const String Method_Parameter_VialSamplingDepth = "Method_Parameter_VialSamplingDepth";
		public const String Method_Parameter_VialSamplingDepth2ndInjector = "Method_Parameter_VialSamplingDepth2ndInjector";
		public const String Method_Parameter_InjectionDepthMode2ndInjector = "Method_Parameter_InjectionDepthMode2ndInjector";
		public const String Method_Parameter_SampleType = "Method_Parameter_SampleType";
		public const String Method_Parameter_EnrichmentParameters = "Method_Parameter_EnrichmentParameters";
		public const String Method_Parameter_AdvancedParameters = "Method_Parameter_AdvancedParameters";
		public const String Method_Parameter_StandbyTemperatureParameters = "Method_Parameter_StandbyTemperatureParameters";
		public const String Method_Parameter_GeneralParameters = "Method_Parameter_GeneralParameters";
		public const String Method_Parameter_2ndInjectionParameters = "Method_Parameter_2ndInjectionParameters";
		public const String Method_Parameter_Mode = "Method_Parameter_Mode";
		public const String Method_Parameter_SampleVialDelta = "Method_Parameter_SampleVialDelta";
		public const String Method_Parameter_ParameterOf2ndInjection = "Method_Parameter_ParameterOf2ndInjection";
		public const String Method_Parameter_SamplingParameters2ndInjector = "Method_Parameter_SamplingParameters2ndInjector";
		public const String Method_Parameter_Viscosity2ndInjector = "Method_Parameter_Viscosity2ndInjector";
		public const String Method_Parameter_CooledHeatedPrimaryTrayParameters = "Method_Parameter_CooledHeatedPrimaryTrayParameters";
		public const String Method_Parameter_CooledHeatedSecondaryTrayParameters = "Method_Parameter_CooledHeatedSecondaryTrayParameters";
		public const String Method_Parameter_SolventWashMethodParameters = "Method_Parameter_SolventWashMethodParameters";
		public const String Method_Parameter_SolventsWashSequence = "Method_Parameter_SolventsWashSequence";
		public const String Method_Parameter_PreInjectionWashesParameters = "Method_Parameter_PreInjectionWashesParameters";
		public const String Method_Parameter_SampleWashesParameters = "Method_Parameter_SampleWashesParameters";
		public const String Method_Parameter_PostInjectionWashesParameters = "Method_Parameter_PostInjectionWashesParameters";
		public const String Method_Parameter_InternalStandardParameters = "Method_Parameter_InternalStandardParameters";
		public const String Method_Parameter_RinsesCycles = "Method_Parameter_RinsesCycles";
		public const String Method_Parameter_RinsesVolume = "Method_Parameter_RinsesVolume";
		public const String Method_Parameter_AirGapVolume = "Method_Parameter_AirGapVolume";
		public const String Method_Parameter_SolventVial = "Method_Parameter_SolventVial";
		/// <summary>
		/// DoublePro2ndInjection places 2nd mid-name, unlike the 2ndInjection keys above that start
		/// with it.
		/// </summary>
		public const String Method_Parameter_DoublePro2ndInjection = "Method_Parameter_DoublePro2ndInjection";
		public const String Method_Parameter_IncubationParameters = "Method_Parameter_IncubationParameters";
		public const String Method_Parameter_AnticipatedSyncBeforeEndOfIncubationTime = "Method_Parameter_AnticipatedSyncBeforeEndOfIncubationTime";
		public const String Method_Parameter_SyncMode = "Method_Parameter_SyncMode";
		public const String Method_Parameter_WaitForReadinessParameters = "Method_Parameter_WaitForReadinessParameters";
		public const String Method_Parameter_InjectionParameters = "Method_Parameter_InjectionParameters";
		public const String Method_Parameter_SpeedParameters = "Method_Parameter_SpeedParameters";
		/// <summary>
		/// Method_Parameter_Off and Method_Parameter_On are separate from eOnOff_Off and eOnOff_On
		/// near the top of the class.
		/// </summary>
		public const String Method_Parameter_Off = "Method_Parameter_Off";
		public const String Method_Parameter_On = "Method_Parameter_On";
		public const String Method_Parameter_SyringeParameters = "Method_Parameter_SyringeParameters";
		public const String Method_Parameter_ExtractionParameters = "Method_Parameter_ExtractionParameters";
		public const String Method_Parameter_SPMEParameters = "Method_Parameter_SPMEParameters";
		public const String Method_Parameter_SPMEArrowParameters = "Method_Parameter_SPMEArrowParameters";
		/// <summary>
		/// Pre- and post-conditioning times are two keys; the derivatization and custom-parameter
		/// keys close the group.
		/// </summary>
		public const String Method_Parameter_PreConditioningTime = "Method_Parameter_PreConditioningTime";
		public const String Method_Parameter_PostConditioningTime = "Method_Parameter_PostConditioningTime";
		public const String Method_Parameter_Derivatization = "Method_Parameter_Derivatization";
		public const String Method_Parameter_CustomParameters = "Method_Parameter_CustomParameters";
	}
}
