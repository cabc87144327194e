/*
 * Holds the calibration conditions of a processing method, one per injection, and builds the
 * calibration settings an injection is calibrated against. Conditions that are read are first kept
 * in a cache keyed by copied id. The first read of Conditions turns that cache into a dictionary
 * keyed by live injections, taken from the fixed injection list in Fixed mode or otherwise from
 * the parent sequence, and then empties the cache. GenerateCalibrationSettings picks injections
 * through the fixed list or a mode-specific selector, optionally filters them by column, and
 * reuses one setting object per injection id. Event handlers keep Conditions in step with the
 * fixed list and forward changes as PropertyChanged, which is muted while settings are being
 * generated; serialization, formatted export and hashing all read the same Conditions dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Calibration conditions and settings of a processing method
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class Calibration : ICalibration, ISupportCalibrationConditionCache
    {
        #region Public constants

        /// <summary>
        /// PropertyChanged event for the FixedInjectionList property
        /// </summary>
        public const string PropertyFixedInjectionList = "FixedInjectionList";

        /// <summary>
        /// PropertyChanged event for the Conditions
        /// </summary>
        public const string PropertyConditions = "Conditions";

        /// <summary>
        /// Identifier to retrieve/insert the processing method out of the environment (while loading and storing)
        /// </summary>
        public const string CalibrationProcessingMethod = "CalibrationProcessingMethod";

        #endregion

        #region Private/Internal constants

        #region Serialization IDs

        /// <summary>
        /// Dedicated ID for injections serialization
        /// </summary>
        internal const string SerializationInjectionId = "Key";

        /// <summary>
        /// Dedicated ID for the injection Guid.
        /// </summary>
        internal const string SerializationInjectionGuid = "Guid";

        /// <summary>
        /// Dedicated ID for the calibration condition serialization
        /// </summary>
        internal const string SerializationCalibrationConditionId = "Value";

        /// <summary>
        /// Name for the container object
        /// </summary>
        internal const string SerializationConditionItemId = "CalibrationConditionItem";

        #endregion

        #endregion

        #region Private members
        /// <summary>
        /// CopiedId-to-cache map
        /// </summary>
        private readonly Dictionary<Guid, ICalibrationConditionCache> m_ConditionsCache = new Dictionary<Guid, ICalibrationConditionCache>();

        /// <summary>
        /// InjectionId-to-setting map
        /// </summary>
        private Dictionary<Guid, ICalibrationSetting> m_SettingCache = new Dictionary<Guid, ICalibrationSetting>();

        /// <summary>
        /// True only while GenerateCalibrationSettings runs, so that the conditions it adds do not
        /// raise PropertyChanged through OnConditionsCleared and OnConditionsChanged.
        /// </summary>
        private bool m_GeneratingList;

        /// <summary>
        /// May be null; the fixed lists then return null, Conditions stays empty and
        /// GenerateCalibrationSettings returns an empty list.
        /// </summary>
        private readonly IProcessingMethod m_ProcessingMethod;

        /// <summary>
        /// Stays null until Conditions is first read; until then, loaded data lives only in
        /// m_ConditionsCache.
        /// </summary>
        private NotifyingDictionary<IInjection, ICalibrationCondition> m_Conditions;
        #endregion

        #region Constructor
        /// <summary>
        /// Conditions are not built here; they are built lazily from whatever ReadFrom later puts
        /// into the cache.
        /// </summary>
        internal Calibration(IProcessingMethod method)
        {
            m_ProcessingMethod = method;
            HookUpEvents();
        }

        /// <summary>
        /// Copies the conditions of another calibration onto the injections of a new method. The
        /// calibration mode is read from the source method, but the injections are looked up in the
        /// new one.
        /// </summary>
        internal Calibration(Calibration other, IProcessingMethod method)
        {
            m_ProcessingMethod = method;

            IInjectionList fixedInjectionList = null;
            if (other.ProcessingMethod.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
            {
                // In Fixed mode the conditions belong to the new method's own fixed injection
                // child list.
                fixedInjectionList = ((ChildCollection)method.Children).GetList(typeof(IInjection), ParentChildRelationType.FixedInjectionList) as IInjectionList;
            }
            else
            {
                // In the other modes the injections of the enclosing sequence are used; a method
                // outside a sequence copies no conditions.
                var sequence = method.Parent as ISequence;
                if (sequence != null)
                    fixedInjectionList = sequence.Injections;
            }

            if (fixedInjectionList != null)
            {
                foreach (var cond in other.Conditions)
                {
                    foreach (var inj in fixedInjectionList)
                    {
                        // Injection objects differ between the two methods, so they are matched by
                        // CopiedId; the break stops at the first match, so each source condition
                        // is added at most once.
                        if (inj.CopiedId == cond.Key.CopiedId)
                        {
                            var newCond = new CalibrationCondition(cond.Value as CalibrationCondition, method);

                            // A condition without any disabled channel entries is not copied, the
                            // same rule ReadFrom applies.
                            if (newCond.DisabledChannelsPerComponent.Count > 0)
                            {
                                // This first read of Conditions builds the dictionary from the
                                // still empty cache and subscribes its events before the copied
                                // conditions are added.
                                Conditions.Add(inj, newCond);
                            }
                            break;
                        }
                    }
                }
            }

            // Subscriptions come last, so the fixed-list handler does not react while the copy is
            // still being filled.
            HookUpEvents();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Read by AddToHash to build the field collection it hashes.
        /// </summary>
        public IFieldCollection CalibrationSettingFieldCollection => CalibrationSettingList.DefaultFieldCollection;

        /// <summary>
        /// Looked up again on every access from the method's children, so it always reflects the
        /// current child list; null without a method.
        /// </summary>
        public IInjectionList FixedInjectionList
        {
            get
            {
                if (m_ProcessingMethod != null)
                {
                    return (m_ProcessingMethod.Children as ChildCollection).GetList(typeof(IInjection), ParentChildRelationType.FixedInjectionList) as IInjectionList;
                }
                return null;
            }
        }

        /// <summary>
        /// Looked up in the same way as FixedInjectionList, but with the blank-run relation type.
        /// </summary>
        public IInjectionList FixedInjectionBlankRunList
        {
            get
            {
                if (m_ProcessingMethod != null)
                {
                    return (m_ProcessingMethod.Children as ChildCollection).GetList(typeof(IInjection), ParentChildRelationType.FixedInjectionBlankRunList) as IInjectionList;
                }

                return null;
            }
        }

        /// <inheritdoc />
        public IIdentity LastFixedInjectionsSynchronizationOperator
        {
            // Null when no synchronization timestamp is recorded or the method is not the concrete
            // ProcessingMethod.
            get { return FixedInjectionsSynchronizationTimeStamp?.Operator; }
        }

        /// <inheritdoc />
        public DateTimeOffset? LastFixedInjectionsSynchronizationTime
        {
            get { return FixedInjectionsSynchronizationTimeStamp?.DateTimeOffset; }
        }

        private FixedInjectionsSynchronizationTimeStamp FixedInjectionsSynchronizationTimeStamp
        {
            get
            {
                // Only the concrete ProcessingMethod exposes Data.AdditionalData; any other
                // implementation yields null.
                ProcessingMethod processingMethod = m_ProcessingMethod as ProcessingMethod;
                return processingMethod?.Data.AdditionalData.FixedInjectionsSynchronizationTimeStamp;
            }
        }

        public IDictionary<IInjection, ICalibrationCondition> Conditions
        {
            get
            {
                // Built on first access. Every cached condition whose copied id matches an
                // injection becomes an entry; unmatched ones are lost when the cache is cleared
                // below.
                if (m_Conditions == null)
                {
                    m_Conditions = new NotifyingDictionary<IInjection, ICalibrationCondition>();

                    if (m_ProcessingMethod != null)
                    {
                        IInjectionList fixedInjectionList = null;
                        // Same list choice as in the copy constructor: the fixed child list in
                        // Fixed mode, otherwise the parent sequence's injections.
                        if (m_ProcessingMethod.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
                        {
                            fixedInjectionList = (m_ProcessingMethod.Children as ChildCollection).GetList(typeof(IInjection), ParentChildRelationType.FixedInjectionList) as IInjectionList;
                        }
                        else
                        {
                            var sequence = m_ProcessingMethod.Parent as ISequence;
                            if (sequence != null)
                                fixedInjectionList = sequence.Injections;
                        }

                        if (fixedInjectionList != null)
                        {
                            foreach (var me in m_ConditionsCache)
                            {
                                var cache = me;
                                // Finds the first injection with the cached copied id; null means
                                // that injection no longer exists in the list.
                                IInjection inj = fixedInjectionList.FirstOrDefault<IInjection>(inj2 => inj2.CopiedId == cache.Key);
                                if (inj != null)
                                {
                                    // Rebuilds a live condition from the cache: each component key
                                    // is wrapped in a ComponentRestriction bound to this method,
                                    // and each channel value in a ChannelRestriction.
                                    ICalibrationCondition cond = new CalibrationCondition();

                                    foreach (var each in me.Value.DisabledChannelsPerComponent)
                                    {
                                        IComponentRestriction component = new ComponentRestriction(each.Key, m_ProcessingMethod);
                                        IChannelRestriction channels = new ChannelRestriction(each.Value);
                                        cond.DisabledChannelsPerComponent.Add(component, channels);
                                    }
                                    m_Conditions.Add(inj, cond);
                                }
                            }
                        }
                    }
                    // Events are attached only after the initial fill, so building the dictionary
                    // raises no PropertyChanged.
                    m_Conditions.DictionaryCleared += OnConditionsCleared;
                    m_Conditions.DictionaryChanged += OnConditionsChanged;
                    // Cleared even when no method or list was found; from here on the dictionary
                    // is the only store, and ConditionCache returns an empty map.
                    m_ConditionsCache.Clear();
                }

                return m_Conditions;
            }
        }
        #endregion

        /// <summary>
        /// Walks the audit trail in order and combines two kinds of processing messages.
        /// "DualColumnIDProperty" sets columnId, and "CurrentColumn" records a column per device.
        /// Example: value "D1.2" sets columnId to "D1"; a later CurrentColumn message from device
        /// "D1" with value "C7" stores "C7" and stops the walk, so "C7" is returned.
        /// </summary>
        private static string GetColumnId(IInjection injection)
        {
            //should return the specific column id where the recorded injection belongs to, or else an empty string
            IAuditTrail audit = injection?.AuditTrail;
            if (audit == null)
                return string.Empty;

            var columnId = string.Empty;
            var columns = new Dictionary<string, string>();
            foreach (AuditTrailMessage message in audit.Messages)
            {
                var category = message.Category;
                // A missing retention time counts as -1 and does not stop the walk; only messages
                // before the first one with a positive retention time are considered.
                var retentionTime = message.RetentionTime ?? -1;
                if (retentionTime > 0)
                    break;

                if (category == AuditTrailMessageCategory.UpstreamProcessing
                 || category == AuditTrailMessageCategory.DownstreamProcessing)
                {
                    string propertyName = message.PropertyName;
                    if (string.IsNullOrEmpty(propertyName))
                    {
                        continue;
                    }
                    if (propertyName.Equals("DualColumnIDProperty"))
                    {
                        var propertyValue = message.PropertyValue ?? string.Empty; //like {Dual}.{colId}
                        // Any value that does not split into exactly two parts leaves columnId
                        // unchanged.
                        var dualColumnIds = propertyValue.Split('.');
                        if (dualColumnIds.Length == 2)
                            columnId = dualColumnIds[0];

                        // The dual column's current column was already seen in an earlier message,
                        // so the result is settled.
                        if (columns.ContainsKey(columnId))
                            break;
                    }
                    if (propertyName.Equals("CurrentColumn"))
                    {
                        // A later CurrentColumn message from the same device overwrites the
                        // earlier value.
                        columns[message.Device] = message.PropertyValue;
                        // Stops as soon as the dual column device has reported its column.
                        if (message.Device.Equals(columnId) && !string.IsNullOrEmpty(columnId))
                        {
                            break;
                        }
                    }
                }
            }

            {
                // Preferred result: the column recorded for the dual column device.
                if (columns.TryGetValue(columnId, out string column))
                {
                    return column;
                }

                // Fallback when no dual column id was found and exactly one device reported a
                // column.
                if (string.IsNullOrEmpty(columnId) && columns.Count == 1)
                {
                    return columns.Values.First();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// All CalibrationSetting objects for 'injection' and all its reinjections 
        /// </summary>
        public IList<ICalibrationSetting> GenerateCalibrationSettings(IInjection injection)
        {
            // Returns one setting per selected injection, creating any missing conditions on the
            // way. Repeated calls return the same setting objects, which are taken from
            // m_SettingCache.
            var settings = new List<ICalibrationSetting>();
            if (m_ProcessingMethod != null)
            {
                // Set before Conditions is touched, so the additions below stay silent; each early
                // return clears it again.
                m_GeneratingList = true;

                // A null injection is accepted only in Fixed mode, where the list does not depend
                // on the injection.
                if (injection == null && m_ProcessingMethod.GlobalCalibrationSettings.CalibrationMode != CalibrationMode.Fixed)
                {
                    //let's return empty 
                    m_GeneratingList = false;
                    return settings;
                }

                IList<IInjection> injList = null;
                if (m_ProcessingMethod.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
                {
                    // Fixed mode uses the whole fixed list whatever injection was passed.
                    injList = FixedInjectionList;
                }
                else
                {
                    if (FixedInjectionList != null)
                    {
                        // A fixed injection in a non-fixed mode gets no settings, because
                        // generating them would add or drop settings whenever the fixed list
                        // changes.
                        if (FixedInjectionList.Contains(injection))
                        {
                            //If the injection is a fixed injection,
                            //we are not allowed to generate a list of injections, because the calvalue is already fixed, e.g. 1.0
                            //If we do it, a change of the fixedlist will generate a new or delete this calibrationSettinglist, so in this case we have to disallow
                            m_GeneratingList = false;
                            return settings;
                        }
                    }
                    // A mode without a selector throws here, since no injection list can be
                    // produced for it.
                    var selector = GetCalibrationSelector(m_ProcessingMethod.GlobalCalibrationSettings.CalibrationMode);
                    if (selector != null)
                        injList = selector.SelectInjections(injection);
                    else
                        throw new InvalidOperationException("selector");
                }

                // With separate calibration, only candidates on the same column as the injection
                // are kept. Example: an injection reported on "C7" keeps only candidates whose
                // GetColumnId is also "C7", and a candidate with no derivable column matches only
                // an injection that has none either.
                if (injection != null && m_ProcessingMethod.GlobalCalibrationSettings.SeparateCalibration)
                {
                    string searchedColumn = GetColumnId(injection);

                    injList = injList.Where(i =>
                    {
                        return GetColumnId(i).Equals(searchedColumn);
                    }).ToList();
                }

                foreach (var inj in injList)
                {
                    ICalibrationCondition cond;
                    // An injection without a condition gets a new default CalibrationCondition,
                    // added silently because m_GeneratingList is set.
                    if (!Conditions.TryGetValue(inj, out cond))
                    {
                        cond = new CalibrationCondition();
                        Conditions.Add(inj, cond);
                    }

                    // Settings are cached by inj.Id, not by copied id, so the same injection
                    // always yields the same setting object.
                    if (m_SettingCache.ContainsKey(inj.Id))
                    {
                        // * The object is cached -> new objects are not needed because they have the same target objects and properties as before.
                        ICalibrationSetting cachedSetting = m_SettingCache[inj.Id];
                        // The cached setting still points to the condition now in Conditions, so
                        // it is returned unchanged.
                        if (ReferenceEquals(cachedSetting.Condition, cond))
                        {
                            settings.Add(m_SettingCache[inj.Id]);
                        }
                        else
                        {
                            // The condition was replaced, for example after Conditions was cleared
                            // and refilled, so a concrete CalibrationSetting is rebound; other
                            // implementations are returned as they are.
                            if (cachedSetting is CalibrationSetting setting)
                                setting.Condition = Conditions[inj];
                            settings.Add(cachedSetting);
                        }
                    }
                    else
                    {
                        // * The object isn't cached right now -> create it and put it to the cache. */
                        CalibrationSetting newSetting = new CalibrationSetting(inj, cond);
                        settings.Add(newSetting);
                        // Adds a new setting so that the next call reuses it.
                        m_SettingCache.Add(inj.Id, newSetting);
                    }

                }

                // Cleared only after the whole list is built, so every condition added in the loop
                // stays silent.
                m_GeneratingList = false;
            }
            return settings;
        }

        #region Event handling
        private IProcessingMethod ProcessingMethod { get { return m_ProcessingMethod; } }

        /// <summary>
        /// The subscription to the fixed list is removed before the children go away.
        /// </summary>
        private void OnChildrenDisposing(object sender, DisposeEventArgs e)
        {
            UnHookInjectionListEvents();
        }

        /// <summary>
        /// After disposal the subscription is made again on the list FixedInjectionList returns
        /// now, unless the reason is CommitOrAbort.
        /// </summary>
        private void OnChildrenDisposed(object sender, DisposeEventArgs e)
        {
            if (e.Reason != DisposeReason.CommitOrAbort)
            {
                HookInjectionListEvents();
            }
        }

        /// <summary>
        /// Subscribes to whichever list instance FixedInjectionList returns at call time; nothing
        /// happens when there is none.
        /// </summary>
        private void HookInjectionListEvents()
        {
            if (FixedInjectionList != null)
            {
                FixedInjectionList.ListChanged += OnFixedInjectionListChanged;
            }
        }

        private void UnHookInjectionListEvents()
        {
            if (FixedInjectionList != null)
            {
                FixedInjectionList.ListChanged -= OnFixedInjectionListChanged;
            }
        }

        /// <summary>
        /// Called by both constructors; does nothing when there is no method.
        /// </summary>
        private void HookUpEvents()
        {
            if (ProcessingMethod != null)
            {
                ProcessingMethod.DataDisposing += OnProcessingMethodDataDisposing;
                ProcessingMethod.ChildrenDisposing += OnChildrenDisposing;
                ProcessingMethod.ChildrenDisposed += OnChildrenDisposed;
                HookInjectionListEvents();
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Maps a mode to its selector. Any mode outside the five cases, Fixed among them, returns
        /// null, and GenerateCalibrationSettings then throws.
        /// </summary>
        public static IInjectionSelector GetCalibrationSelector(CalibrationMode mode)
        {
            IInjectionSelector selector = null;
            switch (mode)
            {
                case CalibrationMode.All:
                    selector = new AllStandardsSelector();
                    break;
                case CalibrationMode.Spike:
                    selector = new SpikeGroupSelector();
                    break;
                case CalibrationMode.Sequential:
                    selector = new StandardGroupBeforeSelector();
                    break;
                case CalibrationMode.Bracketing:
                    selector = new BracketingStandardsSelector();
                    break;
                case CalibrationMode.AllBefore:
                    selector = new AllStandardsBeforeSelector();
                    break;
            }
            return selector;
        }
        #endregion

        /// <summary>
        /// Replace outdated copied ids in cache item keys with the up-to-date copied id.
        /// </summary>
        internal void FixCopiedIdReferences()
        {
            // Only has an effect before Conditions is first read, because the cache is emptied
            // then. Each entry is cast to the concrete CalibrationConditionCache.
            foreach (ICalibrationConditionCache cache in m_ConditionsCache.Values)
            {
                CalibrationConditionCache c = cache as CalibrationConditionCache;
                c.FixCopiedIdReferences();
            }
        }

        /// <summary>
        /// Removes every subscription HookUpEvents made once the method's data is being disposed.
        /// </summary>
        private void OnProcessingMethodDataDisposing(object sender, DisposeEventArgs e)
        {
            if (ProcessingMethod != null)
            {
                ProcessingMethod.DataDisposing -= OnProcessingMethodDataDisposing;
                ProcessingMethod.ChildrenDisposing -= OnChildrenDisposing;
                ProcessingMethod.ChildrenDisposed -= OnChildrenDisposed;
                UnHookInjectionListEvents();
            }
        }

        #region event forwarding
        /// <summary>
        /// Forwards a clear of the dictionary as a change of the Conditions property, except while
        /// settings are being generated.
        /// </summary>
        private void OnConditionsCleared(object sender, EventArgs e)
        {
            if (!m_GeneratingList)
            {
                OnPropertyChanged(PropertyConditions);
            }
        }

        /// <summary>
        /// Forwards each dictionary change the same way, under the same exception.
        /// </summary>
        private void OnConditionsChanged(object sender, DictionaryChangedEventArgs<IInjection, ICalibrationCondition> e)
        {
            if (!m_GeneratingList)
            {
                OnPropertyChanged(PropertyConditions);
            }
        }

        /// <summary>
        /// Only Fixed mode keeps Conditions in step with the fixed list; in every mode a
        /// FixedInjectionList change is raised afterwards.
        /// </summary>
        private void OnFixedInjectionListChanged(object sender, ListChangedEventArgs e)
        {
            if (m_ProcessingMethod != null && m_ProcessingMethod.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
            {
                if (e.ListChangedType == ListChangedType.ItemAdded)
                {
                    // NewIndex is the position of the added injection in the current fixed list.
                    var inj = FixedInjectionList[e.NewIndex];
                    if (!Conditions.ContainsKey(inj))
                    {
                        var cond = new CalibrationCondition();
                        // m_Conditions is non-null here because the Conditions read just before
                        // creates it.
                        m_Conditions.Add(inj, cond);
                    }
                }
                else if (e.ListChangedType == ListChangedType.ItemDeleted)
                {
                    // The removed injection is known only from ItemListItemDeletedArgs; any other
                    // deletion args leave Conditions unchanged.
                    ItemListItemDeletedArgs<IInjection> deletedArgs = e as ItemListItemDeletedArgs<IInjection>;
                    if (deletedArgs != null)
                    {
                        if (Conditions.ContainsKey(deletedArgs.Item))
                        {
                            Conditions.Remove(deletedArgs.Item);
                        }
                    }
                }
                else if (e.ListChangedType == ListChangedType.Reset)
                {
                    // A reset drops every condition, which raises a Conditions change through
                    // OnConditionsCleared.
                    Conditions.Clear();
                }
            }
            // Raised on every list change, whatever the mode and whatever change type arrived.
            OnPropertyChanged(PropertyFixedInjectionList);
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Event raised when a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of propert which value has changed. If this paraimter is null or empty all properties are updated.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Built once on the first serializer call and shared by all instances.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        // Called by DataContractSerializer
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Only including the known types (derived classes) here is not enough!!
            // They also have to be part of any CmDataContractAttribute known types list
            // otherwise this method won't be invoked.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(CalibrationCondition));
                m_KnownTypeList.Add(typeof(CalibrationConditionCache));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Registers the method under CalibrationProcessingMethod in the source conditions, then
        /// reads each condition item into m_ConditionsCache keyed by copied id. Live injections are
        /// attached only later, when Conditions is first read.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            source.Conditions.AddDefine(CalibrationProcessingMethod, m_ProcessingMethod);

            foreach (var sub in source.SubSources)
            {
                if (sub.Name == SerializationConditionItemId)
                {
                    // The relative id is read whether or not a guid follows; it is the fallback
                    // key.
                    sub.ReadInteger(SerializationInjectionId /* read unconditionally */, out int integer, true);

                    // GUID id may not (yet) be available
                    Guid guid = Guid.Empty;
                    // Without a stored guid, a positive relative id is turned into a copied id.
                    // Example: a relative id of 0 leaves Guid.Empty, and that item is skipped.
                    if (!sub.ReadGuid(SerializationInjectionGuid, ref guid, false))
                    {
                        if (integer > 0)
                        {
                            guid = CopiedIdConversions.RelativeId2CopiedId(integer);
                        }
                        else
                        {
                            guid = Guid.Empty;
                        }
                    }
                    if (guid != Guid.Empty)
                    {
                        ICalibrationConditionCache condition = new CalibrationConditionCache();
                        // ReadObject may hand back a different instance through its out parameter,
                        // which replaces the one created above.
                        sub.ReadObject(SerializationCalibrationConditionId, condition, true, out condition);

                        // Don't save if it contains empty lists
                        if (condition.DisabledChannelsPerComponent.Count > 0)
                        {
                            // A second item with the same guid makes Dictionary.Add throw.
                            m_ConditionsCache.Add(guid, condition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reading Conditions here builds the dictionary if needed. Each entry writes the copied
        /// id, which ReadFrom prefers, and the relative id as its fallback.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            foreach (var cond in Conditions)
            {
                /* NOTE: Type attribute and 'Injection_<RelativeId>' were removed due to performance reasons.*/
                var pair = target.AddSubTarget(SerializationConditionItemId);
                pair.WriteGuid(SerializationInjectionGuid, cond.Key.CopiedId);
                pair.WriteInteger(SerializationInjectionId, cond.Key.RelativeId);
                pair.WriteObject(SerializationCalibrationConditionId, cond.Value);
            }
        }

        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Writes a readable export with localized display names: global calibration settings,
        /// disabled standards per injection, the normality unit, and the fixed injections with
        /// their last synchronization data. ProcessingMethod must be set.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            GlobalizedPropertyAttributeInfo attributeInfo = new GlobalizedPropertyAttributeInfo(typeof(GlobalCalibrationSettings));

            IGlobalCalibrationSettings globalCalibrationSettings = ProcessingMethod.GlobalCalibrationSettings;
            target.WriteProperty(attributeInfo.GetPropertyAttributeValue("CalibrationMode", GlobalizedPropertyAttributeType.DisplayName),
                globalCalibrationSettings.CalibrationMode.ToLocalizedString());
            target.WriteProperty(attributeInfo.GetPropertyAttributeValue("CurveFitting", GlobalizedPropertyAttributeType.DisplayName),
                globalCalibrationSettings.CurveFitting.ToLocalizedString());

            target.WriteProperty(attributeInfo.GetPropertyAttributeValue("SeparateCalibration", GlobalizedPropertyAttributeType.DisplayName),
                globalCalibrationSettings.SeparateCalibration.ToString());

            // A missing fixed injection sequence is written as an empty value rather than left
            // out.
            var fixedInjectonSequenceValue = globalCalibrationSettings.FixedInjectionSequence == null ? String.Empty : globalCalibrationSettings.FixedInjectionSequence.ToString();
            target.WriteProperty(attributeInfo.GetPropertyAttributeValue("FixedInjectionSequence", GlobalizedPropertyAttributeType.DisplayName),
                fixedInjectonSequenceValue);

            target.WriteProperty(attributeInfo.GetPropertyAttributeValue("UseConcentrationLevelTolerances", GlobalizedPropertyAttributeType.DisplayName),
                globalCalibrationSettings.UseConcentrationLevelTolerances.ToString());

            // Export Conditions
            var disabledStandardsTarget = target.AddSubObject(ProcessingMethodResources.Calibration_DisabledStandards_DisplayName, "DisabledStandards");
            foreach (var condition in Conditions)
            {
                // The injection's relative id is used as the element id, linking each condition to
                // its injection.
                disabledStandardsTarget.WriteObject(condition.Key.Name.ToString(), condition.Value as ICmFormattedSerializable, condition.Key.RelativeId.ToString());
            }
            
            //Write Fixed Injection List
            StringValue normalityUnit = ProcessingMethod.GetNormalityUnit(); //fixed injection names start with unit-value like "mEq/L" or "<unit-value> value"
            // The unit is written only when it exists and has a non-empty value.
            if (normalityUnit != null)
            {
                if (!String.IsNullOrEmpty(normalityUnit.Value))
                {
                    target.WriteProperty(ProcessingMethodResources.NormalityUnit_DisplayName, normalityUnit.Value);
                }
            }
            var fixedInjectionListtarget = target.AddSubObject(ProcessingMethodResources.FixedCalibrationInjections, "FixedCalibrationInjections");
            // This 1-based counter numbers the displayed names and is the last fallback for the
            // element id.
            int injectionCounter = 1;
            foreach (var inj in FixedInjectionList)
            {
                //According to bug 13491, use the injection's guid instead of index position
                string uniqueSerializationIdForInjection = GetFixedInjectionFormattedSerializationId(inj, injectionCounter);
                // Display names carry the position, while element ids come from
                // GetFixedInjectionFormattedSerializationId so that they stay unique.
                fixedInjectionListtarget.WriteObject(string.Format(ProcessingMethodResources.Calibration_FixedInjection_Format, injectionCounter), inj, uniqueSerializationIdForInjection);
                injectionCounter++;
            }
            // Operator and time are written only when a synchronization timestamp exists.
            if (FixedInjectionsSynchronizationTimeStamp != null)
            {
                IIdentity operatorId = FixedInjectionsSynchronizationTimeStamp.Operator;
                fixedInjectionListtarget.WriteProperty(ProcessingMethodResources.Calibration_FixedInjectionList_UpdateOperator_DisplayName, operatorId.Name);
                fixedInjectionListtarget.WriteProperty(ProcessingMethodResources.Calibration_FixedInjectionList_UpdateDateTimeOffset_DisplayName, FixedInjectionsSynchronizationTimeStamp.DateTimeOffset.ToString());
            }
        }

        /// <summary>
        /// Injections used for calibration are also exported in formatted serialization. This whichind be used for xml serialization (e.g. .cmd export).
        /// To be able to find parent/children relationship of calibration conditions and injections, the relative index position is included in the xml element name.
        ///
        /// However, using index as unique element name does not work for serializing the fixed injections list because no other injections in method exist (simple index position would not be unique).
        /// We have to use the injection's guid (if available, it is available since CS3.4) as unique element name. If not available use the injection's injectTime or else index position, to avoid exceptions.
        ///
        /// Note:
        /// 1) it does not matter when two injections have same index position, because the element names are seperated by categories, like FixedCalibrationInjections and CalibrationConditions.
        /// 2) Don't use injection's currentCopiedId to create unique element names because the copyid could change (changed: CS3.5.4)!
        /// </summary>
        private static string GetFixedInjectionFormattedSerializationId(IInjection injection, int index)
        {
            // Falls back in order: the injection's guid, then its inject time, then the position.
            // Example: an injection with neither value at position 3 gets "3".
            if (injection.Guid.Value != null)
            { 
                return injection.Guid.Value;
            }
            if (injection.InjectTime.Value != null)
            {
                return injection.InjectTime.Value.ToString();
            }
            return index.ToString();
        }

        #endregion

        /// <summary>
        /// Exposes the raw cache, which is empty once Conditions has been read.
        /// </summary>
        IDictionary<Guid, ICalibrationConditionCache> ISupportCalibrationConditionCache.ConditionCache { get { return m_ConditionsCache; } }

        #region IHashable Members

        /// <summary>
        /// Hashes the conditions in a fixed order. When verifying, it also hashes a field
        /// collection shaped by the hash method and submit version; otherwise it demands at least
        /// the advanced method.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            //Fix bug 6773: sort conditions first, ordered by injections' copied id
            //              On the other site, the order of the calibration parameters is also copied id
            var list = new List<KeyValuePair<IInjection, ICalibrationCondition>>(Conditions);
            // A sorted copy makes the hash independent of dictionary order without changing the
            // dictionary.
            list.Sort((pair1, pair2) => pair1.Key.CopiedId.CompareTo(pair2.Key.CopiedId));
            foreach (var me in list)
            {
                //Only store explicitly disabled or unknown states (bug 1853)
                if (me.Value.State != CalibrationConditionState.Enabled)
                {
                    // Enabled conditions are skipped, so an all-enabled calibration adds nothing
                    // here.
                    writer.WriteGuid(me.Key.CopiedId);
                    writer.WriteObject(me.Value);
                }
            }

            if (writer.IsVerifying)
            {
                if (writer.Method >= ItemHashMethod.IHashableAdvanced)
                {

                    #region Remove "AutoDilutionRatio"
                    if (writer.SubmitVersion < new Version(7, 2, 1, 0))
                    {
                        FieldCollection fieldCollection = new FieldCollection();
                        foreach (IField field in CalibrationSettingFieldCollection)
                        {
                            IField newField = field;
                            if (field.MappingName.Equals("Injection_NumberOfReinjections"))
                            {
                                //also rename "Injection_NumberOfReinjections to "NumberOfReinjections"
                                var reinjectionField = SampleDefaults.OriginalPropertyFields.FirstOrDefault(opf => opf.MappingName.Equals("NumberOfReinjections", StringComparison.OrdinalIgnoreCase));
                                if (reinjectionField != null)
                                {
                                    // The replacement field is built from the sample default with
                                    // the "Injection_" prefix; if no default is found, the
                                    // original field is kept.
                                    newField = new Field("Injection_" + reinjectionField.MappingName, reinjectionField.ShortName, reinjectionField.LongName, reinjectionField.TypeDefinitionCollection);
                                }
                            }
                            // The exclusion is checked on the original field's mapping name, not
                            // on the replacement's.
                            if (!field.MappingName.Equals("Injection_AutoDilutionRatio"))
                            {
                                fieldCollection.Add(newField);
                            }
                        }
                        writer.WriteObject((IHashable)fieldCollection);
                    }
                    #endregion

                }

                #region Hash methods below the advanced method
                else
                {
                    // Hash methods below the advanced one exclude the Guid, NumberOfReinjections
                    // and AutoDilutionRatio fields.
                    FieldCollection fieldCollection = new FieldCollection();
                    foreach (IField field in CalibrationSettingFieldCollection)
                    {
                        if (!field.MappingName.Equals("Injection_Guid") &&
                            !field.MappingName.Equals("Injection_NumberOfReinjections") &&
                            !field.MappingName.Equals("Injection_AutoDilutionRatio"))
                        {
                            fieldCollection.Add(field);
                        }
                    }
                    writer.WriteObject((IHashable)fieldCollection);
                }
                #endregion
            }
            else
            {
                // Outside verification no field collection is written; the advanced hash method is
                // required instead.
                writer.NeedAtLeast(ItemHashMethod.IHashableAdvanced);
            }
        }
        #endregion
    }
}
