using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
    internal class FilePersistService : IPersistService, IDisposable
    {
        /// <summary>The file name containing the discovery data.</summary>
        private static readonly string m_FileName = "DiscoveryInfo.xml";

        /// <summary>The number of times we should try to access the network file in case it is locked.</summary>
        private static readonly int m_Retries = 10;

        /// <summary>The full file path.</summary>
        private readonly string m_FilePath;

        /// <summary>The handler when the service changes.</summary>
        private readonly Action<ServiceType> m_Handler;

        /// <summary>Tracks if an update was requested (namely a client requested to connect to a service.</summary>
        private readonly Dictionary<ServiceType, bool> m_ActivityMap = PersistServiceHelper.CreateActivityMap();

        /// <summary>The watcher that checks for updates on the network files.</summary>
        private readonly FileWatcher m_Watcher;

        /// <summary>The cached services.</summary>
        private XDocument m_CachedServices;

        /// <summary>Tracks whether Dispose has been called.</summary>
        private bool m_Disposed;

        /// <summary>Initializes a new instance of the <see cref="FilePersistService"/> class.</summary>
        /// <param name="networkFolder">The network folder that contains the file.</param>
        /// <param name="handler">The handler to invoke when a service changes.</param>
        public FilePersistService(string networkFolder, Action<ServiceType> handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // A null, empty or invalid folder falls back to the machine-wide application data
            // folder instead of failing, so the service always gets a usable path.
            if (string.IsNullOrEmpty(networkFolder) || (networkFolder.IndexOfAny(Path.GetInvalidPathChars()) >= 0))
            {
                networkFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Chromeleon");
            }

            if (!Directory.Exists(networkFolder))
            {
                Directory.CreateDirectory(networkFolder);
            }

            m_FilePath = Path.Combine(networkFolder, m_FileName);

            // The file is created before the cache sync and the watcher start, so neither works on
            // a missing file. Add, update and remove also expect it to be there.
            EnsureFileExists(m_FilePath);

            m_Handler = handler;

            // Synchronize local cache.
            LocalBackupHelper.Synchronize(m_FilePath);

            // Listen for changes
            m_Watcher = new FileWatcher(m_FilePath);
            // Subscribed last, so a change event never sees m_FilePath or m_Handler unset.
            m_Watcher.FileChanged += OnNetworkFileChanged;
        }

        /// <summary>Ensures that the file with the given <paramref name="fileName"/> exists.</summary>
        /// <param name="fileName">The name of the file to check.</param>
        internal static void EnsureFileExists(string fileName)
        {
            if (!File.Exists(fileName))
            {
                PersistServiceHelper.CreateEmptyDocument().Save(fileName);
            }
        }

        /// <summary>Called when the network file changed.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void OnNetworkFileChanged(object sender, FileSystemEventArgs eventArgs)
        {
            SendUpdates();
        }

        /// <summary>Sends updates to all interested listeners.</summary>
        private void SendUpdates()
        {
            // Get data and synchronize cache.
            var data = LocalBackupHelper.Synchronize(m_FilePath);
            // m_CachedServices may still be null here on the first change. The result is compared
            // against the previous snapshot, so it must be taken before the snapshot is replaced.
            var changedServices = PersistServiceHelper.CompareServices(m_CachedServices, data);

            // Replaced before any handler runs, so the next comparison uses this data even if a
            // handler throws.
            m_CachedServices = data;

            if (m_Handler != null)
            {
                // Only types switched on through RaiseEventsForType are notified. Changes to the
                // other types are tracked but not reported.
                foreach (var serviceType in ServiceInfo.ServiceTypes.Where(serviceType => m_ActivityMap[serviceType]))
                {
                    // A ServiceType.Null entry in the change set notifies every active type, not
                    // just the matching ones.
                    if (changedServices.Contains(serviceType) || changedServices.Contains(ServiceType.Null))
                    {
                        m_Handler(serviceType);
                    }
                }
            }
        }

        /// <summary>Disposes the object.</summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Cant compile if fxCop satisfied")]
        public void Dispose()
        {
            // The flag is checked and set under the same lock that Disposed reads, so concurrent
            // Dispose calls dispose the watcher only once.
            lock (this)
            {
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    // Stops the finalizer from calling Dispose(false) after a full dispose.
                    GC.SuppressFinalize(this);
                }
            }
        }

        #region IPersistService Members

        /// <summary>Adds the given <paramref name="serviceInfo"/>.</summary>
        /// <param name="type">The <see cref="ServiceType"/> to add.</param>
        /// <param name="serviceInfo">The service info to add.</param>
        /// <returns><c>true</c> if the service was successfully added; otherwise <c>false</c>.</returns>
        public bool AddService(ServiceType type, ServiceInfo serviceInfo)
        {
            CheckDisposed();

            Exception failure = null;

            // Up to m_Retries (10) attempts with no delay between them. Only IOException is
            // retried, which includes FileNotFoundException; any other exception propagates at
            // once.
            for (var i = 0; i < m_Retries; ++i)
            {
                try
                {
                    // The file is reloaded on every attempt, so the change is applied to the
                    // file's current content rather than a copy read earlier.
                    var doc = XDocument.Load(m_FilePath);
                    // A false result means nothing was changed, so the file is not rewritten and
                    // there is no retry.
                    if (PersistServiceHelper.AddService(doc, type, serviceInfo))
                    {
                        doc.Save(m_FilePath);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (IOException ex)
                {
                    failure = ex;
                    continue;
                }
            }

            // Reached only after every attempt threw IOException, so failure holds the last one.
            throw failure;
        }

        /// <summary>Updates the given <paramref name="serviceInfo"/>.</summary>
        /// <param name="type">The <see cref="ServiceType"/> to update.</param>
        /// <param name="serviceInfo">The service info to update.</param>
        /// <returns><c>true</c> if the service was successfully updates; otherwise <c>false</c>.</returns>
        public bool UpdateService(ServiceType type, ServiceInfo serviceInfo)
        {
            CheckDisposed();

            Exception failure = null;

            for (var i = 0; i < m_Retries; ++i)
            {
                try
                {
                    var doc = XDocument.Load(m_FilePath);
                    // Same load, apply and save retry scheme as AddService.
                    if (PersistServiceHelper.UpdateService(doc, type, serviceInfo))
                    {
                        doc.Save(m_FilePath);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (IOException ex)
                {
                    failure = ex;
                    continue;
                }
            }

            throw failure;
        }

        /// <summary>Removes the given <paramref name="serviceInfo" />.</summary>
        /// <param name="type">The <see cref="ServiceType" /> to remove.</param>
        /// <param name="serviceInfo">The service info to remove.</param>
        /// <returns><c>true</c> if the service was successfully removed; otherwise <c>false</c>.</returns>
        public bool RemoveService(ServiceType type, ServiceInfo serviceInfo)
        {
            CheckDisposed();

            Exception failure = null;

            for (var i = 0; i < m_Retries; ++i)
            {
                try
                {
                    var doc = XDocument.Load(m_FilePath);
                    // Same load, apply and save retry scheme as AddService.
                    if (PersistServiceHelper.RemoveService(doc, type, serviceInfo))
                    {
                        doc.Save(m_FilePath);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (IOException ex)
                {
                    failure = ex;
                    continue;
                }
            }

            throw failure;
        }

        /// <summary>Returns an immutable list of discovery services.</summary>
        /// <param name="type">The service type to get</param>
        /// <returns>An immutable list of discovery services.</returns>
        public Collection<ServiceInfo> GetDiscoveryServices(ServiceType type)
        {
            CheckDisposed();

            if (m_CachedServices == null)
            {
                // Filled from the local copy on first read, giving SendUpdates a baseline to
                // compare against. The returned list still comes from LocalBackupHelper.
                LocalBackupHelper.GetLocalData(out m_CachedServices);
            }

            return LocalBackupHelper.GetDiscoveryServices(type);
        }

        /// <summary>Subscribs for updates for the given <paramref name="type"/>.</summary>
        /// <param name="type">The service type to get.</param>
        /// <returns><c>true</c> if successful; <c>false</c> otherwise.</returns>
        bool IPersistService.SubscribeService(ServiceType type)
        {
            CheckDisposed();
            // Always succeeds. Which types get notified is decided by the activity map, not by
            // subscriptions.
            return true;
        }

        /// <summary>Unsubscribes from updates with the given <paramref name="type"/>.</summary>
        /// <param name="type">The service type to get.</param>
        void IPersistService.UnsubscribeService(ServiceType type)
        {
            CheckDisposed();
        }

        /// <summary>Raise events for services that match the <paramref name="type"/> parameter.</summary>
        /// <param name="type">The service type.</param>
        /// <param name="raiseEvents">Specify whether to raise events (ServiceAdded or ServiceRemoved).</param>
        void IPersistService.RaiseEventsForType(ServiceType type, bool raiseEvents)
        {
            // Sets the flag that SendUpdates and IsNotifyingSubscribers read for this type.
            PersistServiceHelper.UpdateActivityMap(m_ActivityMap, type, raiseEvents);
        }

        /// <summary>Gets a value indicating whether this service can guarantee services are available.</summary>
        /// <value><c>true</c> if this instance guarantees Availability; otherwise, <c>false</c>.</value>
        bool IPersistService.GuaranteesAvailability
        {
            // The shared file can be out of date, so availability is never guaranteed.
            get { return false; }
        }

        /// <summary>Gets a value indicating whether this persist service is local.</summary>
        /// <value><c>true</c> if local; otherwise, <c>false</c>.</value>
        bool IPersistService.IsLocal
        {
            get
            {
                // Roll our own path checker as we don't trust Path.GetPathRoot 
                // to throw the correct exception. E.g. '\\NotAnyMachineYouKnow\somefolder with spaces\somefile', 
                // does not throw but returns '\\NotAnyMachineYouKnow\somefolder with spaces\somefile'  
                if (!string.IsNullOrWhiteSpace(m_FilePath) && m_FilePath.IsValidFileName())
                {
                    // GetPathRoot of a Unc path must be non-null or whitespace
                    var unc = Path.GetPathRoot(m_FilePath);
                    if (!string.IsNullOrWhiteSpace(unc))
                    {
                        // For example, a root of "C:\" on a local disk gives true, while a mapped
                        // network drive reports Network and gives false.
                        return new DriveInfo(unc).DriveType == DriveType.Fixed;
                    }
                }

                // An empty or invalid path, or one with no root, counts as not local.
                return false;
            }
        }

        /// <summary>Gets a value indicating whether this instance is notifying subscribers.</summary>
        /// <value>
        ///   <c>true</c> if this instance is notifying subscribers; otherwise, <c>false</c>.
        /// </value>
        bool IPersistService.IsNotifyingSubscribers
        {
            get
            {
                // True as soon as any single type has notifications switched on.
                return m_ActivityMap.Any(item => item.Value);
            }
        }

        /// <summary>Synchronizes local cache.</summary>
        void IPersistService.SynchronizeCache()
        {
            // Unlike SendUpdates, this neither replaces m_CachedServices nor calls the handler.
            LocalBackupHelper.Synchronize(m_FilePath);
        }
        #endregion

        /// <summary>Gets a value indicating whether Dispose has been called</summary>
        protected bool Disposed
        {
            get
            {
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }

        #region IDispose methods

        /// <summary>Dispose with the given <paramref name="disposing"/> flag.</summary>
        /// <param name="disposing"><c>true</c> If this function is being called from the Dispose function and not from the finalizer, then the value is <c>true</c>; otherwise <c>false</c>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only dispose managed objects if disposing is true. Running under the finalizer
            // should dispose only unmanaged objects.
            if (disposing)
            {
                // Once the watcher is disposed, file changes no longer reach SendUpdates.
                m_Watcher.Dispose();
            }
        }

        /// <summary>Finalizer.</summary>
        ~FilePersistService()
        {
            // The finalizer skips the watcher, because managed objects may already be finalized.
            Dispose(false);
        }

        /// <summary>Throws an ObjectDisposedException if dispose has been called</summary>
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                // Names the object in the exception by its ToString text.
                throw new ObjectDisposedException(ToString());
            }
        }
        #endregion
    }
}
