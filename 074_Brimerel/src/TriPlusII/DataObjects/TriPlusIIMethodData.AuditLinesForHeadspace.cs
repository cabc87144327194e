/*
 * Builds the audit trail for a headspace method by comparing this method with an earlier copy
 * passed in, one parameter at a time, and adding one AuditDataInfo entry for each value that
 * differs. Every entry holds a localized label from ResourceUtility, often with a unit suffix
 * appended, then the current value, then the original value. Numbers are rendered with the "n3"
 * format, enums through EnumToStringUtility, booleans as localized Yes/No or On/Off, and counts
 * through ToString. The entries come out in the same order as the checks, so moving a block
 * changes the order in which the audit shows the changes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// The method configuration
    /// </summary>
    public partial class TriPlusIIMethodData : ICloneable
    {

        #region Auditing Methods

        /// <summary>
        /// Get a list of the specific headspace audit lines (only ones for active at the moment)
        /// </summary>
        private List<AuditDataInfo> GetAuditLinesForHeadspace(TriPlusIIMethodData originalMethod)
        {
            // The list starts empty and only grows when a comparison finds a difference. When the
            // two methods match on every checked field, the caller gets an empty list, never null.
            // originalMethod is dereferenced at the first check without a null test, so a null
            // argument throws a NullReferenceException.
            List<AuditDataInfo> auditLines = new List<AuditDataInfo>();

            // General Parameters
            if (IncubationMode != originalMethod.IncubationMode)
            {
                // In each AuditDataInfo built here, the argument order is label, value from this
                // method, then value from originalMethod. Keep that order in any new entry, or the
                // audit will show old and new values swapped.
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationMode"),
                    EnumToStringUtility.EnumToString(IncubationMode), EnumToStringUtility.EnumToString(originalMethod.IncubationMode)));
            }

            // The injector is compared through its display string rather than through the
            // underlying data, so only a change that alters that string is recorded.
            string injectionPort = GetFirstInjectorString();
            string originalInjectionPort = originalMethod.GetFirstInjectorString();
            // The comparison ignores case, so strings that differ only in letter case add no
            // entry. String.Compare also treats two null strings as equal and puts a null before
            // any non-null string, so a null on one side only still counts as a change.
            if (String.Compare(injectionPort, originalInjectionPort, true) != 0)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionPort"), injectionPort, originalInjectionPort));
            }

            // The raw values are compared, not the formatted text. If a value can carry more than
            // three decimals, two values that differ only past the third decimal still produce an
            // entry, and both sides show the same text. For example, 1.0001 and 1.0004 both render
            // as "1.000" under n3.
            if (AnalysisTime != originalMethod.AnalysisTime)
            {
                // "n3" follows the current culture and adds group separators, so 1234.5 appears as
                // "1,234.500" under an en-US culture. Audit text can therefore look different from
                // one machine to another.
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnalysisTime") + " (min)",
                    string.Format("{0:n3}", AnalysisTime),  string.Format("{0:n3}", originalMethod.AnalysisTime)));
            }

            // FirstInjectorData is read on both objects with no null check. Both methods must have
            // it set before this runs.
            if (FirstInjectorData.HSSampleVolume != originalMethod.FirstInjectorData.HSSampleVolume)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleDraw") + " (mL)",
                    string.Format("{0:n3}", FirstInjectorData.HSSampleVolume), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSSampleVolume)));
            }

            // HSFillingCounts is checked again further down under the FillingCounts label, so one
            // change to it adds two entries with different labels.
            if (FirstInjectorData.HSFillingCounts != originalMethod.FirstInjectorData.HSFillingCounts)
            {
                // Counts are written with plain ToString and no decimal formatting, so a change
                // from 3 to 5 is recorded as "5" against "3".
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnrichmentsCount"), 
                    FirstInjectorData.HSFillingCounts.ToString(), originalMethod.FirstInjectorData.HSFillingCounts.ToString()));
            }

            // HSFillingDelay is also checked further down, with the seconds unit instead of
            // minutes. A single change to it therefore adds two entries whose unit suffixes
            // differ.
            if (FirstInjectorData.HSFillingDelay != originalMethod.FirstInjectorData.HSFillingDelay)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnrichmentsDelay") + " (min)",
                    string.Format("{0:n3}", FirstInjectorData.HSFillingDelay), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSFillingDelay)));
            }

            // Unit suffixes are added to the localized label text, not to the values. This keeps
            // the value columns purely numeric.
            if (MHEVentingTime != originalMethod.MHEVentingTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_MultipleExtVentingTime") + " (s)",
                    string.Format("{0:n3}", MHEVentingTime), string.Format("{0:n3}", originalMethod.MHEVentingTime)));
            }

            if (ProgressiveIncubationTime != originalMethod.ProgressiveIncubationTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ProgressiveIncTime") + " (min)",
                    string.Format("{0:n3}", ProgressiveIncubationTime), string.Format("{0:n3}", originalMethod.ProgressiveIncubationTime)));
            }
            
            // The sampling mode enum and the numeric sampling depth that follows are checked
            // separately. A change to both adds two entries.
            if (FirstInjectorData.SamplingMode != originalMethod.FirstInjectorData.SamplingMode)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingDepthInVial"),
                    EnumToStringUtility.EnumToString(FirstInjectorData.SamplingMode), EnumToStringUtility.EnumToString(originalMethod.FirstInjectorData.SamplingMode)));
            }

            if (FirstInjectorData.HSSamplingDepth != originalMethod.FirstInjectorData.HSSamplingDepth)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingVialDepth") + " (mm)",
                    string.Format("{0:n3}", FirstInjectorData.HSSamplingDepth), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSSamplingDepth)));
            }

            // These locals are reused for the second injector. This block has to stay after the
            // first-injector comparison, or the first injector's values would be overwritten
            // before they are used.
            injectionPort = GetSecondInjectorString();
            originalInjectionPort = originalMethod.GetSecondInjectorString();
            if (String.Compare(injectionPort, originalInjectionPort, true) != 0)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SecondInjectionPort"), injectionPort, originalInjectionPort));
            }

            // SampleDelta gets no unit suffix, unlike most numeric fields here.
            if (SampleDelta != originalMethod.SampleDelta)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SecondSampleVialDelta"),
                    string.Format("{0:n3}", SampleDelta), string.Format("{0:n3}", originalMethod.SampleDelta)));
            }

            if (TimeBetweenInjections != originalMethod.TimeBetweenInjections)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TimeBetweenInjections") + " (s)",
                    string.Format("{0:n3}", TimeBetweenInjections), string.Format("{0:n3}", originalMethod.TimeBetweenInjections)));
            }

            if (AgitatorTemperature != originalMethod.AgitatorTemperature)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTemperature") + " (°C)",
                    string.Format("{0:n3}", AgitatorTemperature), string.Format("{0:n3}", originalMethod.AgitatorTemperature)));
            }

            // AgitatorOn and AgitatorOff are formatted with n3, so they are numeric durations, not
            // flags. A value of 30 is shown as "30.000" with the seconds label.
            if (AgitatorOn != originalMethod.AgitatorOn)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOn") + " (s)",
                    string.Format("{0:n3}", AgitatorOn), string.Format("{0:n3}", originalMethod.AgitatorOn)));
            }

            if (AgitatorOff != originalMethod.AgitatorOff)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOff") + " (s)",
                    string.Format("{0:n3}", AgitatorOff), string.Format("{0:n3}", originalMethod.AgitatorOff)));
            }

            if (IncubationTime != originalMethod.IncubationTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTime") + " (min)",
                    string.Format("{0:n3}", IncubationTime), string.Format("{0:n3}", originalMethod.IncubationTime)));
            }

            // This enable flag is shown as On/Off. Most other booleans here use Yes/No, so a new
            // boolean entry should pick the pair that fits the wording of its label.
            if (FirstInjectorData.HSSyringeTemperatureON != originalMethod.FirstInjectorData.HSSyringeTemperatureON)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnableSyringeTemperature"),
                    FirstInjectorData.HSSyringeTemperatureON ? ResourceUtility.GetString("Method_Parameter_On") : ResourceUtility.GetString("Method_Parameter_Off"),
                    originalMethod.FirstInjectorData.HSSyringeTemperatureON ? ResourceUtility.GetString("Method_Parameter_On") : ResourceUtility.GetString("Method_Parameter_Off")));
            }

            // The syringe temperature is compared whether or not the enable flag above is set.
            // Editing it while heating is off still adds an entry.
            if (FirstInjectorData.HSSyringeTemperature != originalMethod.FirstInjectorData.HSSyringeTemperature)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeTemperature") + " (°C)",
                    string.Format("{0:n3}", FirstInjectorData.HSSyringeTemperature), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSSyringeTemperature)));
            }

            if (FirstInjectorData.HSEnablePreFilling != originalMethod.FirstInjectorData.HSEnablePreFilling)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnablePrefilling"),
                    FirstInjectorData.HSEnablePreFilling ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                    originalMethod.FirstInjectorData.HSEnablePreFilling ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            // The filling volume, filling counts and filling delay that follow are compared even
            // when pre-filling is disabled. Their entries appear regardless of the flag above.
            if (FirstInjectorData.HSFillingVolume != originalMethod.FirstInjectorData.HSFillingVolume)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FillingVolume") + " (mL)",
                    string.Format("{0:n3}", FirstInjectorData.HSFillingVolume), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSFillingVolume)));
            }

            if (FirstInjectorData.HSFillingCounts != originalMethod.FirstInjectorData.HSFillingCounts)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FillingCounts"),
                    FirstInjectorData.HSFillingCounts.ToString(), originalMethod.FirstInjectorData.HSFillingCounts.ToString()));
            }

            if (FirstInjectorData.HSFillingDelay != originalMethod.FirstInjectorData.HSFillingDelay)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FillingDelay") + " (s)",
                    string.Format("{0:n3}", FirstInjectorData.HSFillingDelay), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSFillingDelay)));
            }

            // The pre-injection flush is a boolean shown as Yes/No. The post-injection flush just
            // below is a number formatted with a seconds unit, so the two related fields render
            // differently.
            if (FirstInjectorData.HSPreInjectionSyringeFlush != originalMethod.FirstInjectorData.HSPreInjectionSyringeFlush)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionSyringeFlush"),
                    FirstInjectorData.HSPreInjectionSyringeFlush ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), 
                    originalMethod.FirstInjectorData.HSPreInjectionSyringeFlush ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            if (FirstInjectorData.HSPostInjectionSyringeFlush != originalMethod.FirstInjectorData.HSPostInjectionSyringeFlush)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionSyringeFlush") + " (s)",
                    string.Format("{0:n3}", FirstInjectorData.HSPostInjectionSyringeFlush), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSPostInjectionSyringeFlush)));
            }

            // Both speeds use the ml/min suffix written in lowercase. The volume fields above use
            // "mL", so any code that parses or matches these labels must allow for both spellings.
            if (FirstInjectorData.HSFillingSpeed != originalMethod.FirstInjectorData.HSFillingSpeed)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FillingSpeed") + " (ml/min)",
                    string.Format("{0:n3}", FirstInjectorData.HSFillingSpeed), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSFillingSpeed)));
            }

            if (FirstInjectorData.HSInjectionSpeed != originalMethod.FirstInjectorData.HSInjectionSpeed)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionSpeed") + " (ml/min)",
                    string.Format("{0:n3}", FirstInjectorData.HSInjectionSpeed), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSInjectionSpeed)));
            }

            if (FirstInjectorData.HSInjectionDepth != originalMethod.FirstInjectorData.HSInjectionDepth)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth") + " (mm)",
                    string.Format("{0:n3}", FirstInjectorData.HSInjectionDepth), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSInjectionDepth)));
            }

            // HSInjectorSpeed is audited under the PenetrationSpeed label. The field name and the
            // label key differ, so search for both when tracing this entry.
            if (FirstInjectorData.HSInjectorSpeed != originalMethod.FirstInjectorData.HSInjectorSpeed)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PenetrationSpeed") + " (mm/s)",
                    string.Format("{0:n3}", FirstInjectorData.HSInjectorSpeed), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSInjectorSpeed)));
            }

            if (FirstInjectorData.HSPreInjectionDelay != originalMethod.FirstInjectorData.HSPreInjectionDelay)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionDelay") + " (s)",
                    string.Format("{0:n3}", FirstInjectorData.HSPreInjectionDelay), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSPreInjectionDelay)));
            }

            if (FirstInjectorData.HSPostInjectionDelay != originalMethod.FirstInjectorData.HSPostInjectionDelay)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionDelay") + " (s)",
                    string.Format("{0:n3}", FirstInjectorData.HSPostInjectionDelay), string.Format("{0:n3}", originalMethod.FirstInjectorData.HSPostInjectionDelay)));
            }

            // The four post-wash solvent slots are joined into one comma-separated string, such as
            // "X,Y,Z,W", and compared as a whole. A change to any one slot, or swapping two slots,
            // adds a single entry that shows the full before and after sequence rather than one
            // entry per slot.
            string postInjSolventWashingSequence = EnumToStringUtility.EnumToString(PostWashData.InjectionSolventA) + "," +
                                                EnumToStringUtility.EnumToString(PostWashData.InjectionSolventB) + "," +
                                                EnumToStringUtility.EnumToString(PostWashData.InjectionSolventC) + "," +
                                                EnumToStringUtility.EnumToString(PostWashData.InjectionSolventD);

            // This string must be built the same way as the one above, with the same slot order
            // and separator. Otherwise two identical setups would compare as different.
            string originalPostInjSolventWashingSequence = EnumToStringUtility.EnumToString(originalMethod.PostWashData.InjectionSolventA) + "," +
                                                EnumToStringUtility.EnumToString(originalMethod.PostWashData.InjectionSolventB) + "," +
                                                EnumToStringUtility.EnumToString(originalMethod.PostWashData.InjectionSolventC) + "," +
                                                EnumToStringUtility.EnumToString(originalMethod.PostWashData.InjectionSolventD);

            // As with the injector strings, this comparison ignores case, so enum text that
            // differs only in capitalization adds no entry.
            if (String.Compare(postInjSolventWashingSequence, originalPostInjSolventWashingSequence, true) != 0)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjSolventWashSequence"), 
                    postInjSolventWashingSequence, originalPostInjSolventWashingSequence));
            }

            // PostWashData is read on both objects without a null check. Both methods must have
            // post-wash settings present.
            if (PostWashData.NumberOfCycles != originalMethod.PostWashData.NumberOfCycles)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventCycles"), 
                    PostWashData.NumberOfCycles.ToString(), originalMethod.PostWashData.NumberOfCycles.ToString()));
            }

            if (PostWashData.HSSolventsWashVolume != originalMethod.PostWashData.HSSolventsWashVolume)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventVolume") + " (mL)", 
                    string.Format("{0:n3}", PostWashData.HSSolventsWashVolume), string.Format("{0:n3}", originalMethod.PostWashData.HSSolventsWashVolume)));
            }

            if (PostWashData.HSDryTime != originalMethod.PostWashData.HSDryTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DryTime") + " (s)",
                    string.Format("{0:n3}", PostWashData.HSDryTime), string.Format("{0:n3}", originalMethod.PostWashData.HSDryTime)));
            }

            // The wash frequency is an enum rendered through EnumToStringUtility. The log shows
            // its display text, not its numeric value.
            if (PostWashData.HSWashFrequency != originalMethod.PostWashData.HSWashFrequency)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashFrequency"),
                    EnumToStringUtility.EnumToString(PostWashData.HSWashFrequency), EnumToStringUtility.EnumToString(originalMethod.PostWashData.HSWashFrequency)));
            }

            // The three readiness and heating flags that follow are each compared on their own.
            // Toggling several at once adds one Yes/No entry for each flag that changed.
            if (SyringeWaitForReadinessFlag != originalMethod.SyringeWaitForReadinessFlag)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeWaitForReadiness"),                    
                        SyringeWaitForReadinessFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                        originalMethod.SyringeWaitForReadinessFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            if (AgitatorWaitForReadinessFlag != originalMethod.AgitatorWaitForReadinessFlag)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"),
                        AgitatorWaitForReadinessFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                        originalMethod.AgitatorWaitForReadinessFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            if (HeatAgitatorFlag != originalMethod.HeatAgitatorFlag)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"),
                        HeatAgitatorFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                        originalMethod.HeatAgitatorFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            // StBySyringeFlush is an enum, not a boolean, so it goes through EnumToStringUtility
            // instead of the Yes/No pair used by the flags around it.
            if (StBySyringeFlush != originalMethod.StBySyringeFlush)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StBySyringeFlush"),EnumToStringUtility.EnumToString(StBySyringeFlush), EnumToStringUtility.EnumToString(originalMethod.StBySyringeFlush)));
            }

            // Each standby temperature flag is compared separately from its temperature. Changing
            // the temperature while its flag is off still adds an entry.
            if (AgitatorStandbyTempFlag != originalMethod.AgitatorStandbyTempFlag)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"), 
                    AgitatorStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), 
                    originalMethod.AgitatorStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            if (AgitatorStandbyTemp != originalMethod.AgitatorStandbyTemp)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTemp") + " (°C)",
                    string.Format("{0:n3}", AgitatorStandbyTemp), string.Format("{0:n3}", originalMethod.AgitatorStandbyTemp)));
            }

            if (SyringeStandbyTempFlag != originalMethod.SyringeStandbyTempFlag)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeStandbyTempFlag"),
                    SyringeStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                    originalMethod.SyringeStandbyTempFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            if (SyringeStandbyTemp != originalMethod.SyringeStandbyTemp)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeStandbyTemp") + " (°C)",
                    string.Format("{0:n3}", SyringeStandbyTemp), string.Format("{0:n3}", originalMethod.SyringeStandbyTemp)));
            }

            // The start synchronization type is recorded under the StartSyncMode label, with both
            // values rendered through EnumToStringUtility.
            if (HSSynchroType != originalMethod.HSSynchroType)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StartSyncMode"),
                    EnumToStringUtility.EnumToString(HSSynchroType), EnumToStringUtility.EnumToString(originalMethod.HSSynchroType)));
            }

            // The anticipated end of incubation is compared separately from IncubationTime above.
            // Changing only one of the two adds only its own entry.
            if (AnticipatedEndIncubationTime != originalMethod.AnticipatedEndIncubationTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnticipatedTime") + " (min)",
                    string.Format("{0:n3}", AnticipatedEndIncubationTime), string.Format("{0:n3}", originalMethod.AnticipatedEndIncubationTime)));
            }

            // NeedleSpeedInVial is a method-level field, separate from
            // FirstInjectorData.HSInjectorSpeed, so each has its own entry.
            if (NeedleSpeedInVial != originalMethod.NeedleSpeedInVial)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_NeedleSpeedIntoVial") + " (mm/s)",
                   string.Format("{0:n3}", NeedleSpeedInVial), string.Format("{0:n3}", originalMethod.NeedleSpeedInVial)));
            }

            // The returned list is new on every call and holds only the entries added above, in
            // check order. The caller is free to append to it or reorder it.
            return auditLines;
        }
        #endregion Auditing Methods
    }
}
