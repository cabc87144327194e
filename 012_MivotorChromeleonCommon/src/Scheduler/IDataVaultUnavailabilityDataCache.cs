using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Defines the access to the cache of unavailable data vaults.
    /// </summary>
    public interface IDataVaultUnavailabilityDataCache
    {
        /// <summary>
        /// Returns whether the vault is online; when it is not, nextUptime holds the time to retry.
        /// </summary>
        bool ExternalIsOnline(Uri requestedDataVaultUrl, string taskIdentifier, out DateTime nextUptime);

        /// <summary>
        /// Drops the cache's reference to the task.
        /// </summary>
        void ExternalRemoveTaskReference(string taskIdentifier);

        /// <summary>
        /// How long the task is delayed.
        /// </summary>
        TimeSpan ExternalGetDelayTime(string taskIdentifier);

        /// <summary>
        /// Returns the new start time given the current start boundary.
        /// </summary>
        DateTime ExternalUpdateDelayedStartTime(string taskIdentifier, DateTime currentStartBoundry);
    }
}
