/*
 * Builds the ordered list of audit-trail rows that records the headspace settings of a TriPlusII
 * method, as one part of the partial method-data class. GetAuditDataInfoForHeadspace only reads:
 * values come from this instance, its FirstInjectorData and its PostWashData, and nothing is
 * changed. Every label and the Yes/No/Off texts come from ResourceUtility, enum values from
 * EnumToStringUtility, and numbers are formatted with "{0:n3}". Each section opens with a
 * label-only heading row followed by its parameter rows. IncubationMode decides which optional
 * rows are written, so the row count varies with the mode.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// TriPlusII method data to save in method file
    /// </summary>
    public partial class TriPlusIIMethodData : ICloneable
    {
        /// <summary>
        /// Gets the infos of Headspace HSGC tab for audit trail
        /// </summary>
        /// <returns></returns>
        public List<AuditDataInfo> GetAuditDataInfoForHeadspace()
        {
            // A new list is built on every call, so callers may keep or change it without
            // affecting later calls. Rows are appended in display order, and moving any Add call
            // changes where that row appears in the trail.
            List<AuditDataInfo> listAuditInfo = new List<AuditDataInfo>();

            // General parameter
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_GeneralParameters")));
            // Parameter rows pass a label, a value and a trailing 1, with an optional unit before
            // the 1. Section headings, such as the one just above, pass the label alone.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_InjectorPort"), GetFirstInjectorString(), 1));

            // The incubation mode is written before the rows it controls further down: enrichment,
            // second injection, venting time and progressive time.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_IncubationMode"), Utilities.EnumToStringUtility.EnumToString(this.IncubationMode), 1));
            // "{0:n3}" uses the current culture and always gives three decimals with group
            // separators. For example, 1234.5 becomes "1,234.500" under en-US. Units are literal
            // strings and are not translated. FirstInjectorData must be non-null here, or a
            // NullReferenceException ends the whole method.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeVolume"), string.Format("{0:n3}", this.FirstInjectorData.HSSyringeVolume), "µL", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_NeedleLength"), string.Format("{0:n3}", this.FirstInjectorData.HSSyringeNeedleLength), "mm", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AnalysisTime"), string.Format("{0:n3}", this.AnalysisTime), "min", 1));
            // The sample draw is labelled in mL, while the syringe volume above is in µL. Each
            // unit is passed as its own literal string, not converted.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SampleDraw"), string.Format("{0:n3}", this.FirstInjectorData.HSSampleVolume), "mL", 1));
            // Enrichment count and delay are recorded only for Constant and Progressive. In
            // every other mode these values are left out of the trail even if they hold data.
            if (this.IncubationMode == eIncubationMode.Constant || this.IncubationMode == eIncubationMode.Progressive)
            {
                // The count uses plain ToString with no decimals, unlike the n3 numbers around it.
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_EnrichmentsCount"), this.EnrichmentCounts.ToString(), 1));
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_EnrichmentsDelay"), string.Format("{0:n3}", this.EnrichmentDelay), "min", 1));
            }

            // The sampling depth mode is written as an enum name, and the depth value in mm is
            // written on the next row whatever mode is chosen.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SamplingDepthInVial"), Utilities.EnumToStringUtility.EnumToString(this.FirstInjectorData.HSSamplingDepthMode), 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SamplingVialDepth"), string.Format("{0:n3}", this.FirstInjectorData.HSSamplingDepth), "mm", 1));

            // Double_Pro adds its own heading row inside the general section, plus the second
            // injector, the vial delta and the time between injections. No other mode writes these
            // rows.
            if (this.IncubationMode == eIncubationMode.Double_Pro)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_DoublePro2ndInjection")));
                // The injector-port label from the first block is reused here. The two rows differ
                // only by the heading before them and by GetSecondInjectorString instead of
                // GetFirstInjectorString.
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_InjectorPort"), GetSecondInjectorString(), 1));
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SampleVialDelta"), this.SampleDelta.ToString(), 1));
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_TimeBetweenInjections"), string.Format("{0:n3}", this.TimeBetweenInjections), "s", 1));
            }

            // Incubation parameter
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_IncubationParameters")));
            // The incubation temperature is taken from AgitatorTemperature.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_IncubationTemperature"), string.Format("{0:n3}", this.AgitatorTemperature), "°C", 1));
            // Boolean flags are written as the resource Yes or No text, not as True/False. The
            // label is the same in both branches, so the row always appears.
            if (this.HeatAgitatorFlag)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_HeatAgitator"), Utilities.ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_HeatAgitator"), Utilities.ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AgitatorOn"), string.Format("{0:n3}", this.AgitatorOn), "s", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AgitatorOff"), string.Format("{0:n3}", this.AgitatorOff), "s", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_IncubationTime"), string.Format("{0:n3}", this.IncubationTime), "min", 1));
            // At most one extra row is added here. Multiple_Extraction adds the venting time in
            // seconds and Progressive adds its incubation time in minutes. Every other mode adds
            // nothing. Progressive therefore gets both this row and the enrichment rows above.
            switch (this.IncubationMode)
            {
                case eIncubationMode.Multiple_Extraction:
                    listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_MultipleExtVentingTime"), string.Format("{0:n3}", this.MHEVentingTime), "s", 1));
                    break;
                case eIncubationMode.Progressive:
                    listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_ProgressiveIncTime"), string.Format("{0:n3}", this.ProgressiveIncubationTime), "min", 1));
                    break;
                default:
                    break;
            }

            // Syringe
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeParameters")));
            // When syringe heating is off, the row shows the resource Off text in place of a
            // number and has no unit. The stored temperature is then not recorded.
            if (this.FirstInjectorData.HSSyringeTemperatureON)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeTemperature"), string.Format("{0:n3}", this.FirstInjectorData.HSSyringeTemperature), "°C", 1));
            }
            else
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeTemperature"), Utilities.ResourceUtility.GetString("Method_Parameter_Off"), 1));
            }

            // Prefilling writes only Yes or No. The filling volume, count and delay below are
            // recorded whether prefilling is enabled or not.
            if (this.FirstInjectorData.HSEnablePreFilling)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_EnablePrefilling"), Utilities.ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_EnablePrefilling"), Utilities.ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_FillingVolume"), string.Format("{0:n3}", this.FirstInjectorData.HSFillingVolume), "mL", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_FillingCounts"), this.FirstInjectorData.HSFillingCounts.ToString(), 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_FillingDelay"), string.Format("{0:n3}", this.FirstInjectorData.HSFillingDelay), "s", 1));
            // The pre-injection flush is a flag and is written as Yes or No. The post-injection
            // flush on the next row is a number in seconds.
            if (this.FirstInjectorData.HSPreInjectionSyringeFlush)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_PreInjectionSyringeFlush"), Utilities.ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_PreInjectionSyringeFlush"), Utilities.ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            // Although its name matches the flag above, this value is formatted as a number with
            // an "s" unit.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_PostInjectionSyringeFlush"), string.Format("{0:n3}", this.FirstInjectorData.HSPostInjectionSyringeFlush), "s", 1));

            // Speed Parameters
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SpeedParameters")));
            // Both speeds share the "ml/min" unit string, which is spelled differently from the
            // "mL" used for volumes above.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_FillingSpeed"), string.Format("{0:n3}", this.FirstInjectorData.HSFillingSpeed), "ml/min", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_InjectionSpeed"), string.Format("{0:n3}", this.FirstInjectorData.HSInjectionSpeed), "ml/min", 1));

            // Injection Parameters
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_InjectionParameters")));
            // Penetration speed reads HSInjectorSpeed. This is a different field from
            // NeedleSpeedInVial, which is written in the advanced section at the end.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_InjectionDepth"), string.Format("{0:n3}", this.FirstInjectorData.HSInjectionDepth), "mm", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_PenetrationSpeed"), string.Format("{0:n3}", this.FirstInjectorData.HSInjectorSpeed), "mm/s", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_PreInjectionDelay"), string.Format("{0:n3}", this.FirstInjectorData.HSPreInjectionDelay), "s", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_PostInjectionDelay"), string.Format("{0:n3}", this.FirstInjectorData.HSPostInjectionDelay), "s", 1));

            // Post-injection Wash Parameters
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_PostInjectionWashesParameters")));
            // The four solvents are joined in the fixed order A, B, C, D, separated by commas with
            // no spaces, into one value. For example, four enum names X, Y, Z, W give "X,Y,Z,W".
            // PostWashData must be non-null.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SolventsWashSequence"), Utilities.EnumToStringUtility.EnumToString(this.PostWashData.InjectionSolventA) + "," +
                Utilities.EnumToStringUtility.EnumToString(this.PostWashData.InjectionSolventB) + "," +
                Utilities.EnumToStringUtility.EnumToString(this.PostWashData.InjectionSolventC) + "," +
                Utilities.EnumToStringUtility.EnumToString(this.PostWashData.InjectionSolventD), 1));
            // The cycle count is written with plain ToString, so no decimals and no unit.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SolventCycles"), PostWashData.NumberOfCycles.ToString(), 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SolventVolume"), string.Format("{0:n3}", this.PostWashData.HSSolventsWashVolume), "µL", 1));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_DryTime"), string.Format("{0:n3}", this.PostWashData.HSDryTime), "s", 1));
            // Wash frequency is an enum and is written by name with no unit.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_WashFrequency"), Utilities.EnumToStringUtility.EnumToString(PostWashData.HSWashFrequency), 1));

            // Wait for readiness Parameters
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_WaitForReadinessParameters")));
            // The two readiness flags are written as separate rows, each as Yes or No.
            if (this.SyringeWaitForReadinessFlag)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeWaitForReadiness"), Utilities.ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeWaitForReadiness"), Utilities.ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            if (this.AgitatorWaitForReadinessFlag)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"), Utilities.ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AgitatorWaitForReadiness"), Utilities.ResourceUtility.GetString("Method_Parameter_No"), 1));
            }

            // StBySyringeFlush Parameter
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_StBySyringeFlush"), Utilities.EnumToStringUtility.EnumToString(StBySyringeFlush), 1));

            // Standby temperature Parameter
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_StandbyTemperatureParameters")));

            // For the agitator and the syringe, the standby flag row comes first, then the
            // temperature row.
            if (this.AgitatorStandbyTempFlag)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"), Utilities.ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTempFlag"), Utilities.ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            // The agitator standby temperature is recorded even when the flag above is No, unlike
            // the syringe temperature row in the syringe section.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AgitatorStandbyTemp"), string.Format("{0:n3}", this.AgitatorStandbyTemp), "°C", 1));

            // The syringe standby pair follows the same flag-then-value order as the agitator pair
            // above.
            if (this.SyringeStandbyTempFlag)
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeStandbyTempFlag"), Utilities.ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeStandbyTempFlag"), Utilities.ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            // Like the agitator value, the syringe standby temperature is always written as a
            // number in °C.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyringeStandbyTemp"), string.Format("{0:n3}", this.SyringeStandbyTemp), "°C", 1));

            // Sync Mode
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_SyncMode")));
            // The start sync mode comes from HSSynchroType and is written by its enum name.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_StartSyncMode"), Utilities.EnumToStringUtility.EnumToString(HSSynchroType), 1));
            // This row is built with the label alone, like a section heading. The anticipated time
            // row under it is always added and does not depend on any flag.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AnticipatedSyncBeforeEndOfIncubationTime")));
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AnticipatedTime"), string.Format("{0:n3}", this.AnticipatedEndIncubationTime), "min", 1));

            // Advanced Parameters
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_AdvancedParameters")));
            // The advanced section has one row, the needle speed in mm/s.
            listAuditInfo.Add(new AuditDataInfo(Utilities.ResourceUtility.GetString("Method_Parameter_NeedleSpeedIntoVial"), string.Format("{0:n3}", this.NeedleSpeedInVial), "mm/s", 1));

            // The returned list holds only label, value and unit rows. Rows for settings that do
            // not apply to the current mode are absent rather than empty.
            return listAuditInfo;
        }
    }
}
