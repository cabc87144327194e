/*
 * Models which components of a standard injection are left out of a calibration, and on which
 * channels, and how that is stored, hashed and applied to a processing method.
 * CalibrationCondition keeps a dictionary from ComponentRestriction to ChannelRestriction, derives
 * its State from it, and raises property changes whenever the dictionary changes. Stored data is
 * first read into a CalibrationConditionCache, keyed only by the components' ids. Those keys
 * become live restrictions once a processing method is available, and restrictions of components
 * the method lacks are dropped. CalibrationSetting and CalibrationSettingList pass conditions and
 * standard injections on to data binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Which components of a standard injection do not take part in the calibration, each with the
    /// channels it is disabled on. No restriction: the standard calibrates every component; a
    /// restriction of all components on all channels: the standard is disabled.
    /// </summary>
    [CmDataContract]
    public class CalibrationCondition : ICalibrationCondition, ICmSerializable, ICmFormattedSerializable, IHashable
    {
        /// <summary>
        /// These are the names of the stored values. CalibrationConditionCache reads and writes the
        /// same names, so both sides must change together.
        /// </summary>
        internal const string RestrictionId = "Restriction";
        internal const string AllComponentsId = "AllComponents";
        internal const string ComponentCopiedId = "ComponentCopiedId";
        internal const string ComponentRelativeId = "ComponentRelativeId";
        internal const string AllChannelsId = "AllChannels";
        internal const string ChannelsId = "Channels";

        /// <summary>
        /// The constructor hooks this dictionary's change and clear events, so every edit raises
        /// PropertyChanged for the dictionary and for State.
        /// </summary>
        private readonly RestrictionDictionary m_DisabledChannelsPerComponent = new RestrictionDictionary();

        public CalibrationCondition()
        {
            m_DisabledChannelsPerComponent.DictionaryChanged += OnRestrictionsChanged;
            m_DisabledChannelsPerComponent.DictionaryCleared += OnRestrictionsChanged;
        }

        /// <summary>
        /// A copy of the condition for another processing method: restrictions of components refer to
        /// the components of that method with the same copied id (restrictions of components it does not
        /// have are left out).
        /// </summary>
        internal CalibrationCondition(CalibrationCondition other, IProcessingMethod method)
            : this()
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            // If the method is null or has no components, only the all-components restriction is
            // copied.
            foreach (var restriction in other.DisabledChannelsPerComponent)
            {
                IComponentRestriction component;
                if (restriction.Key.AllComponents)
                {
                    component = ComponentRestriction.All;
                }
                else
                {
                    // Components are matched by copied id, not by reference, because the other
                    // condition's components belong to another method.
                    IComponent target = method?.Components?.FirstOrDefault(c => c.CopiedId == restriction.Key.Component.CopiedId);
                    if (target == null)
                    {
                        continue;
                    }
                    component = new ComponentRestriction(target);
                }
                // The channels go into a new ChannelRestriction, so editing one condition's
                // channels leaves the other's unchanged. Adding raises the change events that
                // this() hooked.
                m_DisabledChannelsPerComponent.Add(component, new ChannelRestriction(restriction.Value));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IRestrictionDictionary DisabledChannelsPerComponent
        {
            get { return m_DisabledChannelsPerComponent; }
        }

        public CalibrationConditionState State
        {
            get
            {
                // With no restrictions at all, every component calibrates.
                if (m_DisabledChannelsPerComponent.Count == 0)
                {
                    return CalibrationConditionState.Enabled;
                }
                IChannelRestriction all;
                // The condition counts as disabled only when the all-components key covers all
                // channels. A channel list on all components, or all channels on single
                // components, still counts as enabled with restrictions.
                if (m_DisabledChannelsPerComponent.TryGetValue(ComponentRestriction.All, out all) && all.AllChannels)
                {
                    return CalibrationConditionState.Disable;
                }
                return CalibrationConditionState.EnabledWithRestrictions;
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // Reading goes through the cache because the stored keys are only ids. They become
            // components only once the processing method is known from the source's conditions.
            var cache = new CalibrationConditionCache();
            cache.ReadFrom(source);
            // If the defined value is not a processing method, this is null and only
            // all-components restrictions survive.
            var method = source.Conditions.GetDefinedValue(Calibration.CalibrationProcessingMethod) as IProcessingMethod;
            // The dictionary is cleared first, so reading replaces any earlier restrictions;
            // clearing also raises the change events.
            m_DisabledChannelsPerComponent.Clear();
            foreach (var restriction in cache.DisabledChannelsPerComponent)
            {
                var component = new ComponentRestriction(restriction.Key, method);
                // A key whose copied id matches no component of the method is dropped.
                if (component.AllComponents || component.Component != null)
                {
                    m_DisabledChannelsPerComponent.Add(component, restriction.Value);
                }
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // Each restriction gets its own sub target, with the same names
            // CalibrationConditionCache.ReadFrom reads. For the all-components key, the ids are
            // written as neutral values instead of being read from a component.
            foreach (var restriction in m_DisabledChannelsPerComponent)
            {
                var restrictionTarget = target.AddSubTarget(RestrictionId);
                restrictionTarget.WriteBoolean(AllComponentsId, restriction.Key.AllComponents);
                restrictionTarget.WriteGuid(ComponentCopiedId, restriction.Key.AllComponents ? Guid.Empty : restriction.Key.Component.CopiedId);
                restrictionTarget.WriteInteger(ComponentRelativeId, restriction.Key.AllComponents ? 0 : restriction.Key.Component.RelativeId);
                restrictionTarget.WriteBoolean(AllChannelsId, restriction.Value.AllChannels);
                // The channels are written as a new list, not as the observable collection itself.
                restrictionTarget.WriteObject(ChannelsId, restriction.Value.ChannelList.ToList());
            }
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // This is the human-readable form: the state first, then one property per restriction,
            // named after its component, with the channels comma-separated.
            target.WriteProperty("State", State.ToLocalizedString());
            foreach (var restriction in m_DisabledChannelsPerComponent)
            {
                string component = restriction.Key.AllComponents ? "All Components" : restriction.Key.Component.Name.ToString();
                string channels = restriction.Value.AllChannels ? "All Channels" : string.Join(", ", restriction.Value.ChannelList);
                target.WriteProperty(component, channels);
            }
        }

        /// <summary>
        /// The restrictions ordered by the copied ids of their components (all components first), so
        /// that the hash does not depend on the order they were made in.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            foreach (var restriction in m_DisabledChannelsPerComponent.OrderBy(r => r.Key.AllComponents ? Guid.Empty : r.Key.Component.CopiedId))
            {
                writer.WriteBool(restriction.Key.AllComponents);
                writer.WriteGuid(restriction.Key.AllComponents ? Guid.Empty : restriction.Key.Component.CopiedId);
                writer.WriteBool(restriction.Value.AllChannels);
                // Channels are sorted ordinally, so the same set of channels hashes alike whatever
                // order it was entered in.
                foreach (string channel in restriction.Value.ChannelList.OrderBy(c => c, StringComparer.Ordinal))
                {
                    writer.WriteString(channel);
                }
            }
        }

        private void OnRestrictionsChanged(object sender, EventArgs e)
        {
            // Both events are raised because any change to the restrictions can change the derived
            // State.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisabledChannelsPerComponent)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
        }
    }

    /// <summary>
    /// The component a restriction of a calibration condition is for, or all components. Equal
    /// restrictions (by the id of their component) stand for the same key.
    /// </summary>
    public class ComponentRestriction : IComponentRestriction
    {
        /// <summary>The restriction of all components.</summary>
        public static readonly ComponentRestriction All = new ComponentRestriction();

        /// <summary>
        /// Equals and GetHashCode both delegate to this one comparer, so they stay consistent for
        /// dictionary keys.
        /// </summary>
        private static readonly ComponentRestrictionEqualityComparer s_Comparer = new ComponentRestrictionEqualityComparer();

        /// <summary>
        /// Only the static All instance is built this way; its Component stays null.
        /// </summary>
        private ComponentRestriction()
        {
            AllComponents = true;
        }

        /// <summary>
        /// A single-component restriction must name its component, so restrictions built this way
        /// always have one.
        /// </summary>
        public ComponentRestriction(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }
            Component = component;
        }

        /// <summary>
        /// The restriction a stored restriction stands for in the processing method: all components,
        /// or the component of the method with its copied id (none where the method has no such
        /// component).
        /// </summary>
        public ComponentRestriction(IComponentRestrictionCache cache, IProcessingMethod method)
        {
            if (cache == null)
            {
                throw new ArgumentNullException(nameof(cache));
            }
            AllComponents = cache.AllComponents;
            // With no method or no component list, Component stays null.
            // CalibrationCondition.ReadFrom checks for that and drops such a restriction.
            if (!AllComponents && method != null && method.Components != null)
            {
                Component = method.Components.FirstOrDefault(c => c.CopiedId == cache.CopiedId);
            }
        }

        public bool AllComponents { get; private set; }

        public IComponent Component { get; private set; }

        public override bool Equals(object obj)
        {
            // Any IComponentRestriction can compare equal to this one, not only instances of this
            // class.
            var other = obj as IComponentRestriction;
            return other != null && s_Comparer.Equals(this, other);
        }

        public override int GetHashCode()
        {
            return s_Comparer.GetHashCode(this);
        }
    }

    /// <summary>The channels a component is disabled on: all channels, or those listed.</summary>
    public class ChannelRestriction : IChannelRestriction
    {
        private readonly ObservableCollection<string> m_ChannelList;

        private bool m_AllChannels;

        /// <summary>
        /// Creates a restriction with an empty channel list.
        /// </summary>
        public ChannelRestriction(bool allChannels)
            : this(allChannels, null)
        {
        }

        public ChannelRestriction(IList<string> channels)
            : this(false, channels)
        {
        }

        /// <summary>
        /// The other restriction's channels are copied into a new list, so the two never share one.
        /// </summary>
        public ChannelRestriction(IChannelRestriction other)
            : this(other.AllChannels, other.ChannelList)
        {
        }

        private ChannelRestriction(bool allChannels, IEnumerable<string> channels)
        {
            m_AllChannels = allChannels;
            // A null channel sequence becomes an empty list.
            m_ChannelList = new ObservableCollection<string>(channels ?? Enumerable.Empty<string>());
            // List edits are forwarded as a change of ChannelList, so observers of the restriction
            // also see changes to its channels.
            m_ChannelList.CollectionChanged += OnChannelListChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool AllChannels
        {
            get { return m_AllChannels; }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (m_AllChannels != value)
                {
                    m_AllChannels = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AllChannels)));
                }
            }
        }

        public IList<string> ChannelList
        {
            get { return m_ChannelList; }
        }

        private void OnChannelListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ChannelList)));
        }
    }

    /// <summary>
    /// A restriction as stored: of all components, or of the component with the copied id (and,
    /// in older data, the relative id).
    /// </summary>
    public interface IComponentRestrictionCache
    {
        bool AllComponents { get; }

        Guid CopiedId { get; }

        int RelativeId { get; }
    }

    public class ComponentRestrictionCache : IComponentRestrictionCache
    {
        /// <summary>The stored restriction of all components.</summary>
        public static readonly ComponentRestrictionCache All = new ComponentRestrictionCache(Guid.Empty, 0, true);

        public ComponentRestrictionCache(Guid copiedId, int relativeId)
            : this(copiedId, relativeId, false)
        {
        }

        /// <summary>
        /// The flag is set only through All; the public constructor always makes a single-component
        /// key.
        /// </summary>
        private ComponentRestrictionCache(Guid copiedId, int relativeId, bool allComponents)
        {
            CopiedId = copiedId;
            RelativeId = relativeId;
            AllComponents = allComponents;
        }

        public bool AllComponents { get; private set; }

        public Guid CopiedId { get; private set; }

        public int RelativeId { get; private set; }

        /// <summary>A copied id left empty by older data becomes the one of the relative id.</summary>
        internal void FixCopiedIdReference()
        {
            // Only a single-component key with no copied id and a positive relative id is
            // converted. The all-components key, and keys that already have a copied id, are left
            // as they are.
            if (!AllComponents && CopiedId == Guid.Empty && RelativeId > 0)
            {
                CopiedId = CopiedIdConversions.RelativeId2CopiedId(RelativeId);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as IComponentRestrictionCache;
            // All-components keys equal each other whatever ids they carry. Single-component keys
            // compare by copied id only, so the relative id never makes two keys differ.
            return other != null && other.AllComponents == AllComponents && (AllComponents || other.CopiedId == CopiedId);
        }

        public override int GetHashCode()
        {
            // This matches Equals: all all-components keys share one hash, and the relative id is
            // left out.
            return AllComponents ? 1 : CopiedId.GetHashCode();
        }
    }

    /// <summary>
    /// A calibration condition as stored, before the processing method's injections and components
    /// are there to refer to: keyed by the components' copied ids.
    /// </summary>
    public interface ICalibrationConditionCache
    {
        IDictionary<IComponentRestrictionCache, IChannelRestriction> DisabledChannelsPerComponent { get; }
    }

    [CmDataContract]
    public class CalibrationConditionCache : ICalibrationConditionCache, ICmSerializable
    {
        private readonly Dictionary<IComponentRestrictionCache, IChannelRestriction> m_DisabledChannelsPerComponent = new Dictionary<IComponentRestrictionCache, IChannelRestriction>();

        public IDictionary<IComponentRestrictionCache, IChannelRestriction> DisabledChannelsPerComponent
        {
            get { return m_DisabledChannelsPerComponent; }
        }

        /// <summary>Reads what a <see cref="CalibrationCondition"/> writes.</summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            m_DisabledChannelsPerComponent.Clear();
            // Only sub sources named as a restriction are read. Every value is optional, so
            // missing ones keep their defaults.
            foreach (var sub in source.SubSources.Where(s => s.Name == CalibrationCondition.RestrictionId))
            {
                bool allComponents, allChannels;
                Guid copiedId;
                int relativeId;
                sub.ReadBoolean(CalibrationCondition.AllComponentsId, out allComponents, false);
                sub.ReadGuid(CalibrationCondition.ComponentCopiedId, out copiedId, false);
                sub.ReadInteger(CalibrationCondition.ComponentRelativeId, out relativeId, false);
                sub.ReadBoolean(CalibrationCondition.AllChannelsId, out allChannels, false);
                var channels = sub.ReadKnownObject<List<string>>(CalibrationCondition.ChannelsId, false) ?? new List<string>();
                // The all-components flag takes precedence over any ids stored with it.
                IComponentRestrictionCache key = allComponents ? ComponentRestrictionCache.All : new ComponentRestrictionCache(copiedId, relativeId);
                // The indexer is used instead of Add, so a later restriction with an equal key
                // replaces an earlier one rather than throwing. When all channels are disabled,
                // the stored channel list is dropped.
                m_DisabledChannelsPerComponent[key] = allChannels ? new ChannelRestriction(true) : new ChannelRestriction(channels);
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            foreach (var restriction in m_DisabledChannelsPerComponent)
            {
                var restrictionTarget = target.AddSubTarget(CalibrationCondition.RestrictionId);
                restrictionTarget.WriteBoolean(CalibrationCondition.AllComponentsId, restriction.Key.AllComponents);
                // Unlike CalibrationCondition.WriteTo, this writes the key's ids exactly as held,
                // also for the all-components key.
                restrictionTarget.WriteGuid(CalibrationCondition.ComponentCopiedId, restriction.Key.CopiedId);
                restrictionTarget.WriteInteger(CalibrationCondition.ComponentRelativeId, restriction.Key.RelativeId);
                restrictionTarget.WriteBoolean(CalibrationCondition.AllChannelsId, restriction.Value.AllChannels);
                restrictionTarget.WriteObject(CalibrationCondition.ChannelsId, restriction.Value.ChannelList.ToList());
            }
        }

        /// <summary>Gives the stored restrictions of older data the copied ids of their relative ids.</summary>
        internal void FixCopiedIdReferences()
        {
            // The keys are rebuilt because fixing a copied id changes a key's hash, and a key
            // changed in place would sit in the wrong bucket. The entries are copied out first,
            // then cleared and re-added. If two keys end up with the same copied id, the later
            // entry wins.
            var restrictions = m_DisabledChannelsPerComponent.ToList();
            m_DisabledChannelsPerComponent.Clear();
            foreach (var restriction in restrictions)
            {
                (restriction.Key as ComponentRestrictionCache)?.FixCopiedIdReference();
                m_DisabledChannelsPerComponent[restriction.Key] = restriction.Value;
            }
        }
    }

    /// <summary>A calibration that keeps the conditions it read until the injections they are for are there.</summary>
    public interface ISupportCalibrationConditionCache
    {
        IDictionary<Guid, ICalibrationConditionCache> ConditionCache { get; }
    }

    /// <summary>A standard injection taking part in the calibration of an injection, with its condition.</summary>
    public class CalibrationSetting : ICalibrationSetting
    {
        private ICalibrationCondition m_Condition;

        /// <summary>
        /// A null condition is allowed; the setting then forwards no condition changes.
        /// </summary>
        public CalibrationSetting(IInjection injection, ICalibrationCondition condition)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }
            Injection = injection;
            Condition = condition;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Bindable(true)]
        public IInjection Injection { get; private set; }

        public ICalibrationCondition Condition
        {
            get { return m_Condition; }
            internal set
            {
                // Assigning the same instance again raises nothing.
                if (ReferenceEquals(m_Condition, value))
                {
                    return;
                }
                // The old condition is unhooked before the new one is hooked, so the setting
                // listens to only one condition at a time.
                if (m_Condition != null)
                {
                    m_Condition.PropertyChanged -= OnConditionPropertyChanged;
                }
                m_Condition = value;
                if (m_Condition != null)
                {
                    m_Condition.PropertyChanged += OnConditionPropertyChanged;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Condition)));
            }
        }

        private void OnConditionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The condition's change is wrapped with the condition as its source, so a binding can
            // tell which nested property changed.
            PropertyChanged?.Invoke(this, new NestedPropertyChangedEventArgs(nameof(Condition), sender, e));
        }
    }

    /// <summary>
    /// The standards calibrating an injection, as a list a table binds to: the injections' properties
    /// (fields named "Injection_" and the property) and the state of their conditions.
    /// </summary>
    public class CalibrationSettingList : ExtendedBindingList<ICalibrationSetting>, ICalibrationSettingList
    {
        private const string InjectionFieldPrefix = "Injection_";

        /// <summary>
        /// This guards the lazy creation of the shared default field collection against concurrent
        /// first use.
        /// </summary>
        private static readonly object s_SyncRoot = new object();

        private static FieldCollection s_DefaultFieldCollection;

        /// <summary>
        /// Each list gets its own clone, so editing one list's fields leaves the defaults and every
        /// other list unchanged.
        /// </summary>
        private readonly IFieldCollection m_FieldCollection = DefaultFieldCollection.Clone() as IFieldCollection;

        /// <summary>The fields of the list: the properties of the injections and the state of their conditions.</summary>
        public static IFieldCollection DefaultFieldCollection
        {
            get
            {
                lock (s_SyncRoot)
                {
                    if (s_DefaultFieldCollection == null)
                    {
                        var fields = new FieldCollection();
                        foreach (IField sampleField in SampleDefaults.OriginalPropertyFields)
                        {
                            // Each sample property field is copied under the prefixed mapping
                            // name, keeping its names and types.
                            fields.Add(new Field(InjectionFieldPrefix + sampleField.MappingName, sampleField.ShortName, sampleField.LongName, sampleField.TypeDefinitionCollection));
                        }
                        fields.Add(new Field("State", "State", "Calibration State"));
                        s_DefaultFieldCollection = fields;
                    }
                    return s_DefaultFieldCollection;
                }
            }
        }

        [Browsable(false)]
        public IFieldCollection FieldCollection
        {
            get { return m_FieldCollection; }
        }

        /// <summary>Fills the list with the standards calibrating the injection.</summary>
        public void Update(ICalibration calibration, IInjection injection)
        {
            if (calibration == null)
            {
                throw new ArgumentNullException(nameof(calibration));
            }
            // List events are off while the list is rebuilt, and a single reset follows. Both
            // steps are in the finally block, so even if GenerateCalibrationSettings throws,
            // events come back on and bindings are refreshed.
            RaiseListChangedEvents = false;
            try
            {
                Clear();
                foreach (var setting in calibration.GenerateCalibrationSettings(injection))
                {
                    Add(setting);
                }
            }
            finally
            {
                RaiseListChangedEvents = true;
                ResetBindings();
            }
        }
    }
}
