/*
 * Holds the peak-repeat options of an auto-repeat area and applies them to the peaks of a
 * chromatogram. Peaks are kept or dropped by whether they have an assigned component. A rejection
 * condition can then remove more peaks, given either as a result query or as a raw legacy formula
 * string. The setters keep those two rejection modes mutually exclusive. GetFilteredPeaks reads
 * the current sample from the sheet's environment context, filters its chromatogram's peaks, turns
 * the active condition into formula text and evaluates it per peak through
 * RemovePeaksWithNoConditionMatch. Attributed fields are persisted by the data-contract
 * serializer, while the legacy formula string goes through ReadFrom/WriteTo, and ReadXml imports
 * an older XML attribute format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Is contained in AutoRepeatAreaDescription and configures settings of a repeated peak area.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class AutoRepeatPeakSettings : AutoRepeatSettings, IAutoRepeatPeakSettings, ICM6Deserializable, ICmFormattedSerializable, ICmSerializable
    {
        #region Private members
        [CmDataMember(MemberName = "IncludeIdentifiedPeaks", IsRequired = false)]
        bool m_IncludeIdentifiedPeaks;
        [CmDataMember(MemberName = "IncludeUnidentifiedPeaks", IsRequired = false)]
        bool m_IncludeUnidentifiedPeaks;
        [CmDataMember(MemberName = "RejectPeaksByCustomConditions", IsRequired = false)]
        bool m_RejectPeaksByCustomConditions;
        [CmDataMember(MemberName = "RejectPeaksByCustomCM6Conditions", IsRequired = false)]
        bool m_RejectPeaksByCustomCM6Conditions;
        [CmDataMember(MemberName = "CustomCondition")]
        ResultQueryCondition m_CustomCondition;
        /// <summary>
        /// Not attributed, so it is persisted only through ReadFrom and
        /// WriteTo(ICmSerializationTarget), and WriteTo writes it only while CM6 rejection is
        /// enabled.
        /// </summary>
        string m_CustomCM6ConditionFormula;

        /// <summary>
        /// Filled lazily by GetKnownTypes, which the CmDataContract attribute names as its
        /// known-types provider.
        /// </summary>
        static List<Type> s_KnownTypeList;
        #endregion

        #region Ctor
        /// <summary>
        /// Creates a new instance of an AutoRepeatPeakSettings class and initializes the members with their default values.
        /// </summary>
        public AutoRepeatPeakSettings(AutoRepeatAreaDescription autorepeatAreaDescription) : base(autorepeatAreaDescription)
        {
            // Initialize members with default values.
            m_IncludeIdentifiedPeaks = true;
            // With both flags true, GetFilteredPeaks starts from every peak of the chromatogram.
            m_IncludeUnidentifiedPeaks = true;
            // The condition starts with a null query, so enabling query rejection alone rejects
            // nothing until a query is set.
            m_CustomCondition = new ResultQueryCondition(null);
        }
        #endregion

        #region IAutoRepeatPeakSettings Members

        /// <summary>
        /// Gets or sets whether identified peaks are included in the repeated area.
        /// </summary>
        public bool IncludeIdentifiedPeaks
        {
            get
            {
                return m_IncludeIdentifiedPeaks;
            }
            set
            {
                // Assigning the current value neither marks the settings modified nor raises a
                // notification.
                if (value != m_IncludeIdentifiedPeaks)
                {
                    m_IncludeIdentifiedPeaks = value;
                    IsModified = true;
                    NotifyPropertyChanged("IncludeIdentifiedPeaks");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether unidentified peaks are included in the repeated area.
        /// </summary>
        public bool IncludeUnidentifiedPeaks
        {
            get
            {
                return m_IncludeUnidentifiedPeaks;
            }
            set
            {
                if (value != m_IncludeUnidentifiedPeaks)
                {
                    m_IncludeUnidentifiedPeaks = value;
                    IsModified = true;
                    NotifyPropertyChanged("IncludeUnidentifiedPeaks");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether peaks are excluded in the repeated area when their properties
        /// satisfy a particular injection query condition.
        /// </summary>
        public bool RejectPeaksByCustomConditions
        {
            get
            {
                return m_RejectPeaksByCustomConditions;
            }
            set
            {
                if (value != m_RejectPeaksByCustomConditions)
                {
                    m_RejectPeaksByCustomConditions = value;
                    IsModified = true;
                    NotifyPropertyChanged("RejectPeaksByCustomConditions");
                    // Turning one rejection mode on turns the other off. The nested setter
                    // receives false and so does not recurse back. Example: with CM6 rejection on,
                    // setting this to true flips CM6 to false and raises both notifications.
                    if (value)
                    {
                        // Disable custom CM6 conditions.
                        RejectPeaksByCustomCM6Conditions = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether peaks are excluded in the repeated area when their properties
        /// satisfy a particular CM6 condition.
        /// </summary>
        public bool RejectPeaksByCustomCM6Conditions
        {
            get
            {
                return m_RejectPeaksByCustomCM6Conditions;
            }
            set
            {
                if (value != m_RejectPeaksByCustomCM6Conditions)
                {
                    m_RejectPeaksByCustomCM6Conditions = value;
                    IsModified = true;
                    NotifyPropertyChanged("RejectPeaksByCustomCM6Conditions");
                    // Mirror of RejectPeaksByCustomConditions: enabling CM6 rejection disables
                    // query rejection, and each flag raises its own notification.
                    if (value)
                    {
                        // Disable custom conditions.
                        RejectPeaksByCustomConditions = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom condition used to reject peaks.
        /// </summary>
        public ResultQueryCondition CustomCondition
        {
            get
            {
                return m_CustomCondition;
            }
            set
            {
                // Keeping the condition non-null lets GetFilteredPeaks and WriteTo dereference
                // CustomCondition.ResultQuery without a null check.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Compared by reference: a new instance with equal content still counts as a
                // change, while mutating the stored instance raises nothing.
                if (!ReferenceEquals(value, m_CustomCondition))
                {
                    m_CustomCondition = value;
                    IsModified = true;
                    NotifyPropertyChanged("CustomCondition");
                }
            }
        }

        /// <summary>
        /// Gets or sets a custom CM6 formula used to reject peaks.
        /// </summary>
        public string CustomCM6ConditionFormula
        {
            get
            {
                return m_CustomCM6ConditionFormula;
            }
            set
            {
                // Null and empty compare as different here, although GetFilteredPeaks and WriteTo
                // treat both as no formula.
                if (value != m_CustomCM6ConditionFormula)
                {
                    m_CustomCM6ConditionFormula = value;
                    IsModified = true;
                    NotifyPropertyChanged("CustomCM6ConditionFormula");
                }
            }
        }

        /// <summary>
        /// Returns a list of peaks that matches the autorepeat settings.
        /// </summary>
        public IList<IPeak> GetFilteredPeaks(IChannel channel)
        {
            // Stays empty when there is no current sample, no chromatogram for the channel, or
            // both include flags are false.
            IList<IPeak> peakList = new List<IPeak>();

            // The environment chain is dereferenced without the null checks that
            // GetInjectionQueryDataItem performs.
            var helper = new DataPresentationContextHelper(this.AutoRepeatAreaDescription.SheetDescription.Environment.Context);
            if (ReferenceEquals(helper.CurrentSample, null) == false)
            {
                var chromatogram = helper.CurrentSample.TryGetChromatogram(channel);
                if (chromatogram != null)
                {
                    // Both flags: all peaks. One flag: peaks with or without an assigned
                    // component. Neither: the list stays empty and no condition is evaluated.
                    if (this.IncludeIdentifiedPeaks && this.IncludeUnidentifiedPeaks)
                    {
                        peakList = new List<IPeak>(chromatogram.Peaks);
                    }
                    else if (this.IncludeIdentifiedPeaks)
                    {
                        peakList = new List<IPeak>(chromatogram.Peaks.Where(p => p.AssignedComponent != null));
                    }
                    else if (this.IncludeUnidentifiedPeaks)
                    {
                        peakList = new List<IPeak>(chromatogram.Peaks.Where(p => p.AssignedComponent == null));
                    }

                    // Skips building and evaluating a condition when there is nothing to filter.
                    if (peakList.Count > 0)
                    {
                        string conditionFormula = null;
                        // The query condition is checked first. The setters and
                        // ReadOldResultFormula keep only one mode enabled.
                        if (this.RejectPeaksByCustomConditions && this.CustomCondition.ResultQuery != null)
                        {
                            // Querys execute their commands only if we assign a data source. In this case, at least the data source
                            // needs to contain the peaks because the condition may be "Peak Width" > 0.
                            var cloneQuery = new Data.InjectionQuery();
                            ((IQueryDataModel)this.CustomCondition.ResultQuery).QueryDataSource = this.AutoRepeatAreaDescription.SheetDescription.Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();
                            // The new InjectionQuery instance only converts the stored query to
                            // formula text. The data source is set on the stored query itself, and
                            // the text then follows the same evaluation path as a legacy formula.
                            conditionFormula = cloneQuery.GetReportFormula(this.CustomCondition.ResultQuery, true);
                        }
                        else if (this.RejectPeaksByCustomCM6Conditions && !string.IsNullOrEmpty(this.CustomCM6ConditionFormula))
                        {
                            conditionFormula = this.CustomCM6ConditionFormula;
                        }

                        // With no usable formula the list is returned as filtered by
                        // identification only.
                        if (!string.IsNullOrEmpty(conditionFormula))
                        {
                            this.RemovePeaksWithNoConditionMatch(conditionFormula, peakList, helper.CurrentPeak);
                        }
                    }
                }
            }

            return peakList;
        }

        #endregion

        #region Private Helpers
        /// <summary>
        /// Removes all peaks from the given peak list that do not satisfy the given condition.
        /// </summary>
        void RemovePeaksWithNoConditionMatch(string conditionFormula, IList<IPeak> peakList, IPeak currentPeak)
        {
            // Parsed with the invariant localization so decimal separators and function names do
            // not depend on the user's culture.
            ReportFormula conditionCM6RF = new ReportFormula(ReportFormula.InvariantParserLocalization, conditionFormula);

            // In case of a CM6 formula, we have to interpret the formula.
            ReportFormula conditionReportFormula;
            // Braces mark placeholders. They are interpreted once against the current peak's
            // context, so every peak in the loop below sees the same substituted values, and the
            // interpreted text is parsed again.
            if (conditionCM6RF.Formula.Contains("{") && conditionCM6RF.Formula.Contains("}"))
            {
                IInjectionQueryDataItem injectionQueryDataItem = this.GetInjectionQueryDataItem();
                AutoRepeatPeakReportContext context = new AutoRepeatPeakReportContext(this.AutoRepeatAreaDescription.SheetDescription.Parent, currentPeak, injectionQueryDataItem);
                conditionReportFormula = new ReportFormula(ReportFormula.InvariantParserLocalization, CombinedFormulaInterpreter.InterpretFormula(conditionCM6RF.Formula, context, new CombinedFormulaInterpreter.InterpretationOptions(false, false), true));
            }
            else
            { 
                conditionReportFormula = conditionCM6RF;
            }

            // Rejected peaks are collected first because removing from peakList inside the foreach
            // would invalidate its enumerator.
            IList<IPeak> rejectedPeaks = new List<IPeak>();

            foreach (var peak in peakList)
            {
                // A fresh context per peak makes the formula evaluate against that peak's values.
                IInjectionQueryDataItem injectionQueryDataItem = this.GetInjectionQueryDataItem();
                AutoRepeatPeakReportContext context = new AutoRepeatPeakReportContext(this.AutoRepeatAreaDescription.SheetDescription.Parent, peak, injectionQueryDataItem);

                var ReportValue = conditionReportFormula.ComputeResult(context);

                // Only a boolean true keeps a peak. A false or any non-boolean result, such as a
                // number, rejects it.
                if (!ReportValue.IsBoolean || !ReportValue.BooleanValue)
                {
                    rejectedPeaks.Add(peak);
                }
            }

            foreach (var rejectedPeak in rejectedPeaks)
            {
                // Remove drops only the first occurrence, so a peak listed twice would leave one
                // copy.
                if (peakList.Contains(rejectedPeak))
                {
                    peakList.Remove(rejectedPeak);
                }
            }
        }

        IInjectionQueryDataItem GetInjectionQueryDataItem()
        {
            // Returns null if any link of the chain is missing. The report context is then built
            // with a null data item.
            if (this.AutoRepeatAreaDescription != null &&
                this.AutoRepeatAreaDescription.SheetDescription != null &&
                this.AutoRepeatAreaDescription.SheetDescription.Environment != null &&
                this.AutoRepeatAreaDescription.SheetDescription.Environment.Context != null)
            {
                var helper = new DataPresentationContextHelper(this.AutoRepeatAreaDescription.SheetDescription.Environment.Context);
                return helper.CurrentInjectionQuery;
            }

            return null;
        }

        #endregion
        #region ISerializable Members


        /// <summary>
        /// Reads the contents of this object from the XmlNode.
        /// This function is needed to read a chm file from Chromeleon 6.8
        /// </summary>
        public void ReadXml(System.Xml.XmlNode node)
        {
            // Read old values from Chromeleon 6.8.

            int repeatPeakType = System.Convert.ToInt32(node.Attributes["RepeatPeakType"].Value, System.Globalization.CultureInfo.InvariantCulture);
            // Only peak type 3 carrying a PeakConditions attribute is imported; other nodes leave
            // the defaults unchanged. A missing RepeatPeakType attribute makes the preceding read
            // throw a NullReferenceException.
            if (repeatPeakType == 3 && node.Attributes["PeakConditions"] != null)
            {
                // PeakConditions is only set for "conditional" repeated peaks.
                string peakConditions = node.Attributes["PeakConditions"].Value;
                // Condition text without "peak." is ignored and the settings keep their defaults.
                if (!string.IsNullOrEmpty(peakConditions) && peakConditions.Contains("peak."))
                {
                    // This is the old offensive Formula Language
                    ReadOldResultFormula(peakConditions);

                    // Checked before SetAutoRepeatType overwrites the type, so an area that
                    // repeated channels keeps channel repetition combined with the new peak
                    // repetition.
                    if (this.AutoRepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels)
                    {
                        this.AutoRepeatAreaDescription.SetCombineWithChannelRepeating(true);
                    }

                    this.AutoRepeatAreaDescription.SetAutoRepeatType(AutoRepeatType.RepeatPeaks);
                }
            }
        }
        #endregion

        #region Update
        internal void Update(IAutoRepeatPeakSettings autoRepeatPeakSettings)
        {
            // Goes through the setters, so each change raises a notification and the exclusivity
            // logic runs. If the source had both rejection flags true, the CM6 flag, assigned
            // last, wins.
            this.IncludeIdentifiedPeaks = autoRepeatPeakSettings.IncludeIdentifiedPeaks;
            this.IncludeUnidentifiedPeaks = autoRepeatPeakSettings.IncludeUnidentifiedPeaks;
            this.RejectPeaksByCustomConditions = autoRepeatPeakSettings.RejectPeaksByCustomConditions;
            this.RejectPeaksByCustomCM6Conditions = autoRepeatPeakSettings.RejectPeaksByCustomCM6Conditions;
            // Cloned so the two settings objects do not share one condition instance. If Clone
            // returned another type, the cast yields null and the setter throws
            // ArgumentNullException.
            this.CustomCondition = autoRepeatPeakSettings.CustomCondition.Clone() as ResultQueryCondition;
            this.CustomCM6ConditionFormula = autoRepeatPeakSettings.CustomCM6ConditionFormula;
        }
        #endregion

        #region Convert old formula to query
        /// <summary>
        /// Reads a result formula from an old Chromeleon release
        /// </summary>
        void ReadOldResultFormula(string resultFormula)
        {
            // Null or empty text leaves all fields untouched.
            if (!string.IsNullOrEmpty(resultFormula))
            {
                // Actually the only case in which we might get a query at load time is when
                // opening a file created in Chromeleon 6.8 and containing repeated peaks.

                var rf = new ReportFormula(resultFormula);
                try
                {
                    // An ArgumentException from this conversion or from the condition constructor
                    // falls to the catch; any other exception propagates to ReadXml.
                    var query = rf.ToQueryRules(RuleType.Result);

                    // This may throw if the CM6 formula is syntactically invalid:
                    m_CustomCondition = new ResultQueryCondition(query);

                    // Fields are written directly, bypassing the setters, so loading neither marks
                    // the settings modified nor raises notifications; the exclusivity is therefore
                    // set by hand.
                    m_CustomCM6ConditionFormula = null;
                    m_RejectPeaksByCustomCM6Conditions = false;
                    m_RejectPeaksByCustomConditions = true;
                }
                catch (ArgumentException)
                {
                    // Not valid CM6 syntax - store as bare CM6 formula.
                    // Eventually somebody will adjust this formula to chromeleon 7 syntax.
                    m_CustomCM6ConditionFormula = resultFormula;

                    // The unparsed text is kept verbatim and evaluated later through the CM6 path
                    // of GetFilteredPeaks.
                    m_RejectPeaksByCustomCM6Conditions = true;
                    m_RejectPeaksByCustomConditions = false;
                }
            }
        }
        #endregion

        #region CmSerialization
        static IEnumerable<Type> GetKnownTypes()
        {
            // Built on the first call and reused afterwards.
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
                s_KnownTypeList.Add(typeof(InjectionQueryDataModel));
                s_KnownTypeList.Add(typeof(ResultQueryCondition));
            }

            return s_KnownTypeList;
        }

        #endregion

        #region ICmFormattedSerializable Members

        /// <summary>
        /// Writes the human-readable summary of the settings.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo(Resources.AutoRepeatPeakSettings_IncludeIdentifiedPeaks, this.IncludeIdentifiedPeaks);
            target.WriteYesNo(Resources.AutoRepeatPeakSettings_IncludeUnidentifiedPeaks, this.IncludeUnidentifiedPeaks);
            // "-" is written when no rejection mode is active or the active one has no query or
            // formula.
            string customCondition = "-";
            // Follows the same precedence as GetFilteredPeaks, so the summary shows the condition
            // that filtering actually uses.
            if (this.RejectPeaksByCustomConditions && this.CustomCondition.ResultQuery != null)
            {
                customCondition = this.CustomCondition.ResultQuery.ToString();
            }
            else if (this.RejectPeaksByCustomCM6Conditions && !string.IsNullOrEmpty(this.CustomCM6ConditionFormula))
            {
                customCondition = this.CustomCM6ConditionFormula;
            }
            target.WriteProperty(Resources.AutoRepeatPeakSettings_RejectPeaksByCustomConditions, customCondition);
        }

        #endregion

        #region CmDeserialization Members

        public void ReadFrom(ICmSerializationSource source)
        {
            // Reads back the formula that WriteTo(ICmSerializationTarget) stores.
            source.ReadString("CustomCM6ConditionFormula", out m_CustomCM6ConditionFormula, false);
        }
        #endregion

        #region CmSerialization Members

        public void WriteTo(ICmSerializationTarget target)
        {
            // The formula is dropped when CM6 rejection is off, so after a reload it is null even
            // if it had text before.
            if (this.RejectPeaksByCustomCM6Conditions)
            {
                target.WriteObject("CustomCM6ConditionFormula", m_CustomCM6ConditionFormula);
            }
        }

        #endregion
    }
}
