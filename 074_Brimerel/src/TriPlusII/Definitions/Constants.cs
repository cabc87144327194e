/*
 * Collects the shared names used across the application. It holds process executable names, a
 * registry path, unit symbols, event names, string keys for syringe and wash-station lists, method
 * and method-parameter names, and offline command keys paired with their script names.
 */
namespace Brimerel.TriPlusII.Definitions
{
    public class Constants
    {
        #region Defines
        /// <summary>
        /// These four are static fields, not const. They can be reassigned at run time and are read
        /// where used rather than compiled in.
        /// </summary>
        public static string SERVICE_HOSTNAME = "TriPlusII.ServiceHost.exe";
        public static string PROCESS_VIRTUALTERMINAL = "TerminalDesktop.exe";
        /// <summary>
        /// The _NAME form omits the .exe extension, which is the form Process.GetProcessesByName
        /// takes.
        /// </summary>
        public static string PROCESS_VIRTUALTERMINAL_NAME = "TerminalDesktop";
        public static string PROCESS_STATUSMONITOR = "PalPlusStatusMonitor.exe";
        public static string PROCESS_STATUSMONITOR_NAME = "PalPlusStatusMonitor";

        /// <summary>
        /// Verbatim string, so the backslashes are literal. This path ends in TriPlusII, while
        /// AppEnvironment's default settings key uses TriPlusRSH.
        /// </summary>
        public const string RegistryKeys_DevicesName = @"Software\Daltelix\Xcalibur\Devices\TriPlusII";
        public const string RegistryKeys_Field_Description = "Description";

        /// <summary>
        /// Single characters, unlike the unit strings below, for code that works on chars.
        /// </summary>
        public const char MICRO_CHAR = 'µ';
        public const char PERCENT_CHAR = '%';

        public const string UnitVolume_microL = "µL";
        public const string UnitVolume_mL = "mL";
        public const string UnitSpeed_microLPerSecond = "µL/s";
        public const string UnitSpeed_mLPerMin = "ml/min";
        public const string UnitTime_min = "min";
        public const string UnitTime_s = "s";
        /// <summary>
        /// UnitDepth_mm and UnitLength_mm hold the same text, so comparing a unit string cannot
        /// tell depth from length.
        /// </summary>
        public const string UnitDepth_mm = "mm";
        public const string UnitPenetrationSpeed_mmPerSecond = "mm/s";
        public const string UnitTemperature_C = "°C";
        public const string UnitLength_mm = "mm";
        public const string UnitPercentage = "%";
        public const string UnitFrequency_rpm = "rpm";

        /// <summary>
        /// Each event name's value equals its identifier.
        /// </summary>
        public const string EVENT_METHOD_EDITOR_NewMethod = "EVENT_METHOD_EDITOR_NewMethod";
        public const string EVENT_METHOD_EDITOR_InjectionMode = "EVENT_METHOD_EDITOR_InjectionMode";
        public const string EVENT_METHOD_EDITOR_InjectionType = "EVENT_METHOD_EDITOR_InjectionType";
        public const string EVENT_METHOD_EDITOR_Syringe = "EVENT_METHOD_EDITOR_Syringe";
        public const string EVENT_METHOD_EDITOR_InjectionSpeed = "EVENT_METHOD_EDITOR_InjectionSpeed";
        public const string EVENT_METHOD_EDITOR_PreWashStation = "EVENT_METHOD_EDITOR_PreWashStation";
        public const string EVENT_METHOD_EDITOR_ShowDialog_LVInjectionSpeed = "EVENT_METHOD_EDITOR_ShowDialog_LVInjectionSpeed";
        public const string EVENT_METHOD_EDITOR_ReadMethodScripRequested = "EVENT_METHOD_EDITOR_ReadMethodScripRequested";
        public const string EVENT_METHOD_EDITOR_GetMethodParametersFromInstrumentRequested = "EVENT_METHOD_EDITOR_GetMethodParametersFromInstrumentRequested";
        public const string EVENT_METHOD_EDITOR_Menu = "EVENT_METHOD_EDITOR_Menu";
        public const string EVENT_METHOD_EDITOR_HSSyringeVolume = "EVENT_METHOD_EDITOR_HSSyringeVolume";
        public const string EVENT_METHOD_EDITOR_HSSyringeNeedleLength = "EVENT_METHOD_EDITOR_HSSyringeNeedleLength";

        /// <summary>
        /// Keys for syringe volume, type and needle-length lists. The _LS and _85 variants are
        /// separate keys with their own values.
        /// </summary>
        public const string Liquids_Syringe_Types = "Liquids_Syringe_Types";
        public const string Liquids_Syringe_Volumes = "Liquids_Syringe_Volumes";
        public const string Liquids_Syringe_Volumes_LS = "Liquids_Syringe_Volumes_LS";
        public const string Liquids_Syringe_Volumes_85 = "Liquids_Syringe_Volumes_85";
        public const string Liquids_Syringe_NeedleLengths = "Liquids_Syringe_NeedleLengths";
        public const string Liquids_Syringe_NeedleLengths_LS = "Liquids_Syringe_NeedleLengths_LS";

