/*
 * Holds the injection filter and repeat limit for an auto-repeat region, and converts them between
 * the live object, legacy XML attributes, the structured serialization format and a formatted
 * property listing. The public setters reject null conditions, ignore unchanged values, and
 * otherwise set IsModified and raise a change notification. ReadXml and ReadFrom assign the fields
 * directly, and when the legacy data asks for injection repeating they also switch the owning area
 * description to RepeatInjections. WriteTo(ICmSerializationTarget) writes both a merged query for
 * older readers and the separate settings, and ReadFrom checks for "CustomCondition" first so a
 * round trip keeps the separate form. GetFilteredInjections hands this object to an
 * InjectionSelector as its filter, which reads it back through the IInjectionFilterProperties
 * members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Object model class that represents autorepeat settings stored in a autorepeat region.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class AutoRepeatInjectionSettings
        : AutoRepeatSettings, IAutoRepeatInjectionSettings, ICM6Deserializable, ICmSerializable, ICmFormattedSerializable, IInjectionFilterProperties
    {
        /// <summary>
        /// Starts with a default type condition and a disabled custom condition with no query, so
        /// the getters never return null. The repeat cap starts at 1, but LimitNumberOfRepeats
        /// stays false, so the cap is not switched on.
        /// </summary>
        public AutoRepeatInjectionSettings(AutoRepeatAreaDescription autorepeatAreaDescription)
            : base(autorepeatAreaDescription)
        {
            m_InjectionTypeCondition = new InjectionTypeCondition();
            m_CustomCondition = new InjectionQueryCondition(false, null);
            m_MaximumNumberOfRepeats = 1;
        }

        #region IAutoRepeatInjectionSettings Members

        /// <summary>
        /// Gets information on which primary injection types to consider for auto-repeating
        /// </summary>
        public InjectionTypeCondition InjectionTypeCondition
        {
            get
            { 
                return m_InjectionTypeCondition; 
            }
            set
            {
                // Null is rejected so that WriteTo, GetIncludeInjectionType and the legacy writer
                // can dereference InjectionTypeCondition without checks.
                if (value == null)
                    throw new ArgumentNullException("value");

                // If the value compares equal with the type's == operator, the setter returns
                // early without marking the settings modified or notifying listeners.
                if (m_InjectionTypeCondition == value)
                    return;

                m_InjectionTypeCondition = value;
                IsModified = true;
                NotifyPropertyChanged("InjectionTypeCondition");
            }
        }

        /// <summary>
        /// Gets a custom condition for injections to be considered when determining
        /// which injections are to be auto-repeated
        /// </summary>
        public InjectionQueryCondition CustomCondition
        {
            get 
            { 
                return m_CustomCondition; 
            }
            set
            {
                // Same rule as the type condition: null throws, an equal value is a no-op, and any
                // other value marks the settings modified and notifies.
                if (value == null)
                    throw new ArgumentNullException("value");

                if (m_CustomCondition == value)
                    return;

                m_CustomCondition = value;
                IsModified = true;
                NotifyPropertyChanged("CustomCondition");
            }
        }

        /// <summary>
        /// Gets whether only a subset of injections of the sequence are repeated/considered or all of them
        /// </summary>
        public bool AreInjectionsFiltered
        {
            get
            { 
                // True when the types are not exactly All, or when the custom condition is both
                // enabled and has a query. For example, types All with an enabled condition whose
                // query is null gives false, so nothing counts as filtered.
                return 
                // is injection type filtered, i.e. setting is missing or different from default All
                (InjectionTypeCondition == null || InjectionTypeCondition.InjectionTypes != InjectionTypes.All)
                // is custom condition defined
                || (CustomCondition.Enabled && CustomCondition.InjectionQuery != null);
            }
        }

        /// <summary>
        /// Gets or sets whether the maximum number of repeats (auto-repeat injection type only) 
        /// is to be limited 
        /// </summary>
        public bool LimitNumberOfRepeats
        {
            get
            {
                return m_LimitNumberOfRepeats;
            }
            set
            {
                // The value is only compared against the old one, so a repeated assignment raises
                // no notification.
                if (m_LimitNumberOfRepeats != value)
                {
                    m_LimitNumberOfRepeats = value;
                    IsModified = true;
                    NotifyPropertyChanged("LimitNumberOfRepeats");
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of repeats (auto-repeat injection type only)
        /// </summary>        
        public int MaximumNumberOfRepeats
        {
            get
            {
                return m_MaximumNumberOfRepeats;
            }
            set
            {
                // No range check is made here, so zero or a negative count is stored as given.
                if (m_MaximumNumberOfRepeats != value)
                {
                    m_MaximumNumberOfRepeats = value;
                    IsModified = true;
                    NotifyPropertyChanged("MaximumNumberOfRepeats");
                }
            }
        }

        /// <summary>
        /// Retrieves the injections that are considered for auto-repeating
        /// </summary>
        /// <returns></returns>
        public IList<IInjection> GetFilteredInjections()
        {
            // Passes this instance as the filter, which makes the selector consult
            // CustomConditions and GetIncludeInjectionType below. The environment comes from the
            // owning area's sheet description.
            InjectionSelector injSelector = new InjectionSelector(AutoRepeatAreaDescription.SheetDescription.Environment, this, null);
            // Every summary item is cast to InjectionChannels, and an item of any other type
            // throws InvalidCastException. Only the Injection of each item is kept.
            IEnumerable<IInjection> filteredInj = injSelector.GetSummaryInjections().Cast<InjectionChannels>().Select(injChannels =>
                                                                                                 injChannels.Injection);
            // ToList runs the query immediately, so the caller gets a fixed snapshot.
            return filteredInj.ToList();
        }

        #endregion

        public void ReadXml(XmlNode node)
        {
            // The flag attribute holds an integer, and any nonzero value means true. A missing
            // attribute makes the indexer return null, so reading Value throws.
            m_LimitNumberOfRepeats = Convert.ToBoolean(Convert.ToInt32(node.Attributes["MaxRepeatsFlag"].Value, CultureInfo.InvariantCulture));
            m_MaximumNumberOfRepeats = Convert.ToInt32(node.Attributes["RepeatNumber"].Value, CultureInfo.InvariantCulture);

            // A value of 0 keeps the current repeat type and allows all types. A value of 1
            // switches to injection repeating with all types. A value of 2 switches and builds the
            // type set and query from further attributes. Any other value switches the repeat type
            // but leaves the conditions as they were.
            int repeatSampleType = Convert.ToInt32(node.Attributes["RepeatSampleType"].Value, CultureInfo.InvariantCulture);
            // If the area was repeating channels, the combine flag is set before the switch so
            // that channel repeating continues inside each injection.
            if (repeatSampleType != 0)
            {
                //If autorepeat mode is RepeatChannels then prior to 7.0 it would actually become RepeatInjection with Repeat individually enable
                if (AutoRepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels)
                    AutoRepeatAreaDescription.SetCombineWithChannelRepeating(true);

                AutoRepeatAreaDescription.SetAutoRepeatType(AutoRepeatType.RepeatInjections);
            }

            if (repeatSampleType == 0 || repeatSampleType == 1)
            {
                m_InjectionTypeCondition = new InjectionTypeCondition(InjectionTypes.All);
            }
            else if (repeatSampleType == 2)
            {
                // Each flag attribute adds its type when nonzero. For example, BlankRunFlag=1,
                // StandardFlag=1 and the rest 0 gives BlankInjection | StandardInjection, and all
                // zeros gives None. All seven attributes must be present in this branch.
                InjectionTypes injectionTypes = InjectionTypes.None;
                if (Convert.ToBoolean(Convert.ToInt32(node.Attributes["BlankRunFlag"].Value, CultureInfo.InvariantCulture)))
                    injectionTypes = injectionTypes | InjectionTypes.BlankInjection;
                if (Convert.ToBoolean(Convert.ToInt32(node.Attributes["UnknownFlag"].Value, CultureInfo.InvariantCulture)))
                    injectionTypes = injectionTypes | InjectionTypes.UnknownInjection;
                if (Convert.ToBoolean(Convert.ToInt32(node.Attributes["StandardFlag"].Value, CultureInfo.InvariantCulture)))
                    injectionTypes = injectionTypes | InjectionTypes.StandardInjection;
                if (Convert.ToBoolean(Convert.ToInt32(node.Attributes["ValidateFlag"].Value, CultureInfo.InvariantCulture)))
                    injectionTypes = injectionTypes | InjectionTypes.ValidateInjection;
                if (Convert.ToBoolean(Convert.ToInt32(node.Attributes["MatrixFlag"].Value, CultureInfo.InvariantCulture)))
                    injectionTypes = injectionTypes | InjectionTypes.MatrixInjection;
                if (Convert.ToBoolean(Convert.ToInt32(node.Attributes["SpikedFlag"].Value, CultureInfo.InvariantCulture)))
                    injectionTypes = injectionTypes | InjectionTypes.SpikedInjection;
                if (Convert.ToBoolean(Convert.ToInt32(node.Attributes["UnspikedFlag"].Value, CultureInfo.InvariantCulture)))
                    injectionTypes = injectionTypes | InjectionTypes.UnspikedInjection;

                m_InjectionTypeCondition = new InjectionTypeCondition(injectionTypes);

                // The legacy query rules are read and joined with And. The resulting custom
                // condition is created enabled.
                IInjectionQueryDataModel injectionQueryDataModel = Cm6Helper.ReadInjectionQueryConditions(node, LogicalOperator.And);
                m_CustomCondition = new InjectionQueryCondition(true, injectionQueryDataModel);
            }
        }

        /// <summary>
        /// Copies through the public setters, so each changed value sets IsModified and raises its
        /// notification. The type condition is copied with its constructor and the custom condition
        /// is cloned, so later edits to the source do not reach this object.
        /// </summary>
        internal void Update(IAutoRepeatInjectionSettings autoRepeatInjectionSettings)
        {
            InjectionTypeCondition = new InjectionTypeCondition(autoRepeatInjectionSettings.InjectionTypeCondition);
            CustomCondition = autoRepeatInjectionSettings.CustomCondition.Clone() as InjectionQueryCondition;
            LimitNumberOfRepeats = autoRepeatInjectionSettings.LimitNumberOfRepeats;
            MaximumNumberOfRepeats = autoRepeatInjectionSettings.MaximumNumberOfRepeats;
        }

        #region Serialization

        static List<Type> s_KnownTypeList;
        
        /// <summary>
        /// Supplies the extra types the serializer may meet, as named in the CmDataContract
        /// attribute. The list is built on the first call and reused afterwards.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
                s_KnownTypeList.Add(typeof(InjectionTypeCondition));
                s_KnownTypeList.Add(typeof(InjectionQueryCondition));
            }

            return s_KnownTypeList;
        }

        /// <summary>
        /// Writes the human-readable listing: seven yes/no lines for the injection types, then the
        /// custom query text or "-", then the limit flag followed by the maximum in parentheses,
        /// for example "True (" plus the formatted maximum plus ")".
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo(Resources.AutoRepeatInjectionSettings_IncludeUnknown, InjectionTypeCondition.IncludeUnknownInjections);
            target.WriteYesNo(Resources.AutoRepeatInjectionSettings_IncludeStandard, InjectionTypeCondition.IncludeStandardInjections);
            // The validation label is a format string that has the localized name of
            // SampleType.Validation inserted into it.
            string includeLocalized = string.Format(CultureInfo.CurrentCulture, Resources.AutoRepeatInjectionSettings_IncludeValidation, SampleType.Validation.ToLocalizedString());               
            target.WriteYesNo(includeLocalized, InjectionTypeCondition.IncludeValidationInjections);
            target.WriteYesNo(Resources.AutoRepeatInjectionSettings_IncludeMatrix, InjectionTypeCondition.IncludeMatrixBlankInjections);
            target.WriteYesNo(Resources.AutoRepeatInjectionSettings_IncludeBlank, InjectionTypeCondition.IncludeBlankRunInjections);
            target.WriteYesNo(Resources.AutoRepeatInjectionSettings_IncludeSpiked, InjectionTypeCondition.IncludeSpikedInjections);
            target.WriteYesNo(Resources.AutoRepeatInjectionSettings_IncludeUnspiked, InjectionTypeCondition.IncludeUnspikedInjections);

            // This is the same test for an active custom condition as in AreInjectionsFiltered, so
            // "-" appears whenever that part is inactive.
            if (CustomCondition.Enabled && CustomCondition.InjectionQuery != null)
            {
                string queryString = CustomCondition.InjectionQuery.ToString();
                target.WriteProperty(Resources.AutoRepeatInjectionSettings_OnlyIncludeInjectionsMatchingConditions, queryString);
            }
            else
            {
                target.WriteProperty(Resources.AutoRepeatInjectionSettings_OnlyIncludeInjectionsMatchingConditions, "-");
            }

            target.WriteProperty(Resources.AutoRepeatInjectionSettings_LimitNumberOfRepeats, LimitNumberOfRepeats.ToString(CultureInfo.CurrentCulture) +
                " (" + string.Format(CultureInfo.CurrentCulture, Resources.AutoRepeatInjectionSettings_MaximumNumberOfRepeats, MaximumNumberOfRepeats) + ")");
        }

        /// <summary>
        /// Only the two repeat fields carry CmDataMember. The two condition fields are read and
        /// written by hand in ReadFrom and WriteTo.
        /// </summary>
        [CmDataMember(MemberName = "LimitNumberOfRepeats")]
        private bool m_LimitNumberOfRepeats;
        [CmDataMember(MemberName = "MaximumNumberOfRepeats")]
        private int m_MaximumNumberOfRepeats;

        private InjectionTypeCondition m_InjectionTypeCondition;
        private InjectionQueryCondition m_CustomCondition;

        /// <summary>
        /// Tries three stored layouts in order: the current one keyed by "CustomCondition", then
        /// the legacy "RepeatInjectionType" enum, and finally separate type and query objects. It
        /// stops at the first layout it finds.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            // ReadYesNo the custom condition first. If it exists, it is the only source of truth
            InjectionQueryCondition injectionQueryCondition = source.ReadKnownObject<InjectionQueryCondition>("CustomCondition");
            if (injectionQueryCondition != null)
            {
                // When "InjectionTypeCondition" can't be read, a default InjectionTypeCondition is
                // passed in as the fallback.
                m_InjectionTypeCondition = source.TryReadKnownObject("InjectionTypeCondition", new InjectionTypeCondition());
                m_CustomCondition = injectionQueryCondition;
                return;
            }

            // Legacy 6.9.0 object and lines that use to save settings - if "CustomCondition" does not exist, we try to deserialize the legacy structure
            EnumSerializationAdapter<AutoRepeatInjectionType> repeatInjections = new EnumSerializationAdapter<AutoRepeatInjectionType>(AutoRepeatInjectionType.DoNotRepeat);
            // ReadObject reports whether the enum was found. Only then is the legacy enum layout
            // used.
            if (source.ReadObject("RepeatInjectionType", repeatInjections, false, ref repeatInjections))
            {
                if (repeatInjections.Value != AutoRepeatInjectionType.DoNotRepeat)
                {
                    //If autorepeat mode is RepeatChannels then prior to 7.0  it would actually become RepeatInjection with Repeat individually enable
                    if (AutoRepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels)
                        AutoRepeatAreaDescription.SetCombineWithChannelRepeating(true);

                    AutoRepeatAreaDescription.SetAutoRepeatType(AutoRepeatType.RepeatInjections);
                }

                // The enum decides which stored objects are trusted. Both the all-types case and
                // any unlisted value reset the custom condition to disabled.
                switch (repeatInjections.Value)
                {
                    case AutoRepeatInjectionType.RepeatAllInjections:
                        m_InjectionTypeCondition = new InjectionTypeCondition(InjectionTypes.All);
                        m_CustomCondition = new InjectionQueryCondition(false, null);
                        break;
                    case AutoRepeatInjectionType.RepeatSelectedInjectionTypes:
                        m_InjectionTypeCondition = source.TryReadKnownObject("InjectionTypeCondition", new InjectionTypeCondition());
                        m_CustomCondition = new InjectionQueryCondition(false, null);
                        break;
                    // Only the query is read in this case. The type condition keeps its current
                    // value, which is the constructor default on a new object. The stored
                    // "InjectionQueryCondition" is the merged query that WriteTo builds.
                    case AutoRepeatInjectionType.RepeatInjectionUnderCertainConditions:
                        m_CustomCondition = source.TryReadKnownObject("InjectionQueryCondition",  new InjectionQueryCondition(false, null));
                        break;
                    default:
                        m_InjectionTypeCondition = source.TryReadKnownObject("InjectionTypeCondition", new InjectionTypeCondition());
                        m_CustomCondition = new InjectionQueryCondition(false, null);
                        break;
                }
                return;
            }

            // For future compatibility, pre-6.9.0 serialized the custom conditions separately instead of rolling it up like 6.9.0 did, but we must still parse those
            m_InjectionTypeCondition = source.TryReadKnownObject("InjectionTypeCondition", new InjectionTypeCondition());
            m_CustomCondition = source.TryReadKnownObject("InjectionQueryCondition", new InjectionQueryCondition(false, null));
        }

        /// <summary>
        /// Picks the legacy enum value. If the area does not repeat injections, the value is
        /// DoNotRepeat. If no custom condition is active, it is RepeatAllInjections or
        /// RepeatSelectedInjectionTypes. Otherwise it is RepeatInjectionUnderCertainConditions,
        /// with a query that merges the type rule into the custom rules.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            InjectionQueryCondition injectionQueryCondition = null;
            EnumSerializationAdapter<AutoRepeatInjectionType> repeatEnumValue = new EnumSerializationAdapter<AutoRepeatInjectionType>(AutoRepeatInjectionType.UnknownEnumValue);
            if (AutoRepeatAreaDescription.AutoRepeatType != AutoRepeatType.RepeatInjections)
            {
                repeatEnumValue.Value = AutoRepeatInjectionType.DoNotRepeat;
            }
            else if (!CustomCondition.Enabled || CustomCondition.InjectionQuery == null)
            {
                if (InjectionTypeCondition.InjectionTypes == InjectionTypes.All)
                {
                    repeatEnumValue.Value = AutoRepeatInjectionType.RepeatAllInjections;
                }
                else
                {
                    repeatEnumValue.Value = AutoRepeatInjectionType.RepeatSelectedInjectionTypes;
                }
            }
            else
            {
                // The merging below adds rules and children, so it works on a clone of the custom
                // condition.
                InjectionQueryCondition clonedCondition = m_CustomCondition.Clone() as InjectionQueryCondition;

                IInjectionQueryDataModel injectionQueryDataModel;

                // With And, the type rule goes first and each custom rule follows. For example,
                // rules R1 and R2 give [TypeRule, R1, R2], all joined by And.
                if (clonedCondition.InjectionQuery.LogicalOperator == LogicalOperator.And)
                {
                    injectionQueryDataModel = new InjectionQueryDataModel(LogicalOperator.And);
                    injectionQueryDataModel.QueryRules.Add(Setup.GetInjectionQueryRule(InjectionTypeCondition.InjectionTypes));

                    foreach (IInjectionQueryRule rule in clonedCondition.InjectionQuery.QueryRules)
                    {
                        injectionQueryDataModel.QueryRules.Add(rule);
                    }
                }
                else
                {
                    // With Or, every branch gets its own type rule. A leaf rule R1 becomes
                    // TypeRule with child R1, and a group G{a,b} becomes G{a,b,TypeRule}, so no
                    // branch escapes the type restriction.
                    injectionQueryDataModel = new InjectionQueryDataModel(LogicalOperator.Or);

                    // Migrate each rule individually
                    foreach (IInjectionQueryRule rule in clonedCondition.InjectionQuery.QueryRules)
                    {
                        // A new type rule is made on each pass, so no rule object is shared
                        // between two branches.
                        IInjectionQueryRule injectionTypeRule = Setup.GetInjectionQueryRule(InjectionTypeCondition.InjectionTypes);

                        // Before Chromeleon 7.0, Injection type condition where ANDed with custom condition
                        if (rule.Children.Count > 0)
                        {
                            rule.Children.Add(injectionTypeRule);
                            injectionQueryDataModel.QueryRules.Add(rule);
                        }
                        else
                        {
                            injectionTypeRule.Children.Add(rule);
                            injectionQueryDataModel.QueryRules.Add(injectionTypeRule);
                        }
                    }
                }

                injectionQueryCondition = new InjectionQueryCondition(true, injectionQueryDataModel);
                repeatEnumValue.Value = AutoRepeatInjectionType.RepeatInjectionUnderCertainConditions;
            }

            // For Runtime compatibility, save the custom query condition as the sum of the query and the delegated treewide type condition as one
            // Then additionally save the actual settings separately to preserve them during a round trip
            if (injectionQueryCondition == null)
                injectionQueryCondition = m_CustomCondition.Clone() as InjectionQueryCondition;

            // ReadFrom looks these objects up by name. "CustomCondition" is written every time, so
            // the current layout is found first when the data is read back.
            target.WriteObject("RepeatInjectionType", repeatEnumValue);
            target.WriteObject("InjectionTypeCondition", m_InjectionTypeCondition);
            target.WriteObject("InjectionQueryCondition", injectionQueryCondition);
            target.WriteObject("CustomCondition", m_CustomCondition);

            // The page-break and line-count settings come from the area description, and ReadFrom
            // in this class does not read them.
            target.WriteBoolean("InsertPageBreak", AutoRepeatAreaDescription.InsertPageBreak);
            target.WriteInteger("NumberOfLinesToInsert", AutoRepeatAreaDescription.NumberOfLinesToInsert);
        }
#endregion


        #region IInjectionFilterProperties Members

        IInjectionQueryDataModel IInjectionFilterProperties.CustomConditions
        {
            get
            { 
                // Returns the query only while the condition is enabled. Null tells the filter
                // that no custom condition applies.
                if (CustomCondition != null && CustomCondition.Enabled)
                    return CustomCondition.InjectionQuery;
                return null;
            }
        }

        /// <summary>
        /// Maps each known sample type to its include flag. Any other sample type is always
        /// included.
        /// </summary>
        bool IInjectionFilterProperties.GetIncludeInjectionType(SampleType sampleType)
        {
            switch (sampleType)
            {
                case Mivotor.Chromeleon.Data.SampleType.Unknown:
                    return InjectionTypeCondition.IncludeUnknownInjections;
                case Mivotor.Chromeleon.Data.SampleType.Standard:
                    return InjectionTypeCondition.IncludeStandardInjections;
                case Mivotor.Chromeleon.Data.SampleType.Validation:
                    return InjectionTypeCondition.IncludeValidationInjections;
                case Mivotor.Chromeleon.Data.SampleType.MatrixBlank:
                    return InjectionTypeCondition.IncludeMatrixBlankInjections;
                case Mivotor.Chromeleon.Data.SampleType.Blank:
                    return InjectionTypeCondition.IncludeBlankRunInjections;
                case Mivotor.Chromeleon.Data.SampleType.Spiked:
                    return InjectionTypeCondition.IncludeSpikedInjections;
                case Mivotor.Chromeleon.Data.SampleType.Unspiked:
                    return InjectionTypeCondition.IncludeUnspikedInjections;
                default:
                    return true;
            }
        }

        #endregion
    }
}
