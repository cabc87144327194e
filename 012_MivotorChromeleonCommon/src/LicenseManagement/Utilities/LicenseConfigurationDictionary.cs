/*
 * Wraps a generic dictionary that maps LicenseUserIdentification keys to LicenseConfigurationEntry
 * values and turns every change into a SaveRequested event. Add, the indexer and ReadFrom hook the
 * SaveRequested events of each key and value they store to handlers that re-raise this object's
 * event, and Remove and Clear unhook them. One subscriber therefore hears both structural changes
 * and edits made inside a stored entry. Lookups and enumeration pass straight through to the inner
 * dictionary. ReadFrom and WriteTo persist the contents as "Item" sub-nodes that each hold a "Key"
 * and a "Value", and loading raises no SaveRequested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Utilities
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class LicenseConfigurationDictionary : IDictionary<LicenseUserIdentification, LicenseConfigurationEntry>, ICmSerializable, ICmExtensibleDataObject, IConfigurationRelevant
    {
        #region Events

        /// <summary>
        /// Used only by ReadFrom to log items that fail to load.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseConfigurationDictionary));

        /// <summary>
        /// Backing delegate for SaveRequested; the explicit accessors below add to it and remove
        /// from it, and OnSaveRequested invokes it.
        /// </summary>
        private EventHandler ed;
        public event EventHandler SaveRequested
        {
            add { ed += value; }
            remove { ed -= value; }
        }

        #endregion Events

        #region CTOR

        /// <summary>
        /// Holds the actual pairs; every IDictionary member below reads or writes this instance.
        /// </summary>
        readonly IDictionary<LicenseUserIdentification, LicenseConfigurationEntry> m_Dictionary;

        public LicenseConfigurationDictionary()
        {
            m_Dictionary = new Dictionary<LicenseUserIdentification, LicenseConfigurationEntry>();
        }

        /// <summary>
        /// Copies the pairs of other into a new inner dictionary; keys and values are shared by
        /// reference, and this constructor hooks none of their SaveRequested events.
        /// </summary>
        public LicenseConfigurationDictionary(
            LicenseConfigurationDictionary other)
        {
            m_Dictionary = new Dictionary<LicenseUserIdentification, LicenseConfigurationEntry>(other);
        }

        #endregion CTOR

        #region GetKnownTypes

        static List<Type> s_KnownTypeList;

        /// <summary>
        /// Named by the KnownTypes argument of the CmDataContract attribute; the list is built on
        /// the first call and the same instance is returned after that.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof (LicenseUserIdentification),
                    typeof (LicenseConfigurationEntry),
                };
            }

            return s_KnownTypeList;
        }
        #endregion GetKnownTypes

        #region Save

        /// <summary>
        /// Reports whether the member accessed in a lambda such as () =&gt; Count has the given
        /// name, ignoring case: CheckPropertyName("count", () =&gt; Count) returns true, a null or
        /// empty name returns false, and a null expression throws ArgumentNullException.
        /// </summary>
        protected bool CheckPropertyName<TProp>(String propertyName, Expression<Func<TProp>> expression)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");
            if (string.IsNullOrEmpty(propertyName))
                return false;

            var body = expression.Body as MemberExpression;
            var member = body.Member.Name;
            return string.Equals(member, propertyName, StringComparison.InvariantCultureIgnoreCase);
        }


        protected virtual void OnSaveRequested()
        {
            if(ed != null)
                ed(this, EventArgs.Empty);
        }


        /// <summary>
        /// Forwards a save request from a stored key or value so that edits inside an entry reach
        /// this dictionary's subscribers.
        /// </summary>
        void OnKeySaveRequested(object sender, EventArgs e)
        {
            OnSaveRequested();
        }

        void OnValueSaveRequested(object sender, EventArgs e)
        {
            OnSaveRequested();
        }

        #endregion Save

        #region IDictionary Implementation

        /// <summary>
        /// Hooks the key's and the value's events, inserts the pair, then raises SaveRequested; a
        /// duplicate key makes the inner Add throw before the event is raised.
        /// </summary>
        public void Add(LicenseUserIdentification key, LicenseConfigurationEntry value)
        {
            key.SaveRequested += OnKeySaveRequested;
            value.SaveRequested += OnValueSaveRequested;
            m_Dictionary.Add(key, value);
            OnSaveRequested();
        }

        public bool ContainsKey(LicenseUserIdentification key)
        {
            return m_Dictionary.ContainsKey(key);
        }

        public ICollection<LicenseUserIdentification> Keys
        {
            get { return m_Dictionary.Keys; }
        }

        /// <summary>
        /// Reads the value before removing it so its handler can still be unhooked afterwards; a
        /// missing key returns false without raising SaveRequested.
        /// </summary>
        public bool Remove(LicenseUserIdentification key)
        {
            LicenseConfigurationEntry value;
            m_Dictionary.TryGetValue(key, out value);
            bool result = m_Dictionary.Remove(key);
            if (!result)
                return false;

            OnSaveRequested();
            key.SaveRequested -= OnKeySaveRequested;
            if(value != null)
                value.SaveRequested -= OnValueSaveRequested;
            return result;
        }

        public bool TryGetValue(LicenseUserIdentification key, out LicenseConfigurationEntry value)
        {
            return m_Dictionary.TryGetValue(key, out value);
        }

        public ICollection<LicenseConfigurationEntry> Values
        {
            get { return m_Dictionary.Values; }
        }

        public LicenseConfigurationEntry this[LicenseUserIdentification key]
        {
            get { return m_Dictionary[key]; }
            // There are three cases. An existing key with the very same value object changes
            // nothing and raises no event. An existing key with a different value moves the value
            // handler from the old object to the new one, and the key stays hooked. A new key
            // hooks both the key and the value. Null values are stored but not hooked.
            set
            {
                LicenseConfigurationEntry currValue;
                bool dirty = false;
                if (m_Dictionary.TryGetValue(key, out currValue))
                {
                    if (!ReferenceEquals(currValue, value))
                    {
                        dirty = true;
                        if (currValue != null)
                            currValue.SaveRequested -= OnValueSaveRequested;
                        if (value != null)
                            value.SaveRequested += OnValueSaveRequested;
                    }
                }
                else
                {
                    dirty = true;
                    key.SaveRequested += OnKeySaveRequested;
                    if (value != null)
                    value.SaveRequested += OnValueSaveRequested;
                }

                m_Dictionary[key] = value;
                if (dirty)
                    OnSaveRequested();
            }
        }

        public void Add(KeyValuePair<LicenseUserIdentification, LicenseConfigurationEntry> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Unhooks every key and value before emptying the dictionary, and raises SaveRequested
        /// even if it was already empty.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<LicenseUserIdentification, LicenseConfigurationEntry> kvp in m_Dictionary)
            {
                if(kvp.Key != null)
                    kvp.Key.SaveRequested -= OnKeySaveRequested;
                if(kvp.Value != null)
                    kvp.Value.SaveRequested -= OnValueSaveRequested;
            }
            m_Dictionary.Clear();
            OnSaveRequested();
        }

        /// <summary>
        /// The inner dictionary matches a pair only when the key is present and the stored value
        /// equals item.Value.
        /// </summary>
        public bool Contains(KeyValuePair<LicenseUserIdentification, LicenseConfigurationEntry> item)
        {
            return m_Dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<LicenseUserIdentification, LicenseConfigurationEntry>[] array, int arrayIndex)
        {
            m_Dictionary.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return m_Dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return m_Dictionary.IsReadOnly; }
        }

        /// <summary>
        /// Removes the pair only when both key and value match; handlers are unhooked and the event
        /// raised only when the removal succeeds.
        /// </summary>
        public bool Remove(KeyValuePair<LicenseUserIdentification, LicenseConfigurationEntry> item)
        {
            bool result = m_Dictionary.Remove(item);
            if (result)
            {
                if(item.Key != null)
                    item.Key.SaveRequested -= OnKeySaveRequested;
                if (item.Value != null)
                    item.Value.SaveRequested -= OnValueSaveRequested;
                OnSaveRequested();
            }
            return result;
        }

        public IEnumerator<KeyValuePair<LicenseUserIdentification, LicenseConfigurationEntry>> GetEnumerator()
        {
            return m_Dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Dictionary.GetEnumerator();
        }

        #endregion IDictionary Implementation

        #region ICmSerializable

        /// <summary>
        /// Appends to the current contents without clearing them, and skips sub-nodes not named
        /// "Item". Each item is handled in its own try block, so a failed read or a duplicate key
        /// (the inner Add throws) is logged and the remaining items still load.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            foreach (ICmSerializationSource subSource in source.SubSources)
            {
                try
                {
                    if (subSource.Name == "Item")
                    {
                        LicenseUserIdentification key =
                            subSource.ReadKnownObject<LicenseUserIdentification>("Key", true);
                        LicenseConfigurationEntry value =
                            subSource.ReadKnownObject<LicenseConfigurationEntry>("Value", true);

                        if (key != null)
                            key.SaveRequested += OnKeySaveRequested;
                        if (value != null) 
                            value.SaveRequested += OnValueSaveRequested;

                        m_Dictionary.Add(key, value);
                    }
                }
                catch (Exception ex)
                {
                    s_Logger.Error("Failed to deserialize the configuration dictionary", ex);
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes one "Item" sub-target per pair, in the inner dictionary's enumeration order,
        /// using the same "Key" and "Value" names that ReadFrom expects.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            foreach (KeyValuePair<LicenseUserIdentification, LicenseConfigurationEntry> item in m_Dictionary)
            {
                ICmSerializationTarget itemTarget = target.AddSubTarget("Item");
                itemTarget.WriteObject("Key", item.Key);
                itemTarget.WriteObject("Value", item.Value);
            }
        }

        /// <summary>
        /// Required by ICmExtensibleDataObject; nothing in this class reads or writes it.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion ICmSerializable
    }
}