        public const string Headspace_Syringe_Volumes = "Headspace_Syringe_Volumes";
        public const string Headspace_Syringe_NeedleLengths = "Headspace_Syringe_NeedleLengths";
        
        public const string Liquids_WashStation_Types = "Liquids_WashStation_Types";

        /// <summary>
        /// Property-name strings for syringe values and flow-rate limits.
        /// </summary>
        public const string Volume = "Volume";
        public const string NeedleLength = "NeedleLength";
        public const string MaxAspirateFlowRate = "MaxAspirateFlowRate";
        public const string MaxDispenseFlowRate = "MaxDispenseFlowRate";

        public const string Field = "Field";
        public const string Property = "Property";
        public const string Method = "Method";
        public const string Item = "Item";

        public const string MaxWashDepth = "MaxWashDepth";
        public const string MaxWasteDepth = "MaxWasteDepth";
        public const string ConfigurationMatch = "ConfigurationMatch";

        public const string LVInjectionSpeed = "LVInjectionSpeed";


        /// <summary>
        /// Lines per printed page.
        /// </summary>
        public const int PrintLinesPerPage = 50;

        /// <summary>
        /// Evaluated at compile time: 6 * 8 * 8 * 6 = 2304.
        /// </summary>
        public const int MaxVial = 6 * 8 * 8 * 6;

        #endregion

        #region Method Name
        /// <summary>
        /// Values do not always mirror identifiers, e.g. Method_Headspace_DoublePro is
        /// "DoublePro_Headspace", so compare against the value.
        /// </summary>
        public const string Method_SPME_Overlap = "SPME_Overlap";
        public const string Method_SPME_Progressive = "SPME_Progressive";
		public const string Method_SPME_Arrow_Overlap = "SPME_Arrow_Overlap";
		public const string Method_SPME_Arrow_Progressive = "SPME_Arrow_Progressive";
        public const string Method_Headspace_DoublePro = "DoublePro_Headspace";
        public const string Method_Headspace_Enrichment_Progressive = "Headspace_Enrichment_Progressive";
        public const string Method_Headspace_Enrichment = "Headspace_Enrichment";
        public const string Method_Headspace_Multiple_Extraction = "Headspace_Multiple_Extraction";
        public const string Method_ITEX_Overlap = "ITEX_Overlap";

        /// <summary>
        /// Parameter names are lower camelCase, except Method_Parameter_Overlappable, which starts
        /// with a capital.
        /// </summary>
        public const string Method_Parameter_ProgressiveTime = "progressiveTime";
        public const string Method_Parameter_IncubationTime = "incubationTime";
        public const string Method_Parameter_ExtractTime = "sampleExtractTime";
        public const string Method_Parameter_SampleDelta = "sampleDelta";

        public const string Method_Parameter_SampleRack = "sampleRack";
        public const string Method_Parameter_SampleIndex = "sampleIndex";

        public const string Method_Parameter_Sample2Rack = "sample2Rack";
        public const string Method_Parameter_Sample2Index = "sample2Index";

        public const string Method_Parameter_Syringe = "syringe";
        /// <summary>
        /// Each tool kind has its own parameter name: syringe, spmeTool, spmeArrowTool, itexTool,
        /// plus the generic tool.
        /// </summary>
        public const string Method_Parameter_SPMESyringe = "spmeTool";
        public const string Method_Parameter_SPMEArrowSyringe = "spmeArrowTool";
        public const string Method_Parameter_ITEXSyringe = "itexTool";
        public const string Method_Parameter_Tool = "tool";

        public const string Method_Parameter_Sample_Volume = "sampleVolume";
        public const string Method_Parameter_Sample2_Volume = "sample2Volume";

        public const string Method_Parameter_Overlappable = "Overlappable";
        #endregion

        #region Offline_Command
        /// <summary>
        /// Each command key has a script name counterpart formed as Cmd_ plus the command suffix,
        /// e.g. Offline_Command_Read_Barcode pairs with Cmd_Read_Barcode.
        /// </summary>
        public const string Offline_Command_Syringe_Wash = "Offline_Command_Syringe_Wash";
        public const string Offline_Command_Headspace_Syringe_Wash = "Offline_Command_Headspace_Syringe_Wash";
        public const string Offline_Command_Read_Barcode = "Offline_Command_Read_Barcode";
        public const string Offline_Command_Fiber_Conditioning = "Offline_Command_Fiber_Conditioning";
        public const string Offline_Command_ITEX_Conditioning = "Offline_Command_ITEX_Conditioning";

        public const string Offline_Command_Syringe_Wash_ScriptName = "Cmd_Syringe_Wash";
        public const string Offline_Command_Headspace_Syringe_Wash_ScriptName = "Cmd_Headspace_Syringe_Wash";
        public const string Offline_Command_Read_Barcode_ScriptName = "Cmd_Read_Barcode";
        public const string Offline_Command_Fiber_Conditioning_ScriptName = "Cmd_Fiber_Conditioning";
        public const string Offline_Command_ITEX_Conditioning_ScriptName = "Cmd_ITEX_Conditioning";
        #endregion
    }
}
