/*
 * Provides the helpers that report parameter editor controls use to read the current report
 * context and fill or constrain their widgets. Each lookup fetches a named value such as
 * "procmeth", "chm", "injection", "seq", "component" or "tube" from an IReportObject. The lookups
 * return null or an empty collection when the context is null or the value is absent or of another
 * type, so callers seldom need their own checks. The results feed combo boxes with component, peak
 * group and channel names, set numeric up-down ranges from chromatogram time axes, and build
 * custom-variable lists for the query builder. The only static state is the BrowseAction delegate,
 * which Browse forwards to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    public static class ParameterEditorControlUtilities
    {
        #region IEnumerable<IComponent>, IEnumerable<IUnidentifiedPeakGroup>, IEnumerable<IChannel>

        /// <summary>
        /// Returns every component of the processing method, whatever its channel; with a null
        /// context or no "procmeth" value the result is an empty array rather than null.
        /// </summary>
        public static IEnumerable<IComponent> GetAllComponents(IReportObject context)
        {
            if (context != null)
            {
                IProcessingMethod processingMethod = context.TryGetProcessingMethod();
                if (processingMethod != null)
                {
                    return processingMethod.Components;
                }
            }
            return new IComponent[] { };
        }

        /// <summary>
        /// Narrows the components to the channel named by the current chromatogram. Without a
        /// chromatogram the channel is String.Empty, and that empty name is still passed to
        /// GetComponentsOfChannel.
        /// </summary>
        public static IEnumerable<IComponent> GetComponents(IReportObject context)
        {
            if (context != null)
            {
                IProcessingMethod processingMethod = context.TryGetProcessingMethod();
                if (processingMethod != null)
                {
                    string channel = context.TryGetCurrentChannelName();
                    return processingMethod.Components.GetComponentsOfChannel(channel);
                }
            }
            return new IComponent[] { };
        }

        /// <summary>
        /// Unlike the one-argument overload, a null or empty channel stops here and yields an empty
        /// array, so GetComponentsOfChannel is never asked for an empty channel name.
        /// </summary>
        public static IEnumerable<IComponent> GetComponents(IReportObject context, string channel)
        {
            if (context != null && !String.IsNullOrEmpty(channel))
            {
                IProcessingMethod processingMethod = context.TryGetProcessingMethod();
                if (processingMethod != null)
                {
                    return processingMethod.Components.GetComponentsOfChannel(channel);
                }
            }
            return new IComponent[] { };
        }

        /// <summary>
        /// Appends names without clearing first, and skips any already in the list. Existing
        /// entries and names shared by several components therefore appear once, e.g. components
        /// "A", "B", "A" added to a box holding "B" leave "B", "A".
        /// </summary>
        public static void AddComponentNames(IReportObject context, ComboBox comboBox)
        {
            foreach (IComponent id in GetComponents(context))
            {
                var val = id.Name.Value;
                if (!comboBox.Items.Contains(val))
                {
                    comboBox.Items.Add(val);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append as the overload above, but for the channel given by the
        /// caller rather than the chromatogram's channel.
        /// </summary>
        public static void AddComponentNames(IReportObject context, string channel, ComboBox comboBox)
        {
            foreach (IComponent id in GetComponents(context, channel))
            {
                var val = id.Name.Value;
                if (!comboBox.Items.Contains(val))
                {
                    comboBox.Items.Add(val);
                }
            }
        }

        public static void FillWithComponentNames(IReportObject context, ComboBox comboBox)
        {
            // Clearing first makes the box hold only the current channel's names instead of
            // accumulating names from earlier contexts.
            comboBox.Items.Clear();
            AddComponentNames(context, comboBox);
        }

        public static void AddComponentNames(IReportObject context, ComboBoxAdv comboBox)
        {
            // The ComboBoxAdv variant hands the de-duplication to AddUniqueItems instead of
            // checking each name inline.
            comboBox.AddUniqueItems(GetComponents(context).Select(id => id.Name.Value));
        }

        public static void FillWithComponentNames(IReportObject context, ComboBoxAdv comboBox)
        {
            comboBox.Items.Clear();
            AddComponentNames(context, comboBox);
        }

        public static void FillWithComponentGroups(IReportObject context, ComboBoxAdv comboBox)
        {
            // Lists each group name of the current channel's components once; the shared helper
            // clears the box first.
            FillWithUniqueGroupNames(GetComponents(context), comboBox);
        }

        /// <summary>
        /// Mirrors GetComponents for unidentified peak groups: the channel comes from the current
        /// chromatogram, and a missing context or processing method gives an empty array.
        /// </summary>
        public static IEnumerable<IUnidentifiedPeakGroup> GetUnidentifiedPeakGroups(IReportObject context)
        {
            if (context != null)
            {
                IProcessingMethod processingMethod = context.TryGetProcessingMethod();
                if (processingMethod != null)
                {
                    string channel = context.TryGetCurrentChannelName();
                    return processingMethod.UnidentifiedPeakGroups.GetUnidentifiedPeakGroupsOfChannel(channel);
                }
            }
            return new IUnidentifiedPeakGroup[] { };
        }

        public static void FillWithUnidentifiedPeakGroupsNames(IReportObject context, ComboBoxAdv comboBox)
        {
            comboBox.Items.Clear();
            // Peak group names are de-duplicated the same way as component names, after the box is
            // cleared.
            comboBox.AddUniqueItems(GetUnidentifiedPeakGroups(context).Select(id => id.Name.Value));
        }

        public static void FillWithUnidentifedPeakGroupsGroupNames(IReportObject context, ComboBoxAdv comboBox)
        {
            FillWithUniqueGroupNames(GetUnidentifiedPeakGroups(context), comboBox);
        }

        /// <summary>
        /// The IPeakIdentification constraint lets components and unidentified peak groups share
        /// this code through their Group value; groups "X", "Y", "X" become the two items "X", "Y".
        /// </summary>
        private static void FillWithUniqueGroupNames<T>(IEnumerable<T> ids, ComboBoxAdv comboBox) where T : IPeakIdentification
        {
            comboBox.Items.Clear();
            comboBox.AddUniqueItems(ids.Select(id => id.Group.Value));
        }

        /// <summary>
        /// Each value is checked against the live item list, so duplicates are dropped both against
        /// items already present and against values added earlier in the same call.
        /// </summary>
        private static void AddUniqueItems(this ComboBoxAdv comboBox, IEnumerable<string> values)
        {
            var items = comboBox.Items;
            foreach (string val in values)
            {
                if (!items.Contains(val))
                {
                    items.Add(val);
                }
            }
        }

        public static IEnumerable<string> GetChannelNames(IReportObject context)
        {
            if (context != null)
            {
                // The injection is read straight from the "injection" value rather than through
                // TryGetInjection; an error value or a null report object yields the empty array.
                ReportValue value = context.GetValue("injection", null);
                if (!value.IsError)
                {
                    InjectionReportObject injectionReportObject = (InjectionReportObject)value.ReportObjectValue;
                    IInjection injection = injectionReportObject?.Injection;

                    if (injection != null)
                    {
                        // The channel list is built from the one injection alone. The Select is
                        // lazy, so channel names are read when the caller enumerates the result.
                        IList<IChannel> channelList = ChannelHelpers.GetChannelList(new[] { injection }, false);
                        return channelList.Select(c => c.ChannelName);
                    }
                }
            }
            return new string[] { };
        }



        /// <summary>
        /// Returns a List of channel names used for detection in the current context.
        /// </summary>
        /// <param name="context">IReportObject object.</param>
        /// <returns>A list of channel names.</returns>
        public static IEnumerable<string> GetDetectionChannelNames(IReportObject context)
        {
            // Starts empty so that a missing context, tube value or tube information returns an
            // empty list, never null.
            List<string> detectChannels = new List<string>();
            if (context != null)
            {
                ReportValue tubeValue = context.GetValue("tube", null);
                if (!tubeValue.IsError)
                {
                    FractionTubeReportObject fractionTubeReportObject = tubeValue.ReportObjectValue as FractionTubeReportObject;
                    FractionTubeInformation fractionInfo = fractionTubeReportObject?.FractionTube;
                    if (fractionInfo != null)
                    {
                        // Detection channels come from the fraction detection parameters parsed
                        // from the audit trail messages of the tube's injection, not from the
                        // injection's channel list. Each parsed entry adds its channel, so
                        // duplicates are kept.
                        IList<FractionDetectionParameters> fdpList = AuditTrailUtilities.EvaluateFractionDetectionParameters(fractionInfo.Injection.AuditTrail.Messages);
                        
                        foreach (FractionDetectionParameters fdp in fdpList)
                        {
                            detectChannels.Add(fdp.DetectionChannel);
                        }
                    }
                }
            }
            return detectChannels;
        }

        public static void AddChannelNames(IReportObject context, ComboBoxAdv comboBox)
        {
            // The strings are converted to an object array because Items.AddRange takes objects.
            // There is no duplicate check, so a second call without clearing adds every name
            // again.
            comboBox.Items.AddRange(GetChannelNames(context).AsEnumerable<object>().ToArray());
        }

        public static void AddChannelNames(IReportObject context, ComboBox comboBox)
        {
            comboBox.Items.AddRange(GetChannelNames(context).AsEnumerable<object>().ToArray());
        }

        /// <summary>
        /// Clears first so the channel list reflects only the current context.
        /// </summary>
        public static void FillWithChannelNames(IReportObject context, ComboBoxAdv comboBox)
        {
            comboBox.Items.Clear();
            AddChannelNames(context, comboBox);
        }

        #endregion

        #region Browse Dialog (Sequence, Injections, Result Table)

        /// <summary>
        /// The delegate receives the title, the select-button text and the initial URI, in that
        /// order, and returns the chosen URI.
        /// </summary>
        public static Func<string, string, string, string> BrowseAction { get; set; }

        /// <summary>
        /// Returns null when no BrowseAction has been assigned; otherwise returns whatever the
        /// delegate returns.
        /// </summary>
        public static string Browse(string title, string selectButtonText, string initialUri)
        {
            string uri = null;
            if (BrowseAction != null)
            {
                uri = BrowseAction(title, selectButtonText, initialUri);
            }
            return uri;
        }

        #endregion

        #region NumericUpDownExt

        /// <summary>
        /// Converts a double to the control's decimal range without throwing. Values outside
        /// decimal's range, as well as NaN and infinities, make the cast throw OverflowException,
        /// and the value then falls back to Minimum, even when it was a large positive number. The
        /// result is clamped next, e.g. 12.5 with a range of 0..10 becomes 10.
        /// </summary>
        public static void SafeSetValue(this NumericUpDownExt numericUpDown, double value)
        {
            decimal newValue;
            try
            {
                newValue = (decimal)value;
            }
            catch (OverflowException)
            {
                newValue = numericUpDown.Minimum;
            }
            // in case it is out range: set it to the closest end
            newValue = Math.Max(numericUpDown.Minimum, Math.Min(numericUpDown.Maximum, newValue));
            numericUpDown.Value = newValue;
        }

        public static double GetDisplayedValue(this NumericUpDownExt numericUpDown)
        {
            // Rounds to the control's DecimalPlaces with ties away from zero, so the caller gets
            // what the control shows rather than the stored value, e.g. 2.345 with two places
            // returns 2.35.
            var displayedValue = Math.Round(numericUpDown.Value, numericUpDown.DecimalPlaces, MidpointRounding.AwayFromZero);
            return (double)displayedValue;
        }

        public static void SetMinMaxToTimeRangeOfChromatogram(IReportObject context, NumericUpDownExt fromNumericUpDown)
        {
            SetMinMaxToTimeRangeOfChromatogram(context, fromNumericUpDown, null);
        }

        public static void SetMinMaxToTimeRangeOfChromatogram(IReportObject context,
                                                              NumericUpDownExt fromNumericUpDown, NumericUpDownExt toNumericUpDown)
        {
            // The 0..999 defaults apply when there is no chromatogram or when its time axis has
            // min not below max.
            double defMin = 0, defMax = 999;

            var chm = context.TryGetChromatogram();
            if (chm != null)
            {
                var axis = chm.SignalReader.TimeAxis;
                var min = axis.Min;
                var max = axis.Max;
                // if extends are not valid: use default => ignore
                if (min < max)
                {
                    defMin = min;
                    defMax = max;
                }
            }
            // The "from" control starts at the lower end and the "to" control at the upper end; a
            // null control, as passed by the single-control overload, is skipped.
            SetIfNotNull(fromNumericUpDown, defMin, defMax, defMin);
            SetIfNotNull(toNumericUpDown, defMin, defMax, defMax);
        }

        private static void SetIfNotNull(NumericUpDownExt numericUpDown, double min, double max, double value)
        {
            if (numericUpDown != null)
            {
                // Minimum and Maximum are set before Value, so the new value is applied within the
                // new bounds. These casts are direct, without the overflow fallback used by
                // SafeSetValue.
                numericUpDown.Minimum = (decimal)min;
                numericUpDown.Maximum = (decimal)max;
                numericUpDown.Value = (decimal)value;
            }
        }

        /// <summary>
        /// Enables editing range using the given axis.
        /// </summary>
        /// <param name="numericUpDown">The NumericUpDownExt control.</param>
        /// <param name="axis">The axis whose minimum and maximum give the range.</param>
        public static void SetRange(this NumericUpDownExt numericUpDown, IAxis axis)
        {
            // Takes the bounds straight from the axis Min and Max, whatever their order.
            SetRange(numericUpDown, axis.Min, axis.Max);
        }


        /// <summary>
        /// Changes only the bounds, Minimum before Maximum, and leaves Value untouched.
        /// </summary>
        public static void SetRange(this NumericUpDownExt numericUpDown, double min, double max)
        {
            var minimum = (decimal)min;
            var maximum = (decimal)max;

            numericUpDown.Minimum = minimum;
            numericUpDown.Maximum = maximum;
        }

        public static void SetDecimalRange(this NumericUpDownExt numericUpDown, decimal min, decimal max)
        {
            numericUpDown.Minimum = min;
            numericUpDown.Maximum = max;
        }

        /// <summary>
        /// Reads the "chm" value; null when the context is null or the value is not a
        /// ChromatogramReportObject.
        /// </summary>
        public static IChromatogram TryGetChromatogram(this IReportObject context)
        {
            IChromatogram chromatogram = null;
            ChromatogramReportObject reportObject = context.TryGet<ChromatogramReportObject>("chm");
            if (reportObject != null)
            {
                chromatogram = reportObject.Chromatogram;
            }
            return chromatogram;
        }

        public static IInjection TryGetInjection(this IReportObject context)
        {
            IInjection injection = null;
            InjectionReportObject reportObject = context.TryGet<InjectionReportObject>("injection");
            if (reportObject != null)
            {
                injection = reportObject.Injection;
            }
            return injection;
        }

        public static IComponent TryGetComponent(this IReportObject context)
        {
            IComponent component = null;
            ComponentReportObject reportObject = context.TryGet<ComponentReportObject>("component");
            if (reportObject != null)
            {
                component = reportObject.Component;
            }
            return component;
        }

        public static IProcessingMethod TryGetProcessingMethod(this IReportObject context)
        {
            IProcessingMethod processingMethod = null;
            ProcessingMethodReportObject reportObject = context.TryGet<ProcessingMethodReportObject>("procmeth");
            if (reportObject != null)
            {
                processingMethod = reportObject.ProcessingMethod;
            }
            return processingMethod;
        }

        public static ISequence TryGetSequence(this IReportObject context)
        {
            ISequence sequence = null;
            SequenceReportObject reportObject = context.TryGet<SequenceReportObject>("seq");
            if (reportObject != null)
            {
                sequence = reportObject.Sequence;
            }
            return sequence;
        }

        /// <summary>
        /// Shared lookup behind the TryGet* extensions. A null context, a value that is not a
        /// report object, or a report object of another type all give null, because the as-cast
        /// does not throw.
        /// </summary>
        private static TReportObject TryGet<TReportObject>(this IReportObject context, string id) where TReportObject : class
        {
            TReportObject result = null;
            if (context != null)
            {
                ReportValue reportValue = context.GetValue(id, null);
                if (reportValue.IsReportObject)
                {
                    result = reportValue.ReportObjectValue as TReportObject;
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves the injection first and asks it for the spectral field of the given detector
        /// type; null when the context or injection is missing.
        /// </summary>
        public static ISpectralField TryGetSpectralField(IReportObject context, DetectorType detectorType)
        {
            ISpectralField spectralField = null;
            if (context != null)
            {
                IInjection injection = context.TryGetInjection();

                if (injection != null)
                {
                    spectralField = injection.TryGetSpectralField(detectorType);
                }
            }
            return spectralField;
        }

        /// <summary>
        /// Returns String.Empty instead of null when no chromatogram is present; that empty string
        /// is what the channel-filtered lookups pass on.
        /// </summary>
        private static string TryGetCurrentChannelName(this IReportObject context)
        {
            string currentChannel = String.Empty;
            IChromatogram chromatogram = context.TryGetChromatogram();

            if (chromatogram != null)
            {
                currentChannel = chromatogram.Name;
            }

            return currentChannel;
        }

        /// <summary>
        /// Evaluates the left operand of the node's parent formula node in the given context, so
        /// the spectrum comes from that operand's value. A node without a parent, a null context or
        /// a result that is not a SpectrumReportObject gives null.
        /// </summary>
        public static ISpectrum TryGetSpectrum(IReportObject context, IFormulaTreeNode node)
        {
            ISpectrum spectrum = null;
            // check this node is left node
            if (context != null && node != null)
            {
                IFormulaTreeNode parentNode = node.ParentNode;
                if (parentNode != null)
                {
                    ReportValue value = FormulaHelper.Evaluate(context, parentNode.LeftNode);
                    spectrum = value.TryGetSpectrum();
                }
            }
            return spectrum;
        }

        private static ISpectrum TryGetSpectrum(this ReportValue value)
        {
            ISpectrum spectrum = null;
            if (value.IsReportObject)
            {
                // get report object
                var spectrumObject = value.ReportObjectValue as SpectrumReportObject;
                if (spectrumObject != null)
                {
                    spectrum = spectrumObject.Spectrum;
                }
            }
            return spectrum;
        }

        #endregion

        #region ChromeleonQueryBuilderControl

        /// <summary>
        /// An InjectionQueryReportContext answers from its query data source; any other context
        /// answers from the collections of its report objects. Either path can return null, and an
        /// unsupported type raises NotSupportedException.
        /// </summary>
        public static List<CustomVariable> GetCustomVariables(this IReportObject context, Type type)
        {
            var customVars = context as InjectionQueryReportContext;
            if (customVars != null)
            {
                return customVars.QueryDataSource.GetCustomVariablesFromSupportDataBaseQuery(type);
            }
            return context.GetCustomVariablesFromReportContext(type);
        }

        private static List<CustomVariable> GetCustomVariablesFromSupportDataBaseQuery(this ISupportDataBaseQuery supportDataBaseQuery, Type type)
        {
            try
            {
                if (type == typeof(ISequence))
                    return supportDataBaseQuery.ToCustomVariables(QueryableType.Sequence);

                if (type == typeof(IInjection))
                    return supportDataBaseQuery.ToCustomVariables(QueryableType.Injection);

                // Components and unidentified peak groups share one answer. A DataSource supplies
                // its global custom fields whose item type is IComponent, and any other source is
                // queried with QueryableType.Component.
                if (type == typeof(IComponent) || type == typeof(IUnidentifiedPeakGroup))
                {
                    DataSource dataSource = supportDataBaseQuery as DataSource;
                    if (dataSource != null)
                    {
                        return dataSource.GetGlobalCustomFieldsForType(typeof(IComponent));
                    }
                    return supportDataBaseQuery.ToCustomVariables(QueryableType.Component);
                }
                // This NotSupportedException is not caught by the handler below, which catches
                // only ArgumentException and its subclasses.
                throw new NotSupportedException(String.Format("Custom variables are not supported for {0}", type.Name));
            }
            catch (ArgumentException)
            {
                // Any ArgumentException raised while building the list turns into a null result
                // instead of propagating.
                return ToCustomVariables(null);
            }
        }

        /// <summary>
        /// Keeps only fields whose ValueItemType equals the given type exactly; the list is empty
        /// when none match.
        /// </summary>
        private static List<CustomVariable> GetGlobalCustomFieldsForType(this IDataSource dataSource, Type type)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }
            ICustomFieldCollection globalCustomFields = dataSource.GlobalCustomFields;
            List<CustomVariable> fields = new List<CustomVariable>();
            foreach (ICustomField field in globalCustomFields)
            {
                if (field.ValueItemType == type)
                {
                    fields.Add(new CustomVariable(field));
                }
            }
            return fields;
        }

        private static List<CustomVariable> ToCustomVariables(this ISupportDataBaseQuery supportDataBaseQuery,
                                                            QueryableType queryableType)
        {
            // A null query source leaves the field infos null, which the next step turns into a
            // null result.
            IEnumerable<ICustomFieldInfo> customFieldInfos = null;
            if (supportDataBaseQuery != null)
            {
                customFieldInfos = supportDataBaseQuery.GetCustomFieldInfos(queryableType);
            }
            return ToCustomVariables(customFieldInfos);
        }

        /// <summary>
        /// Passes null through as null rather than as an empty list, so callers can tell a missing
        /// source from a source with no fields.
        /// </summary>
        private static List<CustomVariable> ToCustomVariables(IEnumerable<ICustomFieldInfo> values)
        {
            if (values == null)
            {
                return null;
            }
            return new List<CustomVariable>(values.Select(info => new CustomVariable(info)));
        }

        /// <summary>
        /// Picks the custom field collection of the matching report object. Each getter returns
        /// null when its object is missing, and that null flows through ToCustomFieldInfos to a
        /// null result.
        /// </summary>
        private static List<CustomVariable> GetCustomVariablesFromReportContext(this IReportObject context, Type type)
        {
            ICustomFieldCollection values;
            if (type == typeof(ISequence))
            {
                values = context.GetSequenceCustomVariables();
            }
            else if (type == typeof(IInjection))
            {
                values = context.GetInjectionCustomVariables();
            }
            else if (type == typeof(IComponent))
            {
                values = context.GetComponentCustomVariables();
            }
            else if (type == typeof(IUnidentifiedPeakGroup))
            {
                values = context.GetUnidentifiedPeakGroupVariables();
            }
            else
            {
                throw new NotSupportedException(String.Format("Custom variables are not supported for {0}", type.Name));
            }
            return values.ToCustomFieldInfos();
        }

        private static List<CustomVariable> ToCustomFieldInfos(this IEnumerable<IField> values)
        {
            if (values != null)
            {
                // Every entry is cast to ICustomField; an entry of another IField type
                // throws InvalidCastException.
                return new List<CustomVariable>(values.Select(field =>new CustomVariable((ICustomField) field)));
            }
            return null;
        }

        public static ICustomFieldCollection GetComponentCustomVariables(this IReportObject context)
        {
            // Component custom fields are the collection attached to the processing method's
            // component list.
            IProcessingMethod processingMethod = context.TryGetProcessingMethod();
            if (processingMethod != null)
            {
                return processingMethod.Components.CustomFieldCollection;
            }
            return null;
        }

        public static ICustomFieldCollection GetInjectionCustomVariables(this IReportObject context)
        {
            IInjection injection = context.TryGetInjection();
            // Injection custom fields live on the list that contains the injection; if there is no
            // injection or that container is not an IInjectionList, the result is null.
            IInjectionList injectionList = injection?.ContainingList as IInjectionList;
            if (injectionList != null)
            {
                return injectionList.CustomFields;
            }
            return null;
        }

        public static ICustomFieldCollection GetSequenceCustomVariables(this IReportObject context)
        {
            // Sequence custom fields are read from the sequence behind "seq"; null when there is
            // none.
            ISequence sequence = context.TryGetSequence();
            if (sequence != null)
            {
                return sequence.CustomFields;
            }
            return null;
        }

        public static ICustomFieldCollection GetUnidentifiedPeakGroupVariables(this IReportObject context)
        {
            // Uses the custom field collection of the processing method's unidentified peak
            // groups, kept apart from the component collection.
            IProcessingMethod processingMethod = context.TryGetProcessingMethod();
            if (processingMethod != null)
            {
                return processingMethod.UnidentifiedPeakGroups.CustomFieldCollection;
            }
            return null;
        }

        #endregion
    }
}
