/*
 * Builds the audit trail for an SPME method edit by comparing this method with an earlier copy,
 * field by field. Each parameter that differs adds one AuditDataInfo made of a localized label,
 * the current value and the original value, in that order. Entries appear in the same order as the
 * checks below, and unchanged parameters add nothing, so two identical methods yield an empty
 * list. Numbers are shown with three decimals, enums go through EnumToStringUtility, and flags
 * become localized Yes or No. Port names and wash solvents are compared as text, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    public partial class TriPlusIIMethodData : ICloneable
    {
        #region Private Methods

        /// <summary>
        /// Both methods are read directly, together with their FirstInjectorData, PreWashData and
        /// PostWashData sub-objects, so a null originalMethod or a null sub-object on either side
        /// throws NullReferenceException instead of producing audit lines. Within each
        /// AuditDataInfo, the value from this instance always comes before the value from
        /// originalMethod.
        /// </summary>
        private List<AuditDataInfo> GetAuditLinesForSPMEArrow(TriPlusIIMethodData originalMethod)
        {
            // A new list is built on every call and returned even when nothing is added.
            List<AuditDataInfo> auditLines = new List<AuditDataInfo>(); 

            // The incubation mode is compared as an enum value and converted to display text only
            // when the two differ.
            if (SPMEIncubationMode != originalMethod.SPMEIncubationMode )
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_IncubationMode"), EnumToStringUtility.EnumToString (SPMEIncubationMode), EnumToStringUtility.EnumToString (originalMethod.SPMEIncubationMode )));
            }

            // The injector port is compared by its display string rather than by the underlying
            // data. Because ignoreCase is true, "Front" and "FRONT" count as unchanged. The first
            // and original locals are reused for later string comparisons.
            string first = GetFirstInjectorString();
            string original = originalMethod.GetFirstInjectorString();

            if (string.Compare(first, original, true) != 0)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_InjectionPort"), first, original));
            }

            // Numbers are compared exactly but displayed with "{0:n3}", which uses the current
            // culture's group separator and three decimals: 12.5 shows as "12.500" and 1500 as
            // "1,500.000". For fractional values that differ only past the third decimal, a line
            // is still added, but its new and old text look the same. The unit is appended outside
            // the localized label.
            if (AnalysisTime != originalMethod.AnalysisTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_AnalysisTime") + " (min)", string.Format("{0:n3}", AnalysisTime), string.Format("{0:n3}", originalMethod.AnalysisTime)));
            }

            // The same exact-compare, three-decimal pattern applies to each numeric parameter
            // below, differing only in the label and the unit suffix.
            if (ProgressiveIncubationTime != originalMethod.ProgressiveIncubationTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_ProgressiveIncTime") + " (min)", string.Format("{0:n3}", ProgressiveIncubationTime), string.Format("{0:n3}", originalMethod.ProgressiveIncubationTime)));
            }

            if (ExtractionTemperature != originalMethod.ExtractionTemperature)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_ExtractionTemperature") + " (°C)", string.Format("{0:n3}", ExtractionTemperature), string.Format("{0:n3}", originalMethod.ExtractionTemperature)));
            }

            if (AgitatorSpeed != originalMethod.AgitatorSpeed)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_AgitatorSpeed") + " (rpm)", string.Format("{0:n3}", AgitatorSpeed), string.Format("{0:n3}", originalMethod.AgitatorSpeed)));
            }

            if (StirrerSpeed != originalMethod.StirrerSpeed)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_StirrerSpeed") + " (rpm)", string.Format("{0:n3}", StirrerSpeed), string.Format("{0:n3}", originalMethod.StirrerSpeed)));
            }

            // From here, several parameters are read from FirstInjectorData rather than from the
            // method itself, so both methods' injector data must be populated.
            if (FirstInjectorData.SPMESamplingDepthMode != originalMethod.FirstInjectorData.SPMESamplingDepthMode)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_SamplingDepthInVial"), EnumToStringUtility.EnumToString (FirstInjectorData.SPMESamplingDepthMode), EnumToStringUtility.EnumToString (originalMethod.FirstInjectorData.SPMESamplingDepthMode)));
            }

            // The sampling depth and the injection depth that follows are both shown in
            // millimetres.
            if (FirstInjectorData.SPMESamplingDepth != originalMethod.FirstInjectorData.SPMESamplingDepth)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_SamplingVialDepth") + " (mm)", string.Format("{0:n3}", FirstInjectorData.SPMESamplingDepth), string.Format("{0:n3}", originalMethod.FirstInjectorData.SPMESamplingDepth)));
            }

            if (FirstInjectorData.SPMEInjectorDepth != originalMethod.FirstInjectorData.SPMEInjectorDepth)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_InjectionDepth") + " (mm)", string.Format("{0:n3}", FirstInjectorData.SPMEInjectorDepth), string.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEInjectorDepth)));
            }

            if (FirstInjectorData.SPMEInjectorSpeed != originalMethod.FirstInjectorData.SPMEInjectorSpeed)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PenetrationSpeed") + " (mm/s)", string.Format("{0:n3}", FirstInjectorData.SPMEInjectorSpeed), string.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEInjectorSpeed)));
            }

            // Incubation time is checked separately from the progressive incubation time compared
            // above, and each gets its own line.
            if (IncubationTime != originalMethod.IncubationTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_IncubationTime") + " (min)", string.Format("{0:n3}", IncubationTime), string.Format("{0:n3}", originalMethod.IncubationTime)));
            }

            if (SPMEExtractTime != originalMethod.SPMEExtractTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_ExtractionTime") + " (min)", string.Format("{0:n3}", SPMEExtractTime), string.Format("{0:n3}", originalMethod.SPMEExtractTime)));
            }

            if (FirstInjectorData.SPMEDesorbTime != originalMethod.FirstInjectorData.SPMEDesorbTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_DesorptionTime") + " (min)", string.Format("{0:n3}", FirstInjectorData.SPMEDesorbTime), string.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEDesorbTime)));
            }

            // The conditioning station uses the same case-insensitive text comparison as the
            // injection port and overwrites the first and original locals.
            first = GetConditioningPortString();
            original = originalMethod.GetConditioningPortString();

            if (string.Compare(first, original, true) != 0)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_ConditioningStation"), first, original));
            }

            if (FirstInjectorData.SPMEConditioningTemperature != originalMethod.FirstInjectorData.SPMEConditioningTemperature)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_FiberCondPortTemperature") + " (°C)", string.Format("{0:n3}", FirstInjectorData.SPMEConditioningTemperature), string.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEConditioningTemperature)));
            }


            // The start synchronization mode lives on the method itself, not on FirstInjectorData.
            if (SPMESynchroMode != originalMethod.SPMESynchroMode)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_StartSyncMode"), EnumToStringUtility.EnumToString (SPMESynchroMode), EnumToStringUtility.EnumToString (originalMethod.SPMESynchroMode)));
            }

            // The vial value is compared directly, then passed through EnumToStringUtility for
            // display, like the other enum parameters.
            if (FirstInjectorData.SMPEIntStandardVial != originalMethod.FirstInjectorData.SMPEIntStandardVial)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_DerivatizationVial"), EnumToStringUtility.EnumToString (FirstInjectorData.SMPEIntStandardVial), EnumToStringUtility.EnumToString (originalMethod.FirstInjectorData.SMPEIntStandardVial)));
            }

            // This value comes from GetSMPEIntStandardAdjTime rather than a field. When the
            // results differ, the method is called again on each side to format the text, so it
            // has to return the same value on repeated calls for the logged text to match what was
            // compared.
            if (GetSMPEIntStandardAdjTime() != originalMethod.GetSMPEIntStandardAdjTime())
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_DerivatizationAdsTime") + " (min)", string.Format("{0:n3}", GetSMPEIntStandardAdjTime()), string.Format("{0:n3}", originalMethod.GetSMPEIntStandardAdjTime())));
            }

            if (FirstInjectorData.SPMEIntStandardPenetrationDepth != originalMethod.FirstInjectorData.SPMEIntStandardPenetrationDepth)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_DerivatizationDepth") + " (mm)", string.Format("{0:n3}", FirstInjectorData.SPMEIntStandardPenetrationDepth), string.Format("{0:n3}", originalMethod.FirstInjectorData.SPMEIntStandardPenetrationDepth)));
            }

            // Needle speed into the vial is a method-level value in mm/s, apart from the injector
            // penetration speed above.
            if (NeedleSpeedInVial != originalMethod.NeedleSpeedInVial)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_NeedleSpeedIntoVial") + " (mm/s)", string.Format("{0:n3}", NeedleSpeedInVial), string.Format("{0:n3}", originalMethod.NeedleSpeedInVial)));
            }

            // Booleans are logged as the localized Yes and No strings. For example, turning the
            // heater on logs Yes as the new value and No as the old one.
            if (HeatAgitatorFlag != originalMethod.HeatAgitatorFlag)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_HeatAgitator"), (HeatAgitatorFlag ? ResourceUtility.GetString("Method_Parameter_Yes") :ResourceUtility.GetString("Method_Parameter_No")), (originalMethod.HeatAgitatorFlag ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No") )));
            }

            if (AnticipatedEndIncubationTime != originalMethod.AnticipatedEndIncubationTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_AnticipatedTime") + " (min)", string.Format("{0:n3}", AnticipatedEndIncubationTime), string.Format("{0:n3}", originalMethod.AnticipatedEndIncubationTime)));
            }

            // The pre-injection wash solvent is compared by its converted text, ignoring case,
            // rather than by enum value. Two values that convert to the same text therefore add no
            // line.
            first = EnumToStringUtility.EnumToString (PreWashData.SPMEInjectionSolventA);
            original = EnumToStringUtility.EnumToString (originalMethod.PreWashData.SPMEInjectionSolventA);
            if (string.Compare(first, original, true) != 0)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PreInjectionSolventsWashSequence"), first, original));
            }


            // The wash flag is logged even when both sides have washing disabled and only other
            // wash settings differ, because each wash field is checked on its own.
            if (PreWashData.IsWash != originalMethod.PreWashData.IsWash)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PreInjectionIsWash"), (PreWashData.IsWash ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")), (originalMethod.PreWashData.IsWash ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"))));
            } 

            // Wash depth is in millimetres and, like the other wash fields, is compared whether or
            // not washing is enabled.
            if (PreWashData.WashSolventDepth != originalMethod.PreWashData.WashSolventDepth)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PreInjectionWashSolventDepth") + " (mm)", string.Format("{0:n3}", PreWashData.WashSolventDepth), string.Format("{0:n3}", originalMethod.PreWashData.WashSolventDepth)));
            }

            
            // Wash time is labelled in seconds, unlike the method times above, which are labelled
            // in minutes.
            if (PreWashData.WashTime != originalMethod.PreWashData.WashTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PreInjectionWashTime") + " (s)", string.Format("{0:n3}", PreWashData.WashTime), string.Format("{0:n3}", originalMethod.PreWashData.WashTime)));
            }


            // The post-injection wash block repeats the pre-injection checks in the same order
            // against PostWashData.
            first = EnumToStringUtility.EnumToString (PostWashData.SPMEInjectionSolventA);
            original = EnumToStringUtility.EnumToString (originalMethod.PostWashData.SPMEInjectionSolventA);
            if (string.Compare(first, original, true) != 0)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PostInjectionSolventsWashSequence"), first, original));
            }


            // The post-injection wash flag uses the same Yes/No rendering as the pre-injection
            // flag.
            if (PostWashData.IsWash != originalMethod.PostWashData.IsWash)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PostInjectionIsWash"), (PostWashData.IsWash ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")), (originalMethod.PostWashData.IsWash ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"))));
            } 



            // The post-injection wash depth is in millimetres, matching the pre-injection depth.
            if (PostWashData.WashSolventDepth != originalMethod.PostWashData.WashSolventDepth)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PostInjectionWashSolventDepth") + " (mm)", string.Format("{0:n3}", PostWashData.WashSolventDepth), string.Format("{0:n3}", originalMethod.PostWashData.WashSolventDepth)));
            }

            
            // The post-injection wash time is in seconds, matching the pre-injection wash time.
            if (PostWashData.WashTime != originalMethod.PostWashData.WashTime)
            {
                auditLines.Add(new AuditDataInfo(ResourceUtility.GetString( "Method_Parameter_PostInjectionWashTime") + " (s)", string.Format("{0:n3}", PostWashData.WashTime), string.Format("{0:n3}", originalMethod.PostWashData.WashTime)));
            }

            // The caller receives the lines in check order, with no sorting or removal of
            // duplicates.
            return auditLines;

        }
        #endregion Private Methods

    }
}
