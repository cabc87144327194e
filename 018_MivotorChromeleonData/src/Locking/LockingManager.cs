using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// Class to manage multiple data vault queues and provide access
    /// to the running queues
    /// </summary>
    internal class LockingManager : IDisposable
    {
        #region Members

        /// <summary>
        /// Logging
        /// </summary>
        static LockingManager()
        {
            Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(LockingManager)));
        }

        /// <summary>
        /// cache to use for data access
        /// </summary>
        private readonly ItemCache m_Cache;

        /// <summary>
        /// identity of the locking manager
        /// </summary>
        private LockingIdentity m_Identity;

        /// <summary>
        /// flags if the locking manager is disposed
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// map to resolve queues to data sources
        /// </summary>
        private readonly Dictionary<DataSource, IDataVaultClient> m_Queues
            = new Dictionary<DataSource, IDataVaultClient>();

        /// <summary>
        /// lock to keep data vault queues exclusive
        /// </summary>
        private readonly object m_Synch = new object();


        #endregion

        #region CTor

        /// <summary>
        /// Creates the locking manager
        /// </summary>
        /// <param name="cache"></param>
        public LockingManager(ItemCache cache)
        {
            m_Cache = cache;
        }

        #endregion

        /// <summary>
        /// Gets the workstation used for locking
        /// </summary>
        internal Guid InstanceId { get { return m_Cache.InstanceId; } }

        /// <summary>
        /// The identity of this locking manager
        /// </summary>
        internal LockingIdentity Identity
        {
            get
            {
                // Built once on first access and cached, so a logon after that does not change the
                // identity.
                if (m_Identity == null)
                {
                    string user;
                    Guid userId;
                    if (LogonData.IsLoggedOn)
                    {
                        FullUserData userData = LogonData.LoggedOnUser;
                        user = userData.Name;
                        userId = userData.Id;
                    }
                    else
                    {
                        // Without a logged-on user, a fresh random id is used, so each manager
                        // gets its own anonymous identity.
                        user = "Unknown";
                        userId = Guid.NewGuid();
                    }
                    m_Identity = new LockingIdentity(user, userId, InstanceId, Dns.GetHostName());
                }

                return m_Identity;
            }
        }

        /// <summary>
        /// The content of this class is written out to the log
        /// </summary>
        private static log4net.ILog Log { get; set; }

        /// <summary>
        /// Executes the passed action with the manager
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="action"></param>
        /// <param name="asynchronous"></param>
        internal void Execute(DataSource dataSource, LockingAction action, bool asynchronous)
        {
            // Background execution needs the cache's thread switcher; without it the call is
            // logged and then waits like a synchronous one.
            if (asynchronous && m_Cache.ThreadSwitcher == null)
            {
                Log.Debug("asynchronous calls are not possible without IThreadSwitcher");
            }

            IDataVaultClient client = GetOrCreateDataVaultClient(dataSource);
            client.Enqueue(action);

            // Waits whenever the caller did not ask for background execution or no thread switcher
            // exists.
            if (!asynchronous || m_Cache.ThreadSwitcher == null)
            {
                try
                {
                    action.WaitForCompleted();
                }
                catch (TimeoutException e)
                {
                    Log.Warn(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Executes the passed actions with the manager
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="actions"></param>
        /// <param name="asynchronous"></param>
        public void Execute(DataSource dataSource, IEnumerable<LockingAction> actions, bool asynchronous)
        {
            if (asynchronous && m_Cache.ThreadSwitcher == null)
            {
                Log.Debug("asynchronous calls are not possible without IThreadSwitcher");
            }

            IDataVaultClient client = GetOrCreateDataVaultClient(dataSource);
            client.Enqueue(actions);

            if (!asynchronous || m_Cache.ThreadSwitcher == null)
            {
                try
                {
                    // Only the last action is awaited; earlier ones are not checked here. The
                    // sequence is enumerated again, so it should yield the same items as those
                    // enqueued, and an empty sequence makes Last throw after enqueuing.
                    actions.Last().WaitForCompleted();
                }
                catch (TimeoutException e)
                {
                    Log.Warn(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Gets or creates a data vault client process for the specified data source and makes it availible through the queue map.
        /// </summary>
        /// <param name="dataSource">The dataSource a client process should be created for.</param>
        /// <returns>A data vault client process.</returns>
        internal IDataVaultClient GetOrCreateDataVaultClient(DataSource dataSource)
        {
            // Null or non-locking sources get a new simulating client on every call that is never
            // stored in the map, so GetQueue, cleanup and Dispose never reach it.
            if (dataSource == null || !LockingComponent.SupportsLocking(dataSource))
            {
                return new SimulatingDataVaultClient();
            }

            IDataVaultClient client;

            // The check and add run under one lock so concurrent callers share a single client per
            // data source.
            lock (m_Synch)
            {

                if (m_Queues.ContainsKey(dataSource))
                {
                    client = m_Queues[dataSource];
                }
                else
                {
                    client = new DataVaultClient(m_Cache, dataSource, this);
                    m_Queues.Add(dataSource, client);
                }

            }

            return client;
        }

        /// <summary>
        /// Gets the queue for the passed datasource.
        /// Note that a queue is NOT auto created.
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        internal IDataVaultClient GetQueue(DataSource dataSource)
        {
            IDataVaultClient client;

            lock (m_Synch)
            {
                client = null;
                if (m_Queues.ContainsKey(dataSource))
                {
                    client = m_Queues[dataSource];
                }
            }

            return client;
        }

        /// <summary>
        /// Removes the client for a data source
        /// </summary>
        /// <param name="dataSource"></param>
        internal void CleanUpDataVaultClient(DataSource dataSource)
        {
            IDataVaultClient client;

            lock (m_Synch)
            {
                // The client is disposed and removed under the same lock, so no other caller can
                // obtain it between the two steps.
                if (m_Queues.TryGetValue(dataSource, out client))
                {
                    client.Dispose();
                    m_Queues.Remove(dataSource);
                }
            }
        }

        /// <summary>
        /// Gets all running data vault queues
        /// </summary>
        internal IEnumerable<IDataVaultClient> Queues
        {
            // Returns a copy of the map's values taken under the lock.
            get { lock (m_Synch) { return m_Queues.Values.ToList(); } }
        }

        /// <summary>
        /// Disposes the data vault queue and all its running
        /// instances.
        /// </summary>
        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Guard makes repeated Dispose calls do nothing.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    lock (m_Synch)
                    {
                        // Clients are disposed but left in the map.
                        foreach (KeyValuePair<DataSource, IDataVaultClient> kvp in m_Queues)
                        {
                            kvp.Value.Dispose();
                        }
                    }
                }

                m_Disposed = true;
            }
        }
        #endregion
    }
}
