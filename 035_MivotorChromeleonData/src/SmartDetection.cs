using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.EventBroker;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Implementation of <see cref="ISmartDetection"/>.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class SmartDetection : ISmartDetection
    {
        #region Properties

        /// <summary>
        /// Name of the <see cref="ISmartDetection.BaselineNoiseRange"/> property.
        /// </summary>
        public const string PropertyBaselineNoiseRange = "BaselineNoiseRange";

        /// <summary>
        /// Name of the <see cref="ISmartDetection.CobraSmoothingWidth"/> property.
        /// </summary>
        public const string PropertyCobraSmoothingWidth = "CobraSmoothingWidth";

        /// <summary>
        /// Name of the <see cref="ISmartDetection.ConsiderVoidPeak"/> property.
        /// </summary>
        public const string PropertyConsiderVoidPeak = "ConsiderVoidPeak";

        /// <summary>
        /// Name of the <see cref="ISmartDetection.SmartDetectionSettings"/> property.
        /// </summary>
        public const string PropertySmartDetectionSettingList = "SmartDetectionSettings";

        #endregion

        #region Events

        /// <summary>
        /// Occurs before the smart detection setting list is changed in bulk. 
        /// Both smart detection models need to be accessed through combined data connections.
        /// </summary>
        [EventPublication("SmartDetectionSettingListBulkChanging")]
        public event EventHandler<DataEventArgs<IProcessingMethod>> SmartDetectionSettingListBulkChanging;

        /// <summary>
        /// Occurs after the smart detection setting list was changed in bulk.
        /// Both smart detection models need to be accessed through combined data connections.
        /// </summary>
        [EventPublication("SmartDetectionSettingListBulkChanged")]
        public event EventHandler<DataEventArgs<IProcessingMethod>> SmartDetectionSettingListBulkChanged;


        #endregion

        #region Fields
        private const string SmartDetectionSetting72ListSerializationId = "SmartDetectionSettings";
        internal const string SmartDetectionSetting72Sr3ListSerializationId = "SmartDetectionSettings72Sr3";
        private BaselineNoiseRange m_BaselineNoiseRange = new BaselineNoiseRange();
        private NumericValue m_ConsiderVoidPeak;
        private NumericValue m_CobraSmoothingWidth;

        private SmartDetectionSettingList m_SmartSettingList72;
        private SmartDetectionSettingList m_SmartSettingList72Sr3;
        private bool m_UseSmart72Sr3Settings;

        private IProcessingMethod m_ProcessingMethod;

        private readonly List<NotifyPropertyHelper> m_PropertyList = new List<NotifyPropertyHelper>();

        private static List<Type> m_KnownTypeList;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartDetection"/> class.
        /// Do not call this constructor when creating new classes. Please use
        /// <see cref="SmartDetection(IProcessingMethod)"/> instead.
        /// </summary>
        protected SmartDetection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartDetection"/> class.
        /// </summary>
        /// <param name="method">containing processing method.</param>
        public SmartDetection(IProcessingMethod method)
        {
            // Both lists must exist before InitializeFields and the ProcessingMethod setter, which
            // dereference them.
            var sr3List = new SmartDetectionSettingList(method);
            var legacyList = new SmartDetectionSettingList(method);
            m_SmartSettingList72Sr3 = sr3List;
            m_SmartSettingList72 = legacyList;

            InitializeFields();

            // May switch the active list to match the method's algorithm version, without raising
            // events. The event hookup follows afterwards.
            ProcessingMethod = method;
            HookUpEvents();
        }

        /// <summary>
        /// Clone constructor.
        /// </summary>
        /// <param name="other">the other smart detection.</param>
        /// <param name="method">the processing method.</param>
        internal SmartDetection(SmartDetection other, IProcessingMethod method)
        {
            m_BaselineNoiseRange = new BaselineNoiseRange(other.BaselineNoiseRange as BaselineNoiseRange);
            m_ConsiderVoidPeak = other.ConsiderVoidPeak.Clone() as NumericValue;
            m_CobraSmoothingWidth = other.CobraSmoothingWidth.Clone() as NumericValue;

            // The copies are bound to the new method rather than to the source's.
            m_SmartSettingList72Sr3 = new SmartDetectionSettingList(other.m_SmartSettingList72Sr3, method);
            m_SmartSettingList72 = new SmartDetectionSettingList(other.m_SmartSettingList72, method);
            // Set before ProcessingMethod is assigned, so the version check in that setter
            // compares against the copied flag. It leaves the copied lists as they are when the
            // method's version agrees. No subscriber can be attached to this new object yet, so
            // the setter's notification reaches no one.
            UseSmart72Sr3Settings = other.UseSmart72Sr3Settings;

            ProcessingMethod = method;
            HookUpEvents();
        }
        #endregion

        #region SmartDetection members

        private void InitializeFields()
        {
            TypeNumeric typeNumeric = null;

            typeNumeric = CreateCobraSmoothingWidthDefaultType();
            m_CobraSmoothingWidth = new NumericValue(typeNumeric);

            typeNumeric = CreateConsiderVoidPeakDefaultType();
            m_ConsiderVoidPeak = new NumericValue(typeNumeric);

            // Only the SR3 list is initialized for its algorithm version here. In this file the
            // legacy list gets that only during a downgrade.
            m_SmartSettingList72Sr3.InitializeFieldsForAlgorithmVersion(KnownAlgorithmVersions.Smart72SR3);
        }

        /// <summary>
        /// Creates the default data type for <see cref="ISmartDetection.CobraSmoothingWidth"/>
        /// </summary>
        /// <returns>the new data type.</returns>
        public static TypeNumeric CreateCobraSmoothingWidthDefaultType()
        {
            var discrete = new DiscreteValueCollection<double>();
            discrete.Add(new DiscreteValue<double>(-1d, "Auto"));

            // -1 lies outside the 0 to 100 range and is listed as the discrete value labelled
            // Auto.
            return new TypeNumeric(new Range<double>(0d, 100d), -1, 3, "min", discrete, false, false);
        }

        /// <summary>
        /// Creates the default data type for <see cref="ISmartDetection.ConsiderVoidPeak"/>.
        /// </summary>
        /// <returns>the new data type.</returns>
        public static TypeNumeric CreateConsiderVoidPeakDefaultType()
        {
            var discrete = new DiscreteValueCollection<double>();
            // The discrete values are the standard values of DetectionParameterOnOff, each stored
            // as a double with its display text. No range is given.
            var converter = TypeDescriptor.GetConverter(typeof(DetectionParameterOnOff));
            foreach (var value in converter.GetStandardValues())
            {
                var description = converter.ConvertTo(value, typeof(String)) as String;
                discrete.Add(new DiscreteValue<double>(Convert.ToDouble(value), description));
            }
            return new TypeNumeric(null, 0, 0, String.Empty, discrete, false, false);
        }

        /// <summary>
        /// Each child is registered with the property name under which its changes are forwarded as
        /// NestedPropertyChangedEventArgs. The null checks cover fields left unset, as by the
        /// protected constructor.
        /// </summary>
        private void HookUpEvents()
        {
            EventInspector.Register(this);

            if (m_ConsiderVoidPeak != null)
            {
                m_ConsiderVoidPeak.PropertyChanged += OnPropertyChanged;
                m_PropertyList.Add(new NotifyPropertyHelper(m_ConsiderVoidPeak, PropertyConsiderVoidPeak));
            }

            if (m_CobraSmoothingWidth != null)
            {
                m_CobraSmoothingWidth.PropertyChanged += OnPropertyChanged;
                m_PropertyList.Add(new NotifyPropertyHelper(m_CobraSmoothingWidth, PropertyCobraSmoothingWidth));
            }

            if (m_BaselineNoiseRange != null)
            {
                m_BaselineNoiseRange.PropertyChanged += OnPropertyChanged;
                m_PropertyList.Add(new NotifyPropertyHelper(m_BaselineNoiseRange, PropertyBaselineNoiseRange));
            }

            if (m_SmartSettingList72Sr3 != null)
            {
                m_SmartSettingList72Sr3.ListChanged += OnSmartSettingListChanged;
            }

            if (m_SmartSettingList72 != null)
            {
                m_SmartSettingList72.ListChanged += OnSmartSettingListChanged;
            }
        }

        private void UnHookEvents()
        {
            EventInspector.Unregister(this);

            if (m_ConsiderVoidPeak != null)
            {
                m_ConsiderVoidPeak.PropertyChanged -= OnPropertyChanged;
                // SingleOrDefault throws if one object was registered twice. HookUpEvents must
                // therefore not run again without UnHookEvents in between.
                var helper = m_PropertyList.SingleOrDefault(h => h.Property == m_ConsiderVoidPeak);
                if (helper != null)
                {
                    m_PropertyList.Remove(helper);
                }
            }

            if (m_CobraSmoothingWidth != null)
            {
                m_CobraSmoothingWidth.PropertyChanged -= OnPropertyChanged;
                var helper = m_PropertyList.SingleOrDefault(h => h.Property == m_CobraSmoothingWidth);
                if (helper != null)
                {
                    m_PropertyList.Remove(helper);
                }
            }

            if (m_BaselineNoiseRange != null)
            {
                m_BaselineNoiseRange.PropertyChanged -= OnPropertyChanged;
                var helper = m_PropertyList.SingleOrDefault(h => h.Property == m_BaselineNoiseRange);
                if (helper != null)
                {
                    m_PropertyList.Remove(helper);
                }
            }

            if (m_SmartSettingList72Sr3 != null)
            {
                m_SmartSettingList72Sr3.ListChanged -= OnSmartSettingListChanged;
            }

            if (m_SmartSettingList72 != null)
            {
                m_SmartSettingList72.ListChanged -= OnSmartSettingListChanged;
            }
        }
        #endregion

        #region ISmartDetection Members

        /// <summary>
        /// Gets the <see cref="INumericValue"/> of the "Void Carbon Dioxide Peak Option" 
        /// setting.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "SmartDetection_ConsiderVoidPeak_DisplayName", ShortNameId = "SmartDetection_ConsiderVoidPeak_ShortName", DescriptionId = "SmartDetection_ConsiderVoidPeak_Description")]
        public INumericValue ConsiderVoidPeak
        {
            get { return m_ConsiderVoidPeak; }
        }

        /// <summary>
        /// Gets the <see cref="INumericValue"/> of the "Cobra Smoothing Width" 
        /// setting.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "SmartDetection_CobraSmoothingWidth_DisplayName", ShortNameId = "SmartDetection_CobraSmoothingWidth_ShortName", DescriptionId = "SmartDetection_CobraSmoothingWidth_Description")]
        public INumericValue CobraSmoothingWidth
        {
            get { return m_CobraSmoothingWidth; }
        }

        /// <summary>
        /// Gets the <see cref="ISmartDetectionSettingList"/> that contains all smart detect
        /// setting values.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "SmartDetection_SmartDetectionSettings_DisplayName", DescriptionId = "SmartDetection_SmartDetectionSettings_Description")]
        public ISmartDetectionSettingList SmartDetectionSettings
        {
            get 
            { 
                return UseSmart72Sr3Settings ? m_SmartSettingList72Sr3 : m_SmartSettingList72; 
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the new smart settings
        /// or the legacy ones.
        /// </summary>
        /// <value>
        ///   <c>true</c> if use smart72 SR3 settings; otherwise, <c>false</c>.
        /// </value>
        public bool UseSmart72Sr3Settings
        {
            get 
            {
                return m_UseSmart72Sr3Settings;
            }
            set
            {
                if (m_UseSmart72Sr3Settings != value)
                {
                    m_UseSmart72Sr3Settings = value;
                    // Reported under the settings list name because flipping the flag changes
                    // which list SmartDetectionSettings returns.
                    NotifyPropertyChanged(new PropertyChangedEventArgs(PropertySmartDetectionSettingList));
                }
                
            }
        }

        /// <summary>
        /// Gets the legacy smart detection settings
        /// </summary>
        public ISmartDetectionSettingList LegacySmartDetectionSettings
        {
            get { return m_SmartSettingList72; }
        }

        /// <summary>
        /// Gets the new smart detection settings
        /// </summary>
        public ISmartDetectionSettingList NewSmartDetectionSettings
        {
            get { return m_SmartSettingList72Sr3; }
        }

        /// <summary>
        /// Gets the <see cref="IBaselineNoiseRange"/> of the "Baseline Noise Range" 
        /// setting.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "SmartDetection_BaselineNoiseRange_DisplayName", DescriptionId = "SmartDetection_BaselineNoiseRange_Description")]
        public IBaselineNoiseRange BaselineNoiseRange
        {
            get { return m_BaselineNoiseRange; }
        }

        /// <summary>
        /// Gets the <see cref="IProcessingMethod"/> this object belongs to.
        /// </summary>
        public IProcessingMethod ProcessingMethod
        {
            get
            {
                return m_ProcessingMethod;
            }
            internal set
            {
                // Both lists are dereferenced even when value is null, so they must already exist.
                m_ProcessingMethod = value;
                m_SmartSettingList72.Parent = value;
                m_SmartSettingList72Sr3.Parent = value;

                if (value != null && value.AlgorithmVersions != null)
                {
                    // Passing false switches the lists without any change or bulk events.
                    var version = value.AlgorithmVersions[DetectionAlgorithmMode.Smart];
                    UpgradeToAlgorithmVersion(version, false);
                }
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Changes in either list, including the inactive one, are reported as a change of
        /// SmartDetectionSettings.
        /// </summary>
        private void OnSmartSettingListChanged(object sender, ListChangedEventArgs e)
        {
            NotifyPropertyChanged(PropertySmartDetectionSettingList);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matched by reference. A change from an object that is no longer registered, such as
            // one replaced by ReadFrom, is ignored.
            var helper = m_PropertyList.SingleOrDefault(h => h.Property == sender);

            if (helper != null)
            {
                var args = new NestedPropertyChangedEventArgs(helper.PropertyName, sender, e);
                NotifyPropertyChanged(args);
            }
        }

        /// <summary>
        /// The callback method which is called from the framework core to resolve the 
        /// known types. This must be a <see cref="SieveApiFormatter.KnownTypesCallback"/>
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Built on the first call and then shared by all instances.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(NumericValue));
                m_KnownTypeList.Add(typeof(BaselineNoiseRange));
                m_KnownTypeList.Add(typeof (SmartDetectionSettingList));
            }

            return m_KnownTypeList;
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the <see cref="PropertyChanged"/> event handler.
        /// </summary>
        /// <param name="args">contains event data.</param>
        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        /// <summary>
        /// Notifies the <see cref="PropertyChanged"/> event handler.
        /// </summary>
        /// <param name="propertyName">the name of the property that changed.</param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// SD is: 
        ///  - SmartDetectionSetting72ListSerializationId
        ///  - SmartDetectionSetting72Sr3ListSerializationId
        ///  - BaselineNoiseRange
        ///  - CobraSmoothingWidth
        ///  - ConsiderVoidPeak
        /// </summary>
        /// <param name="source"></param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Handlers and helpers are detached from the current objects first, because the
            // old-settings branch replaces them with freshly read ones. HookUpEvents below
            // attaches to whatever the fields then hold.
            UnHookEvents();
            var flags = SmartDetectionSerializationScope.GetFlags(source.Conditions);
            // The serialization conditions decide which groups are read. With neither flag set,
            // the values stay as they were and only the handlers are reattached.
            if (flags.HasFlag(SmartDetectionSerializationFlags.OldSettings))
            {
                m_BaselineNoiseRange = source.ReadKnownObject<BaselineNoiseRange>(PropertyBaselineNoiseRange, true);
                m_CobraSmoothingWidth = source.ReadKnownObject<NumericValue>(PropertyCobraSmoothingWidth, true);
                m_ConsiderVoidPeak = source.ReadKnownObject<NumericValue>(PropertyConsiderVoidPeak, true);

                m_SmartSettingList72.Clear();
                m_SmartSettingList72 = source.ReadObject(SmartDetectionSetting72ListSerializationId, m_SmartSettingList72, true);
            }
            if (flags.HasFlag(SmartDetectionSerializationFlags.NewSettings))
            {
                ReadOptionalNewSmartDetectionSettingsFrom(source);
            }

            HookUpEvents();
        }

        internal void ReadOptionalNewSmartDetectionSettingsFrom(ICmSerializationSource source)
        {
            m_SmartSettingList72Sr3.Clear();

            SmartDetectionSettingList list;
            // The flag follows whether the SR3 entry was found, so after loading it matches what
            // WriteTo stored.
            if (source.ReadObject(SmartDetectionSetting72Sr3ListSerializationId, m_SmartSettingList72Sr3, false, out list))
            {
                m_SmartSettingList72Sr3 = list; // might be NULL
                UseSmart72Sr3Settings = true;
            }
            else
            {
                // keep the empty list, but use the old one
                UseSmart72Sr3Settings = false;
            }
        }

        /// <summary>
        /// SD is: 
        ///  - SmartDetectionSetting72ListSerializationId
        ///  - SmartDetectionSetting72Sr3ListSerializationId
        ///  - BaselineNoiseRange
        ///  - CobraSmoothingWidth
        ///  - ConsiderVoidPeak
        /// </summary>
        /// <param name="target"></param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // Uses the same flags as ReadFrom, so the groups written and the groups read line up.
            var flags = SmartDetectionSerializationScope.GetFlags(target.Conditions);
            if (flags.HasFlag(SmartDetectionSerializationFlags.OldSettings))
            {
                target.WriteObject(PropertyBaselineNoiseRange, m_BaselineNoiseRange);
                target.WriteObject(PropertyCobraSmoothingWidth, m_CobraSmoothingWidth);
                target.WriteObject(PropertyConsiderVoidPeak, m_ConsiderVoidPeak);
                target.WriteObject(SmartDetectionSetting72ListSerializationId, m_SmartSettingList72);
            }
            if (flags.HasFlag(SmartDetectionSerializationFlags.NewSettings))
            {
                // The SR3 list is written only while it is active. On reading, its absence sets
                // UseSmart72Sr3Settings back to false.
                if (UseSmart72Sr3Settings)
                {
                    target.WriteObject(SmartDetectionSetting72Sr3ListSerializationId, m_SmartSettingList72Sr3);
                }
            }
        }
        #endregion

        #region ICmFormattedSerializable Members
        /// <summary>
        /// Writes a human-readable representation of the object to the target.
        /// </summary>
        /// <param name="target"></param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            var info = new GlobalizedPropertyAttributeInfo(typeof(SmartDetection));
            // In SR3 mode the global values live in the list itself, copied in by
            // CopyGlobalSettings. The separate global block is therefore printed only in legacy
            // mode.
            if (!UseSmart72Sr3Settings)
            {
                var target72 = target.AddSubObject(ProcessingMethodResources.SmartDetection_GlobalSettings_DisplayName, "GlobalSmartDetectionSettings");

                target72.WriteProperty(ProcessingMethodResources.SmartDetection_BaselineNoiseStartTime_DisplayName, BaselineNoiseRange.StartTime.ToString());
                target72.WriteProperty(ProcessingMethodResources.SmartDetection_BaselineNoiseEndTime_DisplayName, BaselineNoiseRange.EndTime.ToString());
                target72.WriteProperty(ProcessingMethodResources.SmartDetection_BaselineNoiseAutoRange_DisplayName, BaselineNoiseRange.AutoRange.ToString());

                target72.WriteProperty(info.GetPropertyAttributeValue(PropertyConsiderVoidPeak, GlobalizedPropertyAttributeType.DisplayName),
                                    ConsiderVoidPeak.ToString());
                target72.WriteProperty(info.GetPropertyAttributeValue(PropertyCobraSmoothingWidth, GlobalizedPropertyAttributeType.DisplayName),
                                    CobraSmoothingWidth.ToString());
            }

            // Only the active list is printed, each setting keyed by its RelativeId.
            foreach (var item in SmartDetectionSettings)
            {
                target.WriteObject(item.ParameterName.ToLocalizedString(), item as ICmFormattedSerializable, item.RelativeId.ToString());
            }
        }
        #endregion

        #region ICmExtensibleDataObject Members

        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>
        /// The extension data.
        /// </value>
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion

        /// <summary>
        /// Adds this element to the hash using the provided writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void AddToHash(IHashWriter writer)
        {
            // Only the active list enters the hash, so edits to the inactive list leave the hash
            // unchanged. The write order is part of the result, and reordering these calls gives a
            // different hash for the same settings.
            writer.WriteDouble(m_CobraSmoothingWidth.UncheckedValue);
            writer.WriteDouble(m_ConsiderVoidPeak.UncheckedValue);
            writer.WriteDouble(BaselineNoiseRange.StartTime.Value);
            writer.WriteDouble(BaselineNoiseRange.EndTime.Value);
            writer.WriteBool(BaselineNoiseRange.AutoRange);

            writer.WriteObject(SmartDetectionSettings);
        }


        /// <summary>
        /// Sets the algorithm version that should be used for this smart detection instance. 
        /// </summary>
        /// <remarks>
        /// All change events are suppressed during this method invocation if <paramref name="raiseEvents"/> is <c>false</c>.
        /// If requested here, this method can invoke the two <see cref="M:SmartDetection.SmartDetectionSettingListBulkChanging()" /> and <see cref="M:SmartDetection.SmartDetectionSettingListBulkChanged()" /> events instead.
        /// </remarks>
        /// <param name="version">Version of the detection algorithm.</param>
        /// <param name="raiseEvents">if set to <c>true</c> events are notified of all changes.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void UpgradeToAlgorithmVersion(Version version, bool raiseEvents)
        {
            // Nothing happens when the active list already matches the version, so calling this
            // again with the same version keeps any edits made to the active list.
            var useSd72Sr3Settings = version >= KnownAlgorithmVersions.Smart72SR3;
            if (useSd72Sr3Settings != UseSmart72Sr3Settings)
            {
                try
                {
                    // With events on, the list handlers stay attached, so every Clear and Add
                    // below also raises a change of SmartDetectionSettings between the two bulk
                    // events. With events off they are detached here and reattached in the finally
                    // block.
                    if (raiseEvents)
                    {
                        OnSmartDetectionSettingListBulkChanging();
                    }
                    else
                    {
                        if (m_SmartSettingList72Sr3 != null)
                        {
                            m_SmartSettingList72Sr3.ListChanged -= OnSmartSettingListChanged;
                        }
                        if (m_SmartSettingList72 != null)
                        {
                            m_SmartSettingList72.ListChanged -= OnSmartSettingListChanged;
                        }
                    }
                    // Upgrade rebuilds the SR3 list from scratch. The three global values go in
                    // first as initial settings, then a clone of every legacy setting is appended,
                    // so the two lists do not share setting objects.
                    if (useSd72Sr3Settings)
                    {
                        // upgrade
                        m_SmartSettingList72Sr3.Clear();
                        m_SmartSettingList72Sr3.InitializeFieldsForAlgorithmVersion(KnownAlgorithmVersions.Smart72SR3);
                        CopyGlobalSettings(m_SmartSettingList72Sr3);

                        foreach (var setting in m_SmartSettingList72)
                        {
                            m_SmartSettingList72Sr3.Add((ISmartDetectionSetting)setting.Clone());
                        }
                    }
                    else
                    {
                        // downgrade
                        m_SmartSettingList72.Clear();
                        m_SmartSettingList72.InitializeFieldsForAlgorithmVersion(KnownAlgorithmVersions.Smart72);

                        // Settings whose parameter needs a newer algorithm than 7.2 are dropped on
                        // downgrade. The global fields are not refreshed from the SR3 list here,
                        // so they keep the values they had before.
                        foreach (var setting in m_SmartSettingList72Sr3)
                        {
                            // copy all settings that the 7.2 algorithm understands
                            if (SmartDetectionSetting.GetMinimumAlgorithmVersion(setting.ParameterName) <= KnownAlgorithmVersions.Smart72)
                                m_SmartSettingList72.Add((ISmartDetectionSetting)setting.Clone());
                        }
                    }

                    // this must be done last. All listeners will react upon the changed UseSmart72Sr3Settings property
                    if (raiseEvents)
                    {
                        UseSmart72Sr3Settings = useSd72Sr3Settings;
                    }
                    else
                    {
                        // bypass the notification that would also be raised if "UseSmart72Sr3Settings = useSd72Sr3Settings" would be called.
                        m_UseSmart72Sr3Settings = useSd72Sr3Settings;
                    }
                }
                finally
                {
                    // Runs even if the copy throws, so listeners still get a BulkChanged after the
                    // BulkChanging, and the list handlers are attached again.
                    if (raiseEvents)
                    {
                        OnSmartDetectionSettingListBulkChanged();
                    }
                    else
                    {
                        if (m_SmartSettingList72Sr3 != null)
                        {
                            m_SmartSettingList72Sr3.ListChanged += OnSmartSettingListChanged;
                        }
                        if (m_SmartSettingList72 != null)
                        {
                            m_SmartSettingList72.ListChanged += OnSmartSettingListChanged;
                        }
                    }
                }
            }
        }

        private void CopyGlobalSettings(SmartDetectionSettingList settings)
        {
            // filling global settings into detection algorithm as initial settings
            {
                var setting = GetOrCreateSetting(settings, SmartDetectionParameterName.CobraSmoothingWidth);
                setting.ParameterValue.Value = CobraSmoothingWidth.Value;
            }
            {
                var setting = GetOrCreateSetting(settings, SmartDetectionParameterName.BaselineNoiseTimeWindow);
                // EffectiveParameterValue must be an INumericRange for this parameter, otherwise
                // the cast throws.
                var value = (INumericRange)setting.EffectiveParameterValue;

                if (BaselineNoiseRange.AutoRange)
                {
                    // Auto range is carried over as the range -1 to -1, matching the -1 "Auto"
                    // entry of the smoothing width type.
                    value.SetRange(-1, -1);
                }
                else
                {
                    value.SetRange(BaselineNoiseRange.StartTime.Value, BaselineNoiseRange.EndTime.Value);
                }
            }
            {
                var setting = GetOrCreateSetting(settings, SmartDetectionParameterName.ConsiderVoidPeak);
                setting.ParameterValue.Value = ConsiderVoidPeak.Value;
            }
        }

        /// <summary>
        /// Inserting at index 0 puts each newly created setting before the earlier ones. If none of
        /// the three exists yet, the list starts with ConsiderVoidPeak, BaselineNoiseTimeWindow,
        /// CobraSmoothingWidth in that order, ahead of the cloned legacy settings.
        /// </summary>
        private static ISmartDetectionSetting GetOrCreateSetting(SmartDetectionSettingList settings, SmartDetectionParameterName parameterName)
        {
            var setting = settings.GetFirstInitialDetectionSetting(parameterName);
            if (setting == null)
            {
                setting = new SmartDetectionSetting(settings.FieldCollection);
                setting.ParameterName = parameterName;
                settings.Insert(0, setting);
            }
            return setting;
        }

        /// <summary>
        /// Raises the <see cref="SmartDetectionSettingListBulkChanging"/> event.
        /// </summary>
        private void OnSmartDetectionSettingListBulkChanging()
        {
            // Skipped when there is no processing method, because the event data carries it.
            if (ProcessingMethod != null && SmartDetectionSettingListBulkChanging != null)
            {
                SmartDetectionSettingListBulkChanging(this, new DataEventArgs<IProcessingMethod>(ProcessingMethod));
            }
        }

        /// <summary>
        /// Raises the <see cref="SmartDetectionSettingListBulkChanged"/> event.
        /// </summary>
        private void OnSmartDetectionSettingListBulkChanged()
        {
            if (ProcessingMethod != null && SmartDetectionSettingListBulkChanged != null)
            {
                SmartDetectionSettingListBulkChanged(this, new DataEventArgs<IProcessingMethod>(ProcessingMethod));
            }
        }
    }
}
