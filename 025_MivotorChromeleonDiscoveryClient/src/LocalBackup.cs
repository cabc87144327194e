/*
 * Extension methods start and stop syncing by setting a shared flag on LocalBackupHelper and
 * subscribing or unsubscribing a do-nothing handler for ExportedStateManager discovery events.
 * Start sets the flag before subscribing, and Stop clears it after unsubscribing. LogHelper lazily
 * supplies a log4net logger.
 */
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Xml.XPath;
using t = Mivotor.Chromeleon.Discovery.Interfaces.ServiceType;

namespace Mivotor.Chromeleon.Discovery.Client
{
    public static class LocalBackupExtensions
    {
        /// <summary>
        /// Start and Stop must pass this same handler so that the unsubscribe matches the earlier
        /// subscription.
        /// </summary>
        private static void OnDiscoveryEvent(object sender, DiscoveryEventArgs args)
        {
        }

        public static void StartSyncingLocalCache(this IDiscoveryAccess discoveryAccess)
        {
            LocalBackupHelper.SyncCache = true;
            discoveryAccess.SubscribeAsync(t.ExportedStateManager, OnDiscoveryEvent, discoveryAccess.SilentAsyncCallback);
        }

        public static void StopSyncingLocalCache(this IDiscoveryAccess discoveryAccess)
        {
            discoveryAccess.UnsubscribeAsync(t.ExportedStateManager, OnDiscoveryEvent, discoveryAccess.SilentAsyncCallback);
            LocalBackupHelper.SyncCache = false;
        }
    }
    public static class LogHelper
    {
        private static log4net.ILog s_Log;
        public static log4net.ILog Log
        {
            get
            {
                // Created on first read unless a logger was already assigned through the setter.
                if (s_Log == null)
                    s_Log = log4net.LogManager.GetLogger(typeof(LogHelper));
                return s_Log;
            }
            set { s_Log = value; }
        }
    }
}
