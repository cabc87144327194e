/*
 * Compares an ITEX method against an earlier copy and builds one audit entry for each parameter
 * whose value differs. Each entry is an AuditDataInfo that holds a localized label, with a unit
 * suffix where one applies, followed by the current value and then the original value, both
 * rendered as text. Some values come from this object directly and some from its
 * FirstInjectorData, and the same properties are read from the original. The order of the checks
 * below fixes the order of the returned entries, and a method with no changes yields an empty
 * list.
 */
namespace Brimerel.TriPlusII.DataObjects
{
    using System;
    using System.Collections.Generic;
    using Brimerel.TriPlusII.Utilities;
    
    public partial class TriPlusIIMethodData : ICloneable
    {
        /// <summary>
        /// Get all the audit line that need to be displayed
        /// </summary>
        /// <param name="originalMethod">The original pal method to compare</param>
        /// <returns>List of audit strings</returns>
        private List<AuditDataInfo> GetAuditLinesForITEX(TriPlusIIMethodData originalMethod)
        {
            // The list starts empty and only ever grows through Add inside a failed equality
            // check. Nothing is removed or sorted afterwards, so a caller sees the entries in the
            // order the checks appear. originalMethod is dereferenced without a null check, so it
            // must be supplied.
            List<AuditDataInfo> auditStrings = new List<AuditDataInfo>();

            // The injector is compared as text, not as an object, so two methods whose injectors
            // produce the same string are treated as unchanged.
            string firstInjectorString = GetFirstInjectorString();
            string originalMethodFirstInjector = originalMethod.GetFirstInjectorString();
            // The third argument makes the comparison ignore case, so "Front" and "front" give 0
            // and add no entry. string.Compare also accepts null: two nulls compare equal, and a
            // null against any string compares as different, so either side may be null here.
            int iCompareResult = string.Compare(firstInjectorString, originalMethodFirstInjector, true);
            if (iCompareResult != 0)
            {
                // The argument order is label, current value, original value. Every entry below
                // uses the same order, and it must be kept if the display relies on it.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionPort"), firstInjectorString, originalMethodFirstInjector));
            }

            // The comparison uses the raw value, but the display rounds to three decimals. Two
            // values that differ only past the third decimal therefore still produce an entry
            // whose two texts read the same; for example, 1.0001 and 1.0004 both show as "1.000".
            if (FirstInjectorData.ItexSampleVolume != originalMethod.FirstInjectorData.ItexSampleVolume)
            {
                // The unit is appended to the localized label, giving text like "label (µL)". The
                // "{0:n3}" format uses the current culture, adds group separators and always shows
                // three decimals, so 1234.5 appears as "1,234.500" under an English culture.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleVolume") + " (" + "µL" + ")", string.Format("{0:n3}", FirstInjectorData.ItexSampleVolume), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexSampleVolume)));
            }
            if (FirstInjectorData.ItexExtractionVolume != originalMethod.FirstInjectorData.ItexExtractionVolume)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionVolume") + " (" + "µL" + ")", string.Format("{0:n3}", FirstInjectorData.ItexExtractionVolume), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexExtractionVolume)));
            }
            if (FirstInjectorData.ItexExtractionAspirateFlow != originalMethod.FirstInjectorData.ItexExtractionAspirateFlow)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionAspirateFlow") + " (" + "µL/s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexExtractionAspirateFlow), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexExtractionAspirateFlow)));
            }
            if (FirstInjectorData.ItexExtractionDispenseFlow != originalMethod.FirstInjectorData.ItexExtractionDispenseFlow)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionDispenseFlow") + " (" + "µL/s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexExtractionDispenseFlow), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexExtractionDispenseFlow)));
            }
            if (FirstInjectorData.ItexExtractionPullupDelay != originalMethod.FirstInjectorData.ItexExtractionPullupDelay)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionPullupDelay") + " (" + "s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexExtractionPullupDelay), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexExtractionPullupDelay)));
            }
            if (FirstInjectorData.ItexExtractionNumberOfStrokes != originalMethod.FirstInjectorData.ItexExtractionNumberOfStrokes)
            {
                // The stroke count is formatted with plain "{0}" rather than "n3", so it shows no
                // fixed decimals and no group separator.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionNumberOfStrokes"), string.Format("{0}", FirstInjectorData.ItexExtractionNumberOfStrokes), string.Format("{0}", originalMethod.FirstInjectorData.ItexExtractionNumberOfStrokes)));
            }
            if (FirstInjectorData.ItexPrefillRatio != originalMethod.FirstInjectorData.ItexPrefillRatio)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PrefillRatio") + " (" + "%" + ")", string.Format("{0:n3}", FirstInjectorData.ItexPrefillRatio), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexPrefillRatio)));
            }
            // Analysis time is read from the method itself rather than from FirstInjectorData, so
            // this check covers a different object than the injector checks around it.
            if (ITEXAnalysisTime != originalMethod.ITEXAnalysisTime)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnalysisTime") + " (" + "min" + ")", string.Format("{0:n3}", ITEXAnalysisTime), string.Format("{0:n3}", originalMethod.ITEXAnalysisTime)));
            }
            if (FirstInjectorData.HSFillingCounts != originalMethod.FirstInjectorData.HSFillingCounts)
            {
                // The filling count goes through ToString() with no format, the same as "{0}"
                // above, so it shows no forced decimals.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnrichmentsCount"), FirstInjectorData.HSFillingCounts.ToString(), originalMethod.FirstInjectorData.HSFillingCounts.ToString()));
            }
            if (FirstInjectorData.HSFillingDelay != originalMethod.FirstInjectorData.HSFillingDelay)
            {
                // The unit is written inline as " (min)" instead of being built from pieces. The
                // resulting label shape is the same as the other entries.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnrichmentsDelay") + " (min)", string.Format("{0:n3}", FirstInjectorData.HSFillingDelay), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSFillingDelay)));
            }
            // Venting time is another property of the method itself, compared and shown in seconds
            // with three decimals.
            if (MHEVentingTime != originalMethod.MHEVentingTime)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_MultipleExtVentingTime") + " (" + "s" + ")", string.Format("{0:n3}", MHEVentingTime), string.Format("{0:n3}", originalMethod.MHEVentingTime)));
            }
            if (FirstInjectorData.ItexSamplingDepthMode != originalMethod.FirstInjectorData.ItexSamplingDepthMode)
            {
                // Enum values go through EnumToStringUtility on both sides, so the entry shows
                // whatever text that utility returns rather than the raw enum name.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingDepthInVial"), EnumToStringUtility.EnumToString(FirstInjectorData.ItexSamplingDepthMode), EnumToStringUtility.EnumToString(originalMethod.FirstInjectorData.ItexSamplingDepthMode)));
            }
            // Sampling depth is checked separately from the depth mode above. A change to either
            // one adds its own entry, and changing both adds two.
            if (FirstInjectorData.ItexSamplingDepth != originalMethod.FirstInjectorData.ItexSamplingDepth)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingVialDepth") + " (" + "mm" + ")", string.Format("{0:n3}", FirstInjectorData.ItexSamplingDepth), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexSamplingDepth)));
            }
            // The incubation temperature entry reads AgitatorTemperature from the method itself.
            if (AgitatorTemperature != originalMethod.AgitatorTemperature)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTemperature") + " (" + "°C" + ")", string.Format("{0:n3}", AgitatorTemperature), string.Format("{0:n3}", originalMethod.AgitatorTemperature)));
            }
            if (ITEXAgitatorOn != originalMethod.ITEXAgitatorOn)
            {
                // The agitator on and off times are formatted with "n3" and labelled in seconds,
                // the same as the other time values here.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOn") + " (" + "s" + ")", string.Format("{0:n3}", ITEXAgitatorOn), string.Format("{0:n3}", originalMethod.ITEXAgitatorOn)));
            }
            if (ITEXAgitatorOff != originalMethod.ITEXAgitatorOff)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOff") + " (" + "s" + ")", string.Format("{0:n3}", ITEXAgitatorOff), string.Format("{0:n3}", originalMethod.ITEXAgitatorOff)));
            }
            // The incubation time entry reads the method-level ITEXIncubationTime and is labelled
            // in minutes.
            if (ITEXIncubationTime != originalMethod.ITEXIncubationTime)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTime") + " (" + "min" + ")", string.Format("{0:n3}", ITEXIncubationTime), string.Format("{0:n3}", originalMethod.ITEXIncubationTime)));
            }
            if (FirstInjectorData.ItexSyringeTemperature != originalMethod.FirstInjectorData.ItexSyringeTemperature)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeTemperature") + " (" + "°C" + ")", string.Format("{0:n3}", FirstInjectorData.ItexSyringeTemperature), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexSyringeTemperature)));
            }
            // The trap checks follow a fixed sequence: pre-cleaning, post-cleaning and extraction
            // temperatures, then pre-cleaning, purge and post-cleaning times. Each adds its own
            // entry when changed.
            if (FirstInjectorData.ItexTrapPreCleaningTemp != originalMethod.FirstInjectorData.ItexTrapPreCleaningTemp)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPreCleaningTemp") + " (" + "°C" + ")", string.Format("{0:n3}", FirstInjectorData.ItexTrapPreCleaningTemp), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexTrapPreCleaningTemp)));
            }
            if (FirstInjectorData.ItexTrapPostCleaningTemp != originalMethod.FirstInjectorData.ItexTrapPostCleaningTemp)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPostCleaningTemp") + " (" + "°C" + ")", string.Format("{0:n3}", FirstInjectorData.ItexTrapPostCleaningTemp), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexTrapPostCleaningTemp)));
            }
            if (FirstInjectorData.ItexTrapExtractionTemp != originalMethod.FirstInjectorData.ItexTrapExtractionTemp)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapExtractionTemp") + " (" + "°C" + ")", string.Format("{0:n3}", FirstInjectorData.ItexTrapExtractionTemp), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexTrapExtractionTemp)));
            }
            if (FirstInjectorData.ItexTrapPreCleaningTime != originalMethod.FirstInjectorData.ItexTrapPreCleaningTime)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPreCleaningTime") + " (" + "s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexTrapPreCleaningTime), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexTrapPreCleaningTime)));
            }
            if (FirstInjectorData.ItexTrapPurgeTime != originalMethod.FirstInjectorData.ItexTrapPurgeTime)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPurgeTime") + " (" + "s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexTrapPurgeTime), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexTrapPurgeTime)));
            }
            if (FirstInjectorData.ItexTrapPostCleaningTime != originalMethod.FirstInjectorData.ItexTrapPostCleaningTime)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapPostCleaningTime") + " (" + "s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexTrapPostCleaningTime), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexTrapPostCleaningTime)));
            }
            // The injection speed is labelled in µL/s. It is a different property from
            // ItexInjectorSpeed below, which carries the penetration speed label and mm/s, so the
            // two must not be swapped.
            if (FirstInjectorData.ItexInjectionSpeed != originalMethod.FirstInjectorData.ItexInjectionSpeed)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionSpeed") + " (" + "µL/s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexInjectionSpeed), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexInjectionSpeed)));
            }
            if (FirstInjectorData.ItexInjectionDepth != originalMethod.FirstInjectorData.ItexInjectionDepth)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth") + " (" + "mm" + ")", string.Format("{0:n3}", FirstInjectorData.ItexInjectionDepth), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexInjectionDepth)));
            }
            if (FirstInjectorData.ItexInjectionTemperature != originalMethod.FirstInjectorData.ItexInjectionTemperature)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionTemperature") + " (" + "°C" + ")", string.Format("{0:n3}", FirstInjectorData.ItexInjectionTemperature), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexInjectionTemperature)));
            }
            if (FirstInjectorData.ItexInjectorSpeed != originalMethod.FirstInjectorData.ItexInjectorSpeed)
            {
                // ItexInjectorSpeed is shown under the PenetrationSpeed resource label, so the
                // label key and the property name differ here.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PenetrationSpeed") + " (" + "mm/s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexInjectorSpeed), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexInjectorSpeed)));
            }
            if (SyringeWaitForReadinessFlag != originalMethod.SyringeWaitForReadinessFlag)
            {
                // Flags are rendered as the localized Yes and No resources. An entry exists only
                // when the two flags differ, so one side always reads Yes and the other No.
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeWaitForReadiness"), SyringeWaitForReadinessFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), originalMethod.SyringeWaitForReadinessFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }
            if (AgitatorWaitForReadinessFlag != originalMethod.AgitatorWaitForReadinessFlag)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"), AgitatorWaitForReadinessFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), originalMethod.AgitatorWaitForReadinessFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }
            if (HeatAgitatorFlag != originalMethod.HeatAgitatorFlag)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"), HeatAgitatorFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), originalMethod.HeatAgitatorFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            // Each standby flag and its temperature are compared independently. A temperature
            // change is recorded even when the flag is off on both sides, and a flag change is
            // recorded even when the temperature is unchanged.
            if (AgitatorStandbyTempFlag != originalMethod.AgitatorStandbyTempFlag)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"), AgitatorStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), originalMethod.AgitatorStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }
            if (AgitatorStandbyTemp != originalMethod.AgitatorStandbyTemp)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTemp") + " (" + "°C" + ")", string.Format("{0:n3}", AgitatorStandbyTemp), string.Format("{0:n3}", originalMethod.AgitatorStandbyTemp)));
            }
            if (SyringeStandbyTempFlag != originalMethod.SyringeStandbyTempFlag)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeStandbyTempFlag"), SyringeStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), originalMethod.SyringeStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }
            if (SyringeStandbyTemp != originalMethod.SyringeStandbyTemp)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeStandbyTemp") + " (" + "°C" + ")", string.Format("{0:n3}", SyringeStandbyTemp), string.Format("{0:n3}", originalMethod.SyringeStandbyTemp)));
            }
            if (TrapStandbyTempFlag != originalMethod.TrapStandbyTempFlag)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapStandbyTempFlag"), TrapStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), originalMethod.TrapStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }
            if (TrapStandbyTemp != originalMethod.TrapStandbyTemp)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrapStandbyTemp") + " (" + "°C" + ")", string.Format("{0:n3}", TrapStandbyTemp), string.Format("{0:n3}", originalMethod.TrapStandbyTemp)));
            }
            // The start synchronization mode is an enum on the method itself and is rendered
            // through EnumToStringUtility on both sides, like the sampling depth mode.
            if (ITEXSynchroType != originalMethod.ITEXSynchroType)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StartSyncMode"), EnumToStringUtility.EnumToString(ITEXSynchroType), EnumToStringUtility.EnumToString(originalMethod.ITEXSynchroType)));
            }
            // The anticipated end of incubation is compared as a number, labelled in minutes and
            // shown with three decimals.
            if (AnticipatedEndIncubationTime != originalMethod.AnticipatedEndIncubationTime)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnticipatedTime") + " (" + "min" + ")", string.Format("{0:n3}", AnticipatedEndIncubationTime), string.Format("{0:n3}", originalMethod.AnticipatedEndIncubationTime)));
            }
            // The water removal settings are checked as three separate entries. The trap
            // temperature and purge time below are compared whether or not removal is enabled on
            // either side.
            if (FirstInjectorData.ItexEnableWaterRemoval != originalMethod.FirstInjectorData.ItexEnableWaterRemoval)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnableWaterRemoval"), FirstInjectorData.ItexEnableWaterRemoval ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), originalMethod.FirstInjectorData.ItexEnableWaterRemoval ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }
            if (FirstInjectorData.ItexWaterRemovalTrapTemp != originalMethod.FirstInjectorData.ItexWaterRemovalTrapTemp)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WaterRemovalTrapTemp") + " (" + "°C" + ")", string.Format("{0:n3}", FirstInjectorData.ItexWaterRemovalTrapTemp), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexWaterRemovalTrapTemp)));
            }
            if (FirstInjectorData.ItexWaterRemovalPurgeTime != originalMethod.FirstInjectorData.ItexWaterRemovalPurgeTime)
            {
                auditStrings.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WaterRemovalPurgeTime") + " (" + "s" + ")", string.Format("{0:n3}", FirstInjectorData.ItexWaterRemovalPurgeTime), string.Format("{0:n3}", originalMethod.FirstInjectorData.ItexWaterRemovalPurgeTime)));
            }

            // The list was created inside this call and is handed to the caller as is, without
            // copying or wrapping, so it may be empty but is never null.
            return auditStrings;
        }
    }

}
