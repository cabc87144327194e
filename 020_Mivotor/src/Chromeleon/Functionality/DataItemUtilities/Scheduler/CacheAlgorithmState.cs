/*
 * Declares eleven named states valued 0 to 10 in declaration order, from Initialized to
 * ComputedResultCacheSize.
 */
using log4net;
using Mivotor.Chromeleon.Common.Scheduler.Contracts;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal enum CacheAlgorithmState { Initialized, LocalConfigLoaded, LocalConfigValidated, Done, Canceled, XVaultExists, CacheSizeComputed, FreeDiskSpace, ObserveCacheLimits, UpdateTimeOfOldestCacheItem, ComputedResultCacheSize }
}
