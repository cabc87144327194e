/*
 * Builds the ordered audit entries for a liquid-injection method from this object's injector,
 * wash, mode, second-injection, enrichment, synchronisation, advanced and cooled-tray settings.
 * One method walks the sections from top to bottom and appends rows to a local list, which it
 * returns, so the returned order is the order readers see. Which rows appear depends on string
 * comparisons against InjectionMode, and on InjectorType, ConfirmationMode,
 * Configuration.TriPlusType and the per-injector enums. Numeric values are formatted in the
 * current culture, and labels come from ResourceUtility. Each call returns a new list.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;

using Brimerel.TriPlusII.Utilities;

#endregion


namespace Brimerel.TriPlusII.DataObjects
{
    ///<summary>
    /// Represent a method for a Robotic Syringe Handler
    ///</summary>
    public partial class TriPlusIIMethodData : ICloneable
    {
        #region Auditing

        /// <summary>
        /// Gets the data from the method to be audited.
        /// </summary>
        /// <returns>List of data to be audited</returns>
        public List<AuditDataInfo> GetAuditDataInfoForLiquids()
        {
            // Entries are appended in display order: a one-argument entry is a section header, and
            // the entries after it that pass a trailing 1 (the indent level) belong to that
            // section until the next header. Moving a block moves its rows in the audit trail.
            List<AuditDataInfo> auditData = new List<AuditDataInfo>();

            // The analysis-type resource label is used twice: first alone as the section header,
            // then with the InjectorType text as the indented row beneath it.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnalysisType")));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnalysisType"), EnumToStringUtility.EnumToString(InjectorType), 1));
            // InjectionMode is a string, matched against literals such as
            // "InjectionMode_Enrichment" further down, so it is shown through
            // DataValueMappingUtility and not through EnumToStringUtility.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ModeInjectorRapidSync")));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionMode"), DataValueMappingUtility.DataToString(InjectionMode), 1));
            // GetFirstInjectorString supplies the port text; the matching second-port row comes
            // from GetSecondInjectorString and is written only for a Double injector type.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectorPort"), GetFirstInjectorString(), 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_RapidMode"), EnumToStringUtility.EnumToString(this.RapidMode), 1));
            // From here on, rows read FirstInjectorData, so that object must be set before the
            // call. The four-argument overload adds a unit column such as µL or mm, and the value
            // stays a plain formatted number like "250.000".
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeType")));
            // The "n3" format gives three decimals with group separators in the current culture;
            // for example, 10 becomes "10.000" in en-US and "10,000" in de-DE.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyringeVolume"), String.Format("{0:n3}", FirstInjectorData.SyringeVolume), "µL", 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_NeedleLength"), String.Format("{0:n3}", FirstInjectorData.SyringeNeedleLength), "mm", 1));
            // First-injector sampling section: sample volume and plunger strokes always appear,
            // and the air and filling rows below depend on the sampling mode.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingParameters")));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleVolume"), String.Format("{0:n3}", FirstInjectorData.SampleVolume), "µL", 1));
            // PlungerStrokes uses plain "{0}" with no n3 format, so a count of 5 is logged as "5"
            // and not "5.000".
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PlungerStrokes"), String.Format("{0}", FirstInjectorData.PlungerStrokes), 1));
            // Only Custom sampling logs explicit air and filling volumes; the else branch covers
            // every other sampling mode with a single row.
            if (FirstInjectorData.SamplingMode == eSamplingMode.Custom)
            {
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AirVolume"), String.Format("{0:n3}", FirstInjectorData.AirVolume), "µL", 1));
                // In the four post or double internal-standard and solvent-flush modes the filling
                // volume is not audited, even when sampling is Custom; the air volume is still
                // recorded.
                if (!((InjectionMode == "InjectionMode_Internal_Standard_Post") ||
                    (InjectionMode == "InjectionMode_Internal_Standard_Double") ||
                    (InjectionMode == "InjectionMode_Solvent_Flush_Post") ||
                    (InjectionMode == "InjectionMode_Solvent_Flush_Double")))
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FillingVolume"), String.Format("{0:n3}", FirstInjectorData.FillingVolume), "µL", 1));
                }
            }
            else
            {
                // Any sampling mode other than Custom records one "Auto" entry in place of the
                // separate air and filling volumes.
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AirAndFillingVolume"), ResourceUtility.GetString("Method_Parameter_Auto"), 1));
            }
            // The vial-sampling-depth header is always written; the rows under it depend on the
            // instrument type and the bottom-sense flag.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialSamplingDepth")));

            // Only the TriPlusII type records bottom sensing. Every other type records just the
            // fixed vial depth, so BottomSense and HeightFromBottom never show up for those types.
            if (Configuration.TriPlusType == eTriPlusType.TriPlusII)
            {
                // With bottom sensing on, depth is recorded as HeightFromBottom; with it off,
                // SamplingDepth is logged as the vial depth. Each case yields exactly two rows.
                if (FirstInjectorData.BottomSense)
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_BottomSense"), ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeightFromBottom"), String.Format("{0:n3}", FirstInjectorData.HeightFromBottom), "mm", 1));
                }
                else
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_BottomSense"), ResourceUtility.GetString("Method_Parameter_No"), 1));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialDepth"), string.Format("{0:n3}", FirstInjectorData.SamplingDepth), "mm", 1));

                }
            }
            else
            {
                // One row only, with the same VialDepth label and SamplingDepth value as the
                // TriPlusII bottom-sense-off case.
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialDepth"), string.Format("{0:n3}", FirstInjectorData.SamplingDepth), "mm", 1));
            }
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepthMode")));
            // Standard and Custom share the two dwell-time rows; Custom then adds depth and speed
            // rows, while Standard stops after the dwell times.
            switch (FirstInjectorData.InjectionDepthMode)
            {
                case eInjectionDepthMode.Standard:
                case eInjectionDepthMode.Custom:
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionDwellTime"), String.Format("{0:n3}", FirstInjectorData.PreInjectionDwellTime), "s", 1));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionDwellTime"), String.Format("{0:n3}", FirstInjectorData.PostInjectionDwellTime), "s", 1));
                    if (FirstInjectorData.InjectionDepthMode == eInjectionDepthMode.Custom)
                    {
                        // A Custom injection speed of zero selects the phased profile. In that
                        // case the penetration speed, the three phase volumes and the flow rates
                        // are logged instead of a single injection speed. The FastInjection flag
                        // is logged only when the speed is not zero.
                        if (FirstInjectorData.InjectionSpeed == 0)
                        {
                            // The phased profile writes eight rows in fixed order: depth,
                            // penetration speed, phase 1 depth, volume and flow, transient (phase
                            // 2) flow, then phase 3 volume and flow.
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth"), String.Format("{0:n3}", FirstInjectorData.InjectionDepth), "mm", 1));
                            // Penetration speed reads InjectorSpeed in mm/s, a different property
                            // from the InjectionSpeed in µL/s tested above.
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PenetrationSpeed"), String.Format("{0:n3}", FirstInjectorData.InjectorSpeed), "mm/s", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Phase1Depth"), String.Format("{0:n3}", FirstInjectorData.Phase1InjectionDepth), "mm", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Phase1Volume"), String.Format("{0:n3}", FirstInjectorData.Phase1Volume), "µL", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Phase1Speed"), String.Format("{0:n3}", FirstInjectorData.Phase1Flowrate), "µL/s", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TransientPhaseSpeed"), String.Format("{0:n3}", FirstInjectorData.Phase2Flowrate), "µL/s", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Phase3Volume"), String.Format("{0:n3}", FirstInjectorData.Phase3Volume), "µL", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Phase3Speed"), String.Format("{0:n3}", FirstInjectorData.Phase3Flowrate), "µL/s", 1));
                        }
                        else
                        {
                            // The conditional picks the Yes or No resource text, so the audit
                            // shows a localised word instead of True or False.
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FastInjection"), FirstInjectorData.FastInjection ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth"), String.Format("{0:n3}", FirstInjectorData.InjectionDepth), "mm", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PenetrationSpeed"), String.Format("{0:n3}", FirstInjectorData.InjectorSpeed), "mm/s", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionSpeed"), String.Format("{0:n3}", FirstInjectorData.InjectionSpeed), "µL/s", 1));
                        }
                    }
                    break;
                case eInjectionDepthMode.Minimum:
                // Minimum and any unrecognised depth mode both fall here. The first injector
                // writes the literal text "Minimum", which is not localised, while the second
                // injector uses a resource string.
                default:
                    // Only this one row is written, so no dwell times are logged for this depth
                    // mode.
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth"), "Minimum", 1));
                    break;
            }
            // Viscosity section header; the switch below writes either one type-name row or three
            // user-defined rows.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Viscosity")));
            switch (FirstInjectorData.SampleType)
            {
                case eSampleType.Non_Viscous:
                case eSampleType.Viscous:
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleType"), EnumToStringUtility.EnumToString(FirstInjectorData.SampleType), 1));
                    break;
                // Any sample type other than Non_Viscous or Viscous is treated as user-defined
                // viscosity, so its pull-up speed and delays are logged in place of the type name.
                default:
                    // Pull-up speed is in µL/s and the two delays are in seconds, all with three
                    // decimals; for example, a 0.5 s delay shows as "0.500".
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplePullUpSpeed"), String.Format("{0:n3}", FirstInjectorData.SamplePullupSpeed), "µL/s", 1));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DelayAfterBubbleElimination"), String.Format("{0:n3}", FirstInjectorData.DelayAfterPlungerStrokes), "s", 1));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ViscosityDelay"), String.Format("{0:n3}", FirstInjectorData.ViscosityDelay), "s", 1));
                    break;
            }

            // The pre-injection wash section reads PreWashData; the post-injection section further
            // down repeats the same three rows from PostWashData.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionWashesParameters")));
            // The four solvent names are joined with commas and no spaces. Each of the four slots
            // is always written, even if a solvent is unused; for example, "A,B,None,None".
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventsWashSequence"), string.Format("{0}{1}{2}{3}",
                                                                                                                                   EnumToStringUtility.EnumToString(PreWashData.InjectionSolventA),
                                                                                                                                   "," + EnumToStringUtility.EnumToString(PreWashData.InjectionSolventB),
                                                                                                                                   "," + EnumToStringUtility.EnumToString(PreWashData.InjectionSolventC),
                                                                                                                                   "," + EnumToStringUtility.EnumToString(PreWashData.InjectionSolventD)), 1));
            // The cycle count is written with ToString() and, unlike the volumes, does not get the
            // n3 format.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventCycles"), PreWashData.NumberOfCycles.ToString(), 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventVolume"), String.Format("{0:n3}", PreWashData.SolventsWashVolume), "µL", 1));

            // This check uses the non-short-circuit | where the sampling block uses ||. With plain
            // string equality the result is the same; only the number of comparisons differs. The
            // four modes listed here are the ones that skip the sample rinse section.
            if (!((InjectionMode == "InjectionMode_Internal_Standard_Post") |
                (InjectionMode == "InjectionMode_Internal_Standard_Double") |
                (InjectionMode == "InjectionMode_Solvent_Flush_Post") |
                (InjectionMode == "InjectionMode_Solvent_Flush_Double")))
            {
                // Sample rinse section: the count and volume come from the method's own
                // SampleRinses and SampleRinsesVolume, not from an injector data object.
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleWashesParameters")));
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_RinsesCycles"), SampleRinses.ToString(), 1));
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_RinsesVolume"), String.Format("{0:n3}", SampleRinsesVolume), "µL", 1));
            }

            // Post-injection wash section, always written, with the same label set as the
            // pre-injection block.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionWashesParameters")));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventsWashSequence"), string.Format("{0}{1}{2}{3}",
                                                                                                                                   EnumToStringUtility.EnumToString(PostWashData.InjectionSolventA),
                                                                                                                                   "," + EnumToStringUtility.EnumToString(PostWashData.InjectionSolventB),
                                                                                                                                   "," + EnumToStringUtility.EnumToString(PostWashData.InjectionSolventC),
                                                                                                                                   "," + EnumToStringUtility.EnumToString(PostWashData.InjectionSolventD)), 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventCycles"), PostWashData.NumberOfCycles.ToString(), 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventVolume"), String.Format("{0:n3}", PostWashData.SolventsWashVolume), "µL", 1));


            // An InjectionMode string that matches none of these cases adds no mode-specific
            // section.
            switch (InjectionMode)
            {
                // Internal-standard modes log volume, air gap, tray type and vial position, then a
                // depth block that follows the first injector's bottom-sense rule using the IntStd
                // fields.
                case "InjectionMode_Internal_Standard_Post":
                case "InjectionMode_Internal_Standard_Double":
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InternalStandardParameters")));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InternalStandardVolume"), String.Format("{0:n3}", InternalStandardVolume), "µL", 1));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AirGapVolume"), String.Format("{0:n3}", IntStdAirGapVolume), "µL", 1));
                    // For a Tray the vial position is the numeric TrayPosition.
                    // Otherwise it is the enum name of IntStdSolventPosition.
                    if (TrayType == eTrayType.Tray)
                    {
                        // Both branches write the same TrayType row first; only the source of the
                        // VialPosition value differs.
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrayType"), EnumToStringUtility.EnumToString(TrayType), 1));
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialPosition"), TrayPosition.ToString(), 1));
                    }
                    else
                    {
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TrayType"), EnumToStringUtility.EnumToString(TrayType), 1));
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialPosition"), EnumToStringUtility.EnumToString(IntStdSolventPosition), 1));
                    }

                    // TriPlusII with bottom sense gives IntStdHeightFromBottom. TriPlusII without
                    // bottom sense, or any other type, gives IntStdDepth as the vial depth.
                    if (Configuration.TriPlusType == eTriPlusType.TriPlusII)
                    {
                        if (IntStdBottomSense)
                        {
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_BottomSense"), ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeightFromBottom"), String.Format("{0:n3}", IntStdHeightFromBottom), "mm", 1));
                        }
                        else
                        {
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_BottomSense"), ResourceUtility.GetString("Method_Parameter_No"), 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialDepth"), string.Format("{0:n3}", IntStdDepth), "mm", 1));
                        }
                    }
                    else
                    {
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialDepth"), string.Format("{0:n3}", IntStdDepth), "mm", 1));
                    }
                    break;
                // Both needle-solvent-wash modes and both solvent-flush modes share this section
                // of solvent volume, air gap and solvent position rows.
                case "InjectionMode_Needle_Solvent_Wash":
                case "InjectionMode_Solvent_Flush_Post":
                case "InjectionMode_Solvent_Flush_Double":
                case "InjectionMode_Enrichment_Needle_Solvent_Wash":
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventWashMethodParameters")));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventVolume"), String.Format("{0:n3}", SolventVolume), "µL", 1));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AirGapVolume"), String.Format("{0:n3}", AirGapVolume), "µL", 1));
                    // This row carries the SampleVolume label, but its value is the
                    // SolventPosition enum name.
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleVolume"), EnumToStringUtility.EnumToString(SolventPosition), 1));
                    // The solvent-vial depth is logged only for the two needle-solvent-wash modes,
                    // not for the solvent-flush modes.
                    if ((InjectionMode == "InjectionMode_Needle_Solvent_Wash") ||
                        (InjectionMode == "InjectionMode_Enrichment_Needle_Solvent_Wash"))
                    {
                        // SolventFlushDepth is recorded under the SolventVial label with a mm
                        // unit.
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventVial"), String.Format("{0:n3}", SolventFlushDepth), "mm", 1));
                    }
                    break;
            }
            // Everything about the second injection is logged only when InjectorType is Double.
            if (InjectorType == eInjectionType.Double)
            {
                // Second-injection header, then port, confirmation mode and, further down, the
                // time between injections.
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_2ndInjectionParameters")));
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectorPort"), GetSecondInjectorString(), 1));
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Mode"), EnumToStringUtility.EnumToString(ConfirmationMode), 1));
                // Only the Double_Pro confirmation mode adds the sample vial delta.
                if (ConfirmationMode == eConfirmationMode.Double_Pro)
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleVialDelta"), SampleDelta.ToString(), 1));
                }
                // TimeBetweenInjections is always logged, in seconds, for a Double injector,
                // whatever the confirmation mode.
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TimeBetweenInjections"), String.Format("{0:n3}", TimeBetweenInjections), "s", 1));
                // When the flag is false no row is added here, and the separate second-injector
                // parameters below then appear only for Double_Pro.
                if (UseSameParameters2ndInj)
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ParameterOf2ndInjection"), ResourceUtility.GetString("Method_Parameter_SameOfFirst"), 1));
                }

                // The full second-injector parameter set is written only for Double_Pro with
                // separate parameters. When UseSameParameters2ndInj is true, the single "same as
                // first" row above stands in for it.
                if ((ConfirmationMode == eConfirmationMode.Double_Pro) && (InjectorType == eInjectionType.Double) && (!UseSameParameters2ndInj))
                {
                    // The second-injector sampling section follows the first injector's layout but
                    // reads SecondInjectorData, which is read only inside this branch.
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingParameters2ndInjector")));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleVolume"), String.Format("{0:n3}", SecondInjectorData.SampleVolume), "µL", 1));
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PlungerStrokes"), String.Format("{0}", SecondInjectorData.PlungerStrokes), 1));
                    if (SecondInjectorData.SamplingMode == eSamplingMode.Custom)
                    {
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AirVolume"), String.Format("{0:n3}", SecondInjectorData.AirVolume), "µL", 1));
                        // This uses the same rule as the first injector: the four post or double
                        // internal-standard and solvent-flush modes omit the filling volume.
                        if (!((InjectionMode == "InjectionMode_Internal_Standard_Post") |
                            (InjectionMode == "InjectionMode_Internal_Standard_Double") |
                            (InjectionMode == "InjectionMode_Solvent_Flush_Post") |
                            (InjectionMode == "InjectionMode_Solvent_Flush_Double")))
                        {
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FillingVolume"), String.Format("{0:n3}", SecondInjectorData.FillingVolume), "µL", 1));
                        }
                    }
                    else
                    {
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AirAndFillingVolume"), ResourceUtility.GetString("Method_Parameter_Auto"), 1));
                    }
                    // Second-injector depth section, with the same TriPlusII bottom-sense rule as
                    // the first injector.
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialSamplingDepth2ndInjector")));

                    if (Configuration.TriPlusType == eTriPlusType.TriPlusII)
                    {
                        if (SecondInjectorData.BottomSense)
                        {
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_BottomSense"), ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeightFromBottom"), String.Format("{0:n3}", SecondInjectorData.HeightFromBottom), "mm", 1));
                        }
                        else
                        {
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_BottomSense"), ResourceUtility.GetString("Method_Parameter_No"), 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialDepth"), String.Format("{0:n3}", SecondInjectorData.SamplingDepth), "mm", 1));

                        }
                    }
                    else
                    {
                        auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_VialDepth"), string.Format("{0:n3}", SecondInjectorData.SamplingDepth), "mm", 1));
                    }


                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepthMode2ndInjector")));
                    // Dwell times come from SecondInjectorData; as for the first injector,
                    // Standard stops after the two dwell rows.
                    switch (SecondInjectorData.InjectionDepthMode)
                    {
                        case eInjectionDepthMode.Standard:
                        case eInjectionDepthMode.Custom:
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionDwellTime"), String.Format("{0:n3}", SecondInjectorData.PreInjectionDwellTime), "s", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionDwellTime"), String.Format("{0:n3}", SecondInjectorData.PostInjectionDwellTime), "s", 1));
                            // Unlike the first injector, the second injector has no zero-speed
                            // phased branch. A Custom depth mode always logs the single injection
                            // speed and the FastInjection flag.
                            if (SecondInjectorData.InjectionDepthMode == eInjectionDepthMode.Custom)
                            {
                                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FastInjection"), SecondInjectorData.FastInjection ? ResourceUtility.GetString("Method_Parameter_Yes") : ResourceUtility.GetString("Method_Parameter_No"), 1));
                                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth"), String.Format("{0:n3}", SecondInjectorData.InjectionDepth), "mm", 1));
                                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PenetrationSpeed"), String.Format("{0:n3}", SecondInjectorData.InjectorSpeed), "mm/s", 1));
                                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionSpeed"), String.Format("{0:n3}", SecondInjectorData.InjectionSpeed), "µL/s", 1));
                            }
                            break;

                        case eInjectionDepthMode.Minimum:
                        default:
                            // The depth text is the eInjectionDepthMode_Minimum resource, so it
                            // follows the current UI language.
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth"), ResourceUtility.GetString("eInjectionDepthMode_Minimum"), 1));
                            break;
                    }
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Viscosity2ndInjector")));
                    // Same viscosity rule as the first injector: Non_Viscous and Viscous log the
                    // type name, and any other type logs pull-up speed and two delays.
                    switch (SecondInjectorData.SampleType)
                    {
                        case eSampleType.Non_Viscous:
                        case eSampleType.Viscous:
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SampleType"), EnumToStringUtility.EnumToString(SecondInjectorData.SampleType), 1));
                            break;
                        default:
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplePullUpSpeed"), String.Format("{0:n3}", SecondInjectorData.SamplePullupSpeed), "µL/s", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DelayAfterBubbleElimination"), String.Format("{0:n3}", SecondInjectorData.DelayAfterPlungerStrokes), "s", 1));
                            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ViscosityDelay"), String.Format("{0:n3}", SecondInjectorData.ViscosityDelay), "s", 1));
                            break;
                    }
                }
            }

            // Enrichment settings appear only in the two enrichment modes. The repetition count
            // comes from GetEnrichmentInjectionRepetitions and is not read from a stored field.
            if ((InjectionMode == "InjectionMode_Enrichment") ||
                (InjectionMode == "InjectionMode_Enrichment_Needle_Solvent_Wash"))
            {
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_EnrichmentParameters")));
                // The count is produced by calling GetEnrichmentInjectionRepetitions each time the
                // list is built, then converted with ToString.
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_NumberOfEnrichments"), GetEnrichmentInjectionRepetitions().ToString(), 1));
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_TimeBetweenEnrichments"), String.Format("{0:n3}", TimeBetweenEnrichInj), "s", 1));
            }

            //Method_Parameter_SyncMode = Synchonisation Mode
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyncMode")));
            // The SynchroType enum text is logged in every method, as is its section header above.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StartSyncMode"), EnumToStringUtility.EnumToString(SynchroType), 1));

            // The advanced parameters are always logged, whatever the injection mode.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AdvancedParameters")));
            // Six advanced rows, each in n3 format: two depths in mm, needle speed in mm/s, two
            // pull-up speeds in µL/s and the stroke delay in seconds.
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashSolventDepth"), String.Format("{0:n3}", WashSolventDepth), "mm", 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WasteDepth"), String.Format("{0:n3}", WasteDepth), "mm", 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_NeedleSpeedIntoVial"), String.Format("{0:n3}", NeedleSpeedInVial), "mm/s", 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventFillingPullUpSpeed"), String.Format("{0:n3}", SolventFillingSpeed), "µL/s", 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_BubbleEliminPullUpSpeed"), String.Format("{0:n3}", BubbleEliminatePullup), "µL/s", 1));
            auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DelayBetweenStrokes"), String.Format("{0:n3}", DelayBetweenStrokes), "s", 1));
            //----------------------------------------------------------Cooled Heated Primary Tray--------------------------------------------------------
            if (this.MethodObjects.PrimaryCooledTray_Module.ID != ResourceUtility.GetString("General_None"))
            {
                // This section appears only when the primary tray module ID differs from the
                // localised General_None text, so an ID equal to that resource string produces no
                // tray rows.
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CooledHeatedPrimaryTrayParameters")));
                // Temperature is logged with three decimals in °C; for example, 4 becomes "4.000".
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CooledHeatedPrimaryRunTemperature"), String.Format("{0:n3}", this.PrimaryCooledTray.Temperature), "°C", 1));
                // WaitForReadiness always produces exactly one row, holding the localised Yes or
                // No.
                if (this.PrimaryCooledTray.WaitForReadiness)
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CooledHeatedPrimaryWaitForReadiness"), ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                }
                else
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CooledHeatedPrimaryWaitForReadiness"), ResourceUtility.GetString("Method_Parameter_No"), 1));
                }
            }
            //--------------------------------------------------------------------------------------------------------------------------------------------

            //----------------------------------------------------------Cooled Heated Secondary Tray--------------------------------------------------------
            if (this.MethodObjects.SecondaryCooledTray_Module.ID != ResourceUtility.GetString("General_None"))
            {
                // The secondary tray block follows the primary one but reads SecondaryCooledTray
                // and uses its own Secondary resource labels.
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CooledHeatedSecondaryTrayParameters")));
                auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CooledHeatedSecondaryRunTemperature"), String.Format("{0:n3}", this.SecondaryCooledTray.Temperature), "°C", 1));
                // As for the primary tray, one Yes or No readiness row is written either way.
                if (this.SecondaryCooledTray.WaitForReadiness)
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CooledHeatedSecondaryWaitForReadiness"), ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                }
                else
                {
                    auditData.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CooledHeatedSecondaryWaitForReadiness"), ResourceUtility.GetString("Method_Parameter_No"), 1));
                }
            }
            //--------------------------------------------------------------------------------------------------------------------------------------------

            return auditData;
        }
        #endregion
    }
}
