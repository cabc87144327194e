/*
 * Defines a configuration section with a required name and a default collection of device-driver
 * id list settings, and loads it from the common settings store under the
 * ReplicationDeviceDriverIdList section and MachineSettings scope. ReadSection fills in a missing
 * section, an empty collection or an empty redirection list from a built-in default, and can write
 * the repaired section back. Through ICmSerializable the section also serializes, carrying only
 * its settings collection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using Mivotor.Common.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Instruments.Server
{
  [CmDataContract]
  public sealed class ReplicationDeviceDriverIdListConfigSection :
    ConfigurationSection, ICmSerializable
  {
    private static readonly ConfigurationPropertyCollection s_properties;
    private static readonly ConfigurationProperty s_propName;
    private static readonly ConfigurationProperty s_propSettings;

    private static readonly string SectionName;
    private static readonly string LocalSettings;
    private static readonly string SettingsList;

    /// <summary>
    /// The property set is built once per type; the Properties override returns it, so the
    /// configuration system knows the name attribute and the unnamed default collection.
    /// </summary>
    static ReplicationDeviceDriverIdListConfigSection()
    {
      SectionName = "ReplicationDeviceDriverIdList";
      LocalSettings = "MachineSettings";
      SettingsList = "Settings";

      s_propName = new ConfigurationProperty("name", typeof(string), null, ConfigurationPropertyOptions.IsRequired);
      // An empty property name together with IsDefaultCollection lets the collection's elements
      // appear directly inside the section element.
      s_propSettings = new ConfigurationProperty(
        "",
        typeof(InstrumentDeviceDriverIdListSettingCollection),
        null,
        ConfigurationPropertyOptions.IsDefaultCollection | ConfigurationPropertyOptions.IsRequired
      );

      s_properties = new ConfigurationPropertyCollection();
      s_properties.Add(s_propName);
      s_properties.Add(s_propSettings);
    }

    [CmDataMember]
    public string Name
    {
      get { return (string)this[s_propName]; }
      set { this[s_propName] = value; }
    }

    public InstrumentDeviceDriverIdListSettingCollection Settings
    {
      get { return (InstrumentDeviceDriverIdListSettingCollection)this[s_propSettings]; }
    }

    protected override ConfigurationPropertyCollection Properties
    {
      get { return s_properties; }
    }

    /// <summary>
    /// A missing section is replaced by the default and flagged for common settings; a section with
    /// no settings entries is replaced by the default as well. Anything flagged is written back
    /// only when addOrUpdateToAppConfigIfNotExists is true.
    /// </summary>
    public static ReplicationDeviceDriverIdListConfigSection ReadSection(bool addOrUpdateToAppConfigIfNotExists)
    {
      ReplicationDeviceDriverIdListConfigSection schedulerSection;
      bool writeToCommonSettings = false;
      bool writeToAppConfig = false;
      CmConfiguration.TryReadCommonSetting(SectionName, LocalSettings, out schedulerSection);

      if (schedulerSection == null)
      {
        writeToCommonSettings = true;
        schedulerSection = GetDefault();
      }
      else
      {
        var defaultSection = GetDefault();

        if (schedulerSection.Settings.Count == 0)
        {
          writeToAppConfig = true;
          schedulerSection = defaultSection;
        }
        else
        {
          // Only the first settings entry is checked and repaired; any further entries are
          // returned as read.
          InstrumentDeviceDriverIdListSettings settings = schedulerSection.Settings[0];
          if (null == settings.InstrumentListRedirectionToXVaultRequired)
          {
            writeToAppConfig = true;
            settings.InstrumentListRedirectionToXVaultRequired = defaultSection.Settings[0].InstrumentListRedirectionToXVaultRequired;
          }

          if (settings.InstrumentListRedirectionToXVaultRequired.Count == 0)
          {
            // The flag is reassigned here, not combined: it becomes true only if the default list
            // has items to copy in.
            writeToAppConfig = defaultSection.Settings[0].InstrumentListRedirectionToXVaultRequired.Count != 0;
            if (writeToAppConfig)
            {
              foreach (string item in defaultSection.Settings[0].InstrumentListRedirectionToXVaultRequired)
              {
                // The Contains check keeps the merge from adding an item twice.
                if (!settings.InstrumentListRedirectionToXVaultRequired.Contains(item))
                  settings.InstrumentListRedirectionToXVaultRequired.Add(item);
              }
            }
          }
        }
      }

      if ((writeToAppConfig || writeToCommonSettings) && addOrUpdateToAppConfigIfNotExists)
      {
        WriteToCommonSettings(schedulerSection);
      }

      return schedulerSection;
    }

    private static void WriteToCommonSettings(ReplicationDeviceDriverIdListConfigSection schedulerSection)
    {
      CmConfiguration.WriteCommonSetting(SectionName, LocalSettings, schedulerSection);
    }

    public static void WriteDefaultToCommonSettings()
    {
      var schedulerSection = GetDefault();
      WriteToCommonSettings(schedulerSection);
    }

    /// <summary>
    /// The default holds exactly one settings entry, named Default, so Settings[0] of a default
    /// section always exists when ReadSection reads repair values from it.
    /// </summary>
    private static ReplicationDeviceDriverIdListConfigSection GetDefault()
    {
      ReplicationDeviceDriverIdListConfigSection schedulerSection = new ReplicationDeviceDriverIdListConfigSection
      {
        Name =  "Replication Device Driver Id List"
      };
      InstrumentDeviceDriverIdListSettings settings = new InstrumentDeviceDriverIdListSettings
      {
        Name =  "Default",
      };
      schedulerSection.Settings.Add(settings);

      return schedulerSection;
    }

    /// <summary>
    /// Serialization writes and reads only the Settings collection under the Settings key; Name is
    /// not part of this payload, and a null target or source does nothing.
    /// </summary>
    public void WriteTo(ICmSerializationTarget target)
    {
      if (target != null)
      {
        target.WriteObject(SettingsList, Settings);
      }
    }

    public void ReadFrom(ICmSerializationSource source)
    {
      if (source == null)
        return;

      // Reads into the existing Settings collection object held by this section.
      source.ReadObject(SettingsList, Settings, false);
    }
  }
}
