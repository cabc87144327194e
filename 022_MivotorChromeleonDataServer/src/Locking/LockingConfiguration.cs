/*
 * Reads three locking intervals, in seconds, from the application settings. Defaults are 900 for
 * clean-up, 600 for timeout and 300 for heartbeat. Each value is read on its own, so a bad entry
 * affects only its own setting.
 */
using System.Configuration;
using log4net;

using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
    class LockingConfiguration
    {
        private const string AppSettingHeartBeatInterval    = "Locking.HeartBeatIntervalSec";
        private const string AppSettingCleanUpInterval      = "Locking.CleanUpIntervalSec";
        private const string AppSettingTimeoutInterval      = "Locking.TimeOutIntervalSec";

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(LockingService)));

        public static LockingConfiguration Load()
        {
            var config = new LockingConfiguration()
            {
                CleanUpIntervalSec = LoadValue(AppSettingCleanUpInterval, 900),
                TimeoutIntervalSec = LoadValue(AppSettingTimeoutInterval, 600),
                HeartBeatIntervalSec = LoadValue(AppSettingHeartBeatInterval, 300)
            };

            return config;
        }

        /// <summary>
        /// Returns the parsed integer when the setting exists and parses. A missing entry,
        /// non-numeric text or a configuration read error is logged and gives the default. Example:
        /// "abc" gives the default, while "-5" parses and is returned unchanged.
        /// </summary>
        private static int LoadValue(string name, int defaultValue)
        {
            try
            {
                string submission = ConfigurationManager.AppSettings[name];

                int intValue;
                if (int.TryParse(submission, out intValue))
                {
                    return intValue;
                }

                s_Log.InfoFormat("configuration value \"{0}\" for {1} was not valid.", submission == null ? "null" : submission, name );
                return defaultValue;
            }
            catch (ConfigurationErrorsException ex)
            {
                s_Log.Info("could not read configuration value \"" + name + "\"", ex);
            }

            return defaultValue;
        }

        internal int HeartBeatIntervalSec
        {
            get;
            set;
        }

        internal int CleanUpIntervalSec
        {
            get;
            set;
        }

        internal int TimeoutIntervalSec
        {
            get;
            set;
        }


    }
}
