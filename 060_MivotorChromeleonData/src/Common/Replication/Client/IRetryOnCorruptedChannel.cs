using System;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    /// <summary>
    /// Lets a caller decide whether a failed WCF call is worth repeating. Retry only when
    /// CouldBeResolvedByRetry returns true, and no more than MaxRetryCount times.
    /// </summary>
    public interface IRetryOnCorruptedChannel
    {
        /// <summary>
        /// The maximum number of retries if the channel was corrupted.
        /// </summary>
        [UsedImplicitly]
        int MaxRetryCount { get; set; }

        /// <summary>
        /// Checks whether the given exception corresponds to a corrupted channel.
        /// </summary>
        [UsedImplicitly]
        bool CouldBeResolvedByRetry(Exception exception);
    }
}
