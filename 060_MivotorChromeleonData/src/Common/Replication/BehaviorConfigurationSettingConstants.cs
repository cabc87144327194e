using System;
using Mivotor.Chromeleon.Common.Scheduler;


namespace Mivotor.Chromeleon.Data.Common.Replication
{
    /// <summary>
    /// Provides access to the configuration settings to NetworkServerBehavior.config by name.
    /// </summary>
    public class BehaviorConfigurationSettingConstants
    {
        /// <summary>
        /// Configuration setting for activating/deactivating the new replication framework with the IPC protocol.
        /// </summary>
        public static string UseReplicationFrameworkOnIpc
        {
            // Returns the setting's name, not its value; it is used as a label in log messages.
            get { return Get(SettingConstants.UseReplicationFrameworkOnIpc); }
        }

        /// <summary>
        /// Provides Chromeleon.Common.Scheduler.NetworkDataAcquisition.Settings.[SETTING_NAME] directly as string.
        /// </summary>
        /// <param name="settingName">Provide setting constant as declared in Chromeleon.Common.Scheduler.NetworkDataAcquisition.Settings.</param>
        /// <returns>On configuration string.</returns>
        private static string Get(SettingConstants settingName)
        {
            // Formats the enum member as its name, for example "UseReplicationFrameworkOnIpc".
            return String.Format("{0}", settingName);
        }
    }
}
