/*
 * Deletes stored transaction packages for one item on a background task, one pass at a time.
 * RequestCleanUp merges the requested ids into a pending list, replaces the snapshot of the full
 * transaction list, and starts a pass only if none is running. Otherwise it sets a flag so the
 * running pass's continuation starts one more. Each pass deletes every requested id together with
 * the unbroken run of deferred transactions just before it in the list. Ids are dropped from the
 * pending list only once deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal class CleanUpWorker : IDisposable
    {
        private readonly object m_Sync = new object();

        private bool m_WorkerRunning;

        /// <summary>
        /// Set when a request arrives during a pass, so the continuation starts exactly one
        /// follow-up pass instead of a second concurrent worker.
        /// </summary>
        private bool m_CleanUpRequestPending;

        /// <summary>
        /// Ids still waiting for deletion; any id not found in the snapshot, or not reached because
        /// of a failure, stays here for the next pass.
        /// </summary>
        private List<Guid> m_ItemsToDelete = new List<Guid>();

        /// <summary>
        /// Ordered snapshot of all transactions, replaced wholesale by each request; positions in
        /// it decide which deferred entries go with a requested id.
        /// </summary>
        private List<ReplicationTransactionInfo> m_TotalList = new List<ReplicationTransactionInfo>();

        private bool m_Disposed;

        public CleanUpWorker(ITxpStoreManager store, TxpItemId itemId)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }
            if (itemId == null)
            {
                throw new ArgumentNullException("itemId");
            }
            Store = store;
            ItemId = itemId;
        }

        private static readonly ILog s_Logger =
            LogManager.GetLogger(typeof (CleanUpWorker));

        private ITxpStoreManager Store { get; set; }

        private TxpItemId ItemId { get; set; }

        private void RunCleanUp()
        {
            Task<HashSet<Guid>>.Factory.StartNew(() =>
            {
                HashSet<Guid> deletedIds = new HashSet<Guid>();
                try
                {
                    List<Guid> idsToDelete = new List<Guid>();

                    List<ReplicationTransactionInfo> totalList = new List<ReplicationTransactionInfo>();

                    // Copy both lists under the lock so requests arriving mid-pass cannot change
                    // what this pass iterates.
                    lock (m_Sync)
                    {
                        idsToDelete.AddRange(m_ItemsToDelete);
                        totalList.AddRange(m_TotalList);
                    }

                    var items =
                        totalList.Select((rti, index) => new { index, id = rti.TransactionId })
                           .Where(item => idsToDelete.Contains(item.id)).ToList();

                    List<Guid> allItemsToDelete = new List<Guid>();

                    for (int iItem = 0; iItem < items.Count; iItem++)
                    {
                        var item = items[iItem];
                        // Walk back from the requested entry, collecting deferred entries until
                        // the first non-deferred one; for [A, B deferred, C deferred, D] with D
                        // requested, the deletion order is C, B, D.
                        for (int i = item.index - 1; i >= 0; i--)
                        {
                            ReplicationTransactionInfo rti = totalList[i];
                            if (!rti.Deferred)
                            {
                                break;
                            }
                            allItemsToDelete.Add(rti.TransactionId);
                        }

                        allItemsToDelete.Add(item.id);
                    }

                    s_Logger.DebugFormat("Run worker to delete: {0} items", allItemsToDelete.Count);
                    foreach (var id in allItemsToDelete)
                    {
                        Store.DeletePackage(ItemId, id);
                        deletedIds.Add(id);
                    }
                }
                catch (Exception ex)
                {
                    s_Logger.Error("Failed to remote transaction package", ex);
                }
                return deletedIds;
            }).ContinueWith(t =>
            {
                bool runAgain;
                lock (m_Sync)
                {
                    m_ItemsToDelete.RemoveAll(item => t.Result.Contains(item));
                    // Leaving m_WorkerRunning true during the handoff keeps RequestCleanUp from
                    // starting a parallel pass between this lock and the recursive call.
                    if (m_CleanUpRequestPending)
                    {
                        m_CleanUpRequestPending = false;
                        m_WorkerRunning = true;
                    }
                    else
                    {
                        m_WorkerRunning = false;
                    }

                    runAgain = m_WorkerRunning;
                }

                // Disposal only stops follow-up passes; a pass already running is not cancelled.
                if (runAgain && !m_Disposed)
                {
                    RunCleanUp();
                }
            });
        }

        public void RequestCleanUp(
            IList<ReplicationTransactionInfo> totaList,
            IEnumerable<Guid> itemsToDelete)
        {
            bool needToRunCleanUp = false;

            lock (m_Sync)
            {
                List<Guid> items = itemsToDelete.ToList();

                s_Logger.DebugFormat("Request clean up: {0}", items.Count);

                // Union removes duplicate ids across repeated requests.
                m_ItemsToDelete = new List<Guid>(items.Union(m_ItemsToDelete));

                m_TotalList = new List<ReplicationTransactionInfo>(totaList);

                if (m_WorkerRunning)
                {
                    m_CleanUpRequestPending = true;
                }
                else
                {
                    m_WorkerRunning = true;
                    needToRunCleanUp = true;
                }
            }

            if (needToRunCleanUp)
            {
                RunCleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Setting the flag is all disposal does here; there is nothing else to release.
            if (!m_Disposed)
            {
                m_Disposed = true;
            }
        }
    }
}
