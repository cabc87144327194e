using System;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
    /// <summary>
    /// Utility class that exposes the content of the local cache.
    /// </summary>
    public static class DiscoveryCacheInfo
    {
        /// <summary>Holds the event manager instance.</summary>
        private static EventManager m_EventManager = new EventManager { RaiseMostRecentEventForNewSubscribers = true };

        /// <summary>Initializes static members of the <see cref="DiscoveryCacheInfo" /> class.</summary>
        static DiscoveryCacheInfo()
        {
            // Runs once, on first use of the class, and the subscription is never removed. Every
            // change to the local copy is therefore forwarded for the rest of the process.
            LocalBackupHelper.DataChanged += OnLocalBackupHelperDataChanged;
        }

        /// <summary>
        /// Occurs when discovery info has been changed, for example one or more services were removed or added.
        /// <para>This event is raised when a client is connected to the master.</para>
        /// </summary>
        public static event EventHandler DataChanged
        {
            // Handlers are kept by the event manager, not by a delegate field, so adding and
            // removing go through it.
            add { m_EventManager.Add(value); }
            remove { m_EventManager.Remove(value); }
        }

        /// <summary>Called when the <see cref="LocalBackupHelper.DataChanged"/> event is raised.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnLocalBackupHelperDataChanged(object sender, EventArgs e)
        {
            m_EventManager.RaiseEvent(null);
        }

        /// <summary>Gets the size of the local cache in bytes.</summary>
        public static long Size
        {
            // Read from LocalBackupHelper on every call; nothing is cached in this class.
            get { return LocalBackupHelper.Size; }
        }

        /// <summary>Gets the last update (<see cref="DateTime"/>).</summary>
        public static DateTime LastUpdate
        {
            get { return LocalBackupHelper.LastUpdate; }
        }
    }
}
