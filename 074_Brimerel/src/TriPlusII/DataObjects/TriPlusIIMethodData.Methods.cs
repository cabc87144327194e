/*
 * Holds the behaviour of a method-settings object whose WorkingMode, together with a sub-mode such
 * as the injection, incubation, ITEX or SPME incubation mode, decides almost everything else.
 * GetMethodName turns those modes into a lookup key. GetScripName, IsCustomMethod and
 * GetMethodParameters use that key to find the script and the parameter set in the data
 * definitions, or fall back to the stored custom script name and the parallel name/value arrays.
 * Other members map port and vial enums to module addresses, display strings or script numbers,
 * and format numeric settings as text. The audit members compare this object with an earlier copy,
 * and AppendMethodText logs the parameters before it appends the per-mode audit lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Description;
using System.Xml.Serialization;
using System.ComponentModel;
using Brimerel.TriPlusII.Interfaces;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    #region TriPlusIIMethodData
    public partial class TriPlusIIMethodData : ICloneable
    {
        #region Methods
        #region Private
        #region GetAuditLinesForCustomMethod
        /// <summary>
        /// Builds audit lines that compare this method (the new state) with originalMethod. A
        /// change of method name ends the comparison early with one line, because the two parameter
        /// sets would then come from different definitions. Otherwise it walks the new method's
        /// parameter names and reports each value whose text differs. The text compare ignores
        /// case, so "ABC" and "abc" count as unchanged. Names that exist only in the original are
        /// never visited, so they are not reported.
        /// </summary>
        private List<AuditDataInfo> GetAuditLinesForCustomMethod(TriPlusIIMethodData originalMethod,
                                                                   IDictionary<string, TriPlusIIParameterDefinition> parameterDefinitions)
        {

            List<AuditDataInfo> auditedData = new List<AuditDataInfo>();

            // Names are compared case-insensitively. For example, "MethodName_CustomMethod"
            // against "MethodName_LC" differs and yields a single working-mode line holding both
            // names.
            string newMethodName = GetMethodName();
            string originalMethodName = originalMethod.GetMethodName();
            if (String.Compare(newMethodName, originalMethodName, true) != 0)
            {
                AuditDataInfo auditDataInfo = new AuditDataInfo(ResourceUtility.GetString("Method_Parameter_WorkingMode"),
                                                                newMethodName,
                                                                originalMethodName);
                auditedData.Add(auditDataInfo);
                return auditedData;
            }

            // The new side is read with the caller's definitions and the original side with none.
            // In the custom branch of GetMethodParameters the definitions are not used, so both
            // sides then come from the stored arrays.
            IDictionary<string, DataValue> newMethodPara = GetMethodParameters(parameterDefinitions);
            IDictionary<string, DataValue> originalPara = originalMethod.GetMethodParameters();

            DataValue newPara = null;
            DataValue origPara = null;
            foreach (string name in newMethodPara.Keys)
            {
                newPara = newMethodPara[name];
                // The dictionary indexer throws KeyNotFoundException if the original has no
                // parameter of this name. The original must therefore hold every name that the new
                // method holds.
                origPara = originalPara[name];

                if (newPara.Value == null && origPara.Value == null)
                {
                    continue;
                }

                // A value that was cleared is reported under the raw parameter key with an empty
                // new value.
                if (newPara.Value == null && origPara.Value != null)
                {
                    auditedData.Add(new AuditDataInfo(name, 
                                                      "",
                                                      origPara.Value.ToString()));
                }
                else
                {
                    // When the original is null here the new value cannot be null, because the two
                    // earlier checks already handled a null new value. The first clause then
                    // short-circuits, so ToString is never called on a null original.
                    if ( (newPara.Value != null && origPara.Value == null) ||
                        (String.Compare(newPara.Value.ToString(), origPara.Value.ToString(), true) != 0))
                    {
                        // This branch labels the line with the parameter's Description, while the
                        // cleared-value branch above uses the key. A newly set value is reported
                        // with an empty old value.
                        auditedData.Add(new AuditDataInfo(newPara.Description,
                                                          newPara.Value.ToString(),
                                                          origPara.Value == null ? "" : origPara.Value.ToString()));
                    }
                }
            }
            
            return auditedData;
        }
        #endregion
        #endregion
        #region Public

        #region AddTrailData
        /// <summary>
        /// Copies each audit line into AuditTrailData, keyed by the line's parameter label, with
        /// the new value as its value. The old values are not carried over. The lines come from
        /// GetAuditLines, so the comparison rules are those of that method.
        /// </summary>
        public void AddTrailData(TriPlusIIMethodData originalMethod,
                                      IDictionary<string, TriPlusIIParameterDefinition> parameterDefinitions)
        {
            List<AuditDataInfo> auditedData = GetAuditLines(originalMethod,
                                                             parameterDefinitions);

            foreach (AuditDataInfo auditDataInfo in auditedData)
            {
                AuditTrailData.Add(auditDataInfo.Parameter, auditDataInfo.NewValue);
            }
        }
        #endregion
        #region GetParameters
        /// <summary>
        /// Rebuilds a name-to-definition map from the two parallel arrays by matching index. The
        /// values array must be at least as long as the names array, and Dictionary.Add throws on a
        /// repeated name. Null names give an empty map.
        /// </summary>
        public IDictionary<string, TriPlusIIParameterDefinition> GetParameters()
        {
            IDictionary<string, TriPlusIIParameterDefinition> parameters = 
                new Dictionary<string, TriPlusIIParameterDefinition>();

            if (MethodParameterNames != null)
            {
                for (int i = 0; i < MethodParameterNames.Length; i++)
                {
                    parameters.Add(MethodParameterNames[i], MethodParameterValues[i]);
                }
            }
            return parameters;
        }
        #endregion
        #region SetParameters
        public void SetParameters(IDictionary<string, TriPlusIIParameterDefinition> parameters)
        {
            // Keys.ToArray and Values.ToArray on the same dictionary enumerate in matching order.
            // Index i of both arrays therefore describes one entry, which GetParameters and
            // GetMethodParameters depend on.
            MethodParameterNames = parameters.Keys.ToArray();
            MethodParameterValues = parameters.Values.ToArray();
        }
        #endregion
        #region GetScripName
        /// <summary>
        /// The checks run in a fixed order. Simulation mode wins over every working mode and
        /// returns a fixed script. Unknown is logged and yields an empty string. CustomMethod
        /// returns the stored MethodScriptName without any lookup. All other modes return the Data
        /// of the definition item found under GetMethodName, or an empty string, with a log entry,
        /// when no item exists.
        /// </summary>
        public string GetScripName()
        {
            if(InstEnvironment.Instance.IsSimulationMode)
            {
                return "BeepMethod";
            }

            if (this.WorkingMode == eWorkingMode.Unknown)
            {
                LogUtility.LogMessage("*** TriPlusMethodData::GetScriptName() - this.WorkingMode == eWorkingMode.Unknown");
                return string.Empty;
            }

            if (this.WorkingMode == eWorkingMode.CustomMethod)
            {
                return MethodScriptName;
            }

            string methodName = GetMethodName();
            ItemValue item = DataDefinitionUtility.GetMethodDataDefinitionItem(methodName);
            if (item != null)
            {
                return item.Data;
            }
            LogUtility.LogMessage("*** TriPlusMethodData::GetScriptName() - item == null, methodName = " + methodName);
            return string.Empty;
        }

        #endregion
        #region GetMethodName
        /// <summary>
        /// Builds the data-definition key from the working mode plus its sub-mode. GC_Liquids gives
        /// "MethodName_" plus InjectionMode, with "_Double" added for a double injector. SPME and
        /// SPMEArrow both read SPMEIncubationMode but use different prefixes. Any other mode falls
        /// through to the enum name alone, so CustomMethod gives "MethodName_CustomMethod" and LC
        /// gives "MethodName_LC".
        /// </summary>
        public string GetMethodName()
        {
            string methodName = "";

            if (this.WorkingMode == eWorkingMode.GC_Liquids)
            {
                // String concatenation uses the enum member's name, so renaming an InjectionMode
                // member changes the key that the definitions must contain.
                methodName = "MethodName_" + this.InjectionMode;
                if (this.InjectorType == eInjectionType.Double)
                {
                    methodName += "_Double";
                }

            }
            else if (this.WorkingMode == eWorkingMode.GC_HeadSpace)
            {
                methodName = "MethodName_HS_" + this.IncubationMode.ToString();
            }
            else if (this.WorkingMode == eWorkingMode.ITEX)
            {
                methodName = "MethodName_ITEX_" + this.ITEXMode.ToString();
            }
            else if (this.WorkingMode == eWorkingMode.SPME)
            {
                methodName = "MethodName_SPME_" + this.SPMEIncubationMode.ToString();
            }
            else if (this.WorkingMode == eWorkingMode.SPMEArrow)
            {
                methodName = "MethodName_SPMEArrow_" + this.SPMEIncubationMode.ToString();
            }
            else
            {
                methodName = "MethodName_" + this.WorkingMode.ToString();
            }
            return methodName;

        }
        #endregion
        #region GetMethodParameters
        /// <summary>
        /// Passes null definitions. In the non-custom branch the null is handed on to
        /// DataDefinitionUtility.GetParameters.
        /// </summary>
        public IDictionary<string, DataValue> GetMethodParameters()
        {
            return GetMethodParameters(null);
        }

        /// <summary>
        /// Custom methods, as decided by IsCustomMethod, get one DataValue per stored parameter,
        /// copied from the parallel arrays. The definitions argument is then ignored. All other
        /// methods get their parameters from the data definition found under the derived method
        /// name.
        /// </summary>
        public IDictionary<string, DataValue> GetMethodParameters(IDictionary<string, TriPlusIIParameterDefinition> parameterDefinitions)
        {
            IDictionary<string, DataValue> methodParameters = new Dictionary<string, DataValue>();
            if (IsCustomMethod())
            {
                if (MethodParameterNames != null)
                {
                    DataValue dataValue = null;
                    for (int i = 0; i < MethodParameterNames.Length; i++)
                    {
                        dataValue = new DataValue();
                        dataValue.Value = MethodParameterValues[i].Value;
                        dataValue.Unit = MethodParameterValues[i].UnitSymbol;
                        dataValue.IsReferenceType = MethodParameterValues[i].IsReferenceType;
                        // The description prefers Description, then DisplayName, then Name. See
                        // GetParameterDescription.
                        dataValue.Description = GetParameterDescription(MethodParameterValues[i]);
                        methodParameters.Add(MethodParameterNames[i], dataValue);
                    }
                }
            }
            else
            {
                string methodName = GetMethodName();
                methodParameters = GetMethodParameters(methodName, parameterDefinitions);
            }

            return methodParameters;
        }
        #region GetMethodParameters(string methodName)
        /// <summary>
        /// Fetches the definition item for methodName and lets ProcessItems adjust it. It is passed
        /// by ref, so the item handed on may be a different object.
        /// DataDefinitionUtility.GetParameters then reads the values from this object, so the
        /// result reflects the current settings.
        /// </summary>
        public IDictionary<string, DataValue> GetMethodParameters(string methodName, IDictionary<string, TriPlusIIParameterDefinition> parameterDefinitions)
        {
            IDictionary<string, DataValue> methodParameters = new Dictionary<string, DataValue>();
            ItemValue item = DataDefinitionUtility.GetMethodDataDefinitionItem(methodName);
            DataDefinitionUtility.ProcessItems(ref item);

            methodParameters = DataDefinitionUtility.GetParameters(this, item, parameterDefinitions);

            return methodParameters;
        }
        #endregion
        #endregion
        #region IsCustomMethod
        /// <summary>
        /// A method counts as custom either because its working mode is CustomMethod or because the
        /// first child of its definition item has Type "Custom". Only the first child is inspected,
        /// and it is cast to ItemValue. A method with no definition item, or with an empty child
        /// list, is not custom.
        /// </summary>
        public bool IsCustomMethod()
        {
            string methodName = GetMethodName();
            if (this.WorkingMode == eWorkingMode.CustomMethod)
            {
                return true;
            }

            ItemValue item = DataDefinitionUtility.GetMethodDataDefinitionItem(methodName);
            if (item != null)
            {
                if (item.Children != null)
                {
                    if (item.Children.Items != null && item.Children.Items.Count > 0 )
                    {
                        if (((ItemValue)item.Children.Items[0]).Type == "Custom")
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        } 
        #endregion
        #region GetEnrichmentInjectionRepetitions
        /// <summary>
        /// The result is one less than the configured count, so 3 gives 2. Nothing clamps it, so a
        /// count of 0 gives -1.
        /// </summary>
        public int GetEnrichmentInjectionRepetitions()
        {
            return this.EnrichmentInjectionRepetitions - 1;
        }
        #endregion
        #region GetHSContinuousPurge
        /// <summary>
        /// Continuous purge is reported as on exactly when StBySyringeFlush is On.
        /// </summary>
        public bool GetHSContinuousPurge()
        {
            if (StBySyringeFlush == eOnOff.On)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region GetHSSynchroType
        /// <summary>
        /// The enum's numeric value is what is returned, so reordering or renumbering the enum
        /// members changes what callers receive. The same holds for GetRapidMode,
        /// GetSPMESynchroMode, GetSynchroType and GetITEXSynchroType below.
        /// </summary>
        public int GetHSSynchroType()
        {
            return (int)HSSynchroType;
        }
        #endregion
        #region GetHSPreInjectionSyringeFlush
        /// <summary>
        /// Returns a fixed 5 when the first injector's flag is set, otherwise 0. No configured
        /// amount is read.
        /// </summary>
        public double GetHSPreInjectionSyringeFlush()
        {
            if(this.FirstInjectorData.HSPreInjectionSyringeFlush)
            {
                return 5;
            }
            return 0;
        }
        #endregion
        #region GetWashFrequency
        /// <summary>
        /// Only WF_Never turns washing off. Every other frequency returns true.
        /// </summary>
        public bool GetWashFrequency()
        {
            if (this.PostWashData.HSWashFrequency == eWashFrequency.WF_Never)
            {
                return false;
            }
            return true;
        }
        #endregion
       
        #region GetRapidMode
        public int GetRapidMode()
        {
            return (int)RapidMode;
        }
        #endregion
        #region GetSPMESynchroMode
        public int GetSPMESynchroMode()
        {
            return (int)this.SPMESynchroMode;
        }
        #endregion
        #region GetSynchroType
        public int GetSynchroType()
        {
            return (int)SynchroType;
        }
        #endregion
        #region GetITEXSynchroType
        public int GetITEXSynchroType()
        {
            return (int)ITEXSynchroType;
        }
        #endregion
        #region GetSMPEIntStandardVial
        /// <summary>
        /// A vial of None is sent as 1 so the script always receives a valid position. Other
        /// values pass through as their enum numbers.
        /// </summary>
        public int GetSMPEIntStandardVial()
        {
            if (this.FirstInjectorData.SMPEIntStandardVial == eSolventSeqNumber.None)
            {
                return 1;
            }
            return (int)FirstInjectorData.SMPEIntStandardVial;
        }
        #endregion
        #region GetInternalStandardPosition
        /// <summary>
        /// The choice follows GetInternalStandardOnRack: the rack module's address for a Tray,
        /// otherwise the internal standard station module's address. GetInternalStandardIndex makes
        /// the same choice for the index.
        /// </summary>
        public string GetInternalStandardPosition()
        {
            if (GetInternalStandardOnRack())
            {
                return MethodObjects.Rack_Module.Address;
            }
            return MethodObjects.IntStandardStation_Module.Address;
        } 
        #endregion
        #region GetInternalStandardIndex
        /// <summary>
        /// On a tray the index is the sample's tray position. Otherwise it is the solvent slot,
        /// where None becomes 0, unlike GetSolventPosition, which maps None to 1.
        /// </summary>
        public int GetInternalStandardIndex()
        {
            if (GetInternalStandardOnRack())
            {
                return this.TrayPosition;
            }
            if (IntStdSolventPosition == eSolventSeqNumber.None)
            {
                return 0;
            }
            return (int)IntStdSolventPosition;
        }
        #endregion
        #region GetSolventPosition
        /// <summary>
        /// None falls back to slot 1.
        /// </summary>
        public int GetSolventPosition()
        {
            if (this.SolventPosition == eSolventSeqNumber.None)
            {
                return 1;
            }
            return (int)this.SolventPosition;
        } 
        #endregion
        #region GetInternalStandardOnRack
        /// <summary>
        /// Only the Tray tray type counts as having the internal standard on the rack.
        /// </summary>
        public bool GetInternalStandardOnRack()
        {
            if (this.TrayType == eTrayType.Tray)
            {
                return true;
            }

            return false;
        } 
        #endregion
        #region GetSample2RinseCycles
        /// <summary>
        /// Confirmation mode always returns 0 rinse cycles for the second sample, whatever
        /// SampleRinses holds.
        /// </summary>
        public int GetSample2RinseCycles()
        {
            if (this.ConfirmationMode == eConfirmationMode.Confirmation)
            {
                return 0;
            }
            return this.SampleRinses;
        }
        #endregion
        #region GetSMPEIntStandardAdjTime
        /// <summary>
        /// Pairs with GetSMPEIntStandardVial. When the vial is None, that method still sends vial
        /// 1, and this one returns an adjustment time of 0 instead of the stored value.
        /// </summary>
        public double GetSMPEIntStandardAdjTime()
        {
            if (this.FirstInjectorData.SMPEIntStandardVial == eSolventSeqNumber.None)
            {
                return 0;
            }
            else
            {
                return this.FirstInjectorData.SMPEIntStandardAdjTime;
            }
        }
        #endregion
        #region GetFirstInjectorObject
        /// <summary>
        /// Maps the first injector's port to the address of the matching port module. Any port
        /// other than A to D leaves the address as an empty string.
        /// </summary>
        public string GetFirstInjectorObject()
        {
            string address = string.Empty;
            eInjectionPort port = this.FirstInjectorData.InjectorPort;

            if (port == eInjectionPort.Injector_A)
            {
                address = this.MethodObjects.InjectorPortA_Module.Address;
            }
            else if (port == eInjectionPort.Injector_B)
            {
                address = this.MethodObjects.InjectorPortB_Module.Address;
            }
            else if (port == eInjectionPort.Injector_C)
            {
                address = this.MethodObjects.InjectorPortC_Module.Address;
            }
            else if (port == eInjectionPort.Injector_D)
            {
                address = this.MethodObjects.InjectorPortD_Module.Address;
            }

            return address;
        } 
        #endregion
        #region GetFirstInjectorString
        /// <summary>
        /// Builds the display text as the port's text from EnumToStringUtility followed by the
        /// module ID in square brackets. A port outside A to D gives an empty string.
        /// </summary>
        public string GetFirstInjectorString()
        {
            string address = string.Empty;
            eInjectionPort port = this.FirstInjectorData.InjectorPort;

            if (port == eInjectionPort.Injector_A)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortA_Module.ModuleID() + "]";
            }
            else if (port == eInjectionPort.Injector_B)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortB_Module.ModuleID() + "]";
            }
            else if (port == eInjectionPort.Injector_C)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortC_Module.ModuleID() + "]";
            }
            else if (port == eInjectionPort.Injector_D)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortD_Module.ModuleID() + "]";
            }

            return address;
        }
        #endregion
        #region GetSecondInjectorString
        /// <summary>
        /// Same mapping as GetFirstInjectorString, but read from SecondInjectorData.
        /// </summary>
        public string GetSecondInjectorString()
        {
            string address = string.Empty;
            eInjectionPort port = this.SecondInjectorData.InjectorPort;

            if (port == eInjectionPort.Injector_A)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortA_Module.ModuleID() + "]";
            }
            else if (port == eInjectionPort.Injector_B)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortB_Module.ModuleID() + "]";
            }
            else if (port == eInjectionPort.Injector_C)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortC_Module.ModuleID() + "]";
            }
            else if (port == eInjectionPort.Injector_D)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortD_Module.ModuleID() + "]";
            }

            return address;
        }
        #endregion
        #region GetSecondInjectorObject
        /// <summary>
        /// Same mapping as GetFirstInjectorObject, but read from SecondInjectorData.
        /// </summary>
        public string GetSecondInjectorObject()
        {
            string address = string.Empty;
            eInjectionPort port = this.SecondInjectorData.InjectorPort;

            if (port == eInjectionPort.Injector_A)
            {
                address = this.MethodObjects.InjectorPortA_Module.Address;
            }
            else if (port == eInjectionPort.Injector_B)
            {
                address = this.MethodObjects.InjectorPortB_Module.Address;
            }
            else if (port == eInjectionPort.Injector_C)
            {
                address = this.MethodObjects.InjectorPortC_Module.Address;
            }
            else if (port == eInjectionPort.Injector_D)
            {
                address = this.MethodObjects.InjectorPortD_Module.Address;
            }

            return address;
        }
        #endregion
        #region GetConditioningPortObject
        /// <summary>
        /// Reads the port from FirstInjectorData. Besides injector ports A to D it also maps
        /// Fiber_Conditioning to the fiber conditioning module's address. Any other value gives an
        /// empty string.
        /// </summary>
        public string GetConditioningPortObject()
        {
            string address = string.Empty;
            eSPMEConditioningPort port = this.FirstInjectorData.SPMEConditioningPort;

            if (port == eSPMEConditioningPort.Injector_A)
            {
                address = this.MethodObjects.InjectorPortA_Module.Address;
            }
            else if (port == eSPMEConditioningPort.Injector_B)
            {
                address = this.MethodObjects.InjectorPortB_Module.Address;
            }
            else if (port == eSPMEConditioningPort.Injector_C)
            {
                address = this.MethodObjects.InjectorPortC_Module.Address;
            }
            else if (port == eSPMEConditioningPort.Injector_D)
            {
                address = this.MethodObjects.InjectorPortD_Module.Address;
            }
            else if (port == eSPMEConditioningPort.Fiber_Conditioning)
            {
                address = this.MethodObjects.FiberConditioningPort_Module.Address;
            }

            return address;
        }
        #endregion
        #region GetConditioningPortString
        /// <summary>
        /// Display counterpart of GetConditioningPortObject, using the same
        /// port-text-plus-bracketed-module-ID form as the injector strings.
        /// </summary>
        public string GetConditioningPortString()
        {
            string address = string.Empty;
            eSPMEConditioningPort port = this.FirstInjectorData.SPMEConditioningPort;

            if (port == eSPMEConditioningPort.Injector_A)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortA_Module.ModuleID() + "]";
            }
            else if (port == eSPMEConditioningPort.Injector_B)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortB_Module.ModuleID() + "]";
            }
            else if (port == eSPMEConditioningPort.Injector_C)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortC_Module.ModuleID() + "]";
            }
            else if (port == eSPMEConditioningPort.Injector_D)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.InjectorPortD_Module.ModuleID() + "]";
            }
            else if (port == eSPMEConditioningPort.Fiber_Conditioning)
            {
                address = EnumToStringUtility.EnumToString(port) + " [" + this.MethodObjects.FiberConditioningPort_Module.ModuleID() + "]";
            }

            return address;
        }
        #endregion

        #region Property Functions
        #region IntStdDepthString
        /// <summary>
        /// The string properties below differ only in the format they apply. Time and height values
        /// use DoubleFormat, depths and speeds use BigNumberFormat, and volumes use a format picked
        /// for the first injector's maximum syringe volume.
        /// </summary>
        public string IntStdDepthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, IntStdDepth);
            }
        }
        #endregion
        #region IntStdHeightfromBottomString
        public string IntStdHeightfromBottomString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, IntStdHeightFromBottom);
            }
        }
        #endregion
		#region PreSolventsWashVolumeString
		public string PreSolventsWashVolumeString
		{
			get
			{
                // The volume format is asked for again on every read, using the first injector's
                // syringe size, so fitting a different syringe can change how every volume string
                // is rendered.
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(FirstInjectorData.MaxSyringeVolume()), PreWashData.SolventsWashVolume);
			}
		}
		#endregion
		#region PostSolventsWashVolumeString
		public string PostSolventsWashVolumeString
		{
			get
			{
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(FirstInjectorData.MaxSyringeVolume()), PostWashData.SolventsWashVolume);
			}
		}
		#endregion
        #region HSPostSolventsWashVolumeString
        public string HSPostSolventsWashVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(FirstInjectorData.MaxSyringeVolume()), PostWashData.HSSolventsWashVolume);
            }
        }
        #endregion
        #region SampleRinsesVolumeString
        public string SampleRinsesVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(FirstInjectorData.MaxSyringeVolume()), SampleRinsesVolume);
            }
        }
        #endregion
        #region WashSolventDepthString
        public string WashSolventDepthString
        {
            get
            {
                // Depths, speeds and the enrichment interval share BigNumberFormat rather than
                // DoubleFormat.
                return string.Format(NumberGeneratorUtility.BigNumberFormat, WashSolventDepth);
            }
        }
        #endregion
        #region SolventFlushDepthString
        public string SolventFlushDepthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, SolventFlushDepth);
            }
        }
        #endregion
        #region WasteDepthString
        public string WasteDepthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, WasteDepth);
            }
        }
        #endregion
        #region NeedleSpeedInVialString
        public string NeedleSpeedInVialString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, NeedleSpeedInVial);
            }
        }
        #endregion
        #region BubbleEliminatePullupString
        public string BubbleEliminatePullupString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, BubbleEliminatePullup);
            }
        }
        #endregion
        #region SolventFillingSpeedString
        public string SolventFillingSpeedString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, SolventFillingSpeed);
            }
        }
        #endregion
        #region DelayBetweenStrokesString
        public string DelayBetweenStrokesString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, DelayBetweenStrokes);
            }
        }
        #endregion
        #region TimeBetweenEnrichInjString
        public string TimeBetweenEnrichInjString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, TimeBetweenEnrichInj);
            }
        }
        #endregion
        #region SolventVolumeString
        public string SolventVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(FirstInjectorData.MaxSyringeVolume()), SolventVolume);
            }
        }
        #endregion
        #region AirGapVolumeString
        public string AirGapVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(FirstInjectorData.MaxSyringeVolume()), AirGapVolume);
            }
        }
        #endregion
        #region InternalStandardVolumeString
        public string InternalStandardVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(FirstInjectorData.MaxSyringeVolume()), InternalStandardVolume);
            }
        }
        #endregion
        #region IntStdAirGapVolumeString
        public string IntStdAirGapVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(FirstInjectorData.MaxSyringeVolume()), IntStdAirGapVolume);
            }
        }
        #endregion
        #region MaxSyringeVolume
        /// <summary>
        /// Delegates to the first injector. The volume string properties use the same capacity to
        /// choose their format.
        /// </summary>
        public double MaxSyringeVolume()
        {
            return FirstInjectorData.MaxSyringeVolume();
        }
        #endregion
        #region MaxWashDepth
        /// <summary>
        /// Finds the wash-station type whose child name equals the pre-wash station's enum name and
        /// reads its MaxWashDepth. When no child matches, the result is 100.0. When a child
        /// matches, the result comes from GetData, which is given 10.0 as its third argument.
        /// </summary>
        public double MaxWashDepth()
        {
            double maxVal = 100.0;

            ItemValue item = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_WashStation_Types");
            // The match is made on the enum member's name, so renaming a WashStation member breaks
            // the lookup and the 100.0 default is used.
            String strValue = PreWashData.WashStation.ToString();
            ItemValue child = DataDefinitionUtility.GetItem(item.Children, strValue);
            if (child != null)
            {
                maxVal = DataDefinitionUtility.GetData(child.Children, "MaxWashDepth", 10.0);
            }

            return maxVal;
        }
        #endregion
        #region MaxWasteDepth
        /// <summary>
        /// Same lookup as MaxWashDepth, again keyed on the pre-wash station, but it reads
        /// MaxWasteDepth.
        /// </summary>
        public double MaxWasteDepth()
        {
            double maxVal = 100.0;

            ItemValue item = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_WashStation_Types");
            String strValue = PreWashData.WashStation.ToString();
            ItemValue child = DataDefinitionUtility.GetItem(item.Children, strValue);
            if (child != null)
            {
                maxVal = DataDefinitionUtility.GetData(child.Children, "MaxWasteDepth", 10.0);
            }

            return maxVal;
        }
        #endregion
        #region AnalysisTimeString
        public string AnalysisTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, AnalysisTime);
            }
        }
        #endregion
        #region ITEXAnalysisTimeString
        public string ITEXAnalysisTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, ITEXAnalysisTime);
            }
        }
        #endregion
        #region IncubationTimeString
        public string IncubationTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, IncubationTime);
            }
        }
        #endregion
        #region ITEXIncubationTimeString
        public string ITEXIncubationTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, ITEXIncubationTime);
            }
        }
        #endregion
        #region ProgressiveIncubationTimeString
        public string ProgressiveIncubationTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, ProgressiveIncubationTime);
            }
        }
        #endregion
        #region EnrichmentDelayString
        public string EnrichmentDelayString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, EnrichmentDelay);
            }
        }
        #endregion
        #region AnticipatedEndIncubationTimeString
        public string AnticipatedEndIncubationTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, AnticipatedEndIncubationTime);
            }
        }
        #endregion
        #region SPMEExtractTimeString
        public string SPMEExtractTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, SPMEExtractTime);
            }
        }
        #endregion
        #endregion
        #region GetMethodText
        /// <summary>
        /// Delegates to the virtual AppendMethodText, so a derived class that overrides it changes
        /// what the text contains.
        /// </summary>
        public IList<string> GetMethodText()
        {
            List<string> list = new List<string>();

            AppendMethodText(list);

            return list;
        }
        #endregion

        #region GetAuditTotLines
        /// <summary>
        /// The caller's list is replaced through the ref argument with the freshly built audit
        /// lines. If building them throws, the exception is logged and the caller's original list
        /// is counted instead, so that list must be non-null in that case.
        /// </summary>
        public int GetAuditTotLines(TriPlusIIMethodData originalMethod,
                                      IDictionary<string, TriPlusIIParameterDefinition> parameterDefinitions, ref List<AuditDataInfo> AuditDataInfoList)
        {

            try
            {
                AuditDataInfoList = GetAuditLines(originalMethod,
                                                                 parameterDefinitions);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return AuditDataInfoList.Count;
           
        }
        #endregion

        #region AppendMethodText
        /// <summary>
        /// Writes the current script name and parameters to the log, then builds the audit lines
        /// for the current working mode and hands them, with the output list, to
        /// AppendDataForPrint.
        /// </summary>
        public virtual void AppendMethodText(IList<string> list)
        {
            GetMethodParameters();
            //Log method parameters
            LogMethodParameters(GetScripName(), GetMethodParameters());

            //Display audit
            List<AuditDataInfo> list1 = GetAuditDataInfos();
            AppendDataForPrint(list, list1);
        }
        #region LogMethodParameters
        /// <summary>
        /// Writes a header line with the instrument ID and the script name, then one line per
        /// parameter. A unit is added in brackets only when it is present. For example, key
        /// "Volume" with value 5 and unit "uL" logs "Volume = 5(uL)".
        /// </summary>
        private void LogMethodParameters(String scriptName,
                                         IDictionary<String, DataValue> methodParameters)
        {
            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " *** Method Parameters ***");
            LogUtility.LogMessage("Method Name: " + scriptName);

            foreach (string key in methodParameters.Keys)
            {
                if (String.IsNullOrEmpty(methodParameters[key].Unit))
                {
                    LogUtility.LogMessage(key + " = " + methodParameters[key].Value);
                }
                else
                {
                    LogUtility.LogMessage(key + " = " + methodParameters[key].Value + "(" + methodParameters[key].Unit + ")");
                }
                
            }
        }
        #endregion
        #endregion
        #region GetAuditDataInfos
        /// <summary>
        /// Chooses the audit builder for the working mode. Modes without a builder, such as Unknown
        /// or LC, return null, and so does a builder that throws, after the exception is logged.
        /// Callers must allow for a null list.
        /// </summary>
        public virtual List<AuditDataInfo> GetAuditDataInfos()
        {
            List<AuditDataInfo> auditedData = null;

            try
            {
                if (this.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    auditedData = GetAuditDataInfoForLiquids();
                }
                else if (this.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    auditedData = GetAuditDataInfoForHeadspace();

                }
                else if (this.WorkingMode == eWorkingMode.ITEX)
                {
                    auditedData = GetAuditDataInfoForITEX();
                }
                else if (this.WorkingMode == eWorkingMode.SPME)
                {
                    auditedData = GetAuditDataInfoForSPME();
                }
                else if (this.WorkingMode == eWorkingMode.SPMEArrow)
                {
                    auditedData = GetAuditDataInfoForSPMEArrow();
                }
                else if (this.WorkingMode == eWorkingMode.CustomMethod)
                {
                    auditedData = GetAuditDataInfoForCustomMethod();
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return auditedData;
        }
        #endregion
        #region GetDeltaVial2ndInj
        /// <summary>
        /// The second injection uses a vial offset only with a double injector and confirmation not
        /// Confirmation. Otherwise it uses the same vial (0).
        /// </summary>
        public int GetDeltaVial2ndInj()
        {
            if (this != null)//-V3022
            {
                if (this.InjectorType == eInjectionType.Single)
                {
                    return 0;
                }
                if (this.ConfirmationMode == eConfirmationMode.Confirmation)
                {
                    return 0;
                }
                return this.SampleDelta;
            }
            return 0;
        }
        #endregion
        #region GetConfirmationMode
        /// <summary>
        /// Returns true only in Confirmation mode.
        /// </summary>
        public bool GetConfirmationMode()
        {
            if (this.ConfirmationMode != eConfirmationMode.Confirmation)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        #region GetHSMode
        /// <summary>
        /// Returns the numeric value of IncubationMode, so the result moves if the enum members are
        /// renumbered.
        /// </summary>
        public int GetHSMode()
        {
            if (this != null)//-V3022
            {
                return (int)this.IncubationMode;
            }
            return 0;
        }
        #endregion
        #region IsSPME
        /// <summary>
        /// This and the next four Is* checks each compare WorkingMode against one mode, so at most
        /// one of them is true for a given object.
        /// </summary>
        public bool IsSPME()
        {
            if (this != null)//-V3022
            {
                if (WorkingMode == eWorkingMode.SPME)
                {
                    return true;
                }

                return false;
            }
            return false;
        } 
        #endregion
        #region IsSPMEArrow
        public bool IsSPMEArrow()
        {
            if (this != null) // -V3022
            {
                if (WorkingMode == eWorkingMode.SPMEArrow)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion
        #region IsHS
        public bool IsHS()
        {
            if (this != null)//-V3022
            {
                if (WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    return true;
                }

                return false;
            }
            return false;
        } 
        #endregion
        #region IsITEX
        public bool IsITEX()
        {
            if (this != null)//-V3022
            {
                if (WorkingMode == eWorkingMode.ITEX)
                {
                    return true;
                }

                return false;
            }
            return false;
        } 
        #endregion
        #region IsLC
        public bool IsLC()
        {
            if (this != null)//-V3022
            {
                if (WorkingMode == eWorkingMode.LC)
                {
                    return true;
                }

                return false;
            }
            return false;
        } 
        #endregion
        #region IsRapidMode
        public bool IsRapidMode()
        {
            if (this != null)//-V3022
            {
                // Rapid mode is on when RapidMode is anything but Disable, or when
                // IsOverlappedMethod accepts the script name. In simulation mode that name is
                // always the fixed one GetScripName returns.
                if (RapidMode != eRapidMode.Disable || IsOverlappedMethod(GetScripName()))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion
        #region GetParameterDescription
        /// <summary>
        /// Empty strings are skipped just like null. For example, an empty Description and a
        /// DisplayName of "Temp" give "Temp", and when both are empty the result is Name.
        /// </summary>
        public static string GetParameterDescription(TriPlusIIParameterDefinition paraDef)
        {
            if (!String.IsNullOrEmpty(paraDef.Description))
            {
                return paraDef.Description;
            }
            if (!String.IsNullOrEmpty(paraDef.DisplayName))
            {
                return paraDef.DisplayName;
            }

            return paraDef.Name;
        } 
        #endregion
        #region GetParameterDisplay
        /// <summary>
        /// Uses the same fallback chain as GetParameterDescription but tries DisplayName first. A
        /// parameter with both set therefore shows DisplayName here and Description in audit lines
        /// and parameter descriptions.
        /// </summary>
        public static string GetParameterDisplay(TriPlusIIParameterDefinition paraDef)
        {
            if (!String.IsNullOrEmpty(paraDef.DisplayName))
            {
                return paraDef.DisplayName;
            }

            if (!String.IsNullOrEmpty(paraDef.Description))
            {
                return paraDef.Description;
            }

            return paraDef.Name;
        }
        #endregion
        #endregion
        #endregion
    }
    #endregion
}
