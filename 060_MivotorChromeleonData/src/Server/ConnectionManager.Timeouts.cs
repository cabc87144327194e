// Part of ConnectionManager (DataUtil.cs): the timeout constants it reads and the retry settings
// of the queries run on it.
using System;
using System.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
    internal partial class ConnectionManager
    {
        /// <summary>Command timeout in seconds when the application settings give none (ADO.NET's own default).</summary>
        private const int DefaultCommandTimeout = 30;

        /// <summary>A per-call timeout at or below this value means "use the configured timeout".</summary>
        private const int NoTimeout = 0;

        private static readonly int s_MaxDbRetryCount = ReadSetting("SharedCache_DbRetryCount", 3);

        private static readonly int s_DbRetryMilliSecIntervall = ReadSetting("SharedCache_DbRetryInterval", 200);

        /// <summary>
        /// How often in all a query is tried that failed for a passing reason (deadlock, timeout,
        /// lost connection); the application setting SharedCache_DbRetryCount, else 3.
        /// </summary>
        public int MaxDbRetryCount
        {
            get { return s_MaxDbRetryCount; }
        }

        /// <summary>
        /// The wait in milliseconds before a query is tried again; the application setting
        /// SharedCache_DbRetryInterval, else 200.
        /// </summary>
        public int DbRetryMilliSecIntervall
        {
            get { return s_DbRetryMilliSecIntervall; }
        }

        /// <summary>A positive number from the application settings, or the default.</summary>
        private static int ReadSetting(string name, int defaultValue)
        {
            int value;
            return int.TryParse(ConfigurationManager.AppSettings[name], out value) && value > 0 ? value : defaultValue;
        }
    }
}
