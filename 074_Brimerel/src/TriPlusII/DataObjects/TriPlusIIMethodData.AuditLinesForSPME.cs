/*
 * Builds a list of audit entries for the SPME parameters by comparing the current method (this)
 * with an earlier copy (originalMethod), one field at a time. Each field that differs adds an
 * AuditDataInfo holding a localized label, the current value and then the original value. Numbers
 * are shown with three decimals, enums through EnumToStringUtility and booleans as localized
 * yes/no. Port and solvent texts are compared without regard to case. Fields come from the method
 * itself and from its FirstInjectorData, PreWashData and PostWashData, and the entries follow the
 * order of the checks.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Collections.Generic;

using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    public partial class TriPlusIIMethodData : ICloneable
    {
        #region Private Methods

        /// <summary>
        /// Both objects and their FirstInjectorData, PreWashData and PostWashData are read without
        /// null checks, so a null anywhere in that chain throws NullReferenceException before a
        /// list is returned. Every AuditDataInfo built here takes its arguments in the same order:
        /// label, value on this method, value on originalMethod.
        /// </summary>
        private List<AuditDataInfo> GetAuditLinesForSPME(TriPlusIIMethodData originalMethod)
        {
            // Starts empty and only grows on differences, so two methods with equal SPME fields
            // give an empty list rather than null.
            List<AuditDataInfo> auditInfo = new List<AuditDataInfo>();

            // Enums are compared by value but logged through EnumToStringUtility, so the audit
            // shows display text instead of raw enum names or numbers.
            if (this.SPMEIncubationMode != originalMethod.SPMEIncubationMode)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationMode"),
                    EnumToStringUtility.EnumToString(this.SPMEIncubationMode), EnumToStringUtility.EnumToString(originalMethod.SPMEIncubationMode)));
            }

            // The injector is compared as text built by GetFirstInjectorString, not by its
            // underlying fields, so only a change that alters that text is logged.
            string tempStr1 = this.GetFirstInjectorString();
            string tempStr2 = originalMethod.GetFirstInjectorString();
            // The true argument makes the comparison ignore case, so strings differing only in
            // letter case, such as "Front" and "front", add no entry.
            if (String.Compare(tempStr1, tempStr2, true) != 0)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionPort"), tempStr1, tempStr2));
            }

            // Equality is exact, but display uses the "n3" format with the current culture's
            // separators. For example, 1234.5 shows as "1,234.500" under an English culture. Two
            // values that differ only past the third decimal still add an entry, though both sides
            // then print the same.
            if (this.AnalysisTime != originalMethod.AnalysisTime)
            {
                // The unit suffix is appended to the localized label as fixed text, so " (min)"
                // stays the same in every language.
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnalysisTime") + " (min)",
                    String.Format("{0:n3}", this.AnalysisTime), String.Format("{0:n3}", originalMethod.AnalysisTime)));
            }

            if (this.ProgressiveIncubationTime != originalMethod.ProgressiveIncubationTime)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ProgressiveIncTime") + " (min)",
                    String.Format("{0:n3}", this.ProgressiveIncubationTime), String.Format("{0:n3}", originalMethod.ProgressiveIncubationTime)));
            }

            // Depth mode and depth value are checked separately, so changing both produces two
            // entries, mode first.
            if (this.FirstInjectorData.SPMESamplingDepthMode != originalMethod.FirstInjectorData.SPMESamplingDepthMode)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingDepthInVial"),
                    EnumToStringUtility.EnumToString(this.FirstInjectorData.SPMESamplingDepthMode), EnumToStringUtility.EnumToString(originalMethod.FirstInjectorData.SPMESamplingDepthMode)));
            }

            if (this.FirstInjectorData.SPMESamplingDepth != originalMethod.FirstInjectorData.SPMESamplingDepth)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingVialDepth") + " (mm)",
                    String.Format("{0:n3}", this.FirstInjectorData.SPMESamplingDepth), String.Format("{0:n3}", originalMethod.FirstInjectorData.SPMESamplingDepth)));
            }

            // This depth and the sampling depth above are separate FirstInjectorData fields, each
            // with its own label and entry.
            if (this.FirstInjectorData.SPMEInjectorDepth != originalMethod.FirstInjectorData.SPMEInjectorDepth)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth") + " (mm)",
                    String.Format("{0:n3}", this.FirstInjectorData.SPMEInjectorDepth), String.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEInjectorDepth)));
            }

            if (this.FirstInjectorData.SPMEInjectorSpeed != originalMethod.FirstInjectorData.SPMEInjectorSpeed)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PenetrationSpeed") + " (mm/s)",
                    String.Format("{0:n3}", this.FirstInjectorData.SPMEInjectorSpeed), String.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEInjectorSpeed)));
            }

            if (this.AgitatorTemperature != originalMethod.AgitatorTemperature)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTemperature") + " (°C)",
                    String.Format("{0:n3}", this.AgitatorTemperature), String.Format("{0:n3}", originalMethod.AgitatorTemperature)));
            }

            // The agitator on and off durations are labelled in seconds but use the same
            // three-decimal format as the minute values. For example, 5 shows as "5.000".
            if (this.AgitatorOn != originalMethod.AgitatorOn)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOn") + " (s)",
                    String.Format("{0:n3}", this.AgitatorOn), String.Format("{0:n3}", originalMethod.AgitatorOn)));
            }

            if (this.AgitatorOff != originalMethod.AgitatorOff)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorOff") + " (s)",
                    String.Format("{0:n3}", this.AgitatorOff), String.Format("{0:n3}", originalMethod.AgitatorOff)));
            }

            // IncubationTime is a separate field from ProgressiveIncubationTime above, and a
            // change to either adds its own entry.
            if (this.IncubationTime != originalMethod.IncubationTime)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTime") + " (min)",
                    String.Format("{0:n3}", this.IncubationTime), String.Format("{0:n3}", originalMethod.IncubationTime)));
            }

            if (this.SPMEExtractTime != originalMethod.SPMEExtractTime)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionTime") + " (min)",
                    String.Format("{0:n3}", this.SPMEExtractTime), String.Format("{0:n3}", originalMethod.SPMEExtractTime)));
            }

            if (this.FirstInjectorData.SPMEDesorbTime != originalMethod.FirstInjectorData.SPMEDesorbTime)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DesorptionTime") + " (min)",
                    String.Format("{0:n3}", this.FirstInjectorData.SPMEDesorbTime), String.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEDesorbTime)));
            }

            // tempStr1 and tempStr2 are reused here. Like the injector check, the conditioning
            // port is compared as case-insensitive text from GetConditioningPortString.
            tempStr1 = this.GetConditioningPortString();
            tempStr2 = originalMethod.GetConditioningPortString();
            if (String.Compare(tempStr1, tempStr2, true) != 0)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ConditioningStation"), tempStr1, tempStr2));
            }

            if (this.FirstInjectorData.SPMEConditioningTemperature != originalMethod.FirstInjectorData.SPMEConditioningTemperature)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FiberCondPortTemperature") + " (°C)",
                    String.Format("{0:n3}", this.FirstInjectorData.SPMEConditioningTemperature), String.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEConditioningTemperature)));
            }

            // The start synchronization mode is another enum, logged through EnumToStringUtility
            // like the incubation mode.
            if (this.SPMESynchroMode != originalMethod.SPMESynchroMode)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StartSyncMode"),
                    EnumToStringUtility.EnumToString(this.SPMESynchroMode), EnumToStringUtility.EnumToString(originalMethod.SPMESynchroMode)));
            }

            // The field name SMPEIntStandardVial is used as declared on FirstInjectorData. Its
            // enum value is logged under the derivatization-vial label.
            if (this.FirstInjectorData.SMPEIntStandardVial != originalMethod.FirstInjectorData.SMPEIntStandardVial)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationVial"),
                    EnumToStringUtility.EnumToString(this.FirstInjectorData.SMPEIntStandardVial), EnumToStringUtility.EnumToString(originalMethod.FirstInjectorData.SMPEIntStandardVial)));
            }

            // The adsorption time comes from GetSMPEIntStandardAdjTime rather than a field. When
            // the values differ, each object's method is called once more to format the entry.
            if (this.GetSMPEIntStandardAdjTime() != originalMethod.GetSMPEIntStandardAdjTime())
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationAdsTime") + " (min)",
                    String.Format("{0:n3}", this.GetSMPEIntStandardAdjTime()), String.Format("{0:n3}", originalMethod.GetSMPEIntStandardAdjTime())));
            }

            if (this.FirstInjectorData.SPMEIntStandardPenetrationDepth != originalMethod.FirstInjectorData.SPMEIntStandardPenetrationDepth)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationDepth") + " (mm)",
                    String.Format("{0:n3}", this.FirstInjectorData.SPMEIntStandardPenetrationDepth), String.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEIntStandardPenetrationDepth)));
            }

            // Needle speed into the vial is a method-level field, unlike the injector penetration
            // speed read from FirstInjectorData earlier.
            if (this.NeedleSpeedInVial != originalMethod.NeedleSpeedInVial)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_NeedleSpeedIntoVial") + " (mm/s)",
                    String.Format("{0:n3}", this.NeedleSpeedInVial), String.Format("{0:n3}", originalMethod.NeedleSpeedInVial)));
            }

            // Boolean flags are turned into localized yes/no strings on both sides, so the audit
            // never shows the raw True/False text.
            if (this.AgitatorWaitForReadinessFlag != originalMethod.AgitatorWaitForReadinessFlag)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"),
                    this.AgitatorWaitForReadinessFlag == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                    originalMethod.AgitatorWaitForReadinessFlag == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            if (this.HeatAgitatorFlag != originalMethod.HeatAgitatorFlag)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"),
                    this.HeatAgitatorFlag == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                    originalMethod.HeatAgitatorFlag == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            // The standby temperature flag and the standby temperature below are audited
            // separately, so a temperature change is logged even while the flag is off.
            if (this.AgitatorStandbyTempFlag != originalMethod.AgitatorStandbyTempFlag)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"),
                    this.AgitatorStandbyTempFlag == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                    originalMethod.AgitatorStandbyTempFlag == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            if (this.AgitatorStandbyTemp != originalMethod.AgitatorStandbyTemp)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTemp") + " (°C)",
                    String.Format("{0:n3}", this.AgitatorStandbyTemp), String.Format("{0:n3}", originalMethod.AgitatorStandbyTemp)));
            }

            // The anticipated end of incubation is logged in minutes, with the same exact
            // comparison and "n3" display as the other times.
            if (this.AnticipatedEndIncubationTime != originalMethod.AnticipatedEndIncubationTime)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnticipatedTime") + " (min)",
                    String.Format("{0:n3}", this.AnticipatedEndIncubationTime), String.Format("{0:n3}", originalMethod.AnticipatedEndIncubationTime)));
            }

            // Only the first solvent (SPMEInjectionSolventA) of the pre-injection wash is checked.
            // It is compared as display text rather than as an enum, so two values whose text
            // differs only in case count as unchanged.
            tempStr1 = EnumToStringUtility.EnumToString(this.PreWashData.SPMEInjectionSolventA);
            tempStr2 = EnumToStringUtility.EnumToString(originalMethod.PreWashData.SPMEInjectionSolventA);
            if (String.Compare(tempStr1, tempStr2, true) != 0)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionSolventsWashSequence"), tempStr1, tempStr2));
            }

            // The wash flag is logged as yes/no. The depth and time checks below still run when
            // IsWash is false, so edits to an inactive wash are also recorded.
            if (this.PreWashData.IsWash != originalMethod.PreWashData.IsWash)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionIsWash"),
                    this.PreWashData.IsWash == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                    originalMethod.PreWashData.IsWash == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            // Solvent depth is in millimetres, with three decimals like the other depths.
            if (this.PreWashData.WashSolventDepth != originalMethod.PreWashData.WashSolventDepth)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionWashSolventDepth") + " (mm)",
                    String.Format("{0:n3}", this.PreWashData.WashSolventDepth), String.Format("{0:n3}", originalMethod.PreWashData.WashSolventDepth)));
            }

            // The pre-injection wash time is labelled in seconds, not minutes like the incubation
            // and extraction times.
            if (this.PreWashData.WashTime != originalMethod.PreWashData.WashTime)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionWashTime") + " (s)",
                    String.Format("{0:n3}", this.PreWashData.WashTime), String.Format("{0:n3}", originalMethod.PreWashData.WashTime)));
            }


            // The post-injection wash checks follow the pre-injection ones step for step, with the
            // same text comparison, on PostWashData and under Post labels.
            tempStr1 = EnumToStringUtility.EnumToString(this.PostWashData.SPMEInjectionSolventA);
            tempStr2 = EnumToStringUtility.EnumToString(originalMethod.PostWashData.SPMEInjectionSolventA);
            if (String.Compare(tempStr1, tempStr2, true) != 0)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionSolventsWashSequence"), tempStr1, tempStr2));
            }

            // The post-wash flag is logged as localized yes/no like its pre-wash counterpart, and
            // the checks below likewise run regardless of it.
            if (this.PostWashData.IsWash != originalMethod.PostWashData.IsWash)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionIsWash"),
                    this.PostWashData.IsWash == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                    originalMethod.PostWashData.IsWash == true ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }

            if (this.PostWashData.WashSolventDepth != originalMethod.PostWashData.WashSolventDepth)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionWashSolventDepth") + " (mm)",
                    String.Format("{0:n3}", this.PostWashData.WashSolventDepth), String.Format("{0:n3}", originalMethod.PostWashData.WashSolventDepth)));
            }

            // This is the last check, so the post-wash time is always the final entry whenever it
            // differs.
            if (this.PostWashData.WashTime != originalMethod.PostWashData.WashTime)
            {
                auditInfo.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionWashTime") + " (s)",
                    String.Format("{0:n3}", this.PostWashData.WashTime), String.Format("{0:n3}", originalMethod.PostWashData.WashTime)));
            }

            // The caller receives the entries in check order: method-level incubation settings
            // first, then injector, conditioning and derivatization values, then agitator options,
            // and pre-wash before post-wash.
            return auditInfo;
        }
        #endregion
    }    
}
