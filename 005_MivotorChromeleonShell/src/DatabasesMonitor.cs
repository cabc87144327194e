/*
 * Watches the used space of size-limited databases and reports when a capacity threshold is
 * reached. Start creates a timer that fires at once and then every
 * DatabaseCapacity.UsedSpaceCheckMinimumHours; each tick builds the data vault list, keeps the
 * vaults that can report capacity and are local or connected, and checks each one. A check raises
 * DatabaseSizeThresholdReached and writes an audit trail entry when the DatabaseCapacity object
 * says so. Static state shared by timer ticks and direct calls remembers local capacity objects,
 * databases without a size limit and remote databases already checked; Stop clears all of it.
 * CheckUsedSpaceLimit(Uri) lets callers force a check, including a repeat check of a remote
 * database.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Transactions;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Shell
{
    public static class DatabasesMonitor
    {
        /// <summary>
        /// Thread-safe set of ids built on a ConcurrentDictionary whose byte values are ignored;
        /// adding an id that is already present just overwrites its value.
        /// </summary>
        private class ConcurrentIdList
        {
            private static readonly byte s_DummyValue = 0;
            private readonly ConcurrentDictionary<Guid, byte> m_Store = new ConcurrentDictionary<Guid, byte>();

            public void Add(Guid id)
            {
                this.m_Store[id] = s_DummyValue;
            }

            public void Clear()
            {
                this.m_Store.Clear();
            }

            public bool Contains(Guid id)
            {
                return this.m_Store.ContainsKey(id);
            }
        }

        /// <summary>
        /// Null means monitoring is off; the timer callback reads it between databases to stop
        /// early after Stop.
        /// </summary>
        private static Timer m_MonitorTimer = null;
        /// <summary>
        /// Local databases keep one DatabaseCapacity per id across checks, so GetCapacity can
        /// compare with what it saw before; remote ones get a new object on each check.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, DatabaseCapacity> m_LocalDatabaseMonitorList = new ConcurrentDictionary<Guid, DatabaseCapacity>();
        /// <summary>
        /// Ids here are skipped by every check, forced or not, until Stop clears the set.
        /// </summary>
        private static readonly ConcurrentIdList m_NoSizeLimitDatabases = new ConcurrentIdList();
        /// <summary>
        /// Lets the timer check each remote database once; only a forced check reaches it again.
        /// </summary>
        private static readonly ConcurrentIdList m_RemoteDatabasesCheckedAtLeastOnce = new ConcurrentIdList();
        private static readonly DataEventManager<DatabaseCapacityInfo> m_DatabaseSizeThresholdReached = new DataEventManager<DatabaseCapacityInfo>();

        public static event EventHandler<DataEventArgs<DatabaseCapacityInfo>> DatabaseSizeThresholdReached
        {
            add { m_DatabaseSizeThresholdReached.Add(value); }
            remove { m_DatabaseSizeThresholdReached.Remove(value); }
        }

        /// <summary>
        /// Calling Start while the timer exists does nothing. A due time of 0 runs the first check
        /// right away; if UsedSpaceCheckMinimumHours were 2, the period would be 7,200,000 ms.
        /// </summary>
        public static void Start()
        {
            if (m_MonitorTimer == null)
            {
                var dueTimeInMilliseconds = 0;
                var periodInMilliseconds = (int)TimeSpan.FromHours(DatabaseCapacity.UsedSpaceCheckMinimumHours).TotalMilliseconds;
                m_MonitorTimer = new Timer(OnMonitorTimerCallback, null, dueTimeInMilliseconds, periodInMilliseconds);
            }
        }

        /// <summary>
        /// Clearing the sets means the next Start rechecks every database, including remote and
        /// unlimited ones.
        /// </summary>
        public static void Stop()
        {
            if (m_MonitorTimer != null)
            {
                m_MonitorTimer.Dispose();
                m_MonitorTimer = null;
            }

            m_LocalDatabaseMonitorList.Clear();
            m_NoSizeLimitDatabases.Clear();
            m_RemoteDatabasesCheckedAtLeastOnce.Clear();
        }

        /// <summary>
        /// Runs on a thread-pool thread with its own ItemCache set as current for the whole run.
        /// Each database is checked in its own try, so one failing database does not stop the
        /// others.
        /// </summary>
        private static void OnMonitorTimerCallback(object state)
        {
            using (var itemCache = new ItemCache())
            {
                ItemCache.Current = itemCache;
                try
                {
                    try
                    {
                        var dataVaultList = GetDataVaultList();
                        var connectedLocalAndRemoteDatabases = (from dataVault in dataVaultList
                                                                where DatabaseCapacity.CanGetInfo(dataVault)
                                                                         && (DataVaultFavorites.IsLocal(dataVault) || dataVault.Connected)
                                                                select dataVault).ToList();
                        foreach (var connectedDataVault in connectedLocalAndRemoteDatabases)
                        {
                            // Exit faster if monitoring is off.
                            if (m_MonitorTimer == null)
                                break;

                            try
                            {
                                CheckUsedSpaceLimit(connectedDataVault, false);
                            }
                            catch (Exception e)
                            {
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
                finally
                {
                    // If monitoring was not stopped, the Current value should be set to null to be thread friendly before the variable being a local one.
                    ItemCache.Current = null;
                }
            }
        }

        /// <summary>
        /// Discovery data is cached only while the list is built, and the finally block clears that
        /// cache even if building fails.
        /// </summary>
        private static DataVaultBindingList GetDataVaultList()
        {
            try
            {
                DataDiscoveryClient.CacheDiscoveryData((IDiscoveryAccess)DiscoveryAccess.Instance);
                return new DataVaultBindingList { };
            }
            finally
            {
                DataDiscoveryClient.ClearDiscoveryDataCache();
            }
        }

        /// <summary>
        /// Creates and sets an ItemCache only when none is current, and disposes only the one it
        /// created, so a cache set by the caller is left as it was. Passes force, so a remote
        /// database already checked by the timer is checked again; returns null when the database
        /// is skipped.
        /// </summary>
        public static DatabaseCapacityInfo CheckUsedSpaceLimit(Uri dataVaultUri)
        {
            ItemCache itemCache = null;
            if (ItemCache.Current == null)
            {
                itemCache = new ItemCache();
                ItemCache.Current = itemCache;
            }
            try
            {
                var dataVault = DatabaseCapacity.GetDataVault(dataVaultUri);

                var result = CheckUsedSpaceLimit(dataVault, true);
                return result;
            }
            finally
            {
                if (itemCache != null)
                {
                    ItemCache.Current = null;
                    itemCache.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns null whenever the database is skipped: a remote one already checked when not
        /// forced, a known unlimited one, one in active downtime, one that is not a size-limited
        /// edition, or one with a negative limit.
        /// </summary>
        private static DatabaseCapacityInfo CheckUsedSpaceLimit(IDataSource dataVault, bool forceCheckRemoteDatabases)
        {
            DatabaseCapacityInfo result = null;
            if (!forceCheckRemoteDatabases && m_RemoteDatabasesCheckedAtLeastOnce.Contains(dataVault.Id))
                return result;

            if (m_NoSizeLimitDatabases.Contains(dataVault.Id))
                return result;

            // During active downtime applications cannot be connected to the database. 
            if (DataVaultStatusManagerHelper.IsActiveDowntime(dataVault))
                return result;

            var databaseInfo = dataVault.GetDatabaseSizeInfo();
            // Remembering unlimited databases spares the size query on later ticks.
            if (!(databaseInfo.IsSizeLimitedEdition)) // Non-limited databases.
            {
                m_NoSizeLimitDatabases.Add(dataVault.Id);
                return result;
            }
            var totalSpace = databaseInfo.EditionDatabaseSizeLimit;
            //If for some reason the server returns the wrong information 
            //about the capacity to the server,
            //(item "IsSizeLimitedEdition" is "true" and "EditionDatabaseSizeLimit" < "0")
            //the monitoring of such database is not perform.
            if (totalSpace < 0)
            {
                m_NoSizeLimitDatabases.Add(dataVault.Id);
                return result;
            }
            var usedSpace = databaseInfo.UsedDatabaseSize;
            var isLocalHost = DataVaultFavorites.IsLocal(dataVault);
            DatabaseCapacity databaseCapacity = null;
            // Only local databases reuse a stored object; a stored one has its dynamic properties
            // refreshed from the current vault before the new used size is applied.
            if (isLocalHost && m_LocalDatabaseMonitorList.ContainsKey(dataVault.Id))
                databaseCapacity = m_LocalDatabaseMonitorList[dataVault.Id];

            if (databaseCapacity == null)
            {
                databaseCapacity = new DatabaseCapacity(dataVault, totalSpace);
                if (isLocalHost)
                {
                    // The ContainsKey test is followed by TryAdd, so if another thread added the
                    // id in between, the existing entry is kept.
                    if (!m_LocalDatabaseMonitorList.ContainsKey(databaseCapacity.Id))
                        m_LocalDatabaseMonitorList.TryAdd(databaseCapacity.Id, databaseCapacity);
                }
                else if (!m_RemoteDatabasesCheckedAtLeastOnce.Contains(dataVault.Id))
                    m_RemoteDatabasesCheckedAtLeastOnce.Add(dataVault.Id);
            }
            else
            {
                databaseCapacity.UpdateDynamicProperties(dataVault);
            }
            bool raiseChangeEvent;
            // GetCapacity both builds the result and decides whether a threshold change is worth
            // reporting.
            result = databaseCapacity.GetCapacity(usedSpace, out raiseChangeEvent);

            if (raiseChangeEvent)
            {
                // Subscribers are notified before the audit entry is written, and a failing audit
                // write is swallowed so the caller still gets the result.
                m_DatabaseSizeThresholdReached.RaiseEvent(result, null);
                try
                {
                    AddAuditTrail(dataVault, result);
                }
                catch
                {

                }
            }
            return result;
        }

        private static void AddAuditTrail(IDataSource dataVault, DatabaseCapacityInfo databaseInfo)
        {
            // Fills the resource template with nine values from the capacity info, formatted with
            // the current culture.
            var message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DatabaseSizeLimitReachedAuditTrail,
                                        databaseInfo.MessageImportanceText, databaseInfo.DatabaseName, databaseInfo.HostName, databaseInfo.UsedSpacePercent,
                                        databaseInfo.UsedSpaceMB, databaseInfo.TotalSpaceMB, databaseInfo.FreeSpacePercent, databaseInfo.FreeSpaceMB, databaseInfo.PossibleAction);

            // Required joins an ambient transaction if there is one and starts one otherwise;
            // Complete must run for the entry to be committed.
            using (var scope = new TransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue))
            {
                dataVault.AddAuditTrailEntry(ItemOperation.GeneralMessage, message);
                scope.Complete();
            }
        }
    }
}
