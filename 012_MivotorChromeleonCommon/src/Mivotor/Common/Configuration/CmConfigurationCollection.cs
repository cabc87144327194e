// Written from the callers in 034 (the favourite eWorkflows), after CmConfigurationDictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Common.Configuration
{
    /// <summary>
    /// A collection kept as one setting of a configuration (global, the Windows user's or the
    /// logged-on user's). It is read when created; Save writes it, and with AutoSaveEnabled every
    /// change does. Items are stored as their invariant texts.
    /// </summary>
    public class CmConfigurationCollection<T> : ICollection<T>
    {
        private readonly string m_SectionName;
        private readonly string m_SettingName;
        private readonly CmConfigurationType m_ConfigurationType;
        /// <summary>
        /// The items live in memory; the setting is touched only by Load and Save.
        /// </summary>
        private readonly List<T> m_Items = new List<T>();

        public CmConfigurationCollection(string sectionName, string settingName, CmConfigurationType configurationType)
        {
            m_SectionName = sectionName;
            m_SettingName = settingName;
            m_ConfigurationType = configurationType;
            // The setting is read right away, so the items exist as soon as the object does.
            // Loading itself never saves.
            Load();
        }

        /// <summary>Whether every change is written at once.</summary>
        public bool AutoSaveEnabled { get; set; }

        /// <summary>Reads the collection again from its setting; items that cannot be read are left out.</summary>
        public void Load()
        {
            string[] texts = Read();
            // The list is cleared before the null check, so a missing setting gives an empty
            // collection.
            m_Items.Clear();
            if (texts == null)
                return;
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            foreach (string text in texts)
            {
                try
                {
                    // A text the converter cannot read is dropped silently. For an int collection,
                    // the texts 1, x and 3 load as the items 1 and 3.
                    m_Items.Add((T)converter.ConvertFromInvariantString(text));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>Writes the collection to its setting.</summary>
        public void Save()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            // Each item becomes its invariant text, in list order, and the array is written as the
            // setting.
            Write(m_Items.Select(item => converter.ConvertToInvariantString(item)).ToArray());
        }

        private string[] Read()
        {
            string[] texts;
            // Global and LoginUser each have their own store; every other configuration type goes
            // to the user setting. The results of the read calls are not checked, and texts is
            // returned as they leave it.
            switch (m_ConfigurationType)
            {
                case CmConfigurationType.Global:
                    CmConfiguration.TryReadCommonSetting(m_SectionName, m_SettingName, out texts);
                    return texts;
                case CmConfigurationType.LoginUser:
                    new UserProfileConfigurator().ReadSetting(m_ConfigurationType, m_SectionName, m_SettingName, null, null, out texts);
                    return texts;
                default:
                    CmConfiguration.TryReadUserSetting(m_SectionName, m_SettingName, out texts);
                    return texts;
            }
        }

        private void Write(string[] texts)
        {
            // Uses the same store choice as Read, so reads and writes address the same setting.
            switch (m_ConfigurationType)
            {
                case CmConfigurationType.Global:
                    CmConfiguration.WriteCommonSetting(m_SectionName, m_SettingName, texts);
                    break;
                case CmConfigurationType.LoginUser:
                    new UserProfileConfigurator().WriteSetting(m_ConfigurationType, m_SectionName, m_SettingName, texts);
                    break;
                default:
                    CmConfiguration.TryWriteUserSetting(m_SectionName, m_SettingName, texts);
                    break;
            }
        }

        private void Changed()
        {
            // Called after every change that took effect. Without AutoSaveEnabled, changes stay in
            // memory until Save is called.
            if (AutoSaveEnabled)
                Save();
        }

        public int Count => m_Items.Count;

        public bool IsReadOnly => false;

        public void Add(T item)
        {
            m_Items.Add(item);
            Changed();
        }

        public bool Remove(T item)
        {
            bool removed = m_Items.Remove(item);
            // Saves only when an item was actually removed.
            if (removed)
                Changed();
            return removed;
        }

        public void Clear()
        {
            m_Items.Clear();
            // Saves even when the collection was already empty.
            Changed();
        }

        /// <summary>
        /// These read-only members leave the setting untouched.
        /// </summary>
        public bool Contains(T item) => m_Items.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => m_Items.CopyTo(array, arrayIndex);

        /// <summary>
        /// Changing the collection during enumeration makes the enumerator throw, as with List.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => m_Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
