using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// Keeps one sequence engine per item, keyed by TxpItemId. Every read or write of m_Sequences
    /// is meant to happen under m_EngineSync, and the lock is re-entered freely because Monitor
    /// locks are reentrant.
    /// </summary>
    internal class XVaultEngine : IXVaultEngine, IDisposable
    {
        static readonly ILog s_Log = LogManager.GetLogger(typeof(XVaultEngine));
        readonly Timer m_WatchFolderTimer;
        bool m_Disposed;
        readonly TxpTriggerServer m_TriggerServer;

        /// <param name="factory">The factory.</param>
        /// <param name="txpStoreManager">The transaction store manager.</param>
        public XVaultEngine(IReplicationFactory factory, ITxpStoreManager txpStoreManager)
            : this(factory, txpStoreManager, "net.pipe://localhost/TxpTrigger")
        { }

        /// <summary>
        /// The comparer decides which item ids count as the same item, so it decides when an
        /// existing engine is reused.
        /// </summary>
        private readonly Dictionary<TxpItemId, ISequenceEngine> m_Sequences = new Dictionary<TxpItemId, ISequenceEngine>(new TxpItemId.ItemIdEqualityComparer());
        private readonly object m_EngineSync = new object();

        /// <param name="factory">The factory.</param>
        /// <param name="txpStoreManager">The transaction store manager.</param>
        /// <param name="txpTriggerServerAddress">The TXP trigger server address, should be in format:
        /// "net.pipe://localhost/TxpTrigger".</param>
        internal XVaultEngine(IReplicationFactory factory, ITxpStoreManager txpStoreManager, string txpTriggerServerAddress)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            if (txpStoreManager == null)
                throw new ArgumentNullException("txpStoreManager");
            if (string.IsNullOrEmpty(txpTriggerServerAddress))
                throw new StringArgumentNullOrEmptyException("txpTriggerServerAddress");
            // set local fields
            TxpStoreManager = txpStoreManager;
            Factory = factory;
            // make Watch folder timer
            m_WatchFolderTimer = new Timer(TimerCallback);
            // set trigger server
            m_TriggerServer = new TxpTriggerServer(txpTriggerServerAddress);
            // The timer and trigger server must exist before Run, because Run starts the timer at
            // once. The first scan can begin on a pool thread before the constructor returns.
            m_TriggerServer.SaveTriggered += OnSaveTriggered;
            // start the server
            Run();
        }

        #region Helper Methods

        /// <summary>
        /// Gets or sets the transaction store manager to access transaction package from intermediate place to
        /// the final XVault.
        /// </summary>
        /// <value>
        /// The transaction store manager.
        /// </value>
        private ITxpStoreManager TxpStoreManager { get; set; }

        /// <summary>
        /// Gets the factory.
        /// </summary>
        private IReplicationFactory Factory { get; set; }

        private void TimerCallback(object state)
        {
            try
            {
                WatchFolders();
            }
            catch (Exception ex)
            {
                s_Log.Error("Folder scan for sequence engines failed", ex);
            }
        }

        private void WatchFolders()
        {
            // Get all replication folder
            s_Log.Debug("Check folders for new sequence engines");
            // The disk scan runs outside the lock, so slow I/O does not block Save, Upload or
            // trigger calls.
            var replicationFolders = TxpStoreManager.GetStoreInfosFromHardDisk();
            // create engines if not exist
            foreach (var folder in replicationFolders)
            {
                // The lock is taken per folder, so a stop during the scan takes effect at the next
                // folder and ends the scan.
                lock (m_EngineSync)
                {
                    // do not start when not running
                    if (!IsRunning)
                        return;
                    // try to start engine for item
                    if (!m_Sequences.ContainsKey(folder.ItemId))
                    {
                        // If the factory fails, the error is logged and rethrown. That ends this
                        // scan, and the remaining folders are retried on the next tick.
                        GetOrCreateSequenceEngine(folder.ItemId);
                    }
                }
            }
        }

        private bool TryGetEngine(TxpItemId itemId, out ISequenceEngine engine)
        {
            // Upload, Replicate and GetInformation call this while already holding the lock, which
            // works because the lock is reentrant.
            lock (m_EngineSync)
                return m_Sequences.TryGetValue(itemId, out engine);
        }

        private ISequenceEngine GetOrCreateSequenceEngine(TxpItemId itemId)
        {
            lock (m_EngineSync)
            {
                if (!IsRunning)
                    throw new InvalidOperationException(Resources.XVaultEngineNotRunning);
                try
                {
                    ISequenceEngine engine = null;
                    // The lookup repeats under the lock, so concurrent callers for the same item
                    // share one engine instead of each creating one.
                    if (!m_Sequences.TryGetValue(itemId, out engine))
                    {
                        // create the engine
                        engine = Factory.CreateSequenceEngine(itemId);
                        m_Sequences[itemId] = engine;
                        s_Log.InfoFormat("Created new sequence engine for: {0}", itemId.RedirectedItemUrl);
                    }
                    return engine;
                }
                catch (Exception ex)
                {
                    s_Log.Error(string.Format("Failed to create new sequence engine for: {0}", itemId.RedirectedItemUrl), ex);
                    throw;
                }
            }
        }
        #endregion

        #region IXVaultEngine Members


        /// <summary>
        /// Runs this instance.
        /// </summary>
        public void Run()
        {
            lock (m_EngineSync)
            {
                if (!IsRunning)
                {
                    IsRunning = true;
                    // A due time of zero runs the first folder scan immediately; after that it
                    // repeats every 10 seconds.
                    m_WatchFolderTimer.Change(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(10));
                }
            }
        }

        /// <summary>
        /// Stops the async.
        /// </summary>
        public Task StopAsync()
        {
            lock (m_EngineSync)
            {
                if (IsRunning)
                {
                    s_Log.Debug("Stop the XVault engine and all corresponding sequence engines");
                    List<Task> pendingTasks = new List<Task>();
                    // shut down folder watcher
                    m_WatchFolderTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    // This is cleared under the lock before the engines stop, so scans and
                    // triggers already waiting on the lock see it and do nothing.
                    IsRunning = false;
                    var engines = m_Sequences.Values.ToList();
                    // After clearing, lookups fail with SequenceNotFoundException and
                    // CanOperate returns false until engines are recreated.
                    m_Sequences.Clear();
                    // create task to stop all sequencesEngines
                    return Task.Factory.StartNew(() =>
                        {
                            // stop all sequences
                            pendingTasks.AddRange(engines.Select(sequenceEngine => sequenceEngine.StopAsync()));
                            // wait until all finished
                            Task.WaitAll(pendingTasks.ToArray());
                        });
                }
                // If the engine is already stopped, this returns a completed task, so calling stop
                // twice is harmless.
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Stops the async.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        public Task StopAsync(TxpItemId itemId)
        {
            // Only this item's engine is stopped. It stays registered, so CanOperate still returns
            // true for it.
            ISequenceEngine engine;
            if (TryGetEngine(itemId, out engine))
            {
                s_Log.DebugFormat("Stopping the sequence engine for: '{0}'", itemId.XVaultItemUrl);
                return engine.StopAsync();
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Cleans up the async.
        /// </summary>
        public Task CleanUpAsync(TxpItemId itemId)
        {
            ISequenceEngine engine;
            // The engine is removed before its cleanup starts, so no new call is routed to it. If
            // the store manager still reports the item's folder, the next scan creates a fresh
            // engine for it.
            if (TryGetEngine(itemId, out engine))
            {
                s_Log.DebugFormat("Cleaning up sequence engine for: '{0}'", itemId.XVaultItemUrl);
                // remove from management
                lock (m_EngineSync)
                    m_Sequences.Remove(itemId);
                // clean up the engine also
                return engine.CleanUpAsync();
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Saves the given package, transactional.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="package">The TX.</param>
        public void Save(TxpItemId itemId, TransactionPackage package)
        {
            // This creates the engine on demand and throws InvalidOperationException when the
            // engine is not running.
            var engine = GetOrCreateSequenceEngine(itemId);
            s_Log.InfoFormat("Save package: {0} for item: {1}", package.TransactionId, itemId.RedirectedItemUrl);
            engine.Save(package);
        }

        /// <summary>
        /// Uploads the last package for the instance.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <returns>
        /// True if the replication succeeded, otherwise false.
        /// </returns>
        public bool Upload(TxpItemId itemId)
        {
            ISequenceEngine engine;
            // check and get engine for current instance
            lock (m_EngineSync)
            {
                if (!IsRunning)
                    throw new InvalidOperationException(Resources.XVaultEngineNotRunning);
                if (!TryGetEngine(itemId, out engine))
                    throw new SequenceNotFoundException(itemId.RedirectedItemUrl);
            }
            // invoke upload
            s_Log.InfoFormat("Call upload for: {0}", itemId.RedirectedItemUrl);
            // The upload runs outside the lock, so a long upload for one item does not block the
            // other items.
            return engine.Upload();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Replicates the specified item in FIFO order.
        /// </summary>
        /// <param name="itemId">The item.</param>
        public bool Replicate(TxpItemId itemId)
        {
            ISequenceEngine engine;
            // check and get engine for current instance
            lock (m_EngineSync)
            {
                if (!IsRunning)
                    throw new InvalidOperationException(Resources.XVaultEngineNotRunning);
                // get the engine...
                if (!TryGetEngine(itemId, out engine))
                    throw new SequenceNotFoundException(itemId.RedirectedItemUrl);
            }
            // replicate item...
            s_Log.InfoFormat("Call replicate for: {0}", itemId.RedirectedItemUrl);
            return engine.Replicate();
        }

        /// <summary>
        /// Gets the information for given instance.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <returns></returns>
        public EngineInformation GetInformation(TxpItemId itemId)
        {
            ISequenceEngine engine;
            // check and get engine for current instance
            lock (m_EngineSync)
            {
                if (!IsRunning)
                    throw new InvalidOperationException(Resources.XVaultEngineNotRunning);
                // get the engine...
                if (!TryGetEngine(itemId, out engine))
                    throw new SequenceNotFoundException(itemId.RedirectedItemUrl);
            }
            return engine.GetInformation();
        }

        /// <summary>
        /// Determines whether this instance can operate the specified item.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <returns>
        /// 	<c>true</c> if this the specified item can operate; otherwise, <c>false</c>.
        /// </returns>
        public bool CanOperate(TxpItemId itemId)
        {
            ISequenceEngine engine;
            // This only reports whether an engine is registered. It does not check IsRunning.
            return TryGetEngine(itemId, out engine);
        }

        #endregion

        #region TxpTrigger Server

        private void OnSaveTriggered(object sender, TxpTriggeredArgs e)
        {
            s_Log.Info("XVault engine triggered by a save operation");
            ISequenceEngine engine;
            // check and get engine for current instance
            lock (m_EngineSync)
            {
                // we forward replication request, only if we are runnung, if not this is a "nice" case
                if (IsRunning)
                {
                    // Replicate runs while the lock is held, so every other engine call waits
                    // until it finishes. When the engine is not running, the trigger is dropped
                    // without an error.
                    engine = GetOrCreateSequenceEngine(e.ItemId);
                    s_Log.InfoFormat("Trigger replication for: {0}", e.ItemId.RedirectedItemUrl);
                    if (!engine.Replicate())
                    {
                        // A failed replicate is only logged here. The trigger caller never sees
                        // it.
                        s_Log.WarnFormat("Trigger replicate failed for: '{0}'; Last error was: {1}", e.ItemId,
                                         engine.LastError);
                    }
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                // The stop is started but not awaited, so sequence engines may still be stopping
                // when Dispose returns.
                if (disposing)
                {
                    // stop the running engines...
                    StopAsync();
                    // dispose timer
                    m_WatchFolderTimer.Dispose();
                    // dispose trigger server
                    m_TriggerServer.Dispose();
                }
                // Note disposing has been done.
                m_Disposed = true;
            }
        }
        #endregion



    }
}
