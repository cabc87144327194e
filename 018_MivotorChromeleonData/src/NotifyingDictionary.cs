using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Mivotor.Common.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A Dictionary class that exposes additional events to track the addition and modification of dictionary key-value pairs
    /// </summary>
    /// <typeparam name="TKey">Type of the dictionary key. Must have a sensible implementation of the IEquatable interface</typeparam>
    /// <typeparam name="TValue">Type of the the dictionary value. Must implement the INotifyPropertyChanged interface.</typeparam>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class NotifyingDictionary<TKey, TValue> : INotifyingDictionary<TKey, TValue>, ICmSerializable
    {

        #region Constructors
        /// <summary>
        /// Creates an instance of the Dictionary class.
        /// </summary>    
        public NotifyingDictionary()
        {
            // Events start enabled; setting RaiseEvents to false suppresses DictionaryChanged and
            // DictionaryCleared but still maintains the wrappers.
            this.RaiseEvents = true;
            m_InnerDict = new Dictionary<TKey, TValue>();
            // Holds at most one wrapper per key, only for values implementing
            // INotifyPropertyChanged; it must be kept in step with m_InnerDict.
            m_WrapperDict = new Dictionary<TKey, NotifyPropertyChangedDictionaryWrapper<TKey,TValue>>();
        }
        #endregion
               
        #region Public Events
        /// <summary>
        /// This event arises when the dictionary is cleared
        /// </summary>
        public event EventHandler DictionaryCleared;

        /// <summary>
        /// This event arises when the dictionary is changed
        /// </summary>
        public event EventHandler<DictionaryChangedEventArgs<TKey, TValue>> DictionaryChanged;

        #endregion Public Events

        /// <summary>
        /// Wrappers that forward the PropertyChanged events of the dictionary values, by key
        /// </summary>
        [CmDataMember(MemberName = "WrapperDictionary")]
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Referenced only during XML de-serialization")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Referenced only during XML de-serialization")]
        private Dictionary<TKey, NotifyPropertyChangedDictionaryWrapper<TKey,TValue>> m_WrapperDict;

        /// <summary>
        /// Base dictionary object that holds the actual data.
        /// </summary>
        [CmDataMember(MemberName = "InnerDictionary")]
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Referenced only during XML de-serialization")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Referenced only during XML de-serialization")]
        private Dictionary<TKey, TValue> m_InnerDict;
        
        #region Public Properties
        /// <summary>
        /// Enables/disables the raising of events by the collection.
        /// </summary>
        public bool RaiseEvents { get; set; }
        #endregion Public Properties
        
        #region Interface implementation methods
        #region IDictionary<TKey,TValue> Members
        /// <summary>
        /// Adds an element with the provided key and value to the dictionary.
        /// </summary>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add.</param>
        public void Add(TKey key, TValue value)
        {
            // The inner add runs first so a duplicate or null key throws before any wrapper is
            // created or event raised.
            m_InnerDict.Add(key, value);
            KeyValuePair<TKey, TValue> item = new KeyValuePair<TKey, TValue>(key, value);
            DictionaryChangedEventArgs<TKey, TValue> eventArgs = new DictionaryChangedEventArgs<TKey, TValue>(CollectionChanged.ItemAdded, item);
            // Hooking before the event means a handler that changes the new value already gets an
            // ItemModified notification.
            this.HookUpNotifyEvent(item);
            this.OnDictionaryChanged(eventArgs);
        }

        /// <summary>
        /// Determines whether the dictionary contains a specific key.
        /// </summary>
        /// <param name="key">The key to locate in the Dictionary.</param>
        /// <returns>
        /// true if the <see cref="T:System.Collections.Generic.Dictionary`2"/> contains an element with the 
        /// specified key; otherwise, false.
        /// </returns>
        public bool ContainsKey(TKey key)
        {
            return m_InnerDict.ContainsKey(key);
        }

        /// <summary>
        /// Gets a collection containing the keys of the <see cref="T:System.Collections.Generic.Dictionary`2"/>.
        /// </summary>        
        public ICollection<TKey> Keys
        {
            get { return m_InnerDict.Keys; }
        }

        /// <summary>
        /// Removes the element with the specified key from the <see cref="T:System.Collections.Generic.Dictionary`2"/>.
        /// </summary>
        /// <param name="key">The key of the element to remove.</param>
        /// <returns>
        /// true if the element is successfully removed; otherwise, false. 
        /// This method also returns false if key was not found in the original <see cref="T:System.Collections.Generic.Dictionary`2"/>.
        /// </returns>
        public bool Remove(TKey key)
        {
            DictionaryChangedEventArgs<TKey, TValue> eventArgs = null;
            bool retVal = false;
            // The old value is read and unhooked before removal, because afterwards the key no
            // longer reaches the wrapper.
            if (m_InnerDict.ContainsKey(key))
            {
                TValue val = m_InnerDict[key];
                KeyValuePair<TKey, TValue> item = new KeyValuePair<TKey, TValue>(key, val);
                eventArgs = new DictionaryChangedEventArgs<TKey, TValue>(CollectionChanged.ItemRemoved, item);
                this.UnHookNotifyEvent(item);
            }
            retVal = m_InnerDict.Remove(key);
            // An event is raised only when an entry was actually removed; a missing key returns
            // false silently.
            if (retVal == true && eventArgs != null)
            {
                this.OnDictionaryChanged(eventArgs);
            }
            return retVal;        
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified key, 
        /// if the key is found; otherwise, the default value for the type of the value parameter.</param>
        /// <returns>
        /// true if the <see cref="T:System.Collections.Generic.Dictionary`2"/> contains an element with 
        /// the specified key; otherwise, false.
        /// </returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return m_InnerDict.TryGetValue(key, out value);
        }

        /// <summary>
        /// Gets a collection containing the values in the <see cref="T:System.Collections.Generic.Dictionary`2"/>.
        /// </summary>
        public ICollection<TValue> Values
        {
            get { return m_InnerDict.Values; }
        }

        /// <summary>
        /// Gets or sets the element with the specified key.
        /// </summary>
        /// <param name="key">The key of the element to get or set.</param>
        /// <returns>The element with the specified key of default value for the Type TValue if the key was not found.</returns>
        public TValue this[TKey key]
        {
            get
            {
                return m_InnerDict[key];
            }
            set
            {
                KeyValuePair<TKey, TValue> item;
                TValue val;
                // A replaced value's wrapper is disposed first; otherwise HookUpNotifyEvent would
                // keep the stale wrapper, since it skips keys already present.
                if (m_InnerDict.ContainsKey(key))
                {
                    val = m_InnerDict[key];
                    item = new KeyValuePair<TKey, TValue>(key, val);
                    this.UnHookNotifyEvent(item);
                }

                // Setting a new key also reports ItemModified, not ItemAdded, unlike Add.
                m_InnerDict[key] = value;
                
                item = new KeyValuePair<TKey, TValue>(key, value);
                this.HookUpNotifyEvent(item);
                DictionaryChangedEventArgs<TKey, TValue> eventArgs = new DictionaryChangedEventArgs<TKey, TValue>(CollectionChanged.ItemModified, item);
                this.OnDictionaryChanged(eventArgs);
            }
        }
        #endregion IDictionary<TKey,TValue> Members

        #region ICollection<KeyValuePair<TKey,TValue>> Members
        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            ICollection<KeyValuePair<TKey, TValue>> base_dict = this.m_InnerDict;
            // The inner add throws on a duplicate key before any event or hook happens.
            base_dict.Add(item);
            DictionaryChangedEventArgs<TKey, TValue> eventArgs = new DictionaryChangedEventArgs<TKey, TValue>(CollectionChanged.ItemAdded, item);
            // Here the event is raised before hooking, the reverse of Add(key, value), so a change
            // made by a handler to the value is not forwarded.
            this.OnDictionaryChanged(eventArgs);
            this.HookUpNotifyEvent(item);
        }

        /// <summary>
        /// Removes all keys and values from the dictionary.
        /// </summary>
        public void Clear()
        {
            // Every wrapper is disposed before clearing so that discarded values stop raising
            // ItemModified.
            foreach (KeyValuePair<TKey, TValue> item in m_InnerDict)
            {
                this.UnHookNotifyEvent(item);
            }
            m_InnerDict.Clear();
            // Clear raises DictionaryCleared only, never per-item ItemRemoved events, even for an
            // already empty dictionary.
            this.OnDictionaryCleared(new EventArgs());
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
        /// </returns>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            ICollection<KeyValuePair<TKey, TValue>> base_dict = this.m_InnerDict;
            return base_dict.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"/> to an array, starting at a particular index.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ICollection<KeyValuePair<TKey, TValue>> base_dict = this.m_InnerDict;
            base_dict.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of key/value pairs contained in the dictionary.
        /// </summary>
        public int Count
        {
            get { return m_InnerDict.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.
        /// </returns>
        public bool IsReadOnly
        {
            get
            {
                ICollection<KeyValuePair<TKey, TValue>> base_dict = this.m_InnerDict;
                return base_dict.IsReadOnly;
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> was successfully removed from the 
        /// <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false. 
        /// This method also returns false if <paramref name="item"/> is not found in the original 
        /// <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            bool retVal = false;
            ICollection<KeyValuePair<TKey, TValue>> base_dict = m_InnerDict;
            // Removal matches both key and value; a pair whose value differs leaves the entry and
            // raises nothing.
            retVal = base_dict.Remove(item);
            if (retVal == true)
            {
                DictionaryChangedEventArgs<TKey, TValue> eventArgs = new DictionaryChangedEventArgs<TKey, TValue>(CollectionChanged.ItemRemoved, item);
                this.OnDictionaryChanged(eventArgs);
                this.UnHookNotifyEvent(item);                
            }
            return retVal;
        }
        #endregion ICollection<KeyValuePair<TKey,TValue>> Members

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members
        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="T:System.Collections.Generic.Dictionary`2"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.Dictionary`2.Enumerator"/> 
        /// structure for the <see cref="T:System.Collections.Generic.Dictionary`2"/>.
        /// </returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            IEnumerable<KeyValuePair<TKey, TValue>> base_dict = m_InnerDict;
            return base_dict.GetEnumerator();
        }
        #endregion IEnumerable<KeyValuePair<TKey,TValue>> Members

        #region IEnumerable Members
        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_InnerDict.GetEnumerator();
        }
        #endregion IEnumerable Members
        #endregion

        #region Private and protected methods
        #region NotifyEvent Handler

        /// <summary>
        /// Raises the DictionaryCleared event if events are enabled and there are subscribers.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnDictionaryCleared(EventArgs e)
        {
            if (RaiseEvents == false) { return; }
            EventHandler handler = this.DictionaryCleared;
            if (handler != null) { handler(this, e); }
        }

        /// <summary>
        /// Raises the DictionaryChanged event if events are enabled and there are subscribers.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnDictionaryChanged(DictionaryChangedEventArgs<TKey, TValue> e)
        {
            if (RaiseEvents == false) { return; }
            EventHandler<DictionaryChangedEventArgs<TKey, TValue>> handler = this.DictionaryChanged;
            if (handler != null) { handler(this, e); }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the wrapper Dictionary
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">Event Arguments passed</param>
        private void OnWrapperPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the wrapper's own argument type carries the pair; any other PropertyChanged
            // argument is ignored.
            DictionaryPropertyChangedEventArgs<TKey,TValue> args = e as DictionaryPropertyChangedEventArgs<TKey,TValue>;
            if (args != null)
            {
                // Changes inside a stored value surface as ItemModified for that key, subject to
                // RaiseEvents.
                DictionaryChangedEventArgs<TKey, TValue> dictionaryChangedArgs = new DictionaryChangedEventArgs<TKey,TValue>(CollectionChanged.ItemModified, args.AffectedItem);
                this.OnDictionaryChanged(dictionaryChangedArgs);
            }
        }

        #endregion NotifyEvent Handler

        /// <summary>
        /// Hooks up the Dictionary to the NotifyPropertyChange wrapper to receive PropertyChanged events from the dictionary value.
        /// </summary>
        /// <param name="pair">Key-Value pair of the dictionary.</param>
        private void HookUpNotifyEvent(KeyValuePair<TKey, TValue> pair)
        {
            INotifyPropertyChanged val = pair.Value as INotifyPropertyChanged;
            if (val != null)
            {
                // The wrapper subscribes to the value at once; if the key already has a wrapper
                // this new one is not stored and stays subscribed.
                NotifyPropertyChangedDictionaryWrapper<TKey, TValue> wrapper = new NotifyPropertyChangedDictionaryWrapper<TKey, TValue>(val, pair);
                wrapper.PropertyChanged += this.OnWrapperPropertyChanged;
                // Keeps one wrapper per key; callers unhook first so the stored wrapper matches
                // the current value.
                if (!m_WrapperDict.ContainsKey(pair.Key))
                {
                    m_WrapperDict.Add(pair.Key, wrapper);
                }
            }
        }

        /// <summary>
        /// Unhooks the Dictionary from the NotifyPropertyChange wrapper.
        /// </summary>
        /// <param name="pair">Key-Value pair of the dictionary.</param>
        private void UnHookNotifyEvent(KeyValuePair<TKey, TValue> pair)
        {
            // Keys whose value never raised PropertyChanged have no wrapper, so this is a no-op
            // for them.
            if (m_WrapperDict.ContainsKey(pair.Key))
            {
                NotifyPropertyChangedDictionaryWrapper<TKey, TValue> wrapper = m_WrapperDict[pair.Key];
                wrapper.PropertyChanged -= this.OnWrapperPropertyChanged;
                m_WrapperDict.Remove(pair.Key);
                // Disposing unsubscribes the wrapper from the value, so the value no longer holds
                // a reference back to this dictionary.
                wrapper.Dispose();
            }
        }
        #endregion
        #region KnownTypes
        /// <summary>
        /// The serializer must be told about the wrapper type to deserialize WrapperDictionary
        /// entries.
        /// </summary>
        private static List<Type> m_KnownTypeList = new List<Type>() { typeof(NotifyPropertyChangedDictionaryWrapper<TKey,TValue>) };
        private static IEnumerable<Type> GetKnownTypes()
        {
            return m_KnownTypeList;
        }
        #endregion KnownTypes
        #region ICmSerializable members
        /// <summary>
        /// Reads the object from the serialization source.
        /// </summary>
        /// <param name="source">Source of the serialized data.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Event subscriptions are not serialized, so after reading the wrappers must be
            // reattached to this dictionary's handler.
            foreach (KeyValuePair<TKey, NotifyPropertyChangedDictionaryWrapper<TKey, TValue>> val in this.m_WrapperDict)
            {
                val.Value.PropertyChanged += this.OnWrapperPropertyChanged;
            }
        }

        /// <summary>
        /// Not required
        /// </summary>
        /// <param name="target">Serializer Target.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
        }
        #endregion

    }
}
