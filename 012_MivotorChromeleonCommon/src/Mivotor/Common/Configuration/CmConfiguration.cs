using System;
using System.IO;
using System.Reflection;
using Mivotor.Common.Serialization;

namespace Mivotor.Common.Configuration
{
    /// <summary>
    /// Settings kept as XML files: common settings for every user of the computer, user settings
    /// for the Windows user. A setting is a file named after it in the folder of its section.
    /// </summary>
    public static class CmConfiguration
    {
        private static readonly string ConfigurationFolder = Path.Combine("Mivotor", "Configuration");

        private const string SettingElement = "Setting";

        private static string GetSettingPath(Environment.SpecialFolder root, string sectionName, string settingName)
        {
            return Path.Combine(Environment.GetFolderPath(root), ConfigurationFolder, sectionName, settingName + ".xml");
        }

        private static bool TryRead<T>(string path, out T value)
        {
            value = default(T);
            try
            {
                if (!File.Exists(path))
                    return false;
                value = CmDataReader.DeserializeObjectFromString<T>(SettingElement, File.ReadAllText(path), true, new[] { typeof(T) });
                return true;
            }
            catch (Exception)
            {
                value = default(T);
                return false;
            }
        }

        private static void Write(string path, object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, CmDataWriter.SerializeObjectToString(SettingElement, value));
        }

        /// <summary>
        /// Reads a common setting; false (and the default value) when it is missing or unreadable.
        /// </summary>
        public static bool TryReadCommonSetting<T>(string sectionName, string settingName, out T value)
        {
            return TryRead(GetSettingPath(Environment.SpecialFolder.CommonApplicationData, sectionName, settingName), out value);
        }

        public static void WriteCommonSetting(string sectionName, string settingName, object value)
        {
            Write(GetSettingPath(Environment.SpecialFolder.CommonApplicationData, sectionName, settingName), value);
        }

        /// <summary>
        /// Reads a setting of the Windows user; the default value when it is missing or unreadable.
        /// </summary>
        public static T ReadUserSetting<T>(string sectionName, string settingName)
        {
            T value;
            TryRead(GetSettingPath(Environment.SpecialFolder.ApplicationData, sectionName, settingName), out value);
            return value;
        }

        public static void WriteUserSetting(string sectionName, string settingName, object value)
        {
            Write(GetSettingPath(Environment.SpecialFolder.ApplicationData, sectionName, settingName), value);
        }

        /// <summary>
        /// Reads a setting of the Windows user; the given default when it is missing or unreadable.
        /// </summary>
        public static T ReadUserSetting<T>(string sectionName, string settingName, T defaultValue)
        {
            T value;
            return TryReadUserSetting(sectionName, settingName, out value) ? value : defaultValue;
        }

        public static bool TryReadUserSetting<T>(string sectionName, string settingName, out T value)
        {
            return TryRead(GetSettingPath(Environment.SpecialFolder.ApplicationData, sectionName, settingName), out value);
        }

        /// <summary>
        /// Reads a setting of the Windows user; false, and the given default as value, when it is
        /// missing or unreadable.
        /// </summary>
        public static bool TryReadUserSetting<T>(string sectionName, string settingName, T defaultValue, out T value)
        {
            if (TryReadUserSetting(sectionName, settingName, out value))
                return true;
            value = defaultValue;
            return false;
        }

        /// <summary>
        /// Writes a setting of the Windows user; false when it cannot be written.
        /// </summary>
        public static bool TryWriteUserSetting(string sectionName, string settingName, object value)
        {
            try
            {
                WriteUserSetting(sectionName, settingName, value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the settings of the Windows user into the object's members that carry
        /// <see cref="CmConfigurationSettingAttribute"/> (section: the class's <see cref="CmConfigurationSectionAttribute"/>,
        /// else its type name); false, and the object unchanged, when none of them was stored or readable.
        /// </summary>
        public static bool TryLoadUserSettings(object settings)
        {
            bool loaded = false;
            foreach (PropertyInfo property in SettingProperties(settings))
            {
                var read = typeof(CmConfiguration).GetMethod("TryRead", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(property.PropertyType);
                var arguments = new object[] { GetSettingPath(Environment.SpecialFolder.ApplicationData, SectionName(settings, property), SettingName(property)), null };
                if ((bool)read.Invoke(null, arguments))
                {
                    property.SetValue(settings, arguments[1], null);
                    loaded = true;
                }
            }
            return loaded;
        }

        /// <summary>Writes the object's settings (as <see cref="TryLoadUserSettings"/> reads them) for the Windows user; false when one cannot be written.</summary>
        public static bool TrySaveUserSettings(object settings)
        {
            bool saved = true;
            foreach (PropertyInfo property in SettingProperties(settings))
            {
                saved &= TryWriteUserSetting(SectionName(settings, property), SettingName(property), property.GetValue(settings, null));
            }
            return saved;
        }

        private static System.Collections.Generic.IEnumerable<PropertyInfo> SettingProperties(object settings)
        {
            foreach (PropertyInfo property in settings.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.IsDefined(typeof(CmConfigurationSettingAttribute), false))
                    yield return property;
            }
        }

        private static string SettingName(PropertyInfo property)
        {
            var attribute = (CmConfigurationSettingAttribute)property.GetCustomAttributes(typeof(CmConfigurationSettingAttribute), false)[0];
            return string.IsNullOrEmpty(attribute.Name) ? property.Name : attribute.Name;
        }

        private static string SectionName(object settings, PropertyInfo property)
        {
            var attribute = (CmConfigurationSettingAttribute)property.GetCustomAttributes(typeof(CmConfigurationSettingAttribute), false)[0];
            if (!string.IsNullOrEmpty(attribute.SectionName))
                return attribute.SectionName;
            var section = (CmConfigurationSectionAttribute)Attribute.GetCustomAttribute(settings.GetType(), typeof(CmConfigurationSectionAttribute), false);
            return section == null || string.IsNullOrEmpty(section.Name) ? settings.GetType().Name : section.Name;
        }
    }
}
