/*
 * Guards a URI's data vault before a task uses it. Check first asks the unavailability cache
 * whether the vault is planned to be down for this task, then checks that the vault exists in the
 * item cache. Each failure throws its own exception type. Every check works on the vault URL
 * derived from the given URI and is skipped when that URL is not absolute.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
    using Mivotor.Chromeleon.Data.Common;

    internal class ItemCacheExtension : IItemCacheExtension
    {
        private readonly IDataVaultUnavailabilityDataCache m_DataVaultUnavailabilityCache;
        /// <summary>
        /// Passed to the unavailability cache, so a planned downtime is judged per task and not
        /// only per vault.
        /// </summary>
        private readonly string m_TaskIdentifier;

        public ItemCacheExtension(IDataVaultUnavailabilityDataCache dataVaultUnavailabilityCache, string taskIdentifier)
        {
            m_DataVaultUnavailabilityCache = dataVaultUnavailabilityCache;
            m_TaskIdentifier = taskIdentifier;
        }

        /// <summary>
        /// Order matters: a vault that is both planned down and missing reports
        /// DataVaultUnavailabilityException, because that check throws first.
        /// </summary>
        public void Check(Uri uri)
        {
            CheckDataVaultUnavailablility(uri, m_TaskIdentifier);
            CheckDataVaultExistence(uri);
        }

        private static void CheckDataVaultExistence(Uri uri)
        {
            var dataVaultUrl = uri.GetDataVaultUrl();
            // A relative vault URL skips the check entirely. An absolute one that TryExists cannot
            // find throws DataVaultNotExistException.
            if (dataVaultUrl.IsAbsoluteUri && !ItemCache.TryExists(dataVaultUrl))
            {
                throw new DataVaultNotExistException(string.Format(Resources.DataVaultNotExistRestartServices, dataVaultUrl));
            }
        }

        private static void CheckDataVaultSchemaVersion(Uri uri)
        {
            var dataVaultUrl = uri.GetDataVaultUrl();
            IDataItem presentVault;
            if (dataVaultUrl.IsAbsoluteUri && ItemCache.TryGetItem(dataVaultUrl, out presentVault) && presentVault != null)
            {
                if (Cm6QueryFile.IsUriOfLegacyDatasource(presentVault.Url))
                {
                    return;
                }
                if (!IsReleasedVersion(presentVault.DataSource.PresentSchemaVersion) && presentVault.DataSource.PresentSchemaVersion != SchemaVersions.RecentVersion)
                {
                    throw new NotLatestDatabaseSchemaVersionException(string.Format(CultureInfo.CurrentCulture, Resources.CurrentVersionIsNeedsToBeUpgradedFirst,
                                                                                    presentVault.DataSource.PresentSchemaVersion, SchemaVersions.RecentVersion, dataVaultUrl));
                }
            }
        }

        private static bool IsReleasedVersion(Version presentSchemaVersion)
        {
            return presentSchemaVersion == SchemaVersions.Version70Final
                || presentSchemaVersion == SchemaVersions.VersionWithFixedApproveUserColumnName
                || presentSchemaVersion == SchemaVersions.VersionWithAuditTrailRelationIndex
                || presentSchemaVersion == SchemaVersions.VersionWithRowVersioning;
        }

        private void CheckDataVaultUnavailablility(Uri uri, string taskIdentifier)
        {
            Uri dataVaultUrl = uri.GetDataVaultUrl();

            if (dataVaultUrl.IsAbsoluteUri)
            {
                // A missing cache is only logged at info level, and the task continues as if the
                // vault were available.
                if (m_DataVaultUnavailabilityCache == null)
                {
                    // this should not happend, but if we are unable to retrieve the vaults, we can only log a warning, no point to interupt the whole task, which call this task
                    TaskInterpreterLogHelper.LogInfo(Resources.NotDataVaultUnavailabilityCacheInitialized);
                    return;
                }

                DateTime endTime;
                // endTime is used only in the exception message when the vault is reported
                // offline.
                var isOnline = m_DataVaultUnavailabilityCache.ExternalIsOnline(dataVaultUrl, taskIdentifier, out endTime);

                if (!isOnline)
                {
                    throw new DataVaultUnavailabilityException(string.Format(Resources.UrlPlannedDownUntil, dataVaultUrl, endTime));
                }
            }
        }
    }
}
