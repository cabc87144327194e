/*
 * Chooses which executor, if any, replays a save command against a redirected sequence. Create
 * returns null when there is no redirect information, when both item ids are empty, or when
 * neither the original nor the redirect URL is set. When only the original URL is set, the
 * sequence is handled as XVault, and the host comparison picks the local or the remote XVault
 * executor. Otherwise a remote executor carrying the NetVault sequence URL is returned. The whole
 * decision is timed into the performance log.
 */
using System;
using JetBrains.Annotations;
using log4net;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;


namespace Mivotor.Chromeleon.Data.Replication
{
    internal class ItemCacheBasedTxpExecutorFactory
    {
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(Common.LogNames.PerformanceName(typeof (ItemCacheBasedTxpExecutorFactory)));

        internal static IItemCacheBasedTxpExecutor Create([NotNull] ReplicationParameters replicationParameters)
        {
            if (replicationParameters == null)
            {
                throw new ArgumentNullException("replicationParameters");
            }

            // The timer label reads Command.CurrentTransactionLog.Id before any redirect checks,
            // so the command and its current log must be present even when the result is null.
            using (new Common.PerformanceTimer("Create", string.Format("Transaction Id: {0}", replicationParameters.Command.CurrentTransactionLog.Id), s_PerformanceLog))
            {
                if (replicationParameters.RedirectInfo == null)
                {
                    return null;
                }

                // Both ids equal to Guid.Empty also yields null; the first check here is already
                // guaranteed by the return above.
                if (replicationParameters.RedirectInfo != null && 
                    replicationParameters.RedirectInfo.OriginalItemId == Guid.Empty &&
                    replicationParameters.RedirectInfo.RedirectedItemId == Guid.Empty)
                {
                    return null;
                }

                if (!IsModificationOfRedirectedSequence(replicationParameters.RedirectInfo))
                {
                    return null;
                }

                //XVault Sequence
                if (IsModificationOfRedirectedXVaultSequence(replicationParameters.RedirectInfo))
                {
                    // An XVault redirect without a sequence URI is an error, not a null result.
                    if (replicationParameters.XVaultSequenceUri == null)
                    {
                        throw new InvalidOperationException(
                            "XVault Sequence Uri must not be NULL.");
                    }

                    //LocalXVaultSequence
                    if(string.Compare(replicationParameters.XVaultSequenceUri.Host, replicationParameters.DataClientHost,
                        StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // A host match, ignoring case, means the sequence is on the data client's
                        // own host, so the in-process executor is used; for example, hosts LAB1
                        // and lab1 match.
                        return new ItemCacheBasedLocalXVaultTxpExecutor(replicationParameters.RedirectInfo,
                            replicationParameters.Command,
                            replicationParameters.ItemIdCopyIdPathMap,
                            replicationParameters.ReplicationSupportedOnOriginalDataVault)
                        {
                            RedirectedSequenceUrl = replicationParameters.XVaultSequenceUri
                        };
                    }

                    //RemoteXVaultSequence
                    return new ItemCacheBasedRemoteXVaultTxpExecutor(replicationParameters.RedirectInfo,
                        replicationParameters.Command,
                        replicationParameters.ItemIdCopyIdPathMap,
                        replicationParameters.ReplicationSupportedOnOriginalDataVault)
                    {
                        RedirectedSequenceUrl = replicationParameters.XVaultSequenceUri
                    };
                }

                //TVaultSeuence
                return new ItemCacheBasedRemoteTxpExecutor(replicationParameters.RedirectInfo,
                                                           replicationParameters.Command,
                                                           replicationParameters.ItemIdCopyIdPathMap,
                                                           replicationParameters.ReplicationSupportedOnOriginalDataVault)
                    {
                        OriginalSequenceUrl = replicationParameters.NetVaultSequenceUri
                    };
            }
        }

        /// <summary>
        /// True if either URL is set. For example, a null original URL with a set redirect URL
        /// gives true, while two null URLs give false, and Create then returns no executor.
        /// </summary>
        private static bool IsModificationOfRedirectedSequence(IRedirectInfo redirectInfo)
        {
            //If OriginalUrl == RedirectUrl where Url == NULL then we are modifying following
            //Redirected Sequence's Explicit/Generic filter
            return redirectInfo != null && (null != redirectInfo.OriginalUrl || null != redirectInfo.RedirectUrl);
        }

        /// <summary>
        /// The XVault case is exactly original URL set and redirect URL null. If both are set,
        /// Create falls through to the NetVault remote executor.
        /// </summary>
        private static bool IsModificationOfRedirectedXVaultSequence(IRedirectInfo redirectInfo)
        {
            //We are modifying exclusively XVault Redirected Sequence here if all conditions are true:
            // 1. Original Url Sequence exists -> we are responsible for setting L2 filters 
            // 2. Redirected Url doesn't exist -> we are sending XML with specified L2 filters ONLY when this XML
            //    should be persisted in other database
            return (redirectInfo != null &&
                    (null != redirectInfo.OriginalUrl && null == redirectInfo.RedirectUrl));
        }
    }
}
