/*
 * Holds the component-repeat settings of an auto-repeat area in a report definition, which decide
 * whether a repeated region shows all components, a named selection, or the components that pass a
 * condition. Each property setter sets IsModified and raises PropertyChanged only when the value
 * actually changes. GetFilteredComponents takes the current sample from the sheet environment. It
 * builds a condition formula from either the CustomCondition query or the CM6 formula text,
 * resolves any substitution tags once, and then evaluates the formula for each component of the
 * given channel. ReadXml, ReadFrom and the two WriteTo methods convert between these fields and
 * several stored forms, and the read paths can also switch the owning area to component repeating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using IComponent = Mivotor.Chromeleon.Data.IComponent;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    // initialize as much as possible in constructor, and not in the declaration.
    // the constructor with a reportdefinition argument will not be called upon deserialization. only
    // variables declared will be initialized and this is a source for deserialization errors.
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class AutoRepeatComponentSettings : AutoRepeatSettings, IAutoRepeatComponentSettings, ICM6Deserializable, INotifyPropertyChanged, ICmFormattedSerializable, ICmSerializable
    {
        /// <summary>
        /// Component names used by RepeatSelectedComponents and matched against IComponent.Name in
        /// GetFilteredComponents. The attribute stores them under the member name
        /// SelectedComponents.
        /// </summary>
        [CmDataMember(MemberName = "SelectedComponents")]
        private List<string> m_SelectedComponents;
        /// <summary>
        /// The adapter lets WriteTo and ReadFrom handle the enum as an object. The initializer
        /// value UnknownEnumValue is replaced by RepeatAllComponents only when the constructor
        /// runs.
        /// </summary>
        private EnumSerializationAdapter<ComponentRepeatType> m_RepeatType = new EnumSerializationAdapter<ComponentRepeatType>(ComponentRepeatType.UnknownEnumValue);
        /// <summary>
        /// Query-based condition used by RepeatComponentUnderCertainConditions. The constructor
        /// gives it an empty condition holding a null query, so CustomCondition.ResultQuery can be
        /// read without first checking the condition itself.
        /// </summary>
        private ResultQueryCondition m_CustomCondition;
        /// <summary>
        /// Free formula text used by RepeatComponentUnderCertainCM6Conditions. It stays null until
        /// it is set or read, and GetFilteredComponents treats null or empty text as no condition.
        /// </summary>
        private string m_CustomCM6ConditionFormula;
        /// <summary>
        /// Cache filled on the first call to GetKnownTypes, the method named in the CmDataContract
        /// attribute.
        /// </summary>
        private static List<Type> s_KnownTypeList = null;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="autorepeatAreaDescription"></param>
        public AutoRepeatComponentSettings(AutoRepeatAreaDescription autorepeatAreaDescription) 
            : base(autorepeatAreaDescription)
        {
            // A new instance repeats every component with an empty selection and an empty
            // condition, so these fields are non-null before any property or filter method reads
            // them.
            m_RepeatType.Value = ComponentRepeatType.RepeatAllComponents;
            m_CustomCondition = new ResultQueryCondition(null);
            m_SelectedComponents = new List<string>();
        }

        #region IAutoRepeatComponentSettings Members

        public ComponentRepeatType RepeatType
        {
            get
            {
                return m_RepeatType.Value;
            }
            set
            {
                // If the value is unchanged, nothing happens: IsModified is not touched and no
                // notification is raised.
                if (m_RepeatType.Value != value)
                {
                    m_RepeatType.Value = value;
                    IsModified = true;
                    NotifyPropertyChanged("RepeatType");
                }
            }
        }

        public IEnumerable<string> SelectedComponents
        {
            get
            {
                return m_SelectedComponents;
            }
            set
            {
                // Rejecting null keeps m_SelectedComponents non-null, because
                // GetFilteredComponents and WriteTo enumerate it without checks.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The comparison is element by element and in order, so the same names in a
                // different order count as a change. The incoming sequence is copied, so later
                // changes to the caller's collection do not reach these settings.
                if (!m_SelectedComponents.SequenceEqual<string>(value))
                {
                    m_SelectedComponents = new List<string>(value); 
                    IsModified = true;
                    NotifyPropertyChanged("SelectedComponents");
                }
            }
        }

        public string CustomCM6ConditionFormula
        {
            get
            {
                return m_CustomCM6ConditionFormula;
            }
            set
            {
                // String inequality here is by value and ordinal, so changing from null to an
                // empty string still counts as a change and raises a notification.
                if (value != m_CustomCM6ConditionFormula)
                {
                    m_CustomCM6ConditionFormula = value;
                    IsModified = true;
                    NotifyPropertyChanged("CustomCM6ConditionFormula");
                }
            }
        }

        public ResultQueryCondition CustomCondition
        {
            get
            {
                return m_CustomCondition;
            }
            set
            {
                // Null is rejected because GetFilteredComponents and WriteTo read
                // CustomCondition.ResultQuery directly.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (value != m_CustomCondition)
                {
                    m_CustomCondition = value;
                    IsModified = true;
                    NotifyPropertyChanged("CustomCondition");
                }
            }
        }

        /// <summary>
        /// Overload of GetAvailableComponents
        /// </summary>
        /// <returns></returns>
        public IList<IComponent> GetAvailableComponents()
        {
            // A null channel makes the overload collect the components of every channel.
            return GetAvailableComponents(null);
        }

        /// <summary>
        /// Gets the available components for the currently iterated injection.
        /// </summary>
        /// <returns></returns>
        public IList<IComponent> GetAvailableComponents(IChannel channel)
        {
            // Merges the components from the processing methods of all samples in the sample list
            // context, skips samples that have no processing method, and returns the result sorted
            // by retention.
            IList<IComponent> foundComponents = new List<IComponent>();

            IDataPresentationEnvironment env = AutoRepeatAreaDescription.SheetDescription.Environment;
            // If the sample list is null, the loop is skipped and an empty list is returned.
            if (env.Context.SampleListContextData.Samples != null)
            {
                foreach (IInjection injection in env.Context.SampleListContextData.Samples)
                {
                    IProcessingMethod proc = injection.TryGetProcessingMethod();
                    if (proc != null)
                    {
                        IEnumerable<IComponent> components;
                        if (channel != null)
                        {
                            components = proc.Components.GetComponentsOfChannel(channel.ChannelName);
                        }
                        else
                        {
                            components = proc.Components;
                        }

                        foreach (IComponent component in components)
                        {
                            // Contains uses the component's equality check, so a component that
                            // appears in several injections' processing methods is listed only
                            // once.
                            if (!foundComponents.Contains(component))
                            {
                                foundComponents.Add(component);
                            }
                        }
                    }
                }
            }
            // OrderBy sorts by Retention in ascending order and is stable, so components with
            // equal retention keep the order in which they were first seen.
            List<IComponent> resultComponents = foundComponents.OrderBy(c => c.Retention).ToList();
            return resultComponents;
        }
        #endregion

        #region Special Component Handling

        /// <summary>
        /// Get all components in chromatogram which satisfies
        /// the given condition. This is used to identify objects
        /// in a repeated region
        /// </summary>
        /// <param name="channel">Channel whose components are searched</param>
        /// <returns>Components fulfilling the criteria</returns>
        public IList<IComponent> GetFilteredComponents(IChannel channel)
        {
            IList<IComponent> foundComponents = new List<IComponent>();

            DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(AutoRepeatAreaDescription.SheetDescription.Environment.Context);

            // If there is no current sample, or the sample has no processing method, an empty list
            // is returned.
            if (contextHelper.CurrentSample != null)
            {
                IProcessingMethod proc = contextHelper.CurrentSample.TryGetProcessingMethod();
                if (proc != null)
                {
                    Mivotor.Common.ReportFormula.ReportFormula customFormula = null;
                    // A formula is built from the query only in query-condition mode, and from the
                    // CM6 text only in CM6 mode. In the all-components and selected-components
                    // modes, customFormula stays null.
                    if ((RepeatType == ComponentRepeatType.RepeatComponentUnderCertainConditions)
                        && (CustomCondition.ResultQuery != null))
                    {
                        InjectionQuery query = new InjectionQuery();
                        // The query is bound to the support query of the current injection list
                        // before it is converted to formula text.
                        CustomCondition.ResultQuery.QueryDataSource = this.AutoRepeatAreaDescription.SheetDescription.Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();
                        customFormula = new Mivotor.Common.ReportFormula.ReportFormula(Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization, query.GetReportFormula(CustomCondition.ResultQuery, true));
                    }
                    else if (RepeatType == ComponentRepeatType.RepeatComponentUnderCertainCM6Conditions && !string.IsNullOrEmpty(CustomCM6ConditionFormula))
                    {
                        customFormula = new Mivotor.Common.ReportFormula.ReportFormula(Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization, CustomCM6ConditionFormula);
                    }

                    Mivotor.Common.ReportFormula.ReportFormula interpretedFormula = null;
                    // Substitution is attempted only if the text contains both "{" and "}". A
                    // formula without braces is used unchanged and never passes through the
                    // interpreter.
                    if (customFormula != null)
                    {
                        // Only interpret the formula if it might contain substitution tags
                        if (customFormula.Formula.Contains("{") && customFormula.Formula.Contains("}"))
                        {
                            IInjectionQueryDataItem query = GetInjectionQueryDataItem();

                            // Tags are resolved against contextHelper.CurrentComponent, once
                            // before the loop rather than once per component. A tag that depends
                            // on the component therefore sees the context's current component, not
                            // the component being tested.
                            Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext.AutoRepeatComponentReportContext autoRepeatComponentReportContext = new ReportContext.AutoRepeatComponentReportContext(this.AutoRepeatAreaDescription.SheetDescription.Parent, contextHelper.CurrentSample.TryGetChromatogram(channel), contextHelper.CurrentComponent, query);

                            // The interpreter output is parsed again with invariant parser
                            // localization, the same localization used to build customFormula.
                            interpretedFormula = new Mivotor.Common.ReportFormula.ReportFormula(Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization, Utilities.CombinedFormulaInterpreter.InterpretFormula(customFormula.Formula, autoRepeatComponentReportContext, new Utilities.CombinedFormulaInterpreter.InterpretationOptions(false, false), true));
                        }
                        else
                        {
                            interpretedFormula = customFormula;
                        }
                    }

                    // Only components of the given channel are examined. The Contains check below
                    // keeps a component once even if the channel lists it twice.
                    foreach (IComponent component in proc.Components.GetComponentsOfChannel(channel.ChannelName))
                    {
                        if (!foundComponents.Contains(component))
                        {
                            if (RepeatType == ComponentRepeatType.RepeatAllComponents)
                            {
                                foundComponents.Add(component);
                            }
                            else if (RepeatType == ComponentRepeatType.RepeatSelectedComponents
                                && SelectedComponents.Contains(component.Name))
                            {
                                // This branch is reached only when the component name exactly
                                // matches a selected name. List.Contains uses the default
                                // comparer, so the match is case-sensitive.
                                foundComponents.Add(component);
                            }
                            else if (RepeatType == ComponentRepeatType.RepeatComponentUnderCertainConditions
                                || RepeatType == ComponentRepeatType.RepeatComponentUnderCertainCM6Conditions)
                            {
                                // In either condition mode, if there is no usable formula (a null
                                // query or empty CM6 text), no component passes and the result is
                                // empty.
                                if (interpretedFormula != null)
                                {
                                    // A new report context is built for each component, so the
                                    // formula is evaluated against that component's values in the
                                    // channel's chromatogram.
                                    IInjectionQueryDataItem query = GetInjectionQueryDataItem();
                                    Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext.AutoRepeatComponentReportContext autoRepeatComponentReportContext = new ReportContext.AutoRepeatComponentReportContext(AutoRepeatAreaDescription.SheetDescription.Parent, contextHelper.CurrentSample.TryGetChromatogram(channel), component, query);

                                    Mivotor.Common.ReportFormula.ReportValue value = interpretedFormula.ComputeResult(autoRepeatComponentReportContext);
                                    // Only a boolean result of true selects the component. A false
                                    // result or any non-boolean result leaves it out.
                                    if (value.IsBoolean && value.BooleanValue)
                                    {
                                        foundComponents.Add(component);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Uses the same stable ascending sort by retention as GetAvailableComponents.
            List<IComponent> resultComponents = foundComponents.OrderBy(c => c.Retention).ToList();
            return resultComponents;
        }

        /// <summary>
        /// Returns the InjectionQueryDataItem which is being repeated
        /// OR NULL if none can be sensibly identified.
        /// </summary>
        /// <returns>Query or NULL</returns>
        private IInjectionQueryDataItem GetInjectionQueryDataItem()
        {
            IInjectionQueryDataItem result = null;
            // Every link in the chain is checked, so the method returns null instead of throwing
            // when any part of the area, sheet, environment or context is missing.
            if (((AutoRepeatAreaDescription != null) && (AutoRepeatAreaDescription.SheetDescription != null) && (AutoRepeatAreaDescription.SheetDescription.Environment != null) && (AutoRepeatAreaDescription.SheetDescription.Environment.Context != null)))
            {
                DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(this.AutoRepeatAreaDescription.SheetDescription.Environment.Context);
                result = contextHelper.CurrentInjectionQuery;
            }

            return result;
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Reads the XML form, which consists of the RepeatPeakType and PeakConditions attributes
        /// and SelectedPeaks/Peak child elements. Unlike ReadFrom, it can also change the owning
        /// area's repeat type.
        /// </summary>
        public new void ReadXml(XmlNode node)
        {
            bool usePeakConditionFormula = false;
            // RepeatPeakType is required and must parse as an integer in the invariant culture.
            // PeakConditions is optional.
            int repeatPeakType = Convert.ToInt32(node.Attributes["RepeatPeakType"].Value, CultureInfo.InvariantCulture);
            string oldPeakCondition = null;
            if (node.Attributes["PeakConditions"] != null)
            {
                oldPeakCondition = node.Attributes["PeakConditions"].Value;
            }

            // First check if AutoChRepeat is active and store this information for
            // later reports. 
            if (repeatPeakType != 0)
            {
                // Type 3 with a non-empty condition containing "peak." is flagged here. That flag
                // skips all the reading below, so the repeat type, selection, condition and the
                // area's repeat type stay as they were.
                if ((repeatPeakType == 3) && !string.IsNullOrEmpty(oldPeakCondition) && (!string.IsNullOrEmpty(oldPeakCondition)
                    && oldPeakCondition.Contains("peak.")))
                {
                    usePeakConditionFormula = true;
                }
                else
                {
                    // Every other non-zero type switches the area to component repeating. If the
                    // area was repeating channels, it is first marked to combine channel repeating
                    // with component repeating.
                    if (this.AutoRepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels)
                    {
                        this.AutoRepeatAreaDescription.SetCombineWithChannelRepeating(true);
                    }
                    this.AutoRepeatAreaDescription.SetAutoRepeatType(AutoRepeatType.RepeatComponents);
                }
            }
            if (!usePeakConditionFormula)
            {
                // Values 0 and 1 map to all components, 2 to selected components, and 3 to the
                // query condition; any other value maps to UnknownEnumValue. For example,
                // RepeatPeakType="2" with two Peak children gives RepeatSelectedComponents with
                // those two names.
                if (repeatPeakType == 0 || repeatPeakType == 1)
                {
                    m_RepeatType.Value = ComponentRepeatType.RepeatAllComponents;
                }
                else if (repeatPeakType == 2)
                {
                    m_RepeatType.Value = ComponentRepeatType.RepeatSelectedComponents;
                }
                else if (repeatPeakType == 3)
                {
                    m_RepeatType.Value = ComponentRepeatType.RepeatComponentUnderCertainConditions;
                }
                else
                {
                    m_RepeatType.Value = ComponentRepeatType.UnknownEnumValue;
                }

                IList<string> selectedComponents = new List<string>();

                XmlNodeList xmlNodeList = node.SelectNodes("SelectedPeaks/Peak");
                foreach (XmlNode childNode in xmlNodeList)
                {
                    // The inner XML of each Peak element becomes one component name. Without any
                    // Peak elements the selection becomes empty, replacing any earlier selection.
                    selectedComponents.Add(childNode.InnerXml);
                }
                m_SelectedComponents = selectedComponents as List<string>;

                if (!string.IsNullOrEmpty(oldPeakCondition))
                {
                    // This call comes after the repeat type is set because ReadOldResultFormula
                    // can change type 3 to the CM6 condition mode.
                    ReadOldResultFormula(oldPeakCondition);
                }
            }
        }

        /// <summary>
        /// Updates this instance based on the settings object provided.
        /// </summary>
        /// <param name="autoRepeatComponentSettings">The settings to update this instance with.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="autoRepeatComponentSettings"/> is a null reference (Nothing in Visual Basic).</exception>
        internal void Update(IAutoRepeatComponentSettings autoRepeatComponentSettings)
        {
            // Values are assigned through the property setters, so each changed value sets
            // IsModified and raises PropertyChanged. The condition is cloned, so the two settings
            // objects do not hold the same instance.
            RepeatType = autoRepeatComponentSettings.RepeatType;
            CustomCondition = autoRepeatComponentSettings.CustomCondition.Clone() as ResultQueryCondition;
            CustomCM6ConditionFormula = autoRepeatComponentSettings.CustomCM6ConditionFormula;
            SelectedComponents = autoRepeatComponentSettings.SelectedComponents;
        }

        /// <summary>
        /// Reads the old result formula from chromatogram 5, 6.0, 6.1, and 6.2
        /// </summary>
        /// <param name="resultFormula">
        /// The result formula which should be converted
        /// </param>
        private void ReadOldResultFormula(string resultFormula)
        {
            if (!string.IsNullOrEmpty(resultFormula))
            {
                // first check for old database queries which could not be added in an older version of chromatogram.
                Mivotor.Common.ReportFormula.ReportFormula reportFormula = new Mivotor.Common.ReportFormula.ReportFormula(resultFormula);

                // The formula is first converted to injection query rules. If the conversion
                // throws ArgumentException, the text is kept as a CM6 formula instead, and
                // query-condition mode is switched to CM6 mode so that GetFilteredComponents
                // evaluates the text.
                try
                {
                    var queryRules = reportFormula.ToQueryRules(Chromeleon.Common.InjectionQuery.RuleType.Injection);
                    // On success only the query condition is replaced. The repeat type and the CM6
                    // text keep their current values.
                    m_CustomCondition = new ResultQueryCondition(queryRules);
                }
                catch (ArgumentException)
                {
                    m_CustomCM6ConditionFormula = resultFormula;

                    if (m_RepeatType.Value == ComponentRepeatType.RepeatComponentUnderCertainConditions)
                    {
                        m_RepeatType.Value = ComponentRepeatType.RepeatComponentUnderCertainCM6Conditions;
                    }
                }
            }
        }

        /// <summary>
        /// The serializer reaches this method through the name given in CmDataContract. The list is
        /// built on the first call and the same instance is returned on every later call.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
                s_KnownTypeList.Add(typeof(Chromeleon.Common.InjectionQuery.InjectionQueryDataModel));
            }

            return s_KnownTypeList;
        }

        #endregion

        #region ICmFormattedSerializable Members

        /// <summary>
        /// Writes this object to the target.
        /// </summary>
        /// <param name="target">Target for serialization.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="target"/> is a null reference (Nothing in Visual Basic).</exception>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Writes three readable rows: yes or no for all components, the selected names or "-",
            // and the condition text or "-".
            target.WriteYesNo(Resources.AutoRepeatComponentSettings_RepeatAllComponents, (RepeatType == ComponentRepeatType.RepeatAllComponents));

            string s = "-";
            if (RepeatType == ComponentRepeatType.RepeatSelectedComponents)
            {
                // In selected-components mode, if the names convert to an empty string (for
                // example, when none are selected), "-" is written instead.
                string selectedComponents = ConvertToString(new List<string>(SelectedComponents));
                if (!string.IsNullOrEmpty(selectedComponents))
                {
                    s = selectedComponents;
                }
            }
            target.WriteProperty(Resources.AutoRepeatComponentSettings_RepeatSelectedComponents, s);

            string resultFormula = "-";

            // The query is printed only in query mode and the CM6 text only in CM6 mode, so a
            // leftover value from the other mode is never shown.
            if (RepeatType == ComponentRepeatType.RepeatComponentUnderCertainConditions && CustomCondition.ResultQuery != null)
            {
                resultFormula = CustomCondition.ResultQuery.ToString();
            }
            else if (RepeatType == ComponentRepeatType.RepeatComponentUnderCertainCM6Conditions && !string.IsNullOrEmpty(CustomCM6ConditionFormula))
            {
                resultFormula = CustomCM6ConditionFormula;
            }
            
            target.WriteProperty(Resources.AutoRepeatComponentSettings_RepeatComponentUnderCertainConditions, resultFormula);
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Loads the settings from the serialization source.
        /// </summary>
        /// <param name="source">Serialization source</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="source"/> is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="Mivotor.Common.Serialization.CmSerializationException">Something went wrong while reading the data from <paramref name="source"/>. Wrong format, unexpected end of stream etc.</exception>
        public void ReadFrom(ICmSerializationSource source)
        {
            EnumSerializationAdapter<AutoRepeatComponentType> autoRepeatItemType;

            // If a RepeatType entry exists, it is used directly. Otherwise the RepeatComponentType
            // entry is mapped, and any value other than DoNotRepeat also switches the owning area
            // to component repeating, combined with channel repeating if that was active.
            if (!source.ReadObject("RepeatType", m_RepeatType, out m_RepeatType))
            {
                autoRepeatItemType = new EnumSerializationAdapter<AutoRepeatComponentType>();
                if (source.ReadObject("RepeatComponentType", autoRepeatItemType, out autoRepeatItemType))
                {
                    if (autoRepeatItemType.Value != AutoRepeatComponentType.DoNotRepeat)
                    {
                        if (this.AutoRepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels)
                        {
                            this.AutoRepeatAreaDescription.SetCombineWithChannelRepeating(true);
                        }
                        this.AutoRepeatAreaDescription.SetAutoRepeatType(AutoRepeatType.RepeatComponents);

                        // Unrecognized values fall back to RepeatAllComponents here, whereas
                        // ReadXml maps unknown numbers to UnknownEnumValue.
                        switch (autoRepeatItemType.Value)
                        {
                            case AutoRepeatComponentType.RepeatAllComponents:
                                m_RepeatType.Value = ComponentRepeatType.RepeatAllComponents; 
                                break;
                            case AutoRepeatComponentType.RepeatSelectedComponents:
                                m_RepeatType.Value = ComponentRepeatType.RepeatSelectedComponents; 
                                break;
                            case AutoRepeatComponentType.RepeatComponentUnderCertainConditions:
                                m_RepeatType.Value = ComponentRepeatType.RepeatComponentUnderCertainConditions; 
                                break;
                            default:
                                m_RepeatType.Value = ComponentRepeatType.RepeatAllComponents; 
                                break;
                        }
                    }
                }
            }

            // A stored CustomCondition takes precedence. The CM6 text is read along with it and
            // the method returns, so the ResultQuery and ResultFormula entries are ignored.
            ResultQueryCondition resultQueryCondition = source.ReadKnownObject<ResultQueryCondition>("CustomCondition", false);
            if (resultQueryCondition != null)
            {
                m_CustomCondition = resultQueryCondition;
                source.ReadString("CustomCM6ConditionFormula", out m_CustomCM6ConditionFormula, false);
                return;
            }
            
            // This is a backwards compatibility support case for v100.50 (report 5). 
            // v100.55 (report 6) also contains backwards support, but is written as a property above. 
            Chromeleon.Common.InjectionQuery.IInjectionQueryDataModel injectionQueryDataModel = source.ReadKnownObject<Chromeleon.Common.InjectionQuery.IInjectionQueryDataModel>("ResultQuery", false);
            // Without a CustomCondition entry, a stored ResultQuery model is wrapped into a new
            // condition and the method stops there.
            if (injectionQueryDataModel != null)
            {
                m_CustomCondition = new ResultQueryCondition(injectionQueryDataModel);
                return;
            }

            string s;
            // As the last fallback, the ResultFormula text goes through ReadOldResultFormula,
            // which may switch query-condition mode to CM6 mode.
            if (source.ReadString("ResultFormula", out s, false))
            {
                ReadOldResultFormula(s);
            }
        }

        /// <summary>
        /// Writes all data to the target.
        /// </summary>
        /// <param name="target">Target for serialization.</param>
        /// <exception cref="Mivotor.Common.Serialization.CmSerializationException">Something went wrong when writing the data to <paramref name="target"/>.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="target"/> is a null reference (Nothing in Visual Basic).</exception>
        public void WriteTo(ICmSerializationTarget target)
        {
            // The current fields are written first. The same settings are then written again as
            // the ResultFormula and RepeatComponentType entries, which ReadFrom's fallback paths
            // also understand.
            target.WriteObject("RepeatType", m_RepeatType);
            target.WriteObject("CustomCondition", m_CustomCondition);
            // The CM6 text is written only in CM6 mode, so in other modes ReadFrom finds no
            // CustomCM6ConditionFormula entry.
            if (RepeatType == ComponentRepeatType.RepeatComponentUnderCertainCM6Conditions)
            {
                target.WriteObject("CustomCM6ConditionFormula", m_CustomCM6ConditionFormula);
            }

            // For backwards compatibility
            string s = string.Empty;
            // ResultFormula holds the query converted to formula text in query-condition mode. In
            // every other mode it holds the CM6 text, whichever mode is active.
            if (RepeatType == ComponentRepeatType.RepeatComponentUnderCertainConditions)
            {
                if (m_CustomCondition != null)
                {
                    InjectionQuery injectionQuery = new InjectionQuery();
                    s = injectionQuery.GetReportFormula(m_CustomCondition.ResultQuery);
                }
            }
            else
            {
                s = m_CustomCM6ConditionFormula;
            }
            target.WriteString("ResultFormula", s); 
            // The page break flag and the line count belong to the area description but are stored
            // together with these settings.
            target.WriteBoolean("InsertPageBreak", AutoRepeatAreaDescription.InsertPageBreak);
            target.WriteInteger("NumberOfLinesToInsert", AutoRepeatAreaDescription.NumberOfLinesToInsert);

            // For backwards compatibility
            EnumSerializationAdapter<AutoRepeatComponentType> autoRepeatComponentType = new EnumSerializationAdapter<AutoRepeatComponentType>();
            // RepeatComponentType is DoNotRepeat unless the owning area repeats components. Both
            // condition modes map to the single older condition value, so CM6 mode writes
            // RepeatComponentUnderCertainConditions.
            if (AutoRepeatAreaDescription.AutoRepeatType != AutoRepeatType.RepeatComponents)
            {
                autoRepeatComponentType.Value = AutoRepeatComponentType.DoNotRepeat;
            }
            else
            {
                switch (RepeatType)
                {
                    case ComponentRepeatType.RepeatAllComponents:
                        autoRepeatComponentType.Value = AutoRepeatComponentType.RepeatAllComponents;
                        break;
                    case ComponentRepeatType.RepeatSelectedComponents:
                        autoRepeatComponentType.Value = AutoRepeatComponentType.RepeatSelectedComponents;
                        break;
                    case ComponentRepeatType.RepeatComponentUnderCertainConditions:
                    case ComponentRepeatType.RepeatComponentUnderCertainCM6Conditions:
                        autoRepeatComponentType.Value = AutoRepeatComponentType.RepeatComponentUnderCertainConditions;
                        break;
                    default:
                        autoRepeatComponentType.Value = AutoRepeatComponentType.UnknownEnumValue; 
                        break;
                }
            }
            target.WriteObject("RepeatComponentType", autoRepeatComponentType);
        }

        #endregion
    }
}
