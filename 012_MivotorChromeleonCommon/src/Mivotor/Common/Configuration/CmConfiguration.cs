using System;
using System.IO;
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

        private static ICmConfigurator s_UserProfileConfigurator;

        /// <summary>
        /// The configurator of the logged-on user's profile settings (set by the client once a user with a profile
        /// has logged on; null before).
        /// </summary>
        public static ICmConfigurator UserProfileConfigurator
        {
            get { return s_UserProfileConfigurator; }
        }

        /// <summary>
        /// Sets the configurator of the logged-on user's profile settings.
        /// </summary>
        public static void SetUserProfileConfigurator(ICmConfigurator configurator)
        {
            s_UserProfileConfigurator = configurator;
        }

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
    }
}
