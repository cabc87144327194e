using System;
using System.Collections.Generic;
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
        /// Reads the user settings of the object's fields and properties marked with
        /// CmConfigurationSettingAttribute (stored under their section: the attribute's, else the class's
        /// CmConfigurationSectionAttribute name, else the type name). A member with no stored setting keeps
        /// its value. False for no object.
        /// </summary>
        public static bool TryLoadUserSettings(object settingObject)
        {
            if (settingObject == null)
                return false;
            MethodInfo tryRead = typeof(CmConfiguration).GetMethod("TryRead", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (KeyValuePair<MemberInfo, string> setting in GetSettingPaths(settingObject.GetType()))
            {
                var field = setting.Key as FieldInfo;
                var property = setting.Key as PropertyInfo;
                Type type = field != null ? field.FieldType : property.PropertyType;
                object[] arguments = { setting.Value, null };
                if (!(bool)tryRead.MakeGenericMethod(type).Invoke(null, arguments))
                    continue;
                if (field != null)
                    field.SetValue(settingObject, arguments[1]);
                else
                    property.SetValue(settingObject, arguments[1], null);
            }
            return true;
        }

        /// <summary>
        /// Writes the user settings of the object's marked fields and properties (see TryLoadUserSettings);
        /// false for no object or when one cannot be written.
        /// </summary>
        public static bool TrySaveUserSettings(object settingObject)
        {
            if (settingObject == null)
                return false;
            try
            {
                foreach (KeyValuePair<MemberInfo, string> setting in GetSettingPaths(settingObject.GetType()))
                {
                    var field = setting.Key as FieldInfo;
                    Write(setting.Value, field != null ? field.GetValue(settingObject) : ((PropertyInfo)setting.Key).GetValue(settingObject, null));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static IEnumerable<KeyValuePair<MemberInfo, string>> GetSettingPaths(Type type)
        {
            var section = Attribute.GetCustomAttribute(type, typeof(CmConfigurationSectionAttribute), false) as CmConfigurationSectionAttribute;
            string sectionName = section != null && !String.IsNullOrEmpty(section.Name) ? section.Name : type.Name;
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            var members = new List<MemberInfo>(type.GetFields(flags));
            members.AddRange(type.GetProperties(flags));
            foreach (MemberInfo member in members)
            {
                var setting = Attribute.GetCustomAttribute(member, typeof(CmConfigurationSettingAttribute), false) as CmConfigurationSettingAttribute;
                if (setting == null)
                    continue;
                yield return new KeyValuePair<MemberInfo, string>(member, GetSettingPath(Environment.SpecialFolder.ApplicationData,
                    !String.IsNullOrEmpty(setting.SectionName) ? setting.SectionName : sectionName,
                    !String.IsNullOrEmpty(setting.Name) ? setting.Name : member.Name));
            }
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
    }
}
