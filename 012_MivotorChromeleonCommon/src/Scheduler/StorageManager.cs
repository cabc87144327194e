/*
 * Queues requests to save scheduler lists and writes them on a background thread, while loads run
 * synchronously. Store adds a request under a lock; if the manager is waiting, Store switches it
 * to the storing state and passes a snapshot of all queued requests to that state's WriteToDisk
 * through an asynchronous delegate. When the write finishes, OnTransformed either switches back to
 * waiting or starts another batch with the requests that arrived in the meantime. All members
 * share one static lock. Dispose stops new work, waits briefly for a running write and then
 * releases the state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Compression;
using System.Security;
using Mivotor.Common.Serialization;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using System.IO;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public class StorageManager : IStorageManager, IDisposable
    {
        #region constructors

        /// <summary>
        /// Instances are created only through the two factory methods; the unit-test flag selects a
        /// storage folder of its own for each process.
        /// </summary>
        private StorageManager(bool unitTest)
        {
            m_IsUnitTest = unitTest;
            m_IsDisposing = false;
            m_Requests = new Queue<IStoreParams>();
            m_DataStore = StorageHelper.GetDirectoryInfoRoot(IsUnitTest);
            m_StoreManagerStatus = new WaitingForRequests(m_DataStore);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Static, so all StorageManager instances in the process are serialized against one
        /// another, not only the calls on a single instance.
        /// </summary>
        private static readonly Object s_SyncLockObject = new Object();

        public static IStorageManager CreateUnitTestStoreManager()
        {
            return new StorageManager(true);
        }

        public static IStorageManager CreateDefaultStoreManager()
        {                
            return new StorageManager(false);
        }

        #endregion

        #region properties

        public bool IsUnitTest
        {
            get { return m_IsUnitTest; }
        }

        /// <summary>
        /// True while requests are queued or a batch is being written; after Dispose both are null,
        /// so it reports false.
        /// </summary>
        public bool IsStoring {
            get {
                bool isLocked = false;
                bool isStoring;
                try {
                    Monitor.Enter (s_SyncLockObject, ref isLocked);
                    isStoring = (m_Requests != null && m_Requests.Count > 0) ||                            
                                (m_StoreManagerStatus != null && (m_StoreManagerStatus is StoringData));
                } finally {
                    if (isLocked) {
                        Monitor.Exit (s_SyncLockObject);
                    }
                }
                return isStoring;
            }
        }

        #endregion

        #region interface implementations

        public void RenewDataStore()
        {
            bool isLocked = false;
            try {
                Monitor.Enter (s_SyncLockObject, ref isLocked);
                if (m_IsDisposing) {
                    return;
                }
                if (m_DataStore == null) {
                    Trace.WriteLine ("Cannot renew data store as it is not existing");
                    return;
                }
                // TryDeleteDataStore reads IsStoring, which enters this lock again; Monitor locks
                // are reentrant, so this does not deadlock.
                if (TryDeleteDataStore ()) {
                    CreateDataStore ();
                    Trace.WriteLine ("Data store has been renewed.");
                }
            } finally {
                if (isLocked) {
                    Monitor.Exit (s_SyncLockObject);
                }
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public object Load(ILoadParams loadParams)
        {
            bool isLocked = false;
            try {
                Monitor.Enter (s_SyncLockObject, ref isLocked);
                if (m_IsDisposing) {
                    return null;
                }
                // The state object does the read. Both states read the same archive, so a load can
                // run while a batch is being written.
                return m_StoreManagerStatus.Load (loadParams);
            } finally {
                if (isLocked) {
                    Monitor.Exit (s_SyncLockObject);
                }
            }
        }
        
        /// <summary>
        /// Returns false only after Dispose; a null request is ignored but still returns true.
        /// </summary>
        public bool Store(IStoreParams storeParams)
        {
            bool isLocked = false;
            try {
                Monitor.Enter (s_SyncLockObject, ref isLocked);
                if (m_IsDisposing) {
                    return false;
                }               
                if (storeParams != null) {
                    m_Requests.Enqueue(storeParams);
                    // Only the first request starts a write. While a write is running, later
                    // requests wait in the queue for the next batch, which OnTransformed starts.
                    if (m_StoreManagerStatus is WaitingForRequests) {
                        m_StoreManagerStatus = m_StoreManagerStatus.Transform ();
                        StartStoringDataAsync ();
                    }
                }
            } finally {
                if (isLocked) {
                    Monitor.Exit (s_SyncLockObject);
                }
            }
            return true;
        }

        /// <summary>
        /// Must be called with the lock held. The queue is copied to an array and then cleared, so
        /// requests that arrive during the write form the next batch. The delegate itself is passed
        /// as the async state so that OnTransformed can call EndInvoke on it.
        /// </summary>
        private void StartStoringDataAsync()
        {
            if (m_StoreManagerStatus != null && m_Requests != null) {
                var taskForStore = new Action<IStoreParams[]>(m_StoreManagerStatus.WriteToDisk);
                taskForStore.BeginInvoke (m_Requests.ToArray (),
                    new AsyncCallback (OnTransformed),
                    taskForStore);
                m_Requests.Clear();                
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread after WriteToDisk returns or throws.
        /// </summary>
        private void OnTransformed(IAsyncResult ar)
        {
            if (ar == null) {
                return;
            }
            if (!ar.IsCompleted) {
                return;
            }
            var task = ar.AsyncState as Action<IStoreParams[]>;
            if (task == null) {
                return;
            }
            // EndInvoke rethrows any exception from WriteToDisk; it is traced and the state change
            // below still runs.
            try {
                task.EndInvoke (ar);
            } catch (Exception ex) {
                Trace.TraceError ("StorageManager failed to write data: {0}", ex);
            }
            bool isLocked = false;
            try {
                Monitor.Enter (s_SyncLockObject, ref isLocked);
                // If no request arrived during the write, the state returns to waiting so the next
                // Store starts a new write. After Dispose the queue is null, so the else branch
                // runs and StartStoringDataAsync does nothing.
                if (m_Requests != null && m_Requests.Count == 0) {
                    if (m_StoreManagerStatus != null) {
                        m_StoreManagerStatus = m_StoreManagerStatus.Transform ();
                    }
                } else {
                    StartStoringDataAsync ();
                }                
            } finally {
                if (isLocked) {
                    Monitor.Exit (s_SyncLockObject);
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Deletes the whole store folder recursively and returns false only for the file-system
        /// errors it catches. The event is set at once when nothing is being stored. Otherwise
        /// nothing sets it, so WaitOne waits the full second, an error is traced if a write is
        /// still running, and the delete goes ahead anyway.
        /// </summary>
        private bool TryDeleteDataStore()
        {
            var dataStoreDeleted = true;
            try
            {
                var areaSignal = new AutoResetEvent(false);
                if (!IsStoring)
                {
                    areaSignal.Set();
                }
                if (!areaSignal.WaitOne(new TimeSpan(0, 0, 1), true))
                {
                    if (IsStoring)
                    {
                        Trace.TraceError("StorageManager was storing while trying to delete data store");
                    }
                }   
                m_DataStore.Delete(true);
            }
            catch (DirectoryNotFoundException)
            {
                dataStoreDeleted = false;
            }
            catch (IOException)
            {
                dataStoreDeleted = false;
            }
            catch (UnauthorizedAccessException)
            {
                dataStoreDeleted = false;
            }
            catch (SecurityException)
            {
                dataStoreDeleted = false;
            }
            catch (NotSupportedException)
            {
                dataStoreDeleted = false;
            }
            return dataStoreDeleted;            
        }

        /// <summary>
        /// Looks up or recreates the same root folder and throws if the folder still does not exist
        /// afterwards.
        /// </summary>
        private void CreateDataStore()
        {
            var s = StorageHelper.GetDirectoryInfoRoot(IsUnitTest);
            if (!s.Exists)
            {
                throw new Exception(string.Format(CultureInfo.CurrentCulture, "Data store could not be created."));
            }
            m_DataStore = s;
        }

        #endregion
        
        #region IDisposable members

        /// <summary>
        /// A second call returns at once. Setting m_IsDisposing under the lock makes later Load,
        /// Store and RenewDataStore calls return early. It then waits up to one second for a
        /// running write, as TryDeleteDataStore does, before clearing the queue and dropping the
        /// state and store references.
        /// </summary>
        public void Dispose()
        {
            if (m_IsDisposing)
            {
                return;
            }
            // unit test assemblies should delete its exclusive DB before the connection will be closed as otherwise
            // dispose will be called more than once!
            if (IsUnitTest)
            {
                TryDeleteDataStore();
            }

            bool isLocked = false;
            try
            {
                Monitor.Enter(s_SyncLockObject, ref isLocked);
                m_IsDisposing = true;

            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(s_SyncLockObject);
                }
            }

            var areaSignal = new AutoResetEvent(false);
            if (!IsStoring)
            {
                areaSignal.Set();
            }
            if (!areaSignal.WaitOne(new TimeSpan(0, 0, 1), true))
            {
                if (IsStoring)
                {
                    Trace.TraceError("StorageManager was storing while trying to delete data store");
                }
            }
            isLocked = false;
            try
            {
                Monitor.Enter(s_SyncLockObject, ref isLocked);

                m_Requests.Clear();
                m_Requests = null;
                m_StoreManagerStatus = null;
                m_DataStore = null;
            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(s_SyncLockObject);
                }
            }
        }

        #endregion

        /// <summary>
        /// The current state, either WaitingForRequests or StoringData; it changes only through
        /// Transform, under the lock.
        /// </summary>
        private IStoreManagerStatus m_StoreManagerStatus;
        /// <summary>
        /// Requests not yet handed to a background write; null after Dispose.
        /// </summary>
        private Queue<IStoreParams> m_Requests;
        private readonly bool m_IsUnitTest;
        private DirectoryInfo m_DataStore;
        private bool m_IsDisposing;
    }
}
