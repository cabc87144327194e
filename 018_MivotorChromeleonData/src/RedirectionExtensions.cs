/*
 * Classifies the redirection of a redirect info, or of a data item's sequence, into a
 * RedirectionType. The IRedirectInfo overload decides from which URL is set and whether both item
 * ids are filled. The IDataItem overload reads the item's sequence info, delegates to the first
 * overload, and then splits the replicated XVault case by the item's host.
 */
#region Using

using System;

using Mivotor.Chromeleon.Data.Common;

#endregion

namespace Mivotor.Chromeleon.Data
{
#pragma warning disable CA1708
    internal static class RedirectionExtensions
    {
        /// <summary>
        ///     Determines the redirection type of the given <see cref="IRedirectInfo" />.
        /// </summary>
        public static RedirectionType GetRedirectionType(this IRedirectInfo info)
        {
            if (null == info)
            {
                throw new ArgumentNullException("info");
            }

            // RedirectUrl is checked first, so an info with both URLs counts as an original item.
            // Replicated requires both ids to be non-empty: for example, RedirectUrl set with an
            // empty RedirectedItemId gives SchedulerHandledOriginalItem.
            if (null != info.RedirectUrl)
            {
                if ((info.OriginalItemId != Guid.Empty) && (info.RedirectedItemId != Guid.Empty))
                {
                    return RedirectionType.ReplicatedOriginalItem;
                }

                return RedirectionType.SchedulerHandledOriginalItem;
            }

            if (null != info.OriginalUrl)
            {
                if ((info.OriginalItemId != Guid.Empty) && (info.RedirectedItemId != Guid.Empty))
                {
                    return RedirectionType.ReplicatedXVaultItem;
                }

                return RedirectionType.SchedulerHandledXVaultItem;
            }

            return RedirectionType.NotRedirected;
        }

        /// <summary>
        ///     Determines the redirection type of the given <see cref="IDataItem" />.
        /// </summary>
        public static RedirectionType GetRedirectionType(this IDataItem item)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }

            // A missing sequence gives Unknown, while a sequence without redirect info gives
            // NotRedirected.
            if (null == item.Sequence)
            {
                return RedirectionType.Unknown;
            }

            var info = item.Sequence.RedirectInfo;
            if (null == info)
            {
                return RedirectionType.NotRedirected;
            }

            var redirectionType = info.GetRedirectionType();

            if (redirectionType == RedirectionType.ReplicatedXVaultItem)
            {
                // Only the replicated XVault case depends on the host: a host equal to the cached
                // localhost host means local, any other host means remote, and no host gives
                // Unknown.
                if (null != item.Host)
                {
                    if (item.Host == ItemCache.GetHost("localhost"))
                    {
                        redirectionType = RedirectionType.ReplicatedLocalXVaultItem;
                    }
                    else
                    {
                        redirectionType = RedirectionType.ReplicatedRemoteXVaultItem;
                    }
                }
                else
                {
                    redirectionType = RedirectionType.Unknown;
                }
            }

            return redirectionType;
        }
    }
#pragma warning restore CA1708
}
