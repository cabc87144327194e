/*
 * Compares the liquid-injection settings of this method with an earlier version and turns each
 * difference into a labelled pair of display strings for an audit trail. A single private method
 * walks the settings in a fixed order. It covers the top-level injection choices, the first
 * injector's parameters, the pre- and post-injection wash, the internal standard and solvent wash,
 * and the second injector when double injection is selected. It then covers enrichment, needle and
 * filling settings, and finally the cooled trays. Labels come from localized resources, and
 * numbers are formatted to three decimals in the current culture. Booleans become localized Yes/No
 * texts and enums go through a shared text helper. The tray sections also read the module
 * configuration held in MethodObjects, so the result depends on that shared state as well as on
 * the two methods.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Brimerel.TriPlusII.Utilities;


namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Describes a method of the RSH. 
    /// </summary>
    public partial class TriPlusIIMethodData : ICloneable
    {

        /// <summary>
        /// Builds the audit lines for the liquid-injection settings by comparing this method with
        /// originalMethod, the previous version. Each entry holds a localized label, the new value
        /// from this method and the old value from originalMethod, in that order. Only settings
        /// that differ produce an entry, so identical methods give an empty list rather than null.
        /// originalMethod and its sub-objects (FirstInjectorData, PreWashData, PostWashData,
        /// SecondInjectorData and the cooled trays) are dereferenced without checks, so none of
        /// them may be null.
        /// </summary>
        private List<AuditDataInfo> GetAuditLinesForLiquids(
            TriPlusIIMethodData originalMethod)
        {
            // The list is the only accumulator for the whole comparison. Each check below appends
            // at most one entry and nothing is ever removed, so the count of entries equals the
            // number of checks whose values differ.
            List<AuditDataInfo> retlist;
            // A new list is created on every call, so no two calls ever share a result list.
            retlist = new List<AuditDataInfo>();
            // The first-port strings are filled for every method, single or double injection,
            // because the first injector is always compared.
            string sFirstPlace, sOriginalFirstPlace;
            // These are assigned only inside the double-injection branch. The same two variables
            // are later overwritten there to hold the texts for whether the second injection
            // reuses the first injection's parameters.
            string sSecondPlace, sOriginalSecondPlace;
            // These hold the joined pre-wash solvent sequences of this method and of the original,
            // built further down from PreWashData.
            string sInjectorA, sOriginalInjectorA;
            // These play the same role as the pre-wash pair, but are built from PostWashData.
            string sInjectorB, sOriginalInjectorB;

            // This is the first entry, and entries are added in the fixed order of these checks,
            // so the audit list follows this ordering.
            if (this.InjectionMode != originalMethod.InjectionMode)
            {
                // Injection mode is turned into text by DataValueMappingUtility.DataToString.
                // Every other enum setting here uses EnumToStringUtility, so this display text
                // comes from a separate mapping.
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InjectionMode"),
                          DataValueMappingUtility.DataToString(this.InjectionMode),
                          DataValueMappingUtility.DataToString(originalMethod.InjectionMode)));
            }


            //Do not use this.FirstInjectorData.PlaceIndex as FirstInjectorData.Place is maybe no equal to InjectionMode.
            sFirstPlace = this.GetFirstInjectorString();
            // Both sides go through the same helper, so the port text is derived the same way for
            // the old and new method.
            sOriginalFirstPlace = originalMethod.GetFirstInjectorString();

            // The comparison ignores case, so two port strings that differ only in letter case
            // give no audit line.
            if (string.Compare(sFirstPlace, sOriginalFirstPlace, true) != 0)
            {
                // The strings already computed for the comparison are reused as the stored values,
                // so the audit shows exactly the two port texts that were compared, new first and
                // old second.
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InjectionPort"),
                          sFirstPlace,
                          sOriginalFirstPlace));
            }

            // The start synchronisation mode goes through EnumToStringUtility, the helper used for
            // every enum setting below. Its label carries no unit.
            if (this.SynchroType != originalMethod.SynchroType)
            {
                // The label is looked up once per entry, so the text follows whatever culture
                // ResourceUtility resolves at the time of the call.
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_StartSyncMode"),
                        EnumToStringUtility.EnumToString(this.SynchroType),
                        EnumToStringUtility.EnumToString(originalMethod.SynchroType)
                        ));
            }
            // Rapid mode follows the same enum path. When both this and the synchronisation mode
            // differ, its line comes directly after the synchronisation line.
            if (this.RapidMode != originalMethod.RapidMode)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_RapidMode"),
                        EnumToStringUtility.EnumToString(this.RapidMode),
                        EnumToStringUtility.EnumToString(originalMethod.RapidMode)
                        ));
            }

            // All settings from here down to the viscosity delay come from each method's
            // FirstInjectorData. The second injector has its own copies of most of them, compared
            // later under the double-injection branch with separate labels.
            if (this.FirstInjectorData.SampleVolume != originalMethod.FirstInjectorData.SampleVolume)
            {
                // "{0:n3}" formats with three decimals and group separators in the current
                // culture, for example 1234.5 becomes "1,234.500" in en-US. Unit suffixes are
                // appended to the label, not the value.
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_SampleVolume") + " (µL)",
                        string.Format("{0:n3}", this.FirstInjectorData.SampleVolume),
                          string.Format("{0:n3}", originalMethod.FirstInjectorData.SampleVolume)
                          )
                          );
            }
            // Plunger strokes are written with plain "{0}" and no decimals, unlike the volume and
            // time settings.
            if (this.FirstInjectorData.PlungerStrokes != originalMethod.FirstInjectorData.PlungerStrokes)
            {
                // "{0}" formats the stroke count with no decimals or group separators. A count of
                // 12 reads "12", while a volume of 12 formatted as above would read "12.000".
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PlungerStrokes"),
                          string.Format("{0}", this.FirstInjectorData.PlungerStrokes),
                          string.Format("{0}", originalMethod.FirstInjectorData.PlungerStrokes)));
            }
            // The comparison is exact on the stored value, while the text is rounded to three
            // decimals. Two values such as 2.0001 and 2.0004 therefore still give a line, and both
            // its texts read "2.000".
            if (this.FirstInjectorData.AirVolume != originalMethod.FirstInjectorData.AirVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_AirVolume") + " (µL)",
                        string.Format("{0:n3}", this.FirstInjectorData.AirVolume),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.AirVolume)));
            }
            // Filling volume is shown in µL with the three-decimal format, so 0.5 reads "0.500".
            if (this.FirstInjectorData.FillingVolume != originalMethod.FirstInjectorData.FillingVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_FillingVolume") + " (µL)",
                          string.Format("{0:n3}", this.FirstInjectorData.FillingVolume),
                          string.Format("{0:n3}", originalMethod.FirstInjectorData.FillingVolume)));
            }
            // Either direction of change gives exactly one line. When bottom sense was switched
            // on, the new side shows Yes and the old side shows No.
            if (this.FirstInjectorData.BottomSense != originalMethod.FirstInjectorData.BottomSense)
            {
                // Boolean settings are shown as the localized Yes/No texts rather than True/False.
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_BottomSense"),
                        this.FirstInjectorData.BottomSense ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                        originalMethod.FirstInjectorData.BottomSense ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"))
                        );
            }
            // The unit in millimetres is attached to the label only. The number text itself
            // carries no unit, so it can be read or compared as a plain value.
            if (this.FirstInjectorData.HeightFromBottom != originalMethod.FirstInjectorData.HeightFromBottom)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_HeightFromBottom") + " (mm)",
                        string.Format("{0:n3}", this.FirstInjectorData.HeightFromBottom),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.HeightFromBottom)));
            }
            // SamplingDepth is audited under the vial-depth label, so the label text and the
            // property name differ. The value is shown in millimetres.
            if (this.FirstInjectorData.SamplingDepth != originalMethod.FirstInjectorData.SamplingDepth)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_VialDepth") + " (mm)",
                        string.Format("{0:n3}", this.FirstInjectorData.SamplingDepth),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.SamplingDepth)));
            }
            // The depth mode is an enum checked independently of the numeric injection depth
            // further down, so changing both gives two separate lines in that order.
            if (this.FirstInjectorData.InjectionDepthMode != originalMethod.FirstInjectorData.InjectionDepthMode)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InjectionDepthMode"),
                        EnumToStringUtility.EnumToString(this.FirstInjectorData.InjectionDepthMode),
                        EnumToStringUtility.EnumToString(originalMethod.FirstInjectorData.InjectionDepthMode)));
            }
            // Fast injection is a true/false setting shown as the localized Yes/No, in the same
            // way as bottom sense.
            if (this.FirstInjectorData.FastInjection != originalMethod.FirstInjectorData.FastInjection)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_FastInjection"),
                        this.FirstInjectorData.FastInjection ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                        originalMethod.FirstInjectorData.FastInjection ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }
            // Dwell times are in seconds. A pre-injection dwell going from 1 to 1.5 is stored as
            // new "1.500" and old "1.000". In a culture such as de-DE the same values read "1,500"
            // and "1,000".
            if (this.FirstInjectorData.PreInjectionDwellTime != originalMethod.FirstInjectorData.PreInjectionDwellTime)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PreInjectionDwellTime") + " (s)",
                        string.Format("{0:n3}", this.FirstInjectorData.PreInjectionDwellTime),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.PreInjectionDwellTime)));
            }
            // Post-injection dwell time is also in seconds with three decimals. It is independent
            // of the pre-injection dwell above.
            if (this.FirstInjectorData.PostInjectionDwellTime != originalMethod.FirstInjectorData.PostInjectionDwellTime)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PostInjectionDwellTime") + " (s)",
                        string.Format("{0:n3}", this.FirstInjectorData.PostInjectionDwellTime),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.PostInjectionDwellTime)));
            }
            // Injection depth is shown in millimetres, using the same three-decimal format as the
            // other depths.
            if (this.FirstInjectorData.InjectionDepth != originalMethod.FirstInjectorData.InjectionDepth)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InjectionDepth") + " (mm)",
                        string.Format("{0:n3}", this.FirstInjectorData.InjectionDepth),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.InjectionDepth)));
            }
            // InjectorSpeed is shown under the penetration speed label in mm/s. InjectionSpeed
            // below is a flow in µL/s, so the two are distinct settings with distinct units.
            if (this.FirstInjectorData.InjectorSpeed != originalMethod.FirstInjectorData.InjectorSpeed)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PenetrationSpeed") + " (mm/s)",
                        string.Format("{0:n3}", this.FirstInjectorData.InjectorSpeed),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.InjectorSpeed)));
            }
            // Injection speed is shown in µL/s with three decimals.
            if (this.FirstInjectorData.InjectionSpeed != originalMethod.FirstInjectorData.InjectionSpeed)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InjectionSpeed") + " (µL/s)",
                        string.Format("{0:n3}", this.FirstInjectorData.InjectionSpeed),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.InjectionSpeed)));
            }
            // The phase settings are compared one by one. Phase 1 has depth, volume and flow rate,
            // phase 2 only a flow rate, and phase 3 volume and flow rate, so each change gives its
            // own line.
            if (this.FirstInjectorData.Phase1InjectionDepth != originalMethod.FirstInjectorData.Phase1InjectionDepth)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_Phase1Depth") + " (mm)",
                        string.Format("{0:n3}", this.FirstInjectorData.Phase1InjectionDepth),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.Phase1InjectionDepth)));
            }
            // Phase 1 volume is shown in µL.
            if (this.FirstInjectorData.Phase1Volume != originalMethod.FirstInjectorData.Phase1Volume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_Phase1Volume") + " (µL)",
                        string.Format("{0:n3}", this.FirstInjectorData.Phase1Volume),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.Phase1Volume)));
            }
            // Phase1Flowrate appears under a speed label but is shown in µL/s, the same unit as
            // the other flow rates.
            if (this.FirstInjectorData.Phase1Flowrate != originalMethod.FirstInjectorData.Phase1Flowrate)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_Phase1Speed") + " (µL/s)",
                        string.Format("{0:n3}", this.FirstInjectorData.Phase1Flowrate),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.Phase1Flowrate)));
            }
            // Phase 2 has only this flow rate, which is audited under the transient phase speed
            // label.
            if (this.FirstInjectorData.Phase2Flowrate != originalMethod.FirstInjectorData.Phase2Flowrate)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_TransientPhaseSpeed") + " (µL/s)",
                        string.Format("{0:n3}", this.FirstInjectorData.Phase2Flowrate),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.Phase2Flowrate)));

            }
            // Phase 3 volume is shown in µL. No phase 3 depth is compared in this method.
            if (this.FirstInjectorData.Phase3Volume != originalMethod.FirstInjectorData.Phase3Volume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_Phase3Volume") + " (µL)",
                        string.Format("{0:n3}", this.FirstInjectorData.Phase3Volume),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.Phase3Volume)));
            }
            // Phase 3 flow rate is shown in µL/s under the phase 3 speed label.
            if (this.FirstInjectorData.Phase3Flowrate != originalMethod.FirstInjectorData.Phase3Flowrate)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_Phase3Speed") + " (µL/s)",
                        string.Format("{0:n3}", this.FirstInjectorData.Phase3Flowrate),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.Phase3Flowrate)));
            }
            // SampleType is audited under the viscosity label and converted through the enum
            // helper, not through the Yes/No texts.
            if (this.FirstInjectorData.SampleType != originalMethod.FirstInjectorData.SampleType)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_Viscosity"),
                        EnumToStringUtility.EnumToString(this.FirstInjectorData.SampleType),
                        EnumToStringUtility.EnumToString(originalMethod.FirstInjectorData.SampleType)));
            }
            // Sample pull-up speed is shown in µL/s.
            if (this.FirstInjectorData.SamplePullupSpeed != originalMethod.FirstInjectorData.SamplePullupSpeed)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_SamplePullUpSpeed") + " (µL/s)",
                        string.Format("{0:n3}", this.FirstInjectorData.SamplePullupSpeed),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.SamplePullupSpeed)));
            }
            // DelayAfterPlungerStrokes is shown under the bubble-elimination delay label, in
            // seconds.
            if (this.FirstInjectorData.DelayAfterPlungerStrokes != originalMethod.FirstInjectorData.DelayAfterPlungerStrokes)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_DelayAfterBubbleElimination") + " (s)",
                        string.Format("{0:n3}", this.FirstInjectorData.DelayAfterPlungerStrokes),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.DelayAfterPlungerStrokes)));
            }
            // Viscosity delay is shown in seconds. It is the last first-injector setting compared
            // before the wash sequences.
            if (this.FirstInjectorData.ViscosityDelay != originalMethod.FirstInjectorData.ViscosityDelay)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_ViscosityDelay") + " (s)",
                        string.Format("{0:n3}", this.FirstInjectorData.ViscosityDelay),
                        string.Format("{0:n3}", originalMethod.FirstInjectorData.ViscosityDelay)));
            }

            // The four pre-wash solvents are joined into one comma-separated string, for example
            // "A,B,C,D". Any change in any slot, including a change of order, then yields a single
            // audit line holding the whole sequence instead of one line per solvent.
            sInjectorA =
                EnumToStringUtility.EnumToString(this.PreWashData.InjectionSolventA)
                + ","
                + EnumToStringUtility.EnumToString(this.PreWashData.InjectionSolventB)
                + ","
                + EnumToStringUtility.EnumToString(this.PreWashData.InjectionSolventC)
                + ","
                + EnumToStringUtility.EnumToString(this.PreWashData.InjectionSolventD);
            // The original's sequence is built in the same slot order with the same separator, so
            // the two joined strings line up slot for slot before the comparison.
            sOriginalInjectorA =
                EnumToStringUtility.EnumToString(originalMethod.PreWashData.InjectionSolventA)
                + ","
                + EnumToStringUtility.EnumToString(originalMethod.PreWashData.InjectionSolventB)
                + ","
                + EnumToStringUtility.EnumToString(originalMethod.PreWashData.InjectionSolventC)
                + ","
                + EnumToStringUtility.EnumToString(originalMethod.PreWashData.InjectionSolventD);

            // Comparison is case-insensitive on the joined enum texts. Identical enum values
            // always join to identical strings.
            if (string.Compare(sInjectorA, sOriginalInjectorA, true) != 0)
            {
                // The full joined texts become the two values. Swapping the last two slots gives
                // new "S1,S2,S3,S4" against old "S1,S2,S4,S3" in a single line.
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PreInjectionSolventsWashSequence"),
                        sInjectorA,
                        sOriginalInjectorA));
            }
            // The pre-wash cycle count is written with plain ToString rather than the
            // three-decimal format used for volumes.
            if (this.PreWashData.NumberOfCycles != originalMethod.PreWashData.NumberOfCycles)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PreInjectionSolventCycles"),
                        this.PreWashData.NumberOfCycles.ToString(),
                        originalMethod.PreWashData.NumberOfCycles.ToString()));
            }

            // Pre-wash solvent volume is shown in µL with three decimals.
            if (this.PreWashData.SolventsWashVolume != originalMethod.PreWashData.SolventsWashVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PreInjectionSolventVolume") + " (µL)",
                        string.Format("{0:n3}", this.PreWashData.SolventsWashVolume),
                        string.Format("{0:n3}", originalMethod.PreWashData.SolventsWashVolume)));
            }
            // SampleRinses and its volume are read directly from the method, not from PreWashData,
            // although they sit between the pre-wash and post-wash checks.
            if (this.SampleRinses != originalMethod.SampleRinses)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_SampleRinsesCycles"),
                        this.SampleRinses.ToString(),
                        originalMethod.SampleRinses.ToString()));
            }
            // Sample rinse volume is shown in µL.
            if (this.SampleRinsesVolume != originalMethod.SampleRinsesVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_SampleRinsesVolume") + " (µL)",
                        string.Format("{0:n3}", this.SampleRinsesVolume),
                        string.Format("{0:n3}", originalMethod.SampleRinsesVolume)));
            }

            // This builds the same four-slot joined sequence as the pre-wash, taken here from
            // PostWashData.
            sInjectorB =
                EnumToStringUtility.EnumToString(this.PostWashData.InjectionSolventA)
                + ","
                + EnumToStringUtility.EnumToString(this.PostWashData.InjectionSolventB)
                + ","
                + EnumToStringUtility.EnumToString(this.PostWashData.InjectionSolventC)
                + ","
                + EnumToStringUtility.EnumToString(this.PostWashData.InjectionSolventD);
            // The original's post-wash sequence is joined with the same separator and slot order
            // as this method's, so equal slots give equal strings.
            sOriginalInjectorB =
                EnumToStringUtility.EnumToString(originalMethod.PostWashData.InjectionSolventA)
                + ","
                + EnumToStringUtility.EnumToString(originalMethod.PostWashData.InjectionSolventB)
                + ","
                + EnumToStringUtility.EnumToString(originalMethod.PostWashData.InjectionSolventC)
                + ","
                + EnumToStringUtility.EnumToString(originalMethod.PostWashData.InjectionSolventD);

            // A change in any of the four post-wash slots, including a change of order, yields
            // exactly one entry holding both full sequences.
            if (string.Compare(sInjectorB, sOriginalInjectorB, true) != 0)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PostInjectionSolventsWashSequence"),
                          sInjectorB,
                          sOriginalInjectorB));
            }
            // The post-wash cycle count is written with plain ToString, as for the pre-wash.
            if (this.PostWashData.NumberOfCycles != originalMethod.PostWashData.NumberOfCycles)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PostInjectionSolventCycles"),
                        this.PostWashData.NumberOfCycles.ToString(),
                        originalMethod.PostWashData.NumberOfCycles.ToString()));
            }
            // Post-wash solvent volume is shown in µL.
            if (this.PostWashData.SolventsWashVolume != originalMethod.PostWashData.SolventsWashVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_PostInjectionSolventVolume") + " (µL)",
                        string.Format("{0:n3}", this.PostWashData.SolventsWashVolume),
                        string.Format("{0:n3}", originalMethod.PostWashData.SolventsWashVolume)));
            }
            // The internal standard volume and its air gap are top-level properties of the method.
            // Both are shown in µL with three decimals.
            if (this.InternalStandardVolume != originalMethod.InternalStandardVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InternalStandardVolume") + " (µL)",
                        string.Format("{0:n3}", this.InternalStandardVolume),
                        string.Format("{0:n3}", originalMethod.InternalStandardVolume)));
            }

            // The internal standard's air-gap volume is compared separately from the solvent-wash
            // air gap further down.
            if (this.IntStdAirGapVolume != originalMethod.IntStdAirGapVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InternalStandardAirGapVolume") + " (µL)",
                        string.Format("{0:n3}", this.IntStdAirGapVolume),
                        string.Format("{0:n3}", originalMethod.IntStdAirGapVolume)));
            }
                // Tray type, vial position and tray position are compared for every method, not
                // only when an internal standard is in use.
                if (this.TrayType != originalMethod.TrayType)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_InternalStandardTrayType"),
                            EnumToStringUtility.EnumToString(this.TrayType),
                            EnumToStringUtility.EnumToString(originalMethod.TrayType)));
                }
            
                // The internal standard vial position is an enum shown through the helper.
                if (this.IntStdSolventPosition != originalMethod.IntStdSolventPosition)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_InternalStandardVialPosition"),
                            EnumToStringUtility.EnumToString(this.IntStdSolventPosition),
                            EnumToStringUtility.EnumToString(originalMethod.IntStdSolventPosition)));
                }
                // TrayPosition is written with its own ToString rather than through the enum
                // helper.
                if (this.TrayPosition != originalMethod.TrayPosition)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_InternalStandardVialPosition"),
                            this.TrayPosition.ToString(),
                            originalMethod.TrayPosition.ToString()));
                }
            
            // Internal standard bottom sense is shown as localized Yes/No, like the injector
            // bottom-sense settings.
            if (this.IntStdBottomSense != originalMethod.IntStdBottomSense)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InternalStandardBottomSense"),
                        this.IntStdBottomSense ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                        originalMethod.IntStdBottomSense ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
            }
            // Height from bottom for the internal standard is shown in millimetres.
            if (this.IntStdHeightFromBottom != originalMethod.IntStdHeightFromBottom)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InternalStandardHeightFromBottom") + " (mm)",
                        string.Format("{0:n3}", this.IntStdHeightFromBottom),
                        string.Format("{0:n3}", originalMethod.IntStdHeightFromBottom)));
            }
            // IntStdDepth appears under the internal standard vial-depth label, in millimetres.
            if (this.IntStdDepth != originalMethod.IntStdDepth)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_InternalStandardVialDepth") + " (mm)",
                        string.Format("{0:n3}", this.IntStdDepth),
                        string.Format("{0:n3}", originalMethod.IntStdDepth)));
            }

            // The solvent-wash settings that follow are top-level properties. This solvent volume
            // is shown in µL.
            if (this.SolventVolume != originalMethod.SolventVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_SolventWashMethodSolventVolume") + " (µL)",
                        string.Format("{0:n3}", this.SolventVolume),
                        string.Format("{0:n3}", originalMethod.SolventVolume)));
            }
            // The solvent-wash air-gap volume is formatted to three decimals.
            if (this.AirGapVolume != originalMethod.AirGapVolume)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_SolventWashMethodAirGapVolume (µL)"),
                        string.Format("{0:n3}", this.AirGapVolume),
                        string.Format("{0:n3}", originalMethod.AirGapVolume)));
            }
            // The solvent vial position is an enum shown through the helper.
            if (this.SolventPosition != originalMethod.SolventPosition)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_ParameterSolventWashMethodVial"),
                        EnumToStringUtility.EnumToString(this.SolventPosition),
                        EnumToStringUtility.EnumToString(originalMethod.SolventPosition)));
            }

            // Solvent flush depth is formatted with three decimals like the other depths.
            if (this.SolventFlushDepth != originalMethod.SolventFlushDepth)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_SolventVialDepth"),
                        string.Format("{0:n3}", this.SolventFlushDepth),
                        string.Format("{0:n3}", originalMethod.SolventFlushDepth)));
            }

            // The second-injection block runs only when this method is a double injection. If the
            // original was double and this one is not, only the change of injection type is
            // audited, by the else branch below.
            if (InjectorType == eInjectionType.Double)
            {
                // Inside the Double branch, a type change can only mean the original was a
                // different type and this method is now double.
                if (this.InjectorType != originalMethod.InjectorType)
                {
                    // This is added first inside the branch, so a switch to double injection lists
                    // the type change ahead of every second-injection setting.
                    retlist.Add(new AuditDataInfo(
                                ResourceUtility.GetString("Method_Parameter_SingleDoubleInjectionType"),
                                EnumToStringUtility.EnumToString(this.InjectorType),
                                EnumToStringUtility.EnumToString(originalMethod.InjectorType)));
                }
                //Do not use this.SecondInjectorData.PlaceIndex as SecondInjectorData.Place is maybe no equal to InjectionMode.
                sSecondPlace = this.GetSecondInjectorString();
                // The original's second port is computed even when the original was not double
                // injection. A switch to double can therefore record a port change as well as the
                // type change.
                sOriginalSecondPlace = originalMethod.GetSecondInjectorString();
                // The second port uses the same case-insensitive comparison as the first port.
                if (string.Compare(sSecondPlace, sOriginalSecondPlace, true) != 0)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionPort"),
                              sSecondPlace,
                              sOriginalSecondPlace));
                }
                // ConfirmationMode is audited under the second-injection mode label.
                if (this.ConfirmationMode != originalMethod.ConfirmationMode)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionMode"),
                            EnumToStringUtility.EnumToString(this.ConfirmationMode),
                            EnumToStringUtility.EnumToString(originalMethod.ConfirmationMode)));
                }

           
                // SampleDelta is written with plain ToString, so it carries no fixed decimal
                // count.
                if (this.SampleDelta != originalMethod.SampleDelta)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_SecondSampleVialDelta"),
                            this.SampleDelta.ToString(),
                            originalMethod.SampleDelta.ToString()));
                }
                // The time between the two injections is shown in seconds with three decimals.
                if (this.TimeBetweenInjections != originalMethod.TimeBetweenInjections)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionTimeBetweenInjections") + " (s)",
                            string.Format("{0:n3}", this.TimeBetweenInjections),
                            string.Format("{0:n3}", originalMethod.TimeBetweenInjections)));
                }
                if (this.UseSameParameters2ndInj != originalMethod.UseSameParameters2ndInj)
                {
                    // Both strings start as the "specific parameters" text and are switched to
                    // "same as first" per side. Because the outer test guarantees the flags
                    // differ, exactly one side ends up with each text. This reuses the
                    // second-place variables after their comparison above, so this assignment must
                    // stay after that comparison.
                    sOriginalSecondPlace = sSecondPlace = ResourceUtility.GetString("Method_Parameter_SpecificParameters");

                    // If this method uses the same parameters and the original did not, new is the
                    // "same of first" text and old is the "specific parameters" text. Opposite
                    // flags swap the two.
                    if (this.UseSameParameters2ndInj == true)
                    {
                        sSecondPlace = ResourceUtility.GetString("Method_Parameter_SameOfFirst");
                    }

                    // Only the original's flag decides the old-side text, independently of this
                    // method's flag.
                    if (originalMethod.UseSameParameters2ndInj == true)
                    {
                        sOriginalSecondPlace = ResourceUtility.GetString("Method_Parameter_SameOfFirst");
                    }
                    // sSecondPlace is passed as the new value and sOriginalSecondPlace as the old,
                    // keeping the new-then-old order used by every entry.
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_ParametersOf2ndInjection"),
                            sSecondPlace,
                            sOriginalSecondPlace
                            ));
                }
           
           


                // The individual second-injection settings are audited whether or not
                // UseSameParameters2ndInj is set, so values stored in SecondInjectorData show up
                // even when the first injection's parameters are in use.
                if (this.SecondInjectorData.SampleVolume != originalMethod.SecondInjectorData.SampleVolume)
                {
                    // The second-injection sample volume is shown in µL with the same format as
                    // the first injector's.
                    retlist.Add(new AuditDataInfo(
                    ResourceUtility.GetString("Method_Parameter_2ndInjectionSampleVolume") + " (µL)",
                    string.Format("{0:n3}", this.SecondInjectorData.SampleVolume),
                    string.Format("{0:n3}", originalMethod.SecondInjectorData.SampleVolume)));
                }
                // Second-injection plunger strokes use plain "{0}", as for the first injector.
                if (this.SecondInjectorData.PlungerStrokes != originalMethod.SecondInjectorData.PlungerStrokes)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionPlungerStrokes"),
                            string.Format("{0}", this.SecondInjectorData.PlungerStrokes),
                            string.Format("{0}", originalMethod.SecondInjectorData.PlungerStrokes)));
                }
                // Second-injection air volume is shown in µL.
                if (this.SecondInjectorData.AirVolume != originalMethod.SecondInjectorData.AirVolume)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionAirVolume") + " (µL)",
                            string.Format("{0:n3}", this.SecondInjectorData.AirVolume),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.AirVolume)));
                }
                // Second-injection filling volume is shown in µL.
                if (this.SecondInjectorData.FillingVolume != originalMethod.SecondInjectorData.FillingVolume)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionFillingVolume") + " (µL)",
                            string.Format("{0:n3}", this.SecondInjectorData.FillingVolume),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.FillingVolume)));
                }
                // Second-injection bottom sense is shown as localized Yes/No.
                if (this.SecondInjectorData.BottomSense != originalMethod.SecondInjectorData.BottomSense)
                {
                    retlist.Add(new AuditDataInfo(
                                ResourceUtility.GetString("Method_Parameter_2ndInjectionBottomSense"),
                                this.SecondInjectorData.BottomSense ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                                originalMethod.SecondInjectorData.BottomSense ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
                }
                // Second-injection height from bottom is shown in millimetres.
                if (this.SecondInjectorData.HeightFromBottom != originalMethod.SecondInjectorData.HeightFromBottom)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionHeightFromBottom") + " (mm)",
                            string.Format("{0:n3}", this.SecondInjectorData.HeightFromBottom),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.HeightFromBottom)));
                }
                // SecondInjectorData.SamplingDepth is audited under the second-injection
                // vial-depth label, in millimetres.
                if (this.SecondInjectorData.SamplingDepth != originalMethod.SecondInjectorData.SamplingDepth)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionVialDepth") + " (mm)",
                            string.Format("{0:n3}", this.SecondInjectorData.SamplingDepth),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.SamplingDepth)));
                }
                // The second-injection depth mode is an enum checked separately from the numeric
                // depth below.
                if (this.SecondInjectorData.InjectionDepthMode != originalMethod.SecondInjectorData.InjectionDepthMode)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionInjectionDepthMode"),
                            EnumToStringUtility.EnumToString(this.SecondInjectorData.InjectionDepthMode),
                            EnumToStringUtility.EnumToString(originalMethod.SecondInjectorData.InjectionDepthMode)));
                }
                // Second-injection fast injection is shown as localized Yes/No.
                if (this.SecondInjectorData.FastInjection != originalMethod.SecondInjectorData.FastInjection)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndFastInjection"),
                            this.SecondInjectorData.FastInjection ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                            originalMethod.SecondInjectorData.FastInjection ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
                }
                // Second-injection pre-injection dwell is shown in seconds.
                if (this.SecondInjectorData.PreInjectionDwellTime != originalMethod.SecondInjectorData.PreInjectionDwellTime)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionPreInjectionDwellTime") + " (s)",
                            string.Format("{0:n3}", this.SecondInjectorData.PreInjectionDwellTime),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.PreInjectionDwellTime)));
                }
                // Second-injection post-injection dwell is shown in seconds.
                if (this.SecondInjectorData.PostInjectionDwellTime != originalMethod.SecondInjectorData.PostInjectionDwellTime)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionPostInjectionDwellTime") + " (s)",
                            string.Format("{0:n3}", this.SecondInjectorData.PostInjectionDwellTime),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.PostInjectionDwellTime)));
                }
                // Second-injection injection depth is shown in millimetres.
                if (this.SecondInjectorData.InjectionDepth != originalMethod.SecondInjectorData.InjectionDepth)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionInjectionDepth") + " (mm)",
                            string.Format("{0:n3}", this.SecondInjectorData.InjectionDepth),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.InjectionDepth)));
                }
                // InjectorSpeed is shown under the second-injection penetration speed label, in
                // mm/s.
                if (this.SecondInjectorData.InjectorSpeed != originalMethod.SecondInjectorData.InjectorSpeed)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionPenetrationSpeed") + " (mm/s)",
                            string.Format("{0:n3}", this.SecondInjectorData.InjectorSpeed),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.InjectorSpeed)));
                }
                // Second-injection injection speed is shown in µL/s.
                if (this.SecondInjectorData.InjectionSpeed != originalMethod.SecondInjectorData.InjectionSpeed)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionInjectionSpeed") + " (µL/s)",
                            string.Format("{0:n3}", this.SecondInjectorData.InjectionSpeed),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.InjectionSpeed)));
                }
                // No phase settings are compared for the second injector. The next check after
                // speed is SampleType, under the second-injection viscosity label.
                if (this.SecondInjectorData.SampleType != originalMethod.SecondInjectorData.SampleType)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionViscosity"),
                            EnumToStringUtility.EnumToString(this.SecondInjectorData.SampleType),
                            EnumToStringUtility.EnumToString(originalMethod.SecondInjectorData.SampleType)));
                }
                // Second-injection sample pull-up speed is shown in µL/s.
                if (this.SecondInjectorData.SamplePullupSpeed != originalMethod.SecondInjectorData.SamplePullupSpeed)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionSamplePullUpSpeed") + " (µL/s)",
                            string.Format("{0:n3}", this.SecondInjectorData.SamplePullupSpeed),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.SamplePullupSpeed)));
                }
                // Second-injection delay after plunger strokes is shown under the
                // bubble-elimination delay label, in seconds.
                if (this.SecondInjectorData.DelayAfterPlungerStrokes != originalMethod.SecondInjectorData.DelayAfterPlungerStrokes)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionDelayAfterBubbleElimination") + " (s)",
                            string.Format("{0:n3}", this.SecondInjectorData.DelayAfterPlungerStrokes),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.DelayAfterPlungerStrokes)));
                }
                // Second-injection viscosity delay is shown in seconds. It is the last check
                // inside the double-injection branch.
                if (this.SecondInjectorData.ViscosityDelay != originalMethod.SecondInjectorData.ViscosityDelay)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_2ndInjectionViscosityDelay") + " (s)",
                            string.Format("{0:n3}", this.SecondInjectorData.ViscosityDelay),
                            string.Format("{0:n3}", originalMethod.SecondInjectorData.ViscosityDelay)));
                }
            }
            else if (this.InjectorType != originalMethod.InjectorType)
            {
                // This is reached only when this method is not double injection. If the original
                // was Double, the new side shows this method's type and the old side shows Double.
                // The second injector's values are then not compared at all.
                retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_SingleDoubleInjectionType"),
                            EnumToStringUtility.EnumToString(this.InjectorType),
                            EnumToStringUtility.EnumToString(originalMethod.InjectorType)));
            }
            // The enrichment and needle/filling settings below are audited for both single and
            // double injection.
            if (this.EnrichmentInjectionRepetitions != originalMethod.EnrichmentInjectionRepetitions)
            {
                // The enrichment repetition count is written with plain ToString.
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_NumberOfEnrichments"),
                        this.EnrichmentInjectionRepetitions.ToString(),
                        originalMethod.EnrichmentInjectionRepetitions.ToString()));
            }
            // The time between enrichment injections is shown in seconds with three decimals.
            if (this.TimeBetweenEnrichInj != originalMethod.TimeBetweenEnrichInj)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_TimeBetweenEnrichments") + " (s)",
                        string.Format("{0:n3}", this.TimeBetweenEnrichInj),
                        string.Format("{0:n3}", originalMethod.TimeBetweenEnrichInj)));
            }
            // Wash solvent depth is shown in millimetres.
            if (this.WashSolventDepth != originalMethod.WashSolventDepth)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_WashSolventDepth") + " (mm)",
                        string.Format("{0:n3}", this.WashSolventDepth),
                        string.Format("{0:n3}", originalMethod.WashSolventDepth)));
            }
            // Waste depth is shown in millimetres.
            if (this.WasteDepth != originalMethod.WasteDepth)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_WasteDepth") + " (mm)",
                        string.Format("{0:n3}", this.WasteDepth),
                        string.Format("{0:n3}", originalMethod.WasteDepth)));
            }
            // Needle speed into the vial is shown in mm/s.
            if (this.NeedleSpeedInVial != originalMethod.NeedleSpeedInVial)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_NeedleSpeedIntoVial") + " (mm/s)",
                        string.Format("{0:n3}", this.NeedleSpeedInVial),
                        string.Format("{0:n3}", originalMethod.NeedleSpeedInVial)));
            }
            // Solvent filling pull-up speed is shown in µL/s.
            if (this.SolventFillingSpeed != originalMethod.SolventFillingSpeed)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_SolventFillingPullUpSpeed") + " (µL/s)",
                        string.Format("{0:n3}", this.SolventFillingSpeed),
                        string.Format("{0:n3}", originalMethod.SolventFillingSpeed)));
            }
            // BubbleEliminatePullup is shown under the bubble-elimination pull-up speed label, in
            // µL/s.
            if (this.BubbleEliminatePullup != originalMethod.BubbleEliminatePullup)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_BubbleEliminPullUpSpeed") + " (µL/s)",
                        string.Format("{0:n3}", this.BubbleEliminatePullup),
                        string.Format("{0:n3}", originalMethod.BubbleEliminatePullup)));
            }
            // The delay between strokes is shown in seconds. It is the last setting compared
            // before the tray checks.
            if (this.DelayBetweenStrokes != originalMethod.DelayBetweenStrokes)
            {
                retlist.Add(new AuditDataInfo(
                        ResourceUtility.GetString("Method_Parameter_DelayBetweenStrokes") + " (s)",
                        string.Format("{0:n3}", this.DelayBetweenStrokes),
                        string.Format("{0:n3}", originalMethod.DelayBetweenStrokes)));
            }

            // Cooled-tray settings are audited only when the tray module configured now is not the
            // localized "none" ID. The check reads the current module configuration rather than
            // either method, so tray changes stored in the methods are skipped while no tray is
            // installed.
            if (MethodObjects.PrimaryCooledTray_Module.ID != ResourceUtility.GetString("General_None"))
            {
                // Primary tray temperature is shown in °C with three decimals, so 4 reads "4.000".
                if (this.PrimaryCooledTray.Temperature != originalMethod.PrimaryCooledTray.Temperature)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_CooledHeatedPrimaryRunTemperature") + " (°C)",
                            string.Format("{0:n3}", this.PrimaryCooledTray.Temperature),
                            string.Format("{0:n3}", originalMethod.PrimaryCooledTray.Temperature)));
                }
                // The primary tray wait-for-readiness flag is shown as localized Yes/No.
                if (this.PrimaryCooledTray.WaitForReadiness != originalMethod.PrimaryCooledTray.WaitForReadiness)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_CooledHeatedPrimaryWaitForReadiness"),
                            this.PrimaryCooledTray.WaitForReadiness ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                            originalMethod.PrimaryCooledTray.WaitForReadiness ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
                }
            }

            // The same gate applies independently to the secondary tray.
            if (MethodObjects.SecondaryCooledTray_Module.ID != ResourceUtility.GetString("General_None"))
            {
                // Secondary tray temperature is shown in °C, gated only by the secondary module's
                // ID.
                if (this.SecondaryCooledTray.Temperature != originalMethod.SecondaryCooledTray.Temperature)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_CooledHeatedSecondaryRunTemperature") + " (°C)",
                            string.Format("{0:n3}", this.SecondaryCooledTray.Temperature),
                            string.Format("{0:n3}", originalMethod.SecondaryCooledTray.Temperature)));
                }
                // The secondary tray wait-for-readiness flag is shown as localized Yes/No.
                if (this.SecondaryCooledTray.WaitForReadiness != originalMethod.SecondaryCooledTray.WaitForReadiness)
                {
                    retlist.Add(new AuditDataInfo(
                            ResourceUtility.GetString("Method_Parameter_CooledHeatedSecondaryWaitForReadiness"),
                            this.SecondaryCooledTray.WaitForReadiness ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"),
                            originalMethod.SecondaryCooledTray.WaitForReadiness ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No")));
                }
            }

            // Every entry added above comes from a difference between the two methods.
            return retlist;
        }
    }
}
