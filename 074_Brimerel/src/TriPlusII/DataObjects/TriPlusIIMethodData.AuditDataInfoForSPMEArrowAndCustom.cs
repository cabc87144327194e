/*
 * Turns TriPlusIIMethodData settings into AuditDataInfo lists for the audit trail and into
 * indented text lines for printing. GetAuditDataInfoForSPMEArrow emits a fixed sequence in which
 * one-argument entries open each section and the rest are level-1 parameters with an optional
 * unit; some entries appear only for certain modes, stations or vials.
 * GetAuditDataInfoForCustomMethod builds the same kind of list from the GetParameters dictionary.
 * AppendDataForPrint renders either list, turning level-0 entries into headings and all others
 * into padded "label: value" lines through AddSubItem. Clone copies the object through
 * GenericUtilities and then assigns two members from the source.
 */
using System;
using System.Collections.Generic;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    public partial class TriPlusIIMethodData : ICloneable
    {
        #region Method
        /// <summary>
        /// Returns without adding anything if either list is null. A level-0 entry becomes a blank
        /// line followed by its name. Any other level becomes a padded sub-item whose label gets
        /// the unit in parentheses when one is set; for example, "Analysis time" with unit "min"
        /// becomes "Analysis time (min)".
        /// </summary>
        private void AppendDataForPrint(IList<string> list, List<AuditDataInfo> dataInfoList)
        {
            if (list == null || dataInfoList == null)
            {
                return;
            }
            foreach (AuditDataInfo info in dataInfoList)
            {
                if (info.Level == 0)
                {
                    list.Add(string.Empty);
                    list.Add(info.Parameter);
                }
                else
                {
                    if (string.IsNullOrEmpty(info.Unit))
                    {
                        AddSubItem(list, info.Parameter, info.NewValue.ToString());
                    }
                    else
                    {
                        AddSubItem(list, info.Parameter + " (" + info.Unit + ")", info.NewValue.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Indents the label by three spaces and, only when value is non-empty, adds a colon and
        /// pads with spaces to column 42 (39 + 3) before the value. For example, "Speed" gives "
        /// Speed:" at 9 characters, padded with 33 spaces, so the value starts at index 42. A label
        /// long enough to pass column 42 gets no padding, and the value follows the colon directly.
        /// </summary>
        private void AddSubItem(IList<string> list, string label, string value)
        {
            const int AddonLength = 3;
            const int LabelItemLength = 39;

            string s = "   ";
            s += label;
            if (!string.IsNullOrEmpty(value))
            {
                // With an empty value the line is just the indented label, with no colon.
                s += ":"; 
                if (s.Length < LabelItemLength + AddonLength)
                {
                    s += new string(' ', (LabelItemLength + AddonLength) - s.Length);
                }
                s += value;
            }
            list.Add(s);
        }
        
        /// <summary>
        /// Collects the parameters of the SPME Arrow method for the audit trail.
        /// </summary>
        /// <returns></returns>
        public List<AuditDataInfo> GetAuditDataInfoForSPMEArrow()
        {
            // The order of the Add calls is the order in which entries are printed.
            List<AuditDataInfo> methodParameterDumpList = new List<AuditDataInfo>();
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_GeneralParameters")));
            // Injector-level values in this list come from FirstInjectorData, with the port text
            // from GetFirstInjectorString.
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectorPort"), GetFirstInjectorString(), 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationMode"), EnumToStringUtility.EnumToString(SPMEIncubationMode), 1));
            // "{0:n3}" gives three decimals with group separators in the current culture; for
            // example, 1234.5 becomes "1,234.500" under en-US.
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AnalysisTime"), string.Format("{0:n3}", AnalysisTime), "min", 1));
            // The progressive incubation time is recorded only in Progressive mode.
            if (SPMEIncubationMode == eSPMEIncubationMode.Progressive)
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ProgressiveIncTime"), string.Format("{0:n3}", ProgressiveIncubationTime), "min", 1));
            }
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionTemperature"), string.Format("{0:n3}", ExtractionTemperature), "°C", 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingDepthInVial"), EnumToStringUtility.EnumToString(FirstInjectorData.SPMESamplingDepthMode), 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SamplingVialDepth"), string.Format("{0:n3}", FirstInjectorData.SPMESamplingDepth), "mm", 1));
            
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationParameters")));
            
            // The flag is written as the localized Yes or No text rather than as true or false.
            if (HeatAgitatorFlag)
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"), ResourceUtility.GetString("Method_Parameter_Yes"), 1));
            }
            else
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_HeatAgitator"), ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AgitatorSpeed"), string.Format("{0:n3}", AgitatorSpeed), "rpm", 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IncubationTime"), string.Format("{0:n3}", IncubationTime), "min", 1));
            
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionParameters")));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionDepth"), string.Format("{0:n3}", FirstInjectorData.SPMEInjectorDepth), "mm", 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_InjectionSpeed"), string.Format("{0:n3}", FirstInjectorData.SPMEInjectorSpeed), "mm/s", 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DesorptionTime"), string.Format("{0:n3}", FirstInjectorData.SPMEDesorbTime), "min", 1));
            
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionParameters")));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StirrerSpeed"), string.Format("{0:n3}", StirrerSpeed), "rpm", 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ExtractionTime"), string.Format("{0:n3}", SPMEExtractTime), "min", 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_ConditioningStation"), GetConditioningPortString(), 1));
            // Pre- and post-conditioning times appear for any port other than None. The
            // temperature below appears only for Fiber_Conditioning, so any other port records the
            // times without a temperature.
            if (FirstInjectorData.SPMEConditioningPort != eSPMEConditioningPort.None)
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreConditioningTime"), string.Format("{0:n3}", FirstInjectorData.SPMEPreConditioningDesorbTime), "min", 1));
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostConditioningTime"), string.Format("{0:n3}", FirstInjectorData.SPMEConditioningDesorbTime), "min", 1));
            }
            if (FirstInjectorData.SPMEConditioningPort == eSPMEConditioningPort.Fiber_Conditioning)
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_FiberCondPortTemperature"), string.Format("{0:n3}", FirstInjectorData.SPMEConditioningTemperature), "°C", 1));
            }
            
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SyncMode")));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_StartSyncMode"), EnumToStringUtility.EnumToString(SPMESynchroMode), 1));
            
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_Derivatization")));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationVial"), EnumToStringUtility.EnumToString(FirstInjectorData.SMPEIntStandardVial), 1));
            // Derivatization time and depth appear only when a vial is selected. The time comes
            // from GetSMPEIntStandardAdjTime rather than from the field directly.
            if (FirstInjectorData.SMPEIntStandardVial != eSolventSeqNumber.None)         
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationAdsTime"), string.Format("{0:n3}", GetSMPEIntStandardAdjTime()), "min", 1));
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_DerivatizationDepth"), string.Format("{0:n3}", FirstInjectorData.SPMEIntStandardPenetrationDepth), "mm", 1));
            }

            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_AdvancedParameters")));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_NeedleSpeedIntoVial"), string.Format("{0:n3}", NeedleSpeedInVial), "mm/s", 1));
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PreInjectionWashesParameters")));

            // With washing off, only "No" is recorded. With washing on, the solvent is taken from
            // the SPME-specific SPMEInjectionSolventA, and the wash time is given in seconds while
            // the other times in this list are in minutes.
            if (PreWashData.IsWash)
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IsWash"), ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventsWashSequence"), EnumToStringUtility.EnumToString(PreWashData.SPMEInjectionSolventA), 1));
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashSolventDepth"), string.Format("{0:n3}", PreWashData.WashSolventDepth), "mm", 1));
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashTime"), string.Format("{0:n3}", PreWashData.WashTime), "s", 1));
            }
            else
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IsWash"), ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_PostInjectionWashesParameters")));
            // Post-injection washes follow the same rules as the pre-injection block.
            if (PostWashData.IsWash)
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IsWash"), ResourceUtility.GetString("Method_Parameter_Yes"), 1));
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_SolventsWashSequence"), EnumToStringUtility.EnumToString(PostWashData.SPMEInjectionSolventA), 1));
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashSolventDepth"), string.Format("{0:n3}", PostWashData.WashSolventDepth), "mm", 1));
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WashTime"), string.Format("{0:n3}", PostWashData.WashTime), "s", 1));
            }
            else
            {
                methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_IsWash"), ResourceUtility.GetString("Method_Parameter_No"), 1));
            }
            return methodParameterDumpList;
        }

        /// <summary>
        /// Walks GetParameters and records one level-1 entry per parameter after a single heading.
        /// Each entry has the label from GetParameterDisplay, the unit symbol when set, and a value
        /// chosen by the parameter's kind.
        /// </summary>
        public List<AuditDataInfo> GetAuditDataInfoForCustomMethod()
        {
            List<AuditDataInfo> methodParameterDumpList = new List<AuditDataInfo>();
            IDictionary<string, TriPlusIIParameterDefinition> list = GetParameters();
            TriPlusIIParameterDefinition parameter = null;
            string parameterDisplay = string.Empty;
            string valueString = string.Empty;
            string unitDisplay = string.Empty;
            methodParameterDumpList.Add(new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_CustomParameters")));
            foreach (string key in list.Keys)
            {
                parameter = list[key];
                parameterDisplay = GetParameterDisplay(parameter);
                // The value and unit are reset for each parameter so that nothing carries over
                // from the previous key.
                valueString = string.Empty;
                unitDisplay = string.Empty;
                if (!string.IsNullOrEmpty(parameter.UnitSymbol))
                {
                    unitDisplay = parameter.UnitSymbol;
                }
                if (!parameter.IsReferenceType)
                {
                    // ValueType is a string compared against "System.Double" and "System.Single",
                    // the names that typeof(...).ToString() returns.
                    if (parameter.ValueType == typeof(double).ToString() || parameter.ValueType == typeof(float).ToString())
                    {
                        if (parameter.Options.Count > 0)
                        {
                            // For option lists, the text printed is the Options entry at the
                            // position of the value in OptionValues. Numeric options are then
                            // given the three-decimal format.
                            valueString = string.Format("{0:n3}", parameter.Options[parameter.OptionValues.IndexOf(parameter.Value.ToString())]);
                        }
                        else
                        {
                            valueString = string.Format("{0:n3}", parameter.Value);
                        }
                    }
                    else
                    {
                        if (parameter.Options.Count > 0)
                        {
                            // The value is lowercased before the lookup, so a bool stored as true
                            // prints "True", is looked up as "true", and matches only if
                            // OptionValues holds the lowercase text.
                            valueString = parameter.Options[parameter.OptionValues.IndexOf(parameter.Value.ToString().ToLower())];
                        }
                        else
                        {
                            valueString = parameter.Value.ToString();
                        }
                    }
                }
                else if (parameter.DefaultValue != null)
                {
                    valueString = parameter.DefaultValue.ToString();
                }
                else
                {
                    valueString = ResourceUtility.GetString("General_None");
                }
                methodParameterDumpList.Add(new AuditDataInfo(parameterDisplay, valueString, unitDisplay, 1));
            }
            return methodParameterDumpList;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Matches six overlap or progressive method names, ignoring case, so "spme_overlap"
        /// returns true. A null name compares as unequal to each of them and returns false.
        /// </summary>
        private bool IsOverlappedMethod(string methodName)
        {
            try
            {
                
                if ((String.Compare(methodName, "Headspace_Enrichment", true) == 0) ||
              (String.Compare(methodName, "Headspace_Enrichment_Progressive", true) == 0) ||
              (String.Compare(methodName, "SPME_Overlap", true) == 0) ||
              (String.Compare(methodName, "SPME_Progressive", true) == 0) ||
              (String.Compare(methodName, "SPME_Arrow_Overlap", true) == 0) ||
              (String.Compare(methodName, "SPME_Arrow_Progressive", true) == 0))
                {
                    return true;
                }
                return false;
            }
            catch 
            {
            }
            return false;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        ///  Creates a deepcopy of the Object.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // GenericUtilities.Clone makes the copy. The copy's InstrumentObjects and
            // MethodParameterValues are then assigned straight from this instance, replacing
            // whatever the cloning produced for those two members.
            TriPlusIIMethodData method = GenericUtilities.Clone(this) as TriPlusIIMethodData;
            method.InstrumentObjects = this.InstrumentObjects;
            method.MethodParameterValues = this.MethodParameterValues;
            return method;
        }

        #endregion
    }
}
