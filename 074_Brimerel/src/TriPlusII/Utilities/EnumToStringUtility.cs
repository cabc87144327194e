/*
 * Keeps one static lookup table that pairs values from many option and status enums with display
 * texts read from resources, and converts in both directions. The table is built lazily: the first
 * call to EnumToString or StringToEnum that finds it null runs Init, which fills the Hashtable and
 * then copies its values and keys into two parallel arrays. EnumToString looks a value up directly
 * as a key. StringToEnum checks the text against the table's values, finds the matching key
 * through the parallel arrays in GetKeyOfString, and parses that key's name into the requested
 * type. Misses and exceptions fall back to the enum's own name or to default(T) instead of being
 * raised to the caller.
 */
using System;
using System.Collections;
using Brimerel.GCMS.Xcalibur;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Contains the relation ship between Enum and String
    /// which will be displayed in the UI
    /// </summary>
    public class EnumToStringUtility
    {
        #region private datamember
        /// <summary>
        /// Used only as the monitor for the lock inside Init; being private and static, no code
        /// outside this class can lock on it.
        /// </summary>
        private static object m_lock = new object();
        /// <summary>
        /// Null until Init runs; afterwards it holds boxed enum values as keys and resource texts
        /// as values. Boxed enums compare by both type and value, so members of different enums
        /// with the same name or number, such as eInjectionPort.Injector_A and
        /// eSPMEConditioningPort.Injector_A, are separate keys.
        /// </summary>
        private static Hashtable m_EnumToStringHashtable = null;
        // A string array whose entry are the values of Hashtable
        private static string[] arrValues;
        /// <summary>
        /// Filled together with arrValues as the last step of Init, so arrKeys[i] is the key whose
        /// value is arrValues[i]; both stay null until a build reaches that step.
        /// </summary>
        private static Enum[] arrKeys;
        #endregion

        #region Enum To String conversion methods

        /// <summary>
        /// Convert the Enym value to string value which is displayed on UI
        /// </summary>
        /// <param name="enumVal">name of the enum whose string rep is required</param>
        /// <returns></returns>
        public static string EnumToString(Enum enumVal)
        {
            // Exceptions on the lookup path are swallowed and turned into the enum's own name, so
            // a non-null value always yields some string.
            try
            {
                // First-use build. The check is made outside the lock, and once the field is
                // non-null Init is not called again, even if an earlier build stopped part-way.
                if (m_EnumToStringHashtable == null)
                {
                    Init();
                }
                // Key lookup uses the boxed enum's hash and Equals, so an int with the same
                // number, or a value of another enum type with the same number, does not match.
                if (m_EnumToStringHashtable.Contains(enumVal))
                {
                    return (string)m_EnumToStringHashtable[enumVal];
                }
                else
                {
                    // Values that Init never registers fall back to their member name, or to their
                    // number when no member has that value. For example, a member of an enum that
                    // Init does not add is shown as its identifier text.
                    return enumVal.ToString();
                }
            }
            catch
            {
                // Same fallback as the miss case, so a failure in the lookup is not passed on to
                // the caller.
                return enumVal.ToString();
            }
        }

        /// <summary>
        /// Convert the string value displayed on UI to the Enum value
        /// </summary>
        /// <param name="stringVal">string rep of the enum value which is displayed on UI</param>
        /// <typeparam name="T">Type of the Enum required</typeparam>
        /// <returns></returns>
        public static T StringToEnum<T>(string stringVal)
        {
            // Reverse lookup from display text. Every path other than a successful parse yields
            // default(T), which for an enum type is the value with underlying number zero, whether
            // or not a member has that number.
            try
            {
                // Builds the table on first use, as EnumToString does.
                if (m_EnumToStringHashtable == null)
                {
                    Init();
                }
                // ContainsValue scans every value with Equals, so only an exact, case-sensitive
                // match continues; text that differs only in case or surrounding spaces goes to
                // the default branch.
                if (m_EnumToStringHashtable.ContainsValue(stringVal))
                {
                    // The text is turned back into a key name, not a key: only the name string
                    // from GetKeyOfString reaches EnumParse<T>, so the key's own enum type is
                    // never checked against T. When several enums' members share a display text,
                    // the first matching index in arrValues decides which name is passed on. For
                    // example, with two Custom members sharing one text, the name Custom reaches
                    // EnumParse<T> whichever of the two comes first.
                    return GenericUtilities.EnumParse<T>(GetKeyOfString(stringVal));
                }
                else
                {
                    // Text with no matching entry returns default(T), which callers cannot tell
                    // apart from a real value whose number is zero.
                    return default(T);
                }
            }
            catch
            {
                // Exceptions from GetKeyOfString or from EnumParse<T> end here and also return
                // default(T).
                return default(T);
            }
        }

        /// <summary>
        /// Linear search over the parallel arrays built at the end of Init. The first index whose
        /// value equals stringVal selects the key at the same index, and that key's name is
        /// returned as text. It depends on arrValues and arrKeys being filled; StringToEnum calls
        /// it only after ContainsValue has found the text in the table.
        /// </summary>
        private static string GetKeyOfString(string stringVal)
        {
            // Find this String in Value Array and return the corresponding key
            for (int iCount = 0; iCount < arrValues.GetLength(0); iCount ++ )
            {
                // string.Compare with two arguments is culture-sensitive and case-sensitive; the
                // loop returns at the first index that compares equal, so with repeated texts the
                // earlier array entry wins.
                if (string.Compare(arrValues[iCount].ToString(), stringVal) == 0)
                {
                    // Enum.ToString gives the member name, e.g. eOnOff.On gives On, and that name
                    // is what EnumParse<T> receives.
                    return arrKeys[iCount].ToString();
                }
            }

            // Reached only when no value compares equal; StringToEnum then passes this empty
            // result on to EnumParse<T>.
            return "";
        }

        /// <summary>
        /// Builds the whole table in one pass and then copies it into arrValues and arrKeys. In
        /// normal use it runs once, from whichever public method first finds the table null. The
        /// resource texts are read only here, so later lookups keep returning the texts read at
        /// that first call.
        /// </summary>
        private static void Init()
        {
            try
            {
                // The lock serialises builds, but each build starts from a new table, so a second
                // Init replaces the earlier table rather than adding to it.
                lock (m_lock)
                {
                    // The field is assigned before any entry is added, so if an Add below throws,
                    // the partly filled table stays in place and is what later lookups use.
                    m_EnumToStringHashtable = new Hashtable();

                    // Hashtable.Add throws ArgumentException on a duplicate key, so each enum
                    // member can be listed only once; a repeated line would stop the build there
                    // and jump to the catch below. Most resource keys are the enum type name, an
                    // underscore and the member name.
                    m_EnumToStringHashtable.Add(VirInstStatus.Busy, ResourceUtility.GetString("VirInstStatus_Busy"));
                    m_EnumToStringHashtable.Add(VirInstStatus.DirectControl, ResourceUtility.GetString("VirInstStatus_DirectControl"));
                    m_EnumToStringHashtable.Add(VirInstStatus.Downloading, ResourceUtility.GetString("VirInstStatus_Downloading"));
                    m_EnumToStringHashtable.Add(VirInstStatus.Error, ResourceUtility.GetString("VirInstStatus_Error"));
                    m_EnumToStringHashtable.Add(VirInstStatus.Initializing, ResourceUtility.GetString("VirInstStatus_Initializing"));
                    m_EnumToStringHashtable.Add(VirInstStatus.LampWarmup, ResourceUtility.GetString("VirInstStatus_LampWarmup"));
                    m_EnumToStringHashtable.Add(VirInstStatus.NotConnected, ResourceUtility.GetString("VirInstStatus_NotConnected"));
                    m_EnumToStringHashtable.Add(VirInstStatus.NotReady, ResourceUtility.GetString("VirInstStatus_NotReady"));
                    m_EnumToStringHashtable.Add(VirInstStatus.Off, ResourceUtility.GetString("VirInstStatus_Off"));
                    m_EnumToStringHashtable.Add(VirInstStatus.PreparingForRun, ResourceUtility.GetString("VirInstStatus_PreparingForRun"));
                    m_EnumToStringHashtable.Add(VirInstStatus.ReadyForRun, ResourceUtility.GetString("VirInstStatus_ReadyForRun"));
                    m_EnumToStringHashtable.Add(VirInstStatus.ReadyToDownload, ResourceUtility.GetString("VirInstStatus_ReadyToDownload"));
                    m_EnumToStringHashtable.Add(VirInstStatus.Running, ResourceUtility.GetString("VirInstStatus_Running"));
                    m_EnumToStringHashtable.Add(VirInstStatus.ServerFailed, ResourceUtility.GetString("VirInstStatus_ServerFailed"));
                    m_EnumToStringHashtable.Add(VirInstStatus.Standby, ResourceUtility.GetString("VirInstStatus_Standby"));
                    m_EnumToStringHashtable.Add(VirInstStatus.WaitingForContactClosure, ResourceUtility.GetString("VirInstStatus_WaitingForContactClosure"));
                    m_EnumToStringHashtable.Add(VirInstStatus.PostRun, ResourceUtility.GetString("VirInstStatus_PostRun"));

                    // Serial port entries COM_1 to COM_8 use resource keys that repeat the member
                    // name.
                    m_EnumToStringHashtable.Add(eSerialPort.COM_1, ResourceUtility.GetString("eSerialPort_COM_1"));
                    m_EnumToStringHashtable.Add(eSerialPort.COM_2, ResourceUtility.GetString("eSerialPort_COM_2"));
                    m_EnumToStringHashtable.Add(eSerialPort.COM_3, ResourceUtility.GetString("eSerialPort_COM_3"));
                    m_EnumToStringHashtable.Add(eSerialPort.COM_4, ResourceUtility.GetString("eSerialPort_COM_4"));
                    m_EnumToStringHashtable.Add(eSerialPort.COM_5, ResourceUtility.GetString("eSerialPort_COM_5"));
                    m_EnumToStringHashtable.Add(eSerialPort.COM_6, ResourceUtility.GetString("eSerialPort_COM_6"));
                    m_EnumToStringHashtable.Add(eSerialPort.COM_7, ResourceUtility.GetString("eSerialPort_COM_7"));
                    m_EnumToStringHashtable.Add(eSerialPort.COM_8, ResourceUtility.GetString("eSerialPort_COM_8"));
                    // GC is the one serial port entry whose resource key does not repeat the
                    // member name: it reads eSerialPort_ThroughGC.
                    m_EnumToStringHashtable.Add(eSerialPort.GC, ResourceUtility.GetString("eSerialPort_ThroughGC"));

                    m_EnumToStringHashtable.Add(eInstrumentMode.Main, ResourceUtility.GetString("eInstrumentMode_Main"));
                    m_EnumToStringHashtable.Add(eInstrumentMode.Virtual, ResourceUtility.GetString("eInstrumentMode_Virtual"));
                    m_EnumToStringHashtable.Add(eWorkingMode.Unknown, ResourceUtility.GetString("eWorkingMode_Unknown"));
                    m_EnumToStringHashtable.Add(eWorkingMode.GC_HeadSpace, ResourceUtility.GetString("eWorkingMode_GC_HeadSpace"));
                    m_EnumToStringHashtable.Add(eWorkingMode.GC_Liquids, ResourceUtility.GetString("eWorkingMode_GC_Liquids"));
                    m_EnumToStringHashtable.Add(eWorkingMode.LC, ResourceUtility.GetString("eWorkingMode_LC"));
                    m_EnumToStringHashtable.Add(eWorkingMode.SPME, ResourceUtility.GetString("eWorkingMode_SPME"));
                    m_EnumToStringHashtable.Add(eWorkingMode.SPMEArrow, ResourceUtility.GetString("eWorkingMode_SPMEArrow"));
                    m_EnumToStringHashtable.Add(eWorkingMode.ITEX, ResourceUtility.GetString("eWorkingMode_ITEX"));
                    m_EnumToStringHashtable.Add(eWorkingMode.CustomMethod, ResourceUtility.GetString("eWorkingMode_CustomMethod"));
                    m_EnumToStringHashtable.Add(eWorkingMode.Dilution, ResourceUtility.GetString("eWorkingMode_Dilution"));
                    m_EnumToStringHashtable.Add(eWorkingMode.Sequential_Dilution, ResourceUtility.GetString("eWorkingMode_Sequential_Dilution"));
                    m_EnumToStringHashtable.Add(eWorkingMode.Derivatization, ResourceUtility.GetString("eWorkingMode_Derivatization"));
                    m_EnumToStringHashtable.Add(eErrorHandleMode.Skip_All, ResourceUtility.GetString("eErrorHandleMode_Skip_All"));
                    m_EnumToStringHashtable.Add(eErrorHandleMode.Skip_Missing_Vial, ResourceUtility.GetString("eErrorHandleMode_Skip_Missing_Vial"));
                    m_EnumToStringHashtable.Add(eErrorHandleMode.Stop, ResourceUtility.GetString("eErrorHandleMode_Stop"));
                    m_EnumToStringHashtable.Add(eHandShakeSignal.H_L, ResourceUtility.GetString("eHandShakeSignal_H_L"));
                    m_EnumToStringHashtable.Add(eHandShakeSignal.L_H, ResourceUtility.GetString("eHandShakeSignal_L_H"));
                    m_EnumToStringHashtable.Add(eHandShakeSignal.None, ResourceUtility.GetString("eHandShakeSignal_None"));
                    m_EnumToStringHashtable.Add(eEnableDisable.Disable, ResourceUtility.GetString("eEnableDisable_Disable"));
                    m_EnumToStringHashtable.Add(eEnableDisable.Enable, ResourceUtility.GetString("eEnableDisable_Enable"));
                    m_EnumToStringHashtable.Add(eInjectionPort.Injector_A, ResourceUtility.GetString("eInjectionPort_Injector_A"));
                    m_EnumToStringHashtable.Add(eInjectionPort.Injector_B, ResourceUtility.GetString("eInjectionPort_Injector_B"));
                    m_EnumToStringHashtable.Add(eInjectionPort.Injector_C, ResourceUtility.GetString("eInjectionPort_Injector_C"));
                    m_EnumToStringHashtable.Add(eInjectionPort.Injector_D, ResourceUtility.GetString("eInjectionPort_Injector_D"));
                    // These share the member names Injector_A to Injector_D with eInjectionPort.
                    // They are still distinct keys because the enum types differ, and their texts
                    // come from separate resource keys.
                    m_EnumToStringHashtable.Add(eSPMEConditioningPort.Injector_A, ResourceUtility.GetString("eSPMEConditioningPort_Injector_A"));
                    m_EnumToStringHashtable.Add(eSPMEConditioningPort.Injector_B, ResourceUtility.GetString("eSPMEConditioningPort_Injector_B"));
                    m_EnumToStringHashtable.Add(eSPMEConditioningPort.Injector_C, ResourceUtility.GetString("eSPMEConditioningPort_Injector_C"));
                    m_EnumToStringHashtable.Add(eSPMEConditioningPort.Injector_D, ResourceUtility.GetString("eSPMEConditioningPort_Injector_D"));
                    m_EnumToStringHashtable.Add(eSPMEConditioningPort.Fiber_Conditioning, ResourceUtility.GetString("eSPMEConditioningPort_Fiber_Conditioning"));
                    m_EnumToStringHashtable.Add(eSPMEConditioningPort.None, ResourceUtility.GetString("eSPMEConditioningPort_None"));
                    m_EnumToStringHashtable.Add(eInjectionType.Single, ResourceUtility.GetString("eInjectionType_Single"));
                    m_EnumToStringHashtable.Add(eInjectionType.Double, ResourceUtility.GetString("eInjectionType_Double"));


                    // Menu command members are reached through Definitions, but their resource
                    // keys start with eMenuCommandID_ alone, without the outer class name.
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.None, ResourceUtility.GetString("eMenuCommandID_None"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.None_LS, ResourceUtility.GetString("eMenuCommandID_None_LS"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.GetMethodFromAS, ResourceUtility.GetString("eMenuCommandID_GetMethodFromAS"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.SendMethodToAS, ResourceUtility.GetString("eMenuCommandID_SendMethodToAS"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.NewMethodTemplate, ResourceUtility.GetString("eMenuCommandID_NewMethodTemplate"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.LoadMethodTemplate, ResourceUtility.GetString("eMenuCommandID_LoadMethodTemplate"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.SaveMethodTemplate, ResourceUtility.GetString("eMenuCommandID_SaveMethodTemplate"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.LoadCustomMethod, ResourceUtility.GetString("eMenuCommandID_LoadCustomMethod"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.StartSyringeOfflineCleanCycle, ResourceUtility.GetString("eMenuCommandID_StartSyringeOfflineCleanCycle"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.InjectOfflineSample, ResourceUtility.GetString("eMenuCommandID_InjectOfflineSample"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.StopASOperation, ResourceUtility.GetString("eMenuCommandID_StopASOperation"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ManualOfflineCommand, ResourceUtility.GetString("eMenuCommandID_ManualOfflineCommand"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ValidateMethod, ResourceUtility.GetString("eMenuCommandID_ValidateMethod"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.EditMethodConfiguration, ResourceUtility.GetString("eMenuCommandID_EditMethodConfiguration"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ShowStatusView, ResourceUtility.GetString("eMenuCommandID_ShowStatusView"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ShowVirtualTerminal, ResourceUtility.GetString("eMenuCommandID_ShowVirtualTerminal"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ShowSamplerView, ResourceUtility.GetString("eMenuCommandID_ShowSamplerView"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ShowTrayConfiguration, ResourceUtility.GetString("eMenuCommandID_ShowTrayConfiguration"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ShowSyringeConfiguration, ResourceUtility.GetString("eMenuCommandID_ShowSyringeConfiguration"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ShowSyringeConfigurationLS, ResourceUtility.GetString("eMenuCommandID_ShowSyringeConfigurationLS"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.StartLCInjPortCleanCycleOffline, ResourceUtility.GetString("eMenuCommandID_StartLCInjPortCleanCycleOffline"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.StartFiberConditioningCycleOffline, ResourceUtility.GetString("eMenuCommandID_StartFiberConditioningCycleOffline"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.ReadBarCode, ResourceUtility.GetString("eMenuCommandID_ReadBarCode"));
                    m_EnumToStringHashtable.Add(Definitions.eMenuCommandID.StartITEXConditioningCycleOffline, ResourceUtility.GetString("eMenuCommandID_StartITEXConditioningCycleOffline"));
                    m_EnumToStringHashtable.Add(eInjectorType.None, ResourceUtility.GetString("eInjectorType_None"));
                    m_EnumToStringHashtable.Add(eInjectorType.SSL, ResourceUtility.GetString("eInjectorType_SSL"));
                    m_EnumToStringHashtable.Add(eInjectorType.SSL_Merlin, ResourceUtility.GetString("eInjectorType_SSL_Merlin"));
                    m_EnumToStringHashtable.Add(eInjectorType.OC, ResourceUtility.GetString("eInjectorType_OC"));
                    m_EnumToStringHashtable.Add(eInjectorType.OC_LV, ResourceUtility.GetString("eInjectorType_OC_LV"));
                    m_EnumToStringHashtable.Add(eInjectorType.PTV, ResourceUtility.GetString("eInjectorType_PTV"));
                    m_EnumToStringHashtable.Add(eInjectorType.PTV_Merlin, ResourceUtility.GetString("eInjectorType_PTV_Merlin"));
                    m_EnumToStringHashtable.Add(eInjectorType.PTV_LV, ResourceUtility.GetString("eInjectorType_PTV_LV"));
                    m_EnumToStringHashtable.Add(eInjectorType.PTV_LV_Merlin, ResourceUtility.GetString("eInjectorType_PTV_LV_Merlin"));
                    m_EnumToStringHashtable.Add(eInjectorType.PKD, ResourceUtility.GetString("eInjectorType_PKD"));
                    m_EnumToStringHashtable.Add(eInjectorType.PPKD, ResourceUtility.GetString("eInjectorType_PPKD"));
                    m_EnumToStringHashtable.Add(eInjectorType.Front, ResourceUtility.GetString("eInjectorType_Front"));
                    m_EnumToStringHashtable.Add(eInjectorType.Back, ResourceUtility.GetString("eInjectorType_Back"));
                    m_EnumToStringHashtable.Add(eInjectorType.Front2, ResourceUtility.GetString("eInjectorType_Front2"));
                    m_EnumToStringHashtable.Add(eInjectorType.Back2, ResourceUtility.GetString("eInjectorType_Back2"));
                    m_EnumToStringHashtable.Add(eInjectorType.Other, ResourceUtility.GetString("eInjectorType_Other"));
                    m_EnumToStringHashtable.Add(eInjectorType.Present, ResourceUtility.GetString("eInjectorType_Present"));
                    m_EnumToStringHashtable.Add(eInjectorType.Conditioning, ResourceUtility.GetString("eInjectorType_Conditioning"));
                    m_EnumToStringHashtable.Add(eCooledHeatedTrayType.None, ResourceUtility.GetString("eCooledHeatedTrayType_None"));
                    m_EnumToStringHashtable.Add(eCooledHeatedTrayType.Primary, ResourceUtility.GetString("eCooledHeatedTrayType_Primary"));
                    m_EnumToStringHashtable.Add(eCooledHeatedTrayType.Secondary, ResourceUtility.GetString("eCooledHeatedTrayType_Secondary"));
                    m_EnumToStringHashtable.Add(eCooledHeatedTrayType.Primary_Secondary, ResourceUtility.GetString("eCooledHeatedTrayType_Primary_Secondary"));
                    m_EnumToStringHashtable.Add(eSyringeType.Unknown, ResourceUtility.GetString("eSyringeType_Unknown"));
                    m_EnumToStringHashtable.Add(eSyringeType.Liquid, ResourceUtility.GetString("eSyringeType_Liquid"));
                    m_EnumToStringHashtable.Add(eSyringeType.Gas, ResourceUtility.GetString("eSyringeType_Gas"));
                    m_EnumToStringHashtable.Add(eSyringeType.Fiber, ResourceUtility.GetString("eSyringeType_Fiber"));
                    // The member is Itex but its resource key is spelled eSyringeType_ITEX. The
                    // key is a literal, not built from the member name, so renaming one side does
                    // not change the other.
                    m_EnumToStringHashtable.Add(eSyringeType.Itex, ResourceUtility.GetString("eSyringeType_ITEX"));
                    m_EnumToStringHashtable.Add(eSamplingMode.Auto, ResourceUtility.GetString("eSamplingMode_Auto"));
                    m_EnumToStringHashtable.Add(eSamplingMode.Custom, ResourceUtility.GetString("eSamplingMode_Custom"));
                    m_EnumToStringHashtable.Add(eSamplingDepthModeHS.Standard, ResourceUtility.GetString("eSamplingDepthModeHS_Standard"));
                    m_EnumToStringHashtable.Add(eSamplingDepthModeHS.Custom, ResourceUtility.GetString("eSamplingDepthModeHS_Custom"));
                    m_EnumToStringHashtable.Add(eInjectionDepthMode.Standard, ResourceUtility.GetString("eInjectionDepthMode_Standard"));
                    m_EnumToStringHashtable.Add(eInjectionDepthMode.Minimum, ResourceUtility.GetString("eInjectionDepthMode_Minimum"));
                    m_EnumToStringHashtable.Add(eInjectionDepthMode.Custom, ResourceUtility.GetString("eInjectionDepthMode_Custom"));
                    m_EnumToStringHashtable.Add(eRapidMode.Disable, ResourceUtility.GetString("eRapidMode_Disable"));
                    m_EnumToStringHashtable.Add(eRapidMode.After_Sample_Rinse, ResourceUtility.GetString("eRapidMode_After_Sample_Rinse"));
                    m_EnumToStringHashtable.Add(eRapidMode.After_Bubble_Elimination, ResourceUtility.GetString("eRapidMode_After_Bubble_Elimination"));
                    m_EnumToStringHashtable.Add(eRapidMode.At_Injector_Port, ResourceUtility.GetString("eRapidMode_At_Injector_Port"));
                    m_EnumToStringHashtable.Add(eConfirmationMode.Confirmation, ResourceUtility.GetString("eConfirmationMode_Confirmation"));
                    m_EnumToStringHashtable.Add(eConfirmationMode.Double_Pro, ResourceUtility.GetString("eConfirmationMode_Double_Pro"));
                    m_EnumToStringHashtable.Add(eSolventNumber.Single, ResourceUtility.GetString("eSolventNumber_Single"));
                    m_EnumToStringHashtable.Add(eSolventNumber.Multiple, ResourceUtility.GetString("eSolventNumber_Multiple"));
                    // Several sync-mode enums share member names such as Standard, Anticipated and
                    // Delayed. That is fine for keys, but identical texts would make StringToEnum
                    // hand the same name to EnumParse<T> whichever enum the text came from.
                    m_EnumToStringHashtable.Add(eGCSyncMode.Standard, ResourceUtility.GetString("eGCSyncMode_Standard"));
                    m_EnumToStringHashtable.Add(eGCSyncMode.Anticipated, ResourceUtility.GetString("eGCSyncMode_Anticipated"));
                    m_EnumToStringHashtable.Add(eGCSyncMode.Delayed, ResourceUtility.GetString("eGCSyncMode_Delayed"));
                    m_EnumToStringHashtable.Add(eGCSyncMode.None, ResourceUtility.GetString("eGCSyncMode_None"));
                    m_EnumToStringHashtable.Add(eITEXGCSyncMode.Standard, ResourceUtility.GetString("eITEXGCSyncMode_Standard"));
                    m_EnumToStringHashtable.Add(eITEXGCSyncMode.Anticipated, ResourceUtility.GetString("eITEXGCSyncMode_Anticipated"));
                    m_EnumToStringHashtable.Add(eITEXGCSyncMode.Delayed, ResourceUtility.GetString("eITEXGCSyncMode_Delayed"));
                    m_EnumToStringHashtable.Add(eHSGCSyncMode.Normal, ResourceUtility.GetString("eHSGCSyncMode_Normal"));
                    m_EnumToStringHashtable.Add(eHSGCSyncMode.Anticipated, ResourceUtility.GetString("eHSGCSyncMode_Anticipated"));
                    m_EnumToStringHashtable.Add(eSPMEGCSyncMode.WhenNeedleEnterInj, ResourceUtility.GetString("eSPMEGCSyncMode_WhenNeedleEnterInj"));
                    m_EnumToStringHashtable.Add(eSPMEGCSyncMode.Delayed, ResourceUtility.GetString("eSPMEGCSyncMode_Delayed"));
                    m_EnumToStringHashtable.Add(eTrayType.Tray, ResourceUtility.GetString("eTrayType_Tray"));
                    m_EnumToStringHashtable.Add(eTrayType.Standard, ResourceUtility.GetString("eTrayType_Standard"));
                    m_EnumToStringHashtable.Add(eTrayType.Large_Volume, ResourceUtility.GetString("eTrayType_Large_Volume"));
                    // Wash frequency members carry their number in the name, e.g. WF_25.
                    // EnumToString maps them to resource text, and StringToEnum passes the name
                    // WF_25 back for parsing.
                    m_EnumToStringHashtable.Add(eWashFrequency.WF_Never, ResourceUtility.GetString("eWashFrequency_WF_Never"));
                    m_EnumToStringHashtable.Add(eWashFrequency.WF_1, ResourceUtility.GetString("eWashFrequency_WF_1"));
                    m_EnumToStringHashtable.Add(eWashFrequency.WF_5, ResourceUtility.GetString("eWashFrequency_WF_5"));
                    m_EnumToStringHashtable.Add(eWashFrequency.WF_10, ResourceUtility.GetString("eWashFrequency_WF_10"));
                    m_EnumToStringHashtable.Add(eWashFrequency.WF_25, ResourceUtility.GetString("eWashFrequency_WF_25"));
                    m_EnumToStringHashtable.Add(eWashFrequency.WF_50, ResourceUtility.GetString("eWashFrequency_WF_50"));
                    m_EnumToStringHashtable.Add(eOnOff.On, ResourceUtility.GetString("eOnOff_On"));
                    m_EnumToStringHashtable.Add(eOnOff.Off, ResourceUtility.GetString("eOnOff_Off"));
                    m_EnumToStringHashtable.Add(eIncubationMode.Constant, ResourceUtility.GetString("eIncubationMode_Constant"));
                    m_EnumToStringHashtable.Add(eIncubationMode.Progressive, ResourceUtility.GetString("eIncubationMode_Progressive"));
                    m_EnumToStringHashtable.Add(eIncubationMode.Multiple_Extraction, ResourceUtility.GetString("eIncubationMode_Multiple_Extraction"));
                    m_EnumToStringHashtable.Add(eIncubationMode.Double_Pro, ResourceUtility.GetString("eIncubationMode_Double_Pro"));
                    m_EnumToStringHashtable.Add(eSPMEIncubationMode.Constant, ResourceUtility.GetString("eSPMEIncubationMode_Constant"));
                    m_EnumToStringHashtable.Add(eSPMEIncubationMode.Progressive, ResourceUtility.GetString("eSPMEIncubationMode_Progressive"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumber.None, ResourceUtility.GetString("eSolventSeqNumber_None"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumber.A, ResourceUtility.GetString("eSolventSeqNumber_A"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumber.B, ResourceUtility.GetString("eSolventSeqNumber_B"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumber.C, ResourceUtility.GetString("eSolventSeqNumber_C"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumber.D, ResourceUtility.GetString("eSolventSeqNumber_D"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumberSPME.A, ResourceUtility.GetString("eSolventSeqNumberSPME_A"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumberSPME.B, ResourceUtility.GetString("eSolventSeqNumberSPME_B"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumberSPME.C, ResourceUtility.GetString("eSolventSeqNumberSPME_C"));
                    m_EnumToStringHashtable.Add(eSolventSeqNumberSPME.D, ResourceUtility.GetString("eSolventSeqNumberSPME_D"));
                    m_EnumToStringHashtable.Add(eWashStationType.Standard, ResourceUtility.GetString("eWashStationType_Standard"));
                    m_EnumToStringHashtable.Add(eWashStationType.Large_Volume, ResourceUtility.GetString("eWashStationType_Large_Volume"));
                    m_EnumToStringHashtable.Add(eWashStationType.Fast_Wash, ResourceUtility.GetString("eWashStationType_Fast_Wash"));
                    m_EnumToStringHashtable.Add(eModuleWashStationType.None, ResourceUtility.GetString("eModuleWashStationType_None"));
                    m_EnumToStringHashtable.Add(eModuleWashStationType.Standard, ResourceUtility.GetString("eModuleWashStationType_Standard"));
                    m_EnumToStringHashtable.Add(eModuleWashStationType.Large_Volume, ResourceUtility.GetString("eModuleWashStationType_Large_Volume"));
                    m_EnumToStringHashtable.Add(eModuleWashStationType.Fast_Wash, ResourceUtility.GetString("eModuleWashStationType_Fast_Wash"));
                    m_EnumToStringHashtable.Add(eModuleWaterRemovalStationType.None, ResourceUtility.GetString("eModuleWaterRemovalStationType_None"));
                    m_EnumToStringHashtable.Add(eModuleWaterRemovalStationType.WasteVial, ResourceUtility.GetString("eModuleWaterRemovalStationType_WasteVial"));
                    m_EnumToStringHashtable.Add(eModuleWaterRemovalStationType.ItemPosition, ResourceUtility.GetString("eModuleWaterRemovalStationType_ItemPosition"));
                    m_EnumToStringHashtable.Add(eSamplingDepthMode.Bottom, ResourceUtility.GetString("eSamplingDepthMode_Bottom"));
                    m_EnumToStringHashtable.Add(eSamplingDepthMode.Half, ResourceUtility.GetString("eSamplingDepthMode_Half"));
                    m_EnumToStringHashtable.Add(eSamplingDepthMode.Custom, ResourceUtility.GetString("eSamplingDepthMode_Custom"));
                    m_EnumToStringHashtable.Add(eSampleType.Non_Viscous, ResourceUtility.GetString("eSampleType_Non_Viscous"));
                    m_EnumToStringHashtable.Add(eSampleType.Viscous, ResourceUtility.GetString("eSampleType_Viscous"));
                    m_EnumToStringHashtable.Add(eSampleType.Custom, ResourceUtility.GetString("eSampleType_Custom"));

                    // Once every entry is added, the table's values and keys are copied into plain
                    // arrays for the reverse search in GetKeyOfString; one count sizes both
                    // arrays, so they have equal length.
                    ICollection objHashTableValues = m_EnumToStringHashtable.Values;
                    int iValCount = objHashTableValues.Count;

                    arrValues = new string[iValCount];
                    arrKeys = new Enum[iValCount];

                    // Hashtable returns Values and Keys in the same internal order, so copying
                    // both from index 0 keeps arrValues[i] paired with arrKeys[i]. That order is
                    // the table's internal bucket order, not the order of the Add calls above, so
                    // which entry wins in GetKeyOfString when texts repeat does not follow this
                    // listing.
                    m_EnumToStringHashtable.Values.CopyTo(arrValues,0);
                    // The arrays are a snapshot taken after the build; this class adds no entries
                    // to the table after this point, so they stay in step with it.
                    m_EnumToStringHashtable.Keys.CopyTo(arrKeys, 0);
                }
            }
            catch (Exception exp)
            {
                // A failure during the build is logged and not rethrown; callers carry on with
                // whatever state the fields reached. After a failed first build, the table may be
                // partial while arrValues and arrKeys are still null. StringToEnum then either
                // misses in ContainsValue or fails inside GetKeyOfString; both paths return
                // default(T).
                LogUtility.LogError(exp);
            }

        }
        #endregion
    }
}
