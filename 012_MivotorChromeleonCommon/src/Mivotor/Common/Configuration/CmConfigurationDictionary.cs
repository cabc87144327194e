/*
 * Keeps a dictionary in one configuration setting as a flat string array of alternating key and
 * value texts. The constructor loads it at once; Load replaces the contents from the setting and
 * Save writes them back. The mutating members call Changed, which saves only when AutoSaveEnabled
 * is set. Read and Write choose the store by configuration type in the same way, so Save writes
 * where Load reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Common.Configuration
{
    /// <summary>
    /// A dictionary kept as one setting of a configuration (global, the Windows user's or the
    /// logged-on user's). It is read when created; Save writes it, and with AutoSaveEnabled every
    /// change does. Keys and values are stored as their invariant texts.
    /// </summary>
    public class CmConfigurationDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly string m_SectionName;
        private readonly string m_SettingName;
        private readonly CmConfigurationType m_ConfigurationType;
        /// <summary>
        /// The comparer chosen in the constructor decides key equality, both for lookups and for
        /// merging keys while loading.
        /// </summary>
        private readonly Dictionary<TKey, TValue> m_Items;

        public CmConfigurationDictionary(string sectionName, string settingName, CmConfigurationType configurationType)
            : this(sectionName, settingName, configurationType, null)
        {
        }

        public CmConfigurationDictionary(string sectionName, string settingName, CmConfigurationType configurationType, IEqualityComparer<TKey> comparer)
        {
            m_SectionName = sectionName;
            m_SettingName = settingName;
            m_ConfigurationType = configurationType;
            // A null comparer falls back to the default equality of TKey.
            m_Items = new Dictionary<TKey, TValue>(comparer ?? EqualityComparer<TKey>.Default);
            // Runs after the comparer is in place, so loaded keys are already compared with it.
            Load();
        }

        /// <summary>Whether every change is written at once.</summary>
        public bool AutoSaveEnabled { get; set; }

        /// <summary>Reads the dictionary again from its setting; entries that cannot be read are left out.</summary>
        public void Load()
        {
            string[] pairs = Read();
            m_Items.Clear();
            if (pairs == null)
                return;
            TypeConverter keyConverter = TypeDescriptor.GetConverter(typeof(TKey));
            TypeConverter valueConverter = TypeDescriptor.GetConverter(typeof(TValue));
            // Texts are taken two at a time, key then value. The test i + 1 < Length drops a
            // trailing odd text, so five texts give two entries and the fifth is ignored.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                try
                {
                    // The indexer keeps the last value of a key that appears twice. If a key or
                    // value cannot be converted, only that pair is dropped, and the next pair
                    // still starts at an even index.
                    m_Items[(TKey)keyConverter.ConvertFromInvariantString(pairs[i])] = (TValue)valueConverter.ConvertFromInvariantString(pairs[i + 1]);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>Writes the dictionary to its setting.</summary>
        public void Save()
        {
            TypeConverter keyConverter = TypeDescriptor.GetConverter(typeof(TKey));
            TypeConverter valueConverter = TypeDescriptor.GetConverter(typeof(TValue));
            // Flattened as key, value, key, value in the dictionary's enumeration order, which is
            // the layout Load expects.
            var pairs = new List<string>();
            foreach (KeyValuePair<TKey, TValue> item in m_Items)
            {
                pairs.Add(keyConverter.ConvertToInvariantString(item.Key));
                pairs.Add(valueConverter.ConvertToInvariantString(item.Value));
            }
            Write(pairs.ToArray());
        }

        private string[] Read()
        {
            string[] pairs;
            // Global and LoginUser each have their own store; every other configuration type uses
            // the user setting. The results of the read calls are not checked.
            switch (m_ConfigurationType)
            {
                case CmConfigurationType.Global:
                    CmConfiguration.TryReadCommonSetting(m_SectionName, m_SettingName, out pairs);
                    return pairs;
                case CmConfigurationType.LoginUser:
                    new UserProfileConfigurator().ReadSetting(m_ConfigurationType, m_SectionName, m_SettingName, null, null, out pairs);
                    return pairs;
                default:
                    CmConfiguration.TryReadUserSetting(m_SectionName, m_SettingName, out pairs);
                    return pairs;
            }
        }

        private void Write(string[] pairs)
        {
            switch (m_ConfigurationType)
            {
                case CmConfigurationType.Global:
                    CmConfiguration.WriteCommonSetting(m_SectionName, m_SettingName, pairs);
                    break;
                case CmConfigurationType.LoginUser:
                    new UserProfileConfigurator().WriteSetting(m_ConfigurationType, m_SectionName, m_SettingName, pairs);
                    break;
                default:
                    CmConfiguration.TryWriteUserSetting(m_SectionName, m_SettingName, pairs);
                    break;
            }
        }

        private void Changed()
        {
            if (AutoSaveEnabled)
                Save();
        }

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException; TryGetValue avoids that.
            get { return m_Items[key]; }
            set
            {
                // Adds or replaces the value, then saves when auto-save is on.
                m_Items[key] = value;
                Changed();
            }
        }

        /// <summary>
        /// These are live views of the inner dictionary; changing them is not allowed, and nothing
        /// is saved through them.
        /// </summary>
        public ICollection<TKey> Keys => m_Items.Keys;

        public ICollection<TValue> Values => m_Items.Values;

        public int Count => m_Items.Count;

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws here, before Changed, so nothing is saved.
            m_Items.Add(key, value);
            Changed();
        }

        public bool Remove(TKey key)
        {
            bool removed = m_Items.Remove(key);
            if (removed)
                Changed();
            return removed;
        }

        public void Clear()
        {
            m_Items.Clear();
            // Saves even when the dictionary was already empty.
            Changed();
        }

        public bool ContainsKey(TKey key) => m_Items.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => m_Items.TryGetValue(key, out value);

        /// <summary>
        /// Routed through Add, so auto-save also applies to adds made as key-value pairs.
        /// </summary>
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)m_Items).Contains(item);

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)m_Items).CopyTo(array, arrayIndex);

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when both its key and its value match.
            bool removed = ((ICollection<KeyValuePair<TKey, TValue>>)m_Items).Remove(item);
            if (removed)
                Changed();
            return removed;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => m_Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
