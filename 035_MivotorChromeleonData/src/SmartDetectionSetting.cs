/*
 * Holds one detection parameter setting: a parameter name with a numeric value, plus a numeric
 * range that is only filled for the baseline noise time window parameter. Binding goes through a
 * VariantValue wrapper whose inner value UpdateEffectiveParameterValue points at either
 * ParameterValue or the range, so that method must run whenever the name, the value or the range
 * changes. The types for the value, the range and the retention time are looked up in the parent
 * list's field collection, or in SmartDetectionDefaults when there is no parent. A nested adapter
 * exposes the range as start time, end time and an auto-range flag, and keeps both sides in step
 * through property-changed events guarded by a direction flag. Static helpers decide which
 * settings count as initial and how they sort.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    public sealed class SmartDetectionSetting : DetectionSettingBase<ISmartDetectionSettingList>, ISmartDetectionSetting
    {
        /// <summary>
        /// These names serve as change-notification names and as keys into the field collection:
        /// WriteTo indexes it with PropertyParameterName, and the range type lookup uses
        /// PropertyNumericRangeParameterValue as its mapping name.
        /// </summary>
        public const string PropertyParameterName = "ParameterName";
        public const string PropertyNumericRangeParameterValue = "NumericRangeParameterValue";
        public const string PropertyBindableEffectiveParameterValue = "BindableEffectiveParameterValue";
        /// <summary>
        /// Key for the range in the serialized stream, used by both ReadFrom and
        /// WriteTo(ICmSerializationTarget).
        /// </summary>
        private const string SerializationNameNumericRangeParameterValue = "NumericRangeParameterValue";

        /// <summary>
        /// Set by the ParameterName setter to a new range for BaselineNoiseTimeWindow and to null
        /// for every other name; the copy constructor and ReadFrom assign it directly.
        /// </summary>
        private INumericRange m_NumericRangeParameterValue;
        /// <summary>
        /// The constructors create this wrapper and the setter rejects null, so members that read
        /// InnerValue can rely on it existing.
        /// </summary>
        private VariantValue m_BindableEffectiveParameterValue;
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// The enum is kept inside an adapter, and the serializer stores it under the member name
        /// "ParameterName".
        /// </summary>
        [CmDataMember(MemberName = PropertyParameterName)]
        private readonly EnumSerializationAdapter<SmartDetectionParameterName> m_ParameterName = new EnumSerializationAdapter<SmartDetectionParameterName>();

        public SmartDetectionSetting()
        {
            // Until UpdateEffectiveParameterValue runs, the wrapper holds ParameterValue, which is
            // correct for every name except BaselineNoiseTimeWindow.
            m_BindableEffectiveParameterValue = new VariantValue(ParameterValue);
            HookUpEventNotifications();
        }

        internal SmartDetectionSetting(IFieldCollection fieldCollection)
            : base(fieldCollection)
        {
            m_BindableEffectiveParameterValue = new VariantValue(ParameterValue);
            HookUpEventNotifications();
        }

        public SmartDetectionSetting(SmartDetectionSetting other)
            : base(other)
        {
            // This check runs only after base(other) has already received the argument.
            if (other == null)
            {
                throw new ArgumentNullException();
            }

            // Writes through the adapter, which skips the ParameterName setter with its type
            // lookups, value resets and notifications.
            m_ParameterName.Value = other.ParameterName;

            if (other.NumericRangeParameterValue != null)
            {
                // The range is cloned so the copy owns its own instance and events; if Clone does
                // not return an INumericRange, the `as` leaves the field null.
                m_NumericRangeParameterValue = other.NumericRangeParameterValue.Clone() as INumericRange;
            }

            m_BindableEffectiveParameterValue = new VariantValue(ParameterValue);
            // Points the new wrapper at the cloned range when the copied name is
            // BaselineNoiseTimeWindow.
            UpdateEffectiveParameterValue();

            HookUpEventNotifications();
        }

        internal SmartDetectionSetting(Guid id, Guid copiedId, int relativeId)
            : base(id, copiedId, relativeId)
        {
            m_BindableEffectiveParameterValue = new VariantValue(ParameterValue);
            HookUpEventNotifications();
        }

        [BindingImplementationType(typeof(NumericRange))]
        public INumericRange NumericRangeParameterValue
        {
            get { return m_NumericRangeParameterValue; }
            set
            {
                // The comparison is by reference, so assigning an equal but different range object
                // still moves the handlers and refreshes the effective value.
                if (!ReferenceEquals(m_NumericRangeParameterValue, value))
                {
                    // The handler moves from the old range to the new one, so the replaced range
                    // no longer raises changes under this property name.
                    UnHookEventNotification(m_NumericRangeParameterValue);
                    m_NumericRangeParameterValue = value;
                    HookUpEventNotification(m_NumericRangeParameterValue, PropertyNumericRangeParameterValue);
                    UpdateEffectiveParameterValue();
                }
            }
        }

        [Bindable(true)]
        [GlobalizedProperty(DisplayNameId = "DetectionSettingBase_ParameterValue_DisplayName", DescriptionId = "DetectionSettingBase_ParameterValue_Description", ShortNameId = "DetectionSettingBase_ParameterValue_ShortName")]
        public VariantValue BindableEffectiveParameterValue
        {
            get { return m_BindableEffectiveParameterValue; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Unlike the range setter, this one does not call UpdateEffectiveParameterValue,
                // so whatever inner value the new wrapper already holds is what gets exposed.
                if (!ReferenceEquals(m_BindableEffectiveParameterValue, value))
                {
                    UnHookEventNotification(m_BindableEffectiveParameterValue);
                    m_BindableEffectiveParameterValue = value;
                    HookUpEventNotification(m_BindableEffectiveParameterValue, PropertyBindableEffectiveParameterValue);
                }
            }
        }

        /// <summary>
        /// Returns ParameterValue or the range, depending on the parameter name (see
        /// UpdateEffectiveParameterValue).
        /// </summary>
        public IValue EffectiveParameterValue
        {
            get { return m_BindableEffectiveParameterValue.InnerValue; }
        }

        [GlobalizedProperty(DisplayNameId = "SmartDetectionSetting_ParameterName_DisplayName", DescriptionId = "SmartDetectionSetting_ParameterName_Description", ShortNameId = "SmartDetectionSetting_ParameterName_ShortName")]
        [Bindable(true)]
        public SmartDetectionParameterName ParameterName
        {
            get
            {
                return m_ParameterName.Value;
            }
            set
            {
                // The order is: do every type lookup first, release the noise-range adapter, store
                // the name, replace the range and value with fresh empty ones of the new types,
                // refresh the wrapper, then retype the retention time if its type changed.
                if (m_ParameterName.Value != value)
                {
                    INumericRange rangeValue;
                    INumericValue parameterValue;
                    ITypeNumeric retentionTimeType;
                    try
                    {
                        // Null when the setting has no parent, which routes every lookup below to
                        // SmartDetectionDefaults.
                        var fieldCollection = FieldCollection;
                        // Null for every name except BaselineNoiseTimeWindow.
                        rangeValue = GetNumericRangeParameterValue(fieldCollection, value);
                        parameterValue = new NumericValue(GetParameterValueType(fieldCollection, value));
                        // Uses the string overload, so three names get their own retention-time
                        // key and all the others share the general one.
                        retentionTimeType = GetRetentionTimeType(value.ToString());
                    }
                    catch (KeyNotFoundException)
                    {
                        // All three lookups sit in one try block, so a missing key for any of them
                        // leaves the setting entirely unchanged.
                        throw new InvalidOperationException(ProcessingMethodResources.ERR_UnsupportedParameterName);
                    }

                    // If we get an exception earlier, we don't want to release the baseline noise range...
                    ReleaseBaselineNoiseRange();

                    // The name must be stored before the effective value is updated, because
                    // UpdateEffectiveParameterValue chooses by ParameterName.
                    m_ParameterName.Value = value;

                    NumericRangeParameterValue = rangeValue;
                    // The previous numeric value is dropped; the new NumericValue starts empty
                    // with the type of the new parameter.
                    ParameterValue = parameterValue;

                    UpdateEffectiveParameterValue();
                    // The wrapper object itself stays the same, so bound consumers are told that
                    // its inner binding value changed.
                    OnPropertyChanged("BindableEffectiveParameterValue_BindingValue");

                    // The retention time is rebuilt only when its type actually differs, so an
                    // unchanged type keeps the existing value object.
                    if (!retentionTimeType.Equals(RetentionTime.ChromeleonType))
                    {
                        var currentRetentionTime = RetentionTime.Value;
                        var retentionTimeValue = new NumericValue(retentionTimeType);
                        if (currentRetentionTime.HasValue)
                        {
                            // If the new type's range rejects the current time (for example, the
                            // old time lies outside it), the retention time becomes an empty
                            // NumericValue of the new type.
                            var parseResult = TypeNumericHelper.CheckRange(retentionTimeType, currentRetentionTime.Value);
                            if (parseResult.Success)
                            {
                                // UncheckedValue is safe to use here because CheckRange has
                                // already accepted the value.
                                retentionTimeValue.UncheckedValue = currentRetentionTime;
                            }
                        }
                        RetentionTime = retentionTimeValue;
                    }

                    OnPropertyChanged(PropertyParameterName);
                }
            }
        }

        private void HookUpEventNotifications()
        {
            HookUpEventNotification(m_BindableEffectiveParameterValue, PropertyBindableEffectiveParameterValue);
            HookUpEventNotification(m_NumericRangeParameterValue, PropertyNumericRangeParameterValue);
        }

        private void UnHookEventNotifications()
        {
            UnHookEventNotification(m_BindableEffectiveParameterValue);
            UnHookEventNotification(m_NumericRangeParameterValue);
        }

        /// <summary>
        /// BaselineNoiseTimeWindow exposes the range (null if no range type was found); every other
        /// name, for example BaselineType, exposes ParameterValue.
        /// </summary>
        private void UpdateEffectiveParameterValue()
        {
            m_BindableEffectiveParameterValue.InnerValue = ParameterName != SmartDetectionParameterName.BaselineNoiseTimeWindow
                ? ParameterValue
                : NumericRangeParameterValue;
        }

        /// <summary>
        /// Custom gets a plain TypeNumeric with no lookup; every other name is looked up in the
        /// parameter-value field definitions by its enum text. Returns false instead of throwing
        /// when no type is found.
        /// </summary>
        private static bool TryGetParameterValueType(IFieldCollection fieldCollection,
            SmartDetectionParameterName parameterName, out IType chromelType)
        {
            if (parameterName == SmartDetectionParameterName.Custom)
            {
                chromelType = new TypeNumeric();
                return true;
            }

            return TryGetChromelType(PropertyParameterValue, parameterName.ToString(), fieldCollection,
                SmartDetectionDefaults.Instance, false, out chromelType);
        }

        /// <summary>
        /// The throwing counterpart of TryGetParameterValueType. If the found type is not numeric,
        /// the `as` returns null.
        /// </summary>
        public static ITypeNumeric GetParameterValueType(IFieldCollection fieldCollection, SmartDetectionParameterName parameterName)
        {
            if (parameterName == SmartDetectionParameterName.Custom)
            {
                return new TypeNumeric();
            }

            return ProcessingMethod.GetChromelType(
                PropertyParameterValue, parameterName.ToString(), fieldCollection,
                SmartDetectionDefaults.Instance, false) as ITypeNumeric;
        }

        /// <summary>
        /// Uses the parent's field collection, or the defaults when the setting is detached.
        /// </summary>
        public ITypeNumeric GetRetentionTimeType(string parameterName)
        {
            return GetRetentionTimeType(FieldCollection, parameterName);
        }

        /// <summary>
        /// Example: "CobraSmoothingWidth" is looked up under its own key, while "BaselineType" (or
        /// the empty string passed by ApplyParent) is looked up under PropertyRetentionTime.
        /// </summary>
        private static ITypeNumeric GetRetentionTimeType(IFieldCollection fieldCollection,
            string parameterName)
        {
            if (parameterName == SmartDetectionParameterName.CobraSmoothingWidth.ToString()
                || parameterName == SmartDetectionParameterName.ConsiderVoidPeak.ToString()
                || parameterName == SmartDetectionParameterName.BaselineNoiseTimeWindow.ToString())
            {
                return GetRetentionTimeTypeByKey(fieldCollection, parameterName);
            }

            return GetRetentionTimeTypeByKey(fieldCollection, PropertyRetentionTime);
        }
        /// <summary>
        /// Same key choice as the string overload, made through GetRetentionTimeKey. The direct
        /// cast throws if the found type is not numeric.
        /// </summary>
        internal static ITypeNumeric GetRetentionTimeType(IFieldCollection fieldCollection,
            SmartDetectionParameterName parameterName)
        {
            return (ITypeNumeric)ProcessingMethod.GetChromelType(PropertyRetentionTime,
                GetRetentionTimeKey(parameterName), fieldCollection, SmartDetectionDefaults.Instance, false);
        }

        private static ITypeNumeric GetRetentionTimeTypeByKey(IFieldCollection fieldCollection, string key)
        {
            return (ITypeNumeric)ProcessingMethod.GetChromelType(PropertyRetentionTime,
               key, fieldCollection, SmartDetectionDefaults.Instance, false);
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        private static bool TryGetRetentionTimeType(IFieldCollection fieldCollection,
            SmartDetectionParameterName parameterName, out IType chromelType)
        {
            return TryGetChromelType(PropertyRetentionTime, GetRetentionTimeKey(parameterName), fieldCollection,
                SmartDetectionDefaults.Instance, false, out chromelType);
        }

        /// <summary>
        /// This mapping must stay in line with the name list in the string overload of
        /// GetRetentionTimeType, since the two overloads are used for the same setting.
        /// </summary>
        private static string GetRetentionTimeKey(SmartDetectionParameterName parameterName)
        {
            if (parameterName == SmartDetectionParameterName.CobraSmoothingWidth
                || parameterName == SmartDetectionParameterName.ConsiderVoidPeak
                || parameterName == SmartDetectionParameterName.BaselineNoiseTimeWindow)
            {
                return parameterName.ToString();
            }
            return PropertyRetentionTime;
        }
        
        /// <summary>
        /// Returns null for names without a range type; a found type yields a new empty
        /// NumericRange of that type.
        /// </summary>
        private static INumericRange GetNumericRangeParameterValue(IFieldCollection fieldCollection, SmartDetectionParameterName name)
        {
            var type = GetNumericRangeParameterValueType(fieldCollection, name);
            return type == null ? null : new NumericRange(type);
        }

        public static ITypeNumericRange GetNumericRangeParameterValueType(IFieldCollection fieldCollection, SmartDetectionParameterName name)
        {
            // Only BaselineNoiseTimeWindow carries a range; for it, a failed lookup also returns
            // null instead of throwing.
            if (name != SmartDetectionParameterName.BaselineNoiseTimeWindow)
            {
                return null;
            }

            IType type;
            TryGetChromelType(PropertyNumericRangeParameterValue, name.ToString(), fieldCollection,
                SmartDetectionDefaults.Instance, false, out type);
            return type as ITypeNumericRange;
        }

        /// <summary>
        /// With a field collection, only that collection is searched, and a missing mapping gives
        /// false with no fallback. Without one, the defaults' table is used and cloning is forced,
        /// so callers never receive the shared default type instance. Returns whether a type was
        /// found.
        /// </summary>
        private static bool TryGetChromelType(string mappingName, string key, IFieldCollection fieldCollection,
            IDefaultTypes defaultTypes, bool cloneType, out IType type)
        {
            type = null;
            ReadOnlyDictionary<string, IType> fieldDefinitions = null;
            if (fieldCollection != null)
            {
                if (fieldCollection.Contains(mappingName))
                {
                    IField field = fieldCollection[mappingName];
                    fieldDefinitions = field.TypeDefinitionCollection;
                }
            }
            else
            {
                // Overrides the cloneType argument for the defaults path.
                cloneType = true;
                defaultTypes.FieldTypes.TryGetValue(mappingName, out fieldDefinitions);
            }

            if (fieldDefinitions != null)
            {
                fieldDefinitions.TryGetValue(key, out type);
            }

            if (cloneType && type != null)
            {
                type = (IType)type.Clone();
            }

            return type != null;
        }

        /// <summary>
        /// Null while the setting is not attached to a list.
        /// </summary>
        private IFieldCollection FieldCollection
        {
            get
            {
                var list = Parent;
                return list == null ? null : list.FieldCollection;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this setting is identically to and is the first match of an initial setting
        /// for all channels and across the whole chromatogram.
        /// </summary>
        public bool IsInitialDefaultSetting
        {
            // Example: if a list holds two BaselineType settings that both apply to all channels,
            // sample types and retention times, only the one enumerated first returns true.
            get { return Parent != null && IsInitialForAllChromatograms(this) && ReferenceEquals(this, Parent.FirstOrDefault(s => s.ParameterName == ParameterName && IsInitialForAllChromatograms(s))); }
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(NumericValue));
                m_KnownTypeList.Add(typeof(NumericRange));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Delegates to the copy constructor, which clones the range and refreshes the effective
        /// value.
        /// </summary>
        public override object Clone()
        {
            return new SmartDetectionSetting(this);
        }

        /// <summary>
        /// After the base attaches to the list, ParameterValue and RetentionTime are retyped to
        /// match the current name.
        /// </summary>
        protected override void ApplyParent(IDetectionSettingListBase list, bool cloneTypes)
        {
            base.ApplyParent(list, cloneTypes);

            if (ParameterName == SmartDetectionParameterName.Custom)
            {
                (ParameterValue as NumericValue).ChangeType(new TypeNumeric(true, true), true, false);
                (RetentionTime as NumericValue).ChangeType(GetRetentionTimeType(""), true, false);
            }
            else
            {
                (ParameterValue as NumericValue).ChangeType(ProcessingMethod.GetChromelType(
                    PropertyParameterValue, ParameterName.ToString(), list.FieldCollection,
                    SmartDetectionDefaults.Instance, cloneTypes), true, false);
                (RetentionTime as NumericValue).ChangeType(GetRetentionTimeType(ParameterName.ToString()), true, false);
            }
        }

        /// <summary>
        /// The checks run in order: load-data mode passes everything, then the base check against
        /// the defaults, then the retention time against its type, then the parameter value against
        /// its type. The first failure returns false.
        /// </summary>
        public override bool IsValid(IDetectionSettingListBase list)
        {
            if (IsInLoadDataMode(list))
            {
                return true;
            }

            if (!IsValid(list, SmartDetectionDefaults.Instance))
            {
                return false;
            }

            var fieldCollection = list == null ? null : list.FieldCollection;

            IType chromelType;
            // A missing retention time type fails validation, the same as a value outside that
            // type.
            if (!TryGetRetentionTimeType(fieldCollection, ParameterName, out chromelType) || !IsValid(chromelType, RetentionTime, null, false))
            {
                return false;
            }

            if (!TryGetParameterValueType(fieldCollection, ParameterName, out chromelType))
            {
                return false;
            }
            // The invariant format is cloned before UseNames is turned off, so the shared instance
            // stays unchanged.
            var fc = (FormatInfo.InvariantCultureFormat.Clone() as FormatInfo);
            fc.UseNames = false;
            // The last argument is true only for Custom, whose value type is the untyped
            // TypeNumeric.
            if (!IsValid(chromelType, ParameterValue, fc, ParameterName == SmartDetectionParameterName.Custom))
            {
                return false;
            }

            return true;
        }

        protected override void InitializeDetectionSetting(IFieldCollection fieldCollection)
        {
            base.InitializeDetectionSetting(fieldCollection);

            // New settings start as the first parameter the defaults give types for (the baseline
            // type), with the value and retention time types looked up for that kind.
            m_ParameterName.Value = SmartDetectionParameterName.BaselineType;

            // fieldCollection may be null here, in which case the lookup falls back to the
            // defaults.
            var chromelType = ProcessingMethod.GetChromelType(PropertyParameterValue, ParameterName.ToString(), fieldCollection,
                SmartDetectionDefaults.Instance, false);
            ParameterValue = new NumericValue(chromelType as ITypeNumeric);

            // Uses the string overload, so BaselineType resolves to the general retention-time
            // key.
            chromelType = GetRetentionTimeType(fieldCollection, ParameterName.ToString());
            RetentionTime = new NumericValue(chromelType as ITypeNumeric);
        }

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Requires a parent list; each field is found by its property-name key in that list's
            // collection.
            var fieldCollection = (Parent as IDetectionSettingListBase).FieldCollection;
            WriteFormattedFieldProperty(target, fieldCollection[PropertyRetentionTime], RetentionTime);
            WriteFormattedFieldProperty(target, fieldCollection[PropertyChannel], Channel);
            WriteFormattedFieldProperty(target, fieldCollection[PropertySampleType], SampleType);
            // The parameter name is written in its localized form, not as the enum text.
            WriteFormattedFieldProperty(target, fieldCollection[PropertyParameterName], ParameterName.ToLocalizedString());
            // Writes the effective value, so the output shows the range for
            // BaselineNoiseTimeWindow and the numeric value for other names.
            WriteFormattedParameterProperty(target, BindableEffectiveParameterValue);
        }

        /// <summary>
        /// Adds the name and the range bounds to whatever the base hashes. When there is no range,
        /// a null object is written instead, so a missing range hashes differently from one with
        /// bounds.
        /// </summary>
        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            writer.WriteEnum(ParameterName);
            if (m_NumericRangeParameterValue != null)
            {
                writer.WriteDouble(m_NumericRangeParameterValue.MinimumValue);
                writer.WriteDouble(m_NumericRangeParameterValue.MaximumValue);
            }
            else
            {
                writer.WriteObject(null);
            }
        }

        /// <summary>
        /// Handlers are removed before the range field is overwritten directly and added back
        /// afterwards, so events follow the deserialized objects. The effective value is then
        /// re-chosen using the name as it stands after base.ReadFrom.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            UnHookEventNotifications();
            m_NumericRangeParameterValue =
                source.ReadKnownObject<NumericRange>(SerializationNameNumericRangeParameterValue,
                    false);
            UpdateEffectiveParameterValue();
            HookUpEventNotifications();
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            // The range is written only when present, matching the entry that ReadFrom reads back.
            if (m_NumericRangeParameterValue != null)
            {
                target.WriteObject(SerializationNameNumericRangeParameterValue, m_NumericRangeParameterValue);
            }
        }

        /// <summary>
        /// The three names that have their own retention-time key map to
        /// KnownAlgorithmVersions.Smart72SR3; every other name maps to Initial.
        /// </summary>
        public static Version GetMinimumAlgorithmVersion(SmartDetectionParameterName parameterName)
        {
            switch (parameterName)
            {
                case SmartDetectionParameterName.CobraSmoothingWidth:
                case SmartDetectionParameterName.BaselineNoiseTimeWindow:
                case SmartDetectionParameterName.ConsiderVoidPeak:
                    return KnownAlgorithmVersions.Smart72SR3;
                default:
                    return KnownAlgorithmVersions.Initial;
            }
        }

        /// <summary>
        /// Initial settings sort before non-initial ones, and two non-initial settings compare as
        /// equal. Among initial settings, the lower enum value comes first, and for the same name
        /// the all-chromatograms setting comes first. Example: x is an initial CobraSmoothingWidth
        /// and y is not initial, so the result is -1.
        /// </summary>
        public static int CompareSettings(ISmartDetectionSetting x, ISmartDetectionSetting y)
        {
            var isInitialSettingX = IsInitialSetting(x);
            var isInitialSettingY = IsInitialSetting(y);

            if (!isInitialSettingX && !isInitialSettingY)
            {
                return 0;
            }
            if (!isInitialSettingY)
            {
                // Reaching this line means at least one setting is initial, so here x is initial
                // and y is not.
                return -1;
            }
            if (!isInitialSettingX)
            {
                return 1;
            }

            if (x.ParameterName != y.ParameterName)
            {
                // Math.Sign reduces the enum difference to -1, 0 or 1.
                return Math.Sign((int)x.ParameterName - (int)y.ParameterName);
            }

            var isInitialForAllChromatogramsX = IsInitialForAllChromatograms(x);
            var isInitialForAllChromatogramsY = IsInitialForAllChromatograms(y);

            if (isInitialForAllChromatogramsX == isInitialForAllChromatogramsY)
            {
                return 0;
            }
            if (isInitialForAllChromatogramsX)
            {
                return -1;
            }
            return 1;
        }

        public static bool IsInitialForAllChromatograms(ISmartDetectionSetting setting)
        {
            // True only when the channel equals "All_Channels" ignoring case and both the sample
            // type and the retention time are exactly -1.
            return StringComparer.OrdinalIgnoreCase.Equals(setting.Channel.Value, "All_Channels") &&
                setting.SampleType.Value == -1d && setting.RetentionTime.Value == -1d;
        }

        private static bool IsInitialSetting(ISmartDetectionSetting setting)
        {
            // Only these three names can be initial, and only when their retention time is exactly
            // -1; any other name returns false.
            if ((setting.ParameterName == SmartDetectionParameterName.BaselineNoiseTimeWindow)
                || (setting.ParameterName == SmartDetectionParameterName.CobraSmoothingWidth)
                || (setting.ParameterName == SmartDetectionParameterName.ConsiderVoidPeak))
            {
                return setting.RetentionTime.Value == -1d;
            }

            return false;
        }

        [Browsable(false)]
        public IBaselineNoiseRange BaselineNoiseRange
        {
            get
            {
                // Created on first access, and only for BaselineNoiseTimeWindow; for any other
                // name the getter returns null.
                if (m_BaselineNoiseRange == null
                    && ParameterName == SmartDetectionParameterName.BaselineNoiseTimeWindow)
                {
                    m_BaselineNoiseRange = new BaselineNoiseRangeInterface(this);
                }
                return m_BaselineNoiseRange;
            }
        }

        /// <summary>
        /// Detaches the adapter from the range so a discarded adapter stops reacting; the next
        /// BaselineNoiseRange access builds a fresh one.
        /// </summary>
        private void ReleaseBaselineNoiseRange()
        {
            if (m_BaselineNoiseRange != null)
            {
                m_BaselineNoiseRange.UnhookEvents();
                m_BaselineNoiseRange = null;
            }
        }

        private BaselineNoiseRangeInterface m_BaselineNoiseRange;

        private class BaselineNoiseRangeInterface
            : IDetectionSettingBaselineNoiseRange
        {
            /// <summary>
            /// Set for the length of a copy, so the change events caused by that copy do not
            /// trigger a copy in the other direction.
            /// </summary>
            private enum SynchronizationDirection
            {
                None,
                ToSetting = 1,
                FromSetting = 2
            }

            private SynchronizationDirection m_SynchronizationDirection;
            private bool m_AutoRange;
            /// <summary>
            /// The range that the adapter listens to, taken from EffectiveParameterValue when the
            /// adapter is built.
            /// </summary>
            private readonly INumericRange m_NumericRange;

            public event PropertyChangedEventHandler PropertyChanged;

            public INumericValue StartTime { get; private set; }
            public INumericValue EndTime { get; private set; }

            public bool AutoRange
            {
                get { return m_AutoRange; }
                set
                {
                    // Any change is pushed to the setting: on writes -1 to both bounds, off writes
                    // the current start and end times.
                    if (value != m_AutoRange)
                    {
                        m_AutoRange = value;
                        CopyToSetting();
                    }
                }
            }

            private readonly SmartDetectionSetting m_DetectionSetting;

            public BaselineNoiseRangeInterface(SmartDetectionSetting detectionSetting)
            {
                m_DetectionSetting = detectionSetting;
                // The cast needs the setting's effective value to be a range, which the
                // BaselineNoiseRange getter ensures by building the adapter only for
                // BaselineNoiseTimeWindow.
                m_NumericRange = (INumericRange)detectionSetting.EffectiveParameterValue;

                var cykType = (ITypeNumericRange)detectionSetting.EffectiveParameterValue.ChromeleonType;
                // Start and end times take their limits, digits and unit from the range type, use
                // its default minimum and maximum, and get an empty discrete-value collection.
                var type = new TypeNumeric(cykType.Range, cykType.DefaultMinimum, cykType.Digits, cykType.DefaultUnit, new DiscreteValueCollection<double>(),
                                                      cykType.AllowNullValue, cykType.IsValueReadOnly);
                StartTime = new NumericValue(type) { Value = 0.0 };

                cykType = (ITypeNumericRange)detectionSetting.EffectiveParameterValue.ChromeleonType;
                type = new TypeNumeric(cykType.Range, cykType.DefaultMaximum, cykType.Digits, cykType.DefaultUnit, new DiscreteValueCollection<double>(),
                                                      cykType.AllowNullValue, cykType.IsValueReadOnly);
                EndTime = new NumericValue(type) { Value = 1.0 }; 

                // Replaces the 0.0 and 1.0 placeholders with the setting's bounds, unless the
                // range is in auto mode.
                CopyFromSetting();

                // Handlers are attached only after the first copy, so filling the values cannot
                // push them back to the setting.
                StartTime.PropertyChanged += OnStartTimePropertyChanged;
                EndTime.PropertyChanged += OnEndTimePropertyChanged;

                m_NumericRange.PropertyChanged += OnSettingRangePropertyChanged;
            }

            /// <summary>
            /// Only the range subscription is removed; the start and end values belong to this
            /// adapter.
            /// </summary>
            public void UnhookEvents()
            {
                    m_NumericRange.PropertyChanged -= OnSettingRangePropertyChanged;
            }

            private void OnSettingRangePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
            {
                // Reacts only to BindingValue changes, and only when no copy is in progress.
                if (m_SynchronizationDirection == SynchronizationDirection.None && (propertyChangedEventArgs.PropertyName == "BindingValue"))
                {
                    CopyFromSetting();
                }
            }

            private void OnStartTimePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Example: start raised to 5 while end is 3 moves end to 5, which raises the end
                // handler as well. A null on either side skips the clamp.
                if ((EndTime.Value < StartTime.Value) && EndTime.Value != null && StartTime.Value != null)
                {
                    EndTime.Value = StartTime.Value;
                }
                // In auto mode, edits to the times are not written to the setting.
                if (!AutoRange && m_SynchronizationDirection == SynchronizationDirection.None)
                {
                    CopyToSetting();
                }
            }

            private void OnEndTimePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // The mirror of the start clamp: an end below start pulls start down to the same
                // value.
                if ((EndTime.Value < StartTime.Value) && EndTime.Value != null && StartTime.Value != null)
                {
                    StartTime.Value = EndTime.Value;
                }
                if (!AutoRange && m_SynchronizationDirection == SynchronizationDirection.None)
                {
                    CopyToSetting();
                }
            }

            private void OnPropertyChanged(string property)
            {
                PropertyChangedEventHandler propertyChanged = PropertyChanged;
                if (propertyChanged != null)
                {
                    propertyChanged(this, new PropertyChangedEventArgs(property));
                }
            }

            private void CopyToSetting()
            {
                if (m_DetectionSetting.ParameterName != SmartDetectionParameterName.BaselineNoiseTimeWindow)
                {
                    return;
                }

                try
                {
                    // Setting the direction suppresses OnSettingRangePropertyChanged while
                    // SetRange runs; finally resets it even if SetRange throws.
                    m_SynchronizationDirection = SynchronizationDirection.ToSetting;
                    var rng = (INumericRange)m_DetectionSetting.EffectiveParameterValue;
                    if (AutoRange)
                    {
                        // Auto mode is stored as -1 for both bounds, which CopyFromSetting reads
                        // back as auto because a bound is negative.
                        rng.SetRange(-1.0, -1.0);
                    }
                    else
                    {
                        rng.SetRange(StartTime.Value, EndTime.Value);
                    }
                }
                finally
                {
                    m_SynchronizationDirection = SynchronizationDirection.None;
                }
            }

            private void CopyFromSetting()
            {
                if (m_DetectionSetting.ParameterName != SmartDetectionParameterName.BaselineNoiseTimeWindow)
                {
                    return;
                }

                try
                {
                    m_SynchronizationDirection = SynchronizationDirection.FromSetting;

                    var rng = (INumericRange)m_DetectionSetting.EffectiveParameterValue;
                    // Example: bounds (-1, -1) give auto, and the times keep their values; bounds
                    // (2, 8) turn auto off and set start to 2 and end to 8. The field is written
                    // directly to skip the AutoRange setter, which would copy back to the setting.
                    m_AutoRange = rng.MinimumValue < 0.0 || rng.MaximumValue < 0.0;
                    if (!AutoRange)
                    {
                        // The time handlers still run their clamping here, but the FromSetting
                        // direction stops them from copying to the setting.
                        StartTime.Value = rng.MinimumValue;
                        EndTime.Value = rng.MaximumValue;
                    }
                }
                finally
                {
                    m_SynchronizationDirection = SynchronizationDirection.None;
                }
            }

            public ISmartDetectionSetting DetectionSetting
            {
                get { return m_DetectionSetting; }
            }
        }
    }
}
