using System;
using log4net;
using Mivotor.Chromeleon.Common.Scheduler;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// This service check it the application configured to work with replication framework functionality.
    /// According to configuration service check will communicate with replication framework or not.
    /// </summary>
    public class SequenceReplicationConfigurationCheck : ISequenceReplicationConfigurationCheck
    {
        /// <summary>
        /// Results are cached per instance after the first read, so configuration changes are not
        /// seen until a new instance is created.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(SequenceReplicationConfigurationCheck));

        /// <summary>
        /// Will be calculated on first access
        /// </summary>
        private bool? m_IsEnabled;

        /// <summary>
        /// Will be calculated on first access
        /// </summary>
        private bool? m_IsEnabledForOldClients;

        /// <summary>
        /// Checks (once) if sequence replication should take place.
        /// </summary>
        public bool IsReplicationEnabledForWanImprovedCmClients
        {
            get
            {
                if (!m_IsEnabled.HasValue)
                {
                    bool isEnabled = IsIpcReplicationConfigured();
                    m_IsEnabled = isEnabled;
                }
                // Always reached with a value, so this amounts to returning the cached flag.
                return m_IsEnabled.HasValue && m_IsEnabled.Value;
            }
        }

        /// <summary>
        /// Checks (once) if sequence replication downloads should take place for old CM clients.
        /// </summary>
        public bool IsNewDownloadEnabledForOldClients
        {
            get
            {
                if (!m_IsEnabledForOldClients.HasValue)
                {
                    // Always false for older clients; there is no configuration lookup here.
                    m_IsEnabledForOldClients = false;
                }
                return m_IsEnabledForOldClients.HasValue && m_IsEnabledForOldClients.Value;
            }
        }

        /// <summary>
        /// Checks whether to use replication (file transfer & sequence handling / scheduler) on IPC.
        /// </summary>
        private static bool IsIpcReplicationConfigured()
        {
            bool isIpcReplicationConfigured;
            string settingName = BehaviorConfigurationSettingConstants.UseReplicationFrameworkOnIpc;
            string setting;
            try
            {
                NetworkDataAcquisition networkDataAcquisition = NetworkDataAcquisition.ReadSection(false);
                // A missing section enables replication by default, and so does a configuration
                // read failure below.
                if (networkDataAcquisition == null)
                {
                    setting = "True";
                    s_Log.Info(string.Format("Use default for configuration setting '{0}' = '{1}'", settingName, setting));
                }
                else
                {
                    // Only the first settings entry is used; the value is formatted as text so it
                    // can share the same TryParse path as the defaults.
                    setting = string.Format("{0}", networkDataAcquisition.Settings[0].UseReplicationFrameworkOnIpc);
                }
            }
            catch (Exception e)
            {
                s_Log.Warn(string.Format("Configuration error: {0} ; Using replication as default.", e.Message));
                setting = "True";
            }

            // Text that is not a boolean disables replication rather than throwing.
            if (bool.TryParse(setting, out isIpcReplicationConfigured))
            {
                return isIpcReplicationConfigured;
            }
            return false;
        }
    }
}
