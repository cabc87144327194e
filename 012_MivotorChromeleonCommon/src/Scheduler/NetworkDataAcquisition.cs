/*
 * Defines a configuration section with a required name and a default collection of network data
 * acquisition entries, and reads, repairs and stores it in the common settings under fixed section
 * and location keys. ReadSection is the entry point. It loads the section and falls back to
 * GetDefault when nothing is stored or the collection is empty. Otherwise it corrects invalid
 * values in the first entry. It writes the result back only when something changed and the caller
 * allows it. WriteTo and ReadFrom serialize only the settings collection under the "Settings" key,
 * not the section name.
 */
using System;
using System.Configuration;
using System.Linq;

using Mivotor.Common.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// NetworkDataAcquisition configuration section.
    /// </summary>
    [CmDataContract]
    public class NetworkDataAcquisition : ConfigurationSection, ICmSerializable
    {
        #region Internal types

        /// <summary>
        /// Property metadata is built once in the static constructor and shared by every instance.
        /// Properties returns this collection, so the configuration system knows only the name and
        /// settings properties.
        /// </summary>
        private static readonly ConfigurationPropertyCollection s_properties;
        private static readonly ConfigurationProperty s_propName;
        private static readonly ConfigurationProperty s_propSettings;

        #endregion

        #region Handable data members, constants, fields, properties, ...

        /// <summary>
        /// Keys for the common-settings store: SectionName and LocalSettings locate the section for
        /// both reading and writing, and SettingsList names the serialized collection.
        /// </summary>
        private static readonly string SectionName;
        private static readonly string LocalSettings;
        private static readonly string SettingsList;

        #endregion

        static NetworkDataAcquisition()
        {
            SectionName = "NetworkDataAcquisition";
            LocalSettings = "MachineSettings";
            SettingsList = "Settings";

            s_propName = new ConfigurationProperty("name", typeof(string), null,
                                                   ConfigurationPropertyOptions.IsRequired);

            // An empty name together with IsDefaultCollection makes the settings elements direct
            // children of the section element, with no wrapping element.
            s_propSettings = new ConfigurationProperty("",
                                                        typeof(NetworkDataAcquisitionSettingCollection),
                                                        null,
                                                        ConfigurationPropertyOptions.IsDefaultCollection |
                                                        ConfigurationPropertyOptions.IsRequired);

            s_properties = new ConfigurationPropertyCollection
            {
                s_propName,
                s_propSettings,
            };
        }

        public NetworkDataAcquisition()
        {
            // Intentionally left blank.
        }

        [CmDataMember]
        public string Name
        {
            // Values live in the base class property bag, keyed by the static
            // ConfigurationProperty, so reads and writes go through the configuration system.
            get { return (string)this[s_propName]; }
            set { this[s_propName] = value; }
        }

        /// <summary>
        /// The property has only a getter because the collection instance belongs to the base
        /// class; it is changed by adding or removing entries, as GetDefault does.
        /// </summary>
        public NetworkDataAcquisitionSettingCollection Settings
        {
            get { return (NetworkDataAcquisitionSettingCollection)this[s_propSettings]; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return s_properties; }
        }

        /// <summary>
        /// Searches for the NetworkDataAcquisition configuration in the common settings.<br/>
        /// If it does not exist it will be created with default values.<br/>
        /// </summary>
        /// <param name="addOrUpdateToAppConfigIfNotExists">true: Add/Update to the common settings if not exists or has invalids issues, false: if does not exists do nothing.</param>
        /// <returns>Returns a valid NetworkDataAcquisition instance</returns>
        public static NetworkDataAcquisition ReadSection(bool addOrUpdateToAppConfigIfNotExists)
        {
            NetworkDataAcquisition ndaSection;
            bool noConfig = false;
            bool needsUpdate = false;
            // The return value of TryReadCommonSetting is ignored; a null section afterwards is
            // treated as not stored.
            CmConfiguration.TryReadCommonSetting(SectionName, LocalSettings, out ndaSection);

            if (ndaSection == null)
            {
                noConfig = true;
                ndaSection = GetDefault();
            }
            else
            {
                // A default is built in every stored case. It supplies both the replacement for an
                // empty collection and the fallback values for invalid fields.
                NetworkDataAcquisition defaultNdaSection = GetDefault();
                if (ndaSection.Settings.Count <= 0)
                {
                    needsUpdate = true;
                    ndaSection = defaultNdaSection;
                }
                else
                {
                    // Only the first entry is validated; any further entries are returned
                    // unchanged.
                    NetworkDataAcquisitionSettings ndaSettings = ndaSection.Settings[0];

                    // The two percent checks exclude each other. A value of -5 is replaced by the
                    // default entry's value, which is 10 in NetworkDataAcquisitionSettings. A
                    // value of 150 is set to 90, not to the default.
                    if (ndaSettings.MaxCacheSizeInPercent < 0)
                    {
                        needsUpdate = true;
                        ndaSettings.MaxCacheSizeInPercent = defaultNdaSection.Settings[0].MaxCacheSizeInPercent;
                    }
                    if (ndaSettings.MaxCacheSizeInPercent > 100)
                    {
                        needsUpdate = true;
                        ndaSettings.MaxCacheSizeInPercent = 90;
                    }
                    // Zero passes the size and retention checks; only negative values are
                    // replaced.
                    if (ndaSettings.MaxFixedCacheSizeInBytes < 0)
                    {
                        needsUpdate = true;
                        ndaSettings.MaxFixedCacheSizeInBytes = defaultNdaSection.Settings[0].MaxFixedCacheSizeInBytes;
                    }
                    if (ndaSettings.RetentionTimeInDays < 0)
                    {
                        needsUpdate = true;
                        ndaSettings.RetentionTimeInDays = defaultNdaSection.Settings[0].RetentionTimeInDays;
                    }
                }
            }

            // When the caller passes false, the repaired or default section is still returned, but
            // the stored configuration stays as it was.
            if (needsUpdate || noConfig)
            {
                if (addOrUpdateToAppConfigIfNotExists)
                {
                    WriteToCommonSettings(ndaSection);
                }
            }

            return ndaSection;
        }

        public static void WriteToCommonSettings(NetworkDataAcquisition schedulerSection)
        {
            CmConfiguration.WriteCommonSetting(SectionName, LocalSettings, schedulerSection);
        }

        /// <summary>
        /// Overwrites whatever is stored with a fresh default, without the checks that ReadSection
        /// applies.
        /// </summary>
        public static void WriteDefaultToCommonSettings()
        {
            NetworkDataAcquisition defaultSection = GetDefault();
            WriteToCommonSettings(defaultSection);
        }

        /// <summary>
        /// Creates a section with one entry named "Default". Every other value of that entry comes
        /// from the property defaults in NetworkDataAcquisitionSettings, such as a retention time
        /// of 30 days.
        /// </summary>
        public static NetworkDataAcquisition GetDefault()
        {
            var ndaSection = new NetworkDataAcquisition()
            {
                Name = "Network Data Acquisition Settings",
            };

            var ndaSettings = new NetworkDataAcquisitionSettings()
            {
                Name = "Default",
            };
            ndaSection.Settings.Add(ndaSettings);

            return ndaSection;
        }

        #region ICmSerializable Members

        public void WriteTo(ICmSerializationTarget target)
        {
            // A null target is ignored silently. The section Name is not written, so ReadFrom
            // cannot restore it.
            if (target != null)
            {
                target.WriteObject(SettingsList, Settings);
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            if (source == null)
            {
                return;
            }

            // The existing Settings instance is passed as the target, so whatever is read goes
            // into that collection rather than a new one.
            source.ReadObject(SettingsList, Settings, false);
        }
        #endregion
    }
}
