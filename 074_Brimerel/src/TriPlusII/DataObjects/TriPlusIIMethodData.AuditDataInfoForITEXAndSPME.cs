/*
 * Flattens the ITEX and SPME settings of a method object into ordered lists of AuditDataInfo
 * entries. Each entry is either a localized section heading or a labelled value with an optional
 * unit. Each method reads properties of this object and of FirstInjectorData; the SPME method also
 * reads PreWashData and PostWashData. Numbers are formatted with the culture-sensitive "n3"
 * pattern, and flags become localized Yes or No text. Entries appear in the order they are added,
 * so each heading must be added before the rows it introduces. Neither method changes any state;
 * the ITEX list always has the same shape, while the SPME list grows or shrinks with its mode and
 * option choices.
 */
using System;
using System.Collections.Generic;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Defines the sample preparation module method parameters for the Tripplus RSH (TriPlus 1).
    /// </summary>
    public partial class TriPlusIIMethodData : ICloneable
    {
        /// <summary>
        /// Builds the ITEX audit list in ten sections. No row is conditional: each flag adds
        /// exactly one row whose value is Yes or No, so the result always holds 50 entries, 10
        /// headings and 40 parameter rows, whatever the settings are. Timing and agitator on/off
        /// values come from the ITEX-prefixed properties on this object. AgitatorTemperature and
        /// the standby values are the same properties the SPME list reads. Most extraction, trap
        /// and injection values come from FirstInjectorData.
        /// </summary>
        public List<AuditDataInfo> GetAuditDataInfoForITEX()
        {
            // Create a List of AuditDataInfo as the base for the (indent) returned comment.
            var commentList = new List<AuditDataInfo>();

            // Headings use the single-argument constructor, with no value, unit or trailing
            // number. Every parameter row below ends with 1, which keeps headings and rows
            // distinguishable in the list.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_GeneralParameters")));
            // The port text comes from GetFirstInjectorString rather than from a formatted
            // property, so this row carries a value but no unit.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectorPort"),
                                                     GetFirstInjectorString(), 1));

            // "{0:n3}" gives exactly three decimals with group separators in the current culture.
            // For example, 12.5 becomes "12.500", and 1500 becomes "1,500.000" under en-US but
            // "1.500,000" under de-DE. The unit is passed separately and is never appended to the
            // value text.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnalysisTime"),
                                                     string.Format("{0:n3}", ITEXAnalysisTime), "min", 1));

            // From here on most values are read from FirstInjectorData. If it is null, the first
            // such access throws NullReferenceException and no list is returned.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleVolume"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexSampleVolume), "µL", 1));
            // Enum values are converted through EnumToStringUtility rather than ToString, so the
            // shown text depends on that utility. The numeric depth on the next row is listed
            // whichever mode is chosen.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingDepthInVial"),
                                                     EnumToStringUtility.EnumToString(FirstInjectorData.ItexSamplingDepthMode), 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingVialDepth"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexSamplingDepth), "mm", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationParameters")));
            // Incubation temperature uses the shared AgitatorTemperature property, the same one
            // the SPME list reports, so a change to it shows up in both audits.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTemperature"),
                                                     string.Format("{0:n3}", AgitatorTemperature), "°C", 1));
            // Both branches add a row with the same label and differ only in the localized Yes or
            // No value. The heater setting is therefore always recorded, and never left out when
            // false.
            if (HeatAgitatorFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"),
                                                         ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"),
                                                         ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            // Agitator on and off times are given in seconds, while incubation time below is in
            // minutes. These units are fixed literals here and are not read from the data.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOn"),
                                                     string.Format("{0:n3}", ITEXAgitatorOn), "s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOff"),
                                                     string.Format("{0:n3}", ITEXAgitatorOff), "s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTime"),
                                                     string.Format("{0:n3}", ITEXIncubationTime), "min", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionParameters")));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionVolume"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexExtractionVolume), "µL", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionAspirateFlow"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexExtractionAspirateFlow), "µL/s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionDispenseFlow"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexExtractionDispenseFlow), "µL/s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionPullupDelay"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexExtractionPullupDelay), "s", 1));
            // The stroke count uses plain "{0}" instead of "n3", so it shows no decimals or group
            // separators: 10 stays "10" rather than "10.000".
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionNumberOfStrokes"),
                                                     string.Format("{0}", FirstInjectorData.ItexExtractionNumberOfStrokes), 1));
            // The prefill ratio is labelled with "%" as its unit, but the value is printed as
            // stored, with no scaling by 100.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PrefillRatio"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexPrefillRatio), "%", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeParameters")));
            // The three trap temperatures (pre-cleaning, extraction, post-cleaning) are listed
            // first, then the three times (pre-cleaning, purge, post-cleaning). All of these rows
            // are present whatever their values.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeTemperature"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexSyringeTemperature), "°C", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPreCleaningTemp"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexTrapPreCleaningTemp), "°C", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapExtractionTemp"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexTrapExtractionTemp), "°C", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPostCleaningTemp"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexTrapPostCleaningTemp), "°C", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPreCleaningTime"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexTrapPreCleaningTime), "s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPurgeTime"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexTrapPurgeTime), "s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPostCleaningTime"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexTrapPostCleaningTime), "s", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionParameters")));
            // The InjectionSpeed label key is shared with the SPME list, where it is paired with
            // mm/s; here the same label is shown with µL/s.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionSpeed"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexInjectionSpeed), "µL/s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexInjectionDepth), "mm", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionTemperature"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexInjectionTemperature), "°C", 1));
            // The penetration speed row reads ItexInjectorSpeed, whose name does not mention
            // penetration.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PenetrationSpeed"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexInjectorSpeed), "mm/s", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WaitForReadinessParameters")));
            // The ITEX list records both the syringe and the agitator readiness waits, while the
            // SPME list records only the agitator one.
            if (SyringeWaitForReadinessFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeWaitForReadiness"),
                                                     ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeWaitForReadiness"),
                                                     ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            if (AgitatorWaitForReadinessFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"),
                                                     ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"),
                                                     ResourceUtility.GetString("Method_Parameter_No"), 1));
            }

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StandbyTemperatureParameters")));
            // Each standby setting pairs a Yes/No flag row with its temperature row. The
            // temperature is listed even when its flag is false, so a disabled standby still shows
            // its stored value.
            if (AgitatorStandbyTempFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"),
                                                     ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"),
                                                     ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTemp"),
                                                     string.Format("{0:n3}", AgitatorStandbyTemp), "°C", 1));
            if (SyringeStandbyTempFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeStandbyTempFlag"),
                                                     ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeStandbyTempFlag"),
                                                     ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeStandbyTemp"),
                                                     string.Format("{0:n3}", SyringeStandbyTemp), "°C", 1));
            if (TrapStandbyTempFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapStandbyTempFlag"),
                                                     ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapStandbyTempFlag"),
                                                     ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapStandbyTemp"),
                                                     string.Format("{0:n3}", TrapStandbyTemp), "°C", 1));

            // The sync mode and the anticipated time each sit under their own heading, giving two
            // one-row sections.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyncMode")));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StartSyncMode"),
                                                     EnumToStringUtility.EnumToString(ITEXSynchroType), 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnticipatedSyncBeforeEndOfIncubationTime")));
            // AnticipatedEndIncubationTime is listed in minutes whatever sync mode was selected
            // above.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnticipatedTime"),
                                                     string.Format("{0:n3}", AnticipatedEndIncubationTime), "min", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WaterRemovalParameters")));
            // Water removal follows the same rule as the standby settings: trap temperature and
            // purge time are listed even when removal is disabled.
            if (FirstInjectorData.ItexEnableWaterRemoval)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnableWaterRemoval"),
                                                     ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnableWaterRemoval"),
                                                     ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WaterRemovalTrapTemp"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexWaterRemovalTrapTemp), "°C", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WaterRemovalPurgeTime"),
                                                     string.Format("{0:n3}", FirstInjectorData.ItexWaterRemovalPurgeTime), "s", 1));

            // A new list is built on every call, so a caller can change the returned list without
            // touching this method data.
            return commentList;
        }

        /// <summary>
        /// Builds the SPME audit list in eleven sections. Unlike the ITEX list, its length varies
        /// from 34 entries to 46 when every optional row appears. Extra rows are added only for the
        /// progressive incubation mode, a conditioning port, a derivatization vial, and enabled
        /// pre- or post-injection washes. FirstInjectorData, PreWashData and PostWashData must all
        /// be non-null. Timing and agitator values come from unprefixed properties such as
        /// AnalysisTime and AgitatorOn, not the ITEX-prefixed ones.
        /// </summary>
        public List<AuditDataInfo> GetAuditDataInfoForSPME()
        {
            // Create a List of AuditDataInfo as the base for the (indent) returned comment.
            var commentList = new List<AuditDataInfo>();

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_GeneralParameters")));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectorPort"),
                                                     GetFirstInjectorString(), 1));
            // The incubation mode row is written before the mode is tested, so the mode is
            // recorded even when the extra time row below is skipped.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationMode"),
                                                     EnumToStringUtility.EnumToString(SPMEIncubationMode), 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnalysisTime"),
                                                     string.Format("{0:n3}", AnalysisTime), "min", 1));
            // Only Progressive adds ProgressiveIncubationTime. For any other mode that value is
            // not listed at all, and the general section has five rows instead of six.
            if(SPMEIncubationMode == eSPMEIncubationMode.Progressive)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ProgressiveIncTime"),
                                                         string.Format("{0:n3}", ProgressiveIncubationTime), "min", 1));
            }
            // Sampling depth reads the SPME-prefixed fields of FirstInjectorData. These are
            // separate from the Itex fields the ITEX list shows under the same labels.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingDepthInVial"),
                                                     EnumToStringUtility.EnumToString(FirstInjectorData.SPMESamplingDepthMode), 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingVialDepth"),
                                                     string.Format("{0:n3}", FirstInjectorData.SPMESamplingDepth), "mm", 1));
            
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationParameters")));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTemperature"),
                                                     string.Format("{0:n3}", AgitatorTemperature), "°C", 1));
            if(HeatAgitatorFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"),
                                                         ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"),
                                                         ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            // Agitator on/off and incubation time read AgitatorOn, AgitatorOff and IncubationTime.
            // The temperature and heater rows above read the same properties as the ITEX list.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOn"),
                                                     string.Format("{0:n3}", AgitatorOn), "s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOff"),
                                                     string.Format("{0:n3}", AgitatorOff), "s", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTime"),
                                                     string.Format("{0:n3}", IncubationTime), "min", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionParameters")));
            // Depth is written before speed here, the reverse of the ITEX order. The shared
            // InjectionSpeed label is paired with mm/s in this list.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth"),
                                                     string.Format("{0:n3}", FirstInjectorData.SPMEInjectorDepth), "mm", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionSpeed"),
                                                     string.Format("{0:n3}", FirstInjectorData.SPMEInjectorSpeed), "mm/s", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SPMEParameters")));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionTime"),
                                                     string.Format("{0:n3}", SPMEExtractTime), "min", 1));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DesorptionTime"),
                                                     string.Format("{0:n3}", FirstInjectorData.SPMEDesorbTime), "min", 1));
            // The conditioning port is shown through GetConditioningPortString, and the port value
            // then decides which rows follow. None adds nothing; Fiber_Conditioning adds the
            // pre-conditioning time, the post-conditioning time and a temperature; any other port
            // adds just the two times.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ConditioningStation"),
                                                     GetConditioningPortString(), 1));
            if(FirstInjectorData.SPMEConditioningPort != eSPMEConditioningPort.None)
            {
                // Pre-conditioning reads SPMEPreConditioningDesorbTime, while post-conditioning
                // reads SPMEConditioningDesorbTime.
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreConditioningTime"),
                                                         string.Format("{0:n3}", FirstInjectorData.SPMEPreConditioningDesorbTime), "min", 1));
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostConditioningTime"),
                                                         string.Format("{0:n3}", FirstInjectorData.SPMEConditioningDesorbTime), "min", 1));
            }
            // This test is independent of the one above. Because Fiber_Conditioning differs from
            // None, the temperature row always lands after both time rows.
            if (FirstInjectorData.SPMEConditioningPort == eSPMEConditioningPort.Fiber_Conditioning)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FiberCondPortTemperature"),
                                                         string.Format("{0:n3}", FirstInjectorData.SPMEConditioningTemperature), "°C", 1));
            }
            
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyncMode")));
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StartSyncMode"),
                                                     EnumToStringUtility.EnumToString(SPMESynchroMode), 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Derivatization")));
            // The derivatization vial row always appears and reads SMPEIntStandardVial. When its
            // value is None, the adsorption time and depth rows below are left out.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationVial"),
                                                     EnumToStringUtility.EnumToString(FirstInjectorData.SMPEIntStandardVial), 1));
            if(FirstInjectorData.SMPEIntStandardVial != eSolventSeqNumber.None)
            {
                    // The adsorption time is taken from GetSMPEIntStandardAdjTime rather than a
                    // field, so whatever that method returns is what the audit records.
                    commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationAdsTime"),
                                                             string.Format("{0:n3}", GetSMPEIntStandardAdjTime()), "min", 1));
                    commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationDepth"),
                                                             string.Format("{0:n3}", FirstInjectorData.SPMEIntStandardPenetrationDepth), "mm", 1));
            }

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AdvancedParameters")));
            // NeedleSpeedInVial belongs to this object, not to FirstInjectorData, and is the only
            // row in the advanced section.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_NeedleSpeedIntoVial"),
                                                     string.Format("{0:n3}", NeedleSpeedInVial),
                                                     "mm/s", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WaitForReadinessParameters")));
            // Only the agitator readiness wait is recorded for SPME. SyringeWaitForReadinessFlag,
            // which the ITEX list reports, gets no row here.
            if (AgitatorWaitForReadinessFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"),
                                                     ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"),
                                                     ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StandbyTemperatureParameters")));
            // Only the agitator standby pair is listed for SPME; the syringe and trap standby
            // settings shown in the ITEX list are not included. As in ITEX, the temperature row
            // follows the flag row whatever the flag's value.
            if (AgitatorStandbyTempFlag)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"),
                                                     ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"),
                                                     ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTemp"),
                                                     string.Format("{0:n3}", AgitatorStandbyTemp), "°C", 1));

            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionWashesParameters")));
            // When washing is enabled, the section gets four rows: Yes, then SPMEInjectionSolventA
            // under the solvent sequence label, the depth in mm and the time in seconds. When
            // washing is disabled, only the No row is added, so the solvent, depth and time are
            // not recorded.
            if(PreWashData.IsWash)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IsWash"),
                                                         ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventsWashSequence"),
                                                         EnumToStringUtility.EnumToString(PreWashData.SPMEInjectionSolventA), 1));
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashSolventDepth"),
                                                         string.Format("{0:n3}", PreWashData.WashSolventDepth), "mm", 1));
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashTime"),
                                                         string.Format("{0:n3}", PreWashData.WashTime), "s", 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IsWash"),
                                                         ResourceUtility.GetString("Method_Parameter_No"), 1));
            }

            // The post-injection section reuses the pre-injection label keys but reads
            // PostWashData. Only the heading just above tells the two sections apart in the
            // output.
            commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionWashesParameters")));
            if (PostWashData.IsWash)
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IsWash"),
                                                         ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventsWashSequence"),
                                                         EnumToStringUtility.EnumToString(PostWashData.SPMEInjectionSolventA), 1));
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashSolventDepth"),
                                                         string.Format("{0:n3}", PostWashData.WashSolventDepth), "mm", 1));
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashTime"),
                                                         string.Format("{0:n3}", PostWashData.WashTime), "s", 1));
            }
            else
            {
                commentList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IsWash"),
                                                         ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            // As with the ITEX list, the result is a new list whose order is the insertion order
            // above.
            return commentList;
        }
    }
}
