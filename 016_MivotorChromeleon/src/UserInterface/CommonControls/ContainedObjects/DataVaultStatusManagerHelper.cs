/*
 * Caches one status manager per data vault URI and offers extension methods that route vault, item
 * and URI queries to the matching manager. Every lookup ends in GetDataVaultStatusManager(Uri),
 * which searches the shared list under a lock and adds a manager on first use for a vault-level
 * URI that the item cache knows. Item-based methods first defer to the item's data source, and
 * only without one derive the vault URL from the item's own URL. Managers are only ever added to
 * the list, so repeated calls for one vault share the same manager and its recorded status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    public static class DataVaultStatusManagerHelper
    {
        /// <summary>
        /// Shared by all threads; it is read and written only while holding s_SyncLock, so
        /// concurrent first calls for one vault cannot create two managers.
        /// </summary>
        private static readonly List<IDataVaultStatusManager> s_DataVaultStatusManagers = new List<IDataVaultStatusManager>();
        private static readonly object s_SyncLock = new object();

        public static IDataVaultStatusManager GetDataVaultStatusManager(IDataSource dataVault)
        {
            if (dataVault == null) { throw new ArgumentNullException("dataVault"); }

            // The data source's Url is the key under which its manager is cached.
            return GetDataVaultStatusManager(dataVault.Url);
        }

        public static IDataVaultStatusManager GetDataVaultStatusManager(Uri dataVaultUri)
        {
            if (dataVaultUri == null) { throw new ArgumentNullException("dataVaultUri"); }

            // Entering with the ref flag lets the finally block release the lock only if it was
            // actually taken, as a lock statement would.
            bool acquiredMonitor = false;
            try
            {
                Monitor.Enter(s_SyncLock, ref acquiredMonitor);

                // Matching uses Uri value equality, so a separate Uri instance for the same
                // address still finds the cached manager.
                IDataVaultStatusManager dataVaultStatusManager = 
                    s_DataVaultStatusManagers.FirstOrDefault(
                        manager => manager.DataVaultUri == dataVaultUri);

                if (dataVaultStatusManager == null && dataVaultUri.Segments.Length == 2 && ItemCache.TryExists(dataVaultUri))
                {
                    dataVaultStatusManager = new DataVaultStatusManager(dataVaultUri);
                    s_DataVaultStatusManagers.Add(dataVaultStatusManager);
                }
                return dataVaultStatusManager;
            }
            finally
            {
                if (acquiredMonitor) { Monitor.Exit(s_SyncLock); }
            }
        }

        /// <summary>Checks the vault's status on a pool thread; the task gives the manager once the check is done.</summary>
        public static System.Threading.Tasks.Task<IDataVaultStatusManager> CheckStatusAsync(this IDataVaultStatusManager statusManager)
        {
            if (statusManager == null)
                throw new ArgumentNullException("statusManager");

            // Task.Run runs the possibly slow status check on a pool thread; the manager is
            // returned so the caller can read its updated state from the task's result.
            return System.Threading.Tasks.Task.Run(() =>
            {
                statusManager.CheckStatus();
                return statusManager;
            });
        }

        public static bool CheckStatus(this IDataSource dataVault)
        {
            if(dataVault == null) { throw new ArgumentNullException("dataVault"); }

            IDataVaultStatusManager manager = GetDataVaultStatusManager(dataVault);

            return manager.CheckStatus();
        }

        public static bool IsAccessed(this IDataSource dataVault)
        {
            if (dataVault == null) { throw new ArgumentNullException("dataVault"); }

            IDataVaultStatusManager manager = GetDataVaultStatusManager(dataVault);

            return manager.IsVaultAccessed;
        }

        public static bool IsAccessible(this IDataSource dataVault)
        {
            if (dataVault == null) { throw new ArgumentNullException("dataVault"); }

            IDataVaultStatusManager manager = GetDataVaultStatusManager(dataVault);

            return manager.IsVaultAccessible;
        }

        public static bool IsActiveDowntime(this IDataItem dataItem)
        {
            if (dataItem == null) { throw new ArgumentNullException("dataItem"); }

            // This check comes first, so an item without a URL fails even when it has a data
            // source.
            if (null == dataItem.Url) {  throw new System.NullReferenceException("Data item URL must be set to evaluate active downtime.");  }

            // An item with a data source is judged by that source's manager, without resolving any
            // URL.
            if (dataItem.DataSource != null) { return dataItem.DataSource.IsActiveDowntime(); }

            try
            {
                IDataVaultStatusManager manager = GetDataVaultStatusManager(UriExtensions.GetDataVaultUrl(dataItem.Url));
                // Active downtime is the negation of IsVaultNotPlannedToBeDown; a vault URL with
                // no manager counts as no active downtime.
                return manager != null && !manager.IsVaultNotPlannedToBeDown;
            }
            catch (ArgumentException)
            { 
                return false;
                // The Data Vault Url of orphan items is almost impossible to resolve,
                // so an unresolvable Url is treated as no active downtime.
            }
        }

        public static bool IsActiveDowntime(this IDataSource dataSource)
        {
            if (dataSource == null) { throw new ArgumentNullException("dataSource"); }

            IDataVaultStatusManager manager = GetDataVaultStatusManager(dataSource);
            return !manager.IsVaultNotPlannedToBeDown; 
        }

        public static IUnavailabilityInfoModel GetDowntimeInfo(this Uri dataSourceUri)
        {
            if (dataSourceUri == null) { throw new ArgumentNullException("dataSourceUri"); }

            IDataVaultStatusManager manager = GetDataVaultStatusManager(dataSourceUri);

            return manager.DowntimeInfo;
        }

        public static string GetUnavailabilityMessage(this IDataSource dataSource)
        {
            if (dataSource == null) { throw new ArgumentNullException("dataSource"); }

            IDataVaultStatusManager manager = GetDataVaultStatusManager(dataSource);

            return manager.GetUnavailabilityMessage();
        }

        public static string GetUnavailabilityMessage(this IDataItem dataItem)
        {
            if (dataItem == null) { throw new ArgumentNullException("dataItem"); }

            if (dataItem.DataSource != null) { return dataItem.DataSource.GetUnavailabilityMessage(); }

            // The general warning, formatted with the item's string form, is built up front as the
            // result of both catch blocks.
            var msg = string.Format(CommonControls.ContainedObjects.Properties.Resources.GeneralDowntimeWarning, dataItem);
            try
            {
                // If no manager is found, the next call throws NullReferenceException, so an
                // unknown vault ends in the general warning just as an unresolvable URL does.
                IDataVaultStatusManager manager = GetDataVaultStatusManager(UriExtensions.GetDataVaultUrl(dataItem.Url));
                return manager.GetUnavailabilityMessage();
            }
            catch(NullReferenceException)
            {
                return msg;
            }
            catch(ArgumentException)
            {
                return msg;
            }

        }

        public static bool IsDataVaultAccessed(this Uri dataUri)
        {
            if (dataUri == null) { throw new ArgumentNullException("dataUri"); }

            // The data URI is first reduced to its vault URI, so these methods accept URIs of
            // items inside a vault; a vault without a manager reads as not accessed or not
            // accessible.
            Uri dataVaultUri = ContainedObjectsHelper.GetDataVaultUri(dataUri);
            IDataVaultStatusManager dataVaultStatusManager = GetDataVaultStatusManager(dataVaultUri);

            if (dataVaultStatusManager == null) { return false; }

            return dataVaultStatusManager.IsVaultAccessed;
        }

        public static bool IsDataVaultAccessible(this Uri dataUri)
        {
            if (dataUri == null) { throw new ArgumentNullException("dataUri"); }

            Uri dataVaultUri = ContainedObjectsHelper.GetDataVaultUri(dataUri);
            IDataVaultStatusManager dataVaultStatusManager = GetDataVaultStatusManager(dataVaultUri);

            if (dataVaultStatusManager == null) { return false; }

            return dataVaultStatusManager.IsVaultAccessible;
        }

        public static string GetError(this IDataSource dataVault)
        {
            if (dataVault == null) { throw new ArgumentNullException("dataVault"); }

            IDataVaultStatusManager manager = GetDataVaultStatusManager(dataVault);

            return manager.Error;
        }

        public static void SetStatus(this IDataSource dataVault, Exception exception)
        {
            if(dataVault == null) { throw new ArgumentNullException("dataVault"); }

            IDataVaultStatusManager manager = GetDataVaultStatusManager(dataVault);

            // A vault without a manager is skipped silently, so the exception is recorded only
            // when a manager exists.
            if(manager != null)
            {
                manager.SetStatus(exception);
            }
        }
    }
}
