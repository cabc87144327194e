/*
 * Lists context-menu command IDs. The commands take consecutive values from 15000 to 15025, and
 * None and None_LS sit apart at 0 and 1.
 */
namespace Brimerel.TriPlusII.Definitions
{
    /// <summary>
    /// 右击菜单ID
    /// </summary>
    public enum eMenuCommandID
    {
        None = 0,
        None_LS = 1,
        /// <summary>
        /// The numbering is contiguous, so a new command would take 15026; reusing an existing
        /// value would give two commands the same ID.
        /// </summary>
        GetMethodFromAS = 15000,
        SendMethodToAS = 15001,
        LoadMethodTemplate = 15002,
        SaveMethodTemplate = 15003,
        StartSyringeOfflineCleanCycle = 15004,
        InjectOfflineSample = 15005,
        StopASOperation = 15006,
        ManualOfflineCommand = 15007,
        ValidateMethod = 15008,
        EditMethodConfiguration = 15009,
        ShowStatusView = 15010,
        ShowVirtualTerminal = 15011,
        ShowTrayConfiguration = 15012,
        StartLCInjPortCleanCycleOffline = 15013,
        StartFiberConditioningCycleOffline = 15014,
        LoadCustomMethod = 15015,
        SaveAs = 15016,
        ReadBarCode = 15017,
        NewMethodTemplate = 15018,
        GetFirmwareVersion = 15019,
        ShowReadOnlyVirtualTerminal = 15020,
        ShowInstSetup = 15021,
        ShowSyringeConfiguration = 15022,
        ShowSyringeConfigurationLS = 15023,
        ShowSamplerView = 15024,
    	StartITEXConditioningCycleOffline = 15025
    }
}
