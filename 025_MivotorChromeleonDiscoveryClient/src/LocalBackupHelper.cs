/*
 * Keeps a list of discovered services as an encrypted XML file under the common application data
 * folder, together with an in-memory copy of that file. The static constructor starts a
 * FileWatcher on the file and loads it. Every external change reloads the copy and raises
 * DataChanged. The SetLocalData overloads share one pattern under m_SaveLock: note the file's last
 * write time, decrypt and parse the file, and build the new contents. They then reopen the file
 * for exclusive write and restart the attempt if another writer got in first. An IOException leads
 * to a retry after a growing delay. A successful write goes through UpdateFile, which swaps the
 * in-memory copy under m_CacheLock. Readers only ever get a deep copy of that document through
 * GetLocalData.
 */
namespace Mivotor.Chromeleon.Discovery.Client
{
    using Mivotor.Chromeleon.Discovery.Interfaces;
    using Mivotor.Common.Utilities;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Jobs: Manage the encrypted local discovery cache file.
    /// </summary>
    internal static class LocalBackupHelper
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(LocalBackupHelper));

        /// <summary>
        /// Delay unit in milliseconds for retries. IOException retries sleep m_RetryDelay*(i+1), so
        /// the waits are 200, 400, … 4000 ms. The worst case over 20 attempts is 200*(1+…+20) =
        /// 42000 ms of sleeping.
        /// </summary>
        private static readonly int m_RetryDelay = 200;
        /// <summary>
        /// Upper bound on attempts for every read or write loop in this class. Restarts caused by a
        /// newer file on disk also use up attempts.
        /// </summary>
        private static readonly int m_Retries = 20;

        // the file name contains the Chromeleon version - just in case
        // it is not features compatible with an old file format
        private static readonly string m_FileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Mivotor\\Chromeleon\\Cache\\DiscoveryLocalInfo71.dat");

        /// <summary>
        /// Current parsed file contents. The reference is replaced as a whole, never edited here,
        /// and is read and written only under m_CacheLock. When it holds the m_EmptyDoc instance
        /// itself, GetLocalData reports that there is no data.
        /// </summary>
        private static  XDocument m_LocalDataCache;
        /// <summary>
        /// Kept for the life of the process. Its FileChanged handler is the only path, besides the
        /// static constructor, that reloads the cache after an outside change.
        /// </summary>
        private static FileWatcher m_Watcher = null;

        /// <summary>
        /// Guards only the reference in m_LocalDataCache. It is taken briefly, so readers never
        /// wait for file I/O.
        /// </summary>
        private static readonly object m_CacheLock = new object();
        /// <summary>
        /// Serializes every read-modify-write of the file and every reload. Locks are always taken
        /// in the order m_SaveLock then m_CacheLock (UpdateCache→SetCache, UpdateFile→SetCache),
        /// never the reverse.
        /// </summary>
        private static readonly object m_SaveLock = new object();

        private static EventManager m_EventManager = new EventManager();

        /// <summary>
        /// Sentinel for "no usable data". GetLocalData compares against this exact instance, so a
        /// fresh empty document that is merely equal would be treated as real data.
        /// </summary>
        private static readonly XDocument m_EmptyDoc = new XDocument(PersistServiceHelper.CreateEmptyDocument());

        private static readonly string m_ReadFailed = "Failed to retrieve data from local cache file.";
        private static readonly string m_WriteFailed = "Failed to update local cache file.";

        // Pseudo-random encryption key
        private static DESCryptoServiceProvider m_DES = new DESCryptoServiceProvider();

        /// <summary>
        /// Set to true once the DNS entries for all hosts already in the file have been primed. It
        /// is written only while m_SaveLock is held and is never reset.
        /// </summary>
        private static bool m_CacheInitialized = false;

        /// <summary>
        /// Runs once on first use of the class. Any failure to load leaves the cache set to
        /// m_EmptyDoc rather than null.
        /// </summary>
        static LocalBackupHelper()
        {
            // Watch the cache file (its folder is created) and load it, so the cache is never null.
            m_Watcher = new FileWatcher(m_FileName);
            // The handler is attached before the first load, so a change that lands during startup
            // still triggers a reload. Reloads cannot overlap, because both hold m_SaveLock.
            m_Watcher.FileChanged += OnFileChanged;
            // The result is ignored here. A missing, empty or unreadable file just leaves
            // m_EmptyDoc in place and logs an error.
            UpdateCache();
        }

        /// <summary>
        /// Signal that the data has changed.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public static event EventHandler DataChanged
        {
            // Handlers are kept in m_EventManager and invoked from OnFileChanged.
            add { m_EventManager.AddWithoutContext(value); }
            remove { m_EventManager.Remove(value); }
        }

        [UnsynchronizedHandler]
        // ReSharper disable once UnusedParameter.Local
        private static void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // The reload happens before the event is raised, so handlers that query GetLocalData
            // see the new contents.
            UpdateCache();
            m_EventManager.RaiseEvent(m_LocalDataCache);
        }

        /// <summary>
        /// Update the local cache file *AND HOPEFULLY, THE LOCAL CACHE* with the node
        /// information specified.
        /// 
        /// Because the system writes the entire cache, we need to try (or think) 
        /// about being a bit more atomic.  
        /// </summary>
        /// <param name="newDoc">The information about the new document specified.  See
        /// <see cref="PersistServiceHelper.CreateEmptyDocument"/> for the expected format.</param>
        public static void SetLocalData(XDocument newDoc)
        {
            // Null is rejected before the SyncCache check, so it throws even when syncing is off.
            if (newDoc == null) throw new ArgumentNullException("newDoc");

            // SyncCache is an auto-property and starts false, so this overload does nothing until
            // something sets it true.
            if (!SyncCache) return;

            // Hosts from the incoming document are primed outside the lock. Waiting for DNS
            // therefore does not hold up other writers.
            var allHosts = GetAllHosts(newDoc);
            UriHelper.CacheDnsHostEntries(allHosts, true);

            // Holds the service types that differ between newDoc and the file. It holds
            // ServiceType.Error alone when the file could not be read, which forces a write.
            var updateTypes = new List<ServiceType>();
            Exception exception = null;
            // Declared outside the loop so its value after the loop can be logged. A first-try
            // success logs retries=0.
            var i = 0;
            var watch = new Stopwatch();

            // prevent multiple threads saving to the file
            lock (m_SaveLock)
            {
                watch.Start();
                for (; i < m_Retries; i++)
                {
                    // Declared outside the inner try so that the finally block can close it on
                    // every path, including continue and exceptions.
                    CryptoStream cryptoStream = null;
                    try
                    {
                        XDocument doc = null;
                        // Snapshot taken before reading. It is compared again after the file is
                        // reopened for writing, to detect another writer in between.
                        var lastWriteTime = File.GetLastWriteTimeUtc(m_FileName);
                        // open the file with exclusive read access.
                        using (var localFile = GetFileStream(FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                        {
                            // Cleared on every attempt so a retry does not add the same types
                            // again.
                            updateTypes.Clear();
                            try
                            {
                                // Uses the shared m_DES instance for decryption. UpdateFile uses
                                // the same instance for encryption.
                                cryptoStream = new CryptoStream(localFile, m_DES.CreateDecryptor(), CryptoStreamMode.Read);
                                var settings = new XmlReaderSettings
                                {
                                    CloseInput = false
                                }; // this is very important.  we do not want to close the stream
                                using (var reader = XmlReader.Create(cryptoStream, settings))
                                {
                                    // Wrong key, padding or XML ends up in the bare catch below,
                                    // so any unreadable file counts as having no prior contents.
                                    doc = XDocument.Load(reader);

                                    // remove nodes with bad host information
                                    PersistServiceHelper.PurgeBadHostRecords(doc);

                                    // find any fixed hosts and ensure they are provided.
                                    PersistServiceHelper.AddFixedHosts(doc);
                                }
                            }
                            catch
                            {
                                // if we can't read it, then consider it empty.
                                doc = null;
                            }
                        }

                        // merge any changes.
                        if (doc != null)
                        {
                            // First successful read only: every host recorded in the file is
                            // primed once before any write.
                            if (!m_CacheInitialized)
                            {
                                // Make a simple WCF call for each host to trigger a DNS lookup.
                                // We don't want the same host to lookup in parallel within WCF,
                                // when it's an II server it will lead to a crash 
                                // in the driver. The call will block until the first lookup finished.
                                var hosts = GetAllHosts(doc);
                                UriHelper.CacheDnsHostEntries(hosts, true);
                                m_CacheInitialized = true;
                            }

                            // doc is only used to decide whether anything changed. The file is
                            // overwritten with newDoc as a whole, not with a merge of the two.
                            updateTypes.AddRange(PersistServiceHelper.CompareServices(newDoc, doc));

                        }
                        else
                        {
                            // If we clobbered changes since we couldn't read the file,
                            // then we need to update everything.
                            updateTypes.Add(ServiceType.Error);
                        }

                        // With no differences the file is left untouched, and the loop ends
                        // without a success log entry.
                        if (updateTypes.Count > 0)
                        {
                            // turn around and write the contents
                            using (var localFile = GetFileStream(FileMode.Open, FileAccess.Write, FileShare.None))
                            {
                                // Another process wrote after the snapshot. continue disposes the
                                // write stream, runs finally, and starts a new attempt with no
                                // sleep.
                                if (lastWriteTime < File.GetLastWriteTimeUtc(m_FileName))
                                {
                                    continue;
                                }
                                Exception validationError;
                                // Validation runs only at write time. An invalid newDoc is logged
                                // and not written, but the attempt still ends as a success.
                                if(PersistServiceHelper.IsDocValid(newDoc, out validationError))
                                {
                                    UpdateFile(localFile, newDoc);
                                }
                                else
                                {
                                    s_Log.Error("Invalid cache data.", validationError);
                                }
                                
                            }
                        }

                        // Clears any exception left from an earlier failed attempt, because this
                        // attempt succeeded.
                        exception = null;
                        // send message and end loop.
                        // log file messages reference the type
                        break;
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        // don't retry
                        exception = new DiscoveryException(m_WriteFailed, ex);
                        // DirectoryNotFoundException derives from IOException and is caught first,
                        // so a missing folder fails at once instead of retrying.
                        break;
                    }
                    catch (IOException ex)
                    {
                        exception = new DiscoveryException(m_WriteFailed, ex);
                        // Only general IO failures, such as a sharing violation from another
                        // reader or writer, are retried, with the growing delay described at
                        // m_Retries.
                        Thread.Sleep(m_RetryDelay*(i + 1));
                    }
                    catch (Exception ex)
                    {
                        // Any other failure ends the loop. It is wrapped and logged after the lock
                        // is released.
                        exception = new DiscoveryException(m_WriteFailed, ex);
                        break;
                    }
                    finally
                    {
                        // Runs after every attempt, including a continue, so each decrypting
                        // stream is closed before the next open.
                        CloseCryptoStream(cryptoStream);
                    }
                }

                watch.Stop();
            }

            if (exception != null)
            {
                // The message is empty because the DiscoveryException already carries the text and
                // the cause.
                s_Log.Error(string.Empty, exception);
            }
            else if (updateTypes.Count > 0)
            {
                // Logged only when something changed and no exception remains from the final
                // attempt.
                s_Log.Debug(String.Format(CultureInfo.InvariantCulture,
                    "Successfully updated local cache file.  Changes={0}.  Time={1}, retries={2}",
                    updateTypes.ToDelimitedString(), watch.ElapsedMilliseconds, i));
            }

            return;
        }

        /// <summary>
        /// Neutral predicate to address the common case when unspecified lookup operations
        /// do not want to suppress data based on local host or user profiles.
        /// </summary>
        /// <param name="updates"></param>
        public static void SetLocalData(IEnumerable<ServiceConnectionInfo> updates)
        {
            // The predicate always returns false, so no service is excluded from the replacement.
            SetLocalData(updates, (info, type) => false);
        }

        /// <summary>
        /// Update the local cache file *AND HOPEFULLY, THE LOCAL CACHE* with the node
        /// information specified.
        /// 
        /// Because the system writes the entire cache, we need to try (or think) 
        /// about being a bit more atomic.  
        /// </summary>
        /// <param name="updates">The information about the new document specified.</param>
        /// <param name="exclude">
        /// Predicate to exclude values based on the criteria specified.
        /// </param>
        public static void SetLocalData(IEnumerable<ServiceConnectionInfo> updates, Func<ServiceInfo, ServiceType, bool> exclude)
        {
            // updates is enumerated several times (Any, the hosts query, the foreach), so a lazily
            // built sequence is evaluated once per use.
            if (updates == null) throw new ArgumentNullException("updates");

            // An empty update list, or SyncCache being off, returns before any file access.
            if (!updates.Any() || !SyncCache) return;

            var updateTypes = new List<ServiceType>();
            Exception exception = null;
            var i = 0;
            var watch = new Stopwatch();
            // These four timings split the stopwatch into read, DNS, replace and write phases for
            // the success log entry.
            long timeToRead = 0;
            long timeForDns = 0;
            long timeToReplace = 0;
            long timeToWrite = 0;

            // prevent multiple threads saving to the file
            lock (m_SaveLock)
            {
                watch.Start();
                for (; i < m_Retries; i++)
                {
                    CryptoStream cryptoStream = null;
                    try
                    {
                        // Starts as the shared empty sentinel. It stays that way when the file
                        // cannot be read, so the updates are applied onto an empty document.
                        XDocument doc = m_EmptyDoc;
                        var lastWriteTime = File.GetLastWriteTimeUtc(m_FileName);
                        // open the file with exclusive read access.
                        using (var localFile = GetFileStream(FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                        {
                            updateTypes.Clear();
                            try
                            {
                                cryptoStream = new CryptoStream(localFile, m_DES.CreateDecryptor(), CryptoStreamMode.Read);
                                var settings = new XmlReaderSettings
                                {
                                    CloseInput = false
                                }; // this is very important.  we do not want to close the stream
                                using (var reader = XmlReader.Create(cryptoStream, settings))
                                {
                                    // Unlike the XDocument overload, a failed read here does not
                                    // force a write. Only services that actually change are
                                    // recorded.
                                    doc = XDocument.Load(reader);

                                    // remove nodes with bad host information
                                    PersistServiceHelper.PurgeBadHostRecords(doc);

                                    // find any fixed hosts and ensure they are provided.
                                    PersistServiceHelper.AddFixedHosts(doc);
                                }
                            }
                            catch
                            {
                                // if we can't read it, then consider it empty.
                                doc = m_EmptyDoc;
                            }
                        }
                        // Measured from the start of the stopwatch, so it includes any earlier
                        // failed attempts.
                        timeToRead = watch.ElapsedMilliseconds;

                        // Retrieve all hosts WITHOUT sending them to other workstations!
                        var hosts = from info in updates
                                   where (null != info.Services)
                                     from serviceInfo in info.Services
                                     select serviceInfo.UriHost;
                        
                        // Blank host names are dropped so they are never sent to DNS priming.
                        hosts = from hostName in hosts
                                where !string.IsNullOrWhiteSpace(hostName)
                                select hostName;

                        // Because the system writes the entire cache, we need to try (or think)
                        // about being a bit more atomic.  We need to publish the new services 
                        // in this retry loop since the file on disk could have changed since last we looked.
                        if (m_CacheInitialized)
                        {
                            // Cache is initialized, so it's guaranteed that the complete list of cached
                            // Uri hosts is known. Because the hosts that caused the current change are added to
                            // this complete list, we need the data from doc variable instead of the cache.
                            UriHelper.CacheDnsHostEntries(hosts, true);
                        }
                        else
                        {
                            // Cache is not initialized, so callers of SetLocalData() (i.e. PublishService())
                            // MUST call this method twice, first as synchronous, then as asynchronous
                            // to make sure that all hosts are registered in Dns chache before storing
                            // any data, this will work as long as PublishLocal() is not called while
                            // a PublishService() call is ongoing.
                            var allHosts = GetAllHosts(doc);
                            // Union removes duplicates. A host that is in both the file and the
                            // updates is primed once.
                            UriHelper.CacheDnsHostEntries(allHosts.Union(hosts), true);
                            m_CacheInitialized = true;
                        }
                        // Each phase subtracts the earlier ones from the running total. Example:
                        // reads done at 30 ms, DNS at 50, replace at 55, write at 70 gives
                        // Read=30, Dns=20, Replace=5, Write=15.
                        timeForDns = watch.ElapsedMilliseconds - timeToRead;

                        // ReplaceServices reports whether the document changed for that type. Only
                        // such types are recorded, so a type can appear once per entry.
                        foreach (var prior in updates)
                        {
                            // add or update services
                            if (PersistServiceHelper.ReplaceServices(doc, prior.ServiceType, prior.Services, exclude))
                            {
                                updateTypes.Add(prior.ServiceType);
                            }
                        }
                        timeToReplace = watch.ElapsedMilliseconds - timeToRead - timeForDns;

                        if (updateTypes.Count > 0)
                        {
                            // turn around and write the contents
                            using (var localFile = GetFileStream(FileMode.Open, FileAccess.Write, FileShare.None))
                            {
                                // Same stale-file check as in the XDocument overload. The attempt
                                // restarts and reads the newer file before the updates are applied
                                // again.
                                if (lastWriteTime < File.GetLastWriteTimeUtc(m_FileName))
                                {
                                    continue;
                                }

                                // Unlike the XDocument overload, the merged document read from
                                // disk is what gets written.
                                UpdateFile(localFile, doc);
                            }
                        }
                        timeToWrite = watch.ElapsedMilliseconds - timeToRead - timeForDns - timeToReplace;

                        exception = null;
                        // send message and end loop.
                        // log file messages reference the type
                        break;
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        // don't retry
                        exception = new DiscoveryException(m_WriteFailed, ex);
                        break;
                    }
                    catch (IOException ex)
                    {
                        exception = new DiscoveryException(m_WriteFailed, ex);
                        Thread.Sleep(m_RetryDelay*(i + 1));
                    }
                    catch (Exception ex)
                    {
                        exception = new DiscoveryException(m_WriteFailed, ex);
                        break;
                    }
                    finally
                    {
                        CloseCryptoStream(cryptoStream);
                    }
                }

                watch.Stop();
            }

            if (exception != null)
            {
                s_Log.Error(string.Empty, exception);
            }
            else if (updateTypes.Count > 0)
            {
                s_Log.Debug(string.Format(CultureInfo.InvariantCulture, "Successfully updated local cache file.  Changes={0}.  Retries={1},  TotalTime={2}, ReadTime={3}, DnsTime={4}, ReplaceTime={5}, WriteTime={6}", updateTypes.ToDelimitedString(), i, watch.ElapsedMilliseconds, timeToRead, timeForDns, timeToReplace, timeToWrite));
            }

            return;
        }

        /// <summary>
        /// Update the local cache file *AND HOPEFULLY, THE LOCAL CACHE* with the node
        /// information specified.
        /// 
        /// Because the system writes the entire cache, we need to try (or think) 
        /// about being a bit more atomic.  
        /// </summary>
        /// <param name="updates">The information about the new document specified.</param>
        /// <param name="publish">if set to <c>true</c>, all services will be published,
        /// or not published, otherwise.</param>
        public static void SetLocalData(IEnumerable<ServiceConnectionInfo> updates, bool publish)
        {
            // This overload does not check SyncCache, so publish and unpublish always touch the
            // file.
            if (updates == null) throw new ArgumentNullException("updates");

            // Returns when no entry carries any service, so an all-empty request never opens the
            // file.
            if (!updates.SelectMany(info => info.Services).Any()) return;

            // avoid duplicate types to report
            var changedTypes = updates.Select(info => info.ServiceType).ToList();
            var updateTypes = new List<ServiceType>();
            // Records a readable action per service ("Adding", "Updating", "Removing", "Ignoring")
            // for the log entry.
            var updateNames = new List<string>();
            Exception exception = null;
            var i = 0;
            var watch = new Stopwatch();

            // prevent multiple threads saving to the file
            lock (m_SaveLock)
            {
                watch.Start();
                for (; i < m_Retries; i++)
                {
                    CryptoStream cryptoStream = null;
                    try
                    {
                        // Starts as the shared empty sentinel, which is what the narrower catches
                        // below fall back to.
                        XDocument doc = m_EmptyDoc;

                        var lastWriteTime = File.GetLastWriteTimeUtc(m_FileName);
                        // open the file with exclusive read access.
                        using (var localFile = GetFileStream(FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                        {
                            updateTypes.Clear();
                            try
                            {
                                cryptoStream = new CryptoStream(localFile, m_DES.CreateDecryptor(), CryptoStreamMode.Read);
                                var settings = new XmlReaderSettings
                                {
                                    CloseInput = false
                                }; // this is very important.  we do not want to close the stream
                                using (var reader = XmlReader.Create(cryptoStream, settings))
                                {
                                    doc = XDocument.Load(reader);

                                    // remove nodes with bad host information
                                    PersistServiceHelper.PurgeBadHostRecords(doc);

                                    // find any fixed hosts and ensure they are provided.
                                    PersistServiceHelper.AddFixedHosts(doc);
                                }
                            }
                            catch (FileNotFoundException)
                            {
                                // if we can't read it, then consider it empty.
                                doc = m_EmptyDoc;
                            }
                            catch (XmlException)
                            {
                                // if we can't read it, then consider it empty.
                                doc = m_EmptyDoc;
                            }
                            catch (CryptographicException)
                            {
                                // if we can't read it, then consider it empty.
                                doc = m_EmptyDoc;
                            }
                        }

                        // merge any changes.
                        if (doc != null)
                        {
                            // Make a simple WCF call for each host to cache all hosts.
                            // We don't want the same host to lookup in parallel within WCF,
                            // when it's an II server it will lead to a crash 
                            // in the driver. The call will block until the first lookup finished.
                            var hosts = from info in updates
                                        from serviceInfo in info.Services
                                        select serviceInfo.UriHost;

                            // Same DNS priming rule as the other overload: only the new hosts once
                            // the cache is initialized, otherwise the file's hosts plus the new
                            // ones.
                            if (m_CacheInitialized)
                            {
                                // Cache is initialized, so it's guaranteed that the complete list of Uri hosts is known.
                                // Because the hosts that caused the current change are added to this complete list,
                                // we need the data from doc variable instead of updating the cache.
                                UriHelper.CacheDnsHostEntries(hosts, true);
                            }
                            else
                            {
                                // Cache is not initialized, so callers of SetLocalData() (i.e. PublishService())
                                // MUST call this method twice, first as synchronous, then as asynchronous
                                // to make sure that all hosts are registered in Dns chache before storing
                                // any data.
                                var allHosts = GetAllHosts(doc);
                                UriHelper.CacheDnsHostEntries(allHosts.Union(hosts), true);
                                m_CacheInitialized = true;
                            }

                            foreach (var prior in updates)
                            {
                                // Tracks whether any service of this entry changed, so the entry's
                                // type is recorded at most once.
                                var currentUpdate = false;
                                foreach (var service in prior.Services)
                                {
                                    // ServiceData is copied into a new XElement, so the caller's
                                    // element is never attached to doc.
                                    var serviceInfo = new ServiceInfo(service.Name, service.Address, new XElement(service.ServiceData));
                                    Exception validateError;
                                    // An invalid service is logged, noted as "Ignoring", and
                                    // skipped. The other services in the same entry are still
                                    // processed.
                                    if(!PersistServiceHelper.IsServiceValid(serviceInfo, out validateError))
                                    {
                                        s_Log.Error("Invalid ServiceInfo: " + serviceInfo.ToString(), validateError);
                                        updateNames.Add(string.Format(CultureInfo.InvariantCulture, "Ignoring {0}", service.Name));
                                    }
                                    else
                                    {
                                        // Nodes are looked up again for each service, so a service
                                        // added just before is seen when the next one is checked.
                                        var nodes = doc.GetNodesOfType(prior.ServiceType);
                                        var currentInfos = nodes.GetServices(item => true);
                                        if (publish)
                                        {
                                            // Publishing first tries to add. When AddService
                                            // reports no addition, the existing entry is updated
                                            // in place if it differs.
                                            if (doc.AddService(prior.ServiceType, serviceInfo, currentInfos))
                                            {
                                                // mark the node to be updated in the file, and use the change arguments
                                                currentUpdate = true;
                                                updateNames.Add(string.Format(CultureInfo.InvariantCulture, "Adding {0}", service.Name));
                                            }
                                            // update the information
                                            else if (PersistServiceHelper.UpdateService(serviceInfo, nodes))
                                            {
                                                // mark the node to be updated in the file, and use the change arguments
                                                currentUpdate = true;
                                                updateNames.Add(string.Format(CultureInfo.InvariantCulture, "Updating {0}", service.Name));
                                            }
                                        }
                                        else
                                        {
                                            // remove the node, safe check whether there's at least one update
                                            // since we're just removing the node
                                            if (PersistServiceHelper.RemoveService(serviceInfo, nodes))
                                            {
                                                // mark the node to be updated in the file, and use the change arguments
                                                currentUpdate = true;
                                                updateNames.Add(string.Format(CultureInfo.InvariantCulture, "Removing {0}", service.Name));
                                            }
                        
                                        }
                                    }
                                }
                                // Only entries with at least one real change cause the file to be
                                // rewritten.
                                if (currentUpdate) updateTypes.Add(prior.ServiceType);
                            }
                        }

                        // Update file if document was updated.
                        if (updateTypes.Any())
                        {
                            // turn around and write the contents
                            using (var localFile = GetFileStream(FileMode.Open, FileAccess.Write, FileShare.None))
                            {
                                // A newer file on disk discards this attempt's in-memory changes.
                                // The next attempt rebuilds them from the fresh contents.
                                if (lastWriteTime < File.GetLastWriteTimeUtc(m_FileName))
                                {
                                    continue;
                                }

                                UpdateFile(localFile, doc);
                            }
                        }

                        exception = null;
                        // send message and end loop.
                        // log file messages reference the type
                        break;
                    }
                    catch(DirectoryNotFoundException ex)
                    {
                        //don't retry
                        exception = new DiscoveryException(string.Format(CultureInfo.InvariantCulture, "{0}.  Publish={1}.  Type={2}  Details: {3}", m_WriteFailed, publish, changedTypes.ToDelimitedString(), updateNames.ToDelimitedString()), ex);
                        break;
                    }
                    catch(IOException ex)
                    {
                        exception = new DiscoveryException(string.Format(CultureInfo.InvariantCulture, "{0}.  Publish={1}.  Type={2}  Details: {3}", m_WriteFailed, publish, changedTypes.ToDelimitedString(), updateNames.ToDelimitedString()), ex);
                        // Same growing backoff as the other writers.
                        Thread.Sleep(m_RetryDelay * (i + 1));
                    }
                    catch(Exception ex)
                    {
                        exception = new DiscoveryException(string.Format(CultureInfo.InvariantCulture, "{0}.  Publish={1}.  Type={2}  Details: {3}", m_WriteFailed, publish, changedTypes.ToDelimitedString(), updateNames.ToDelimitedString()), ex);
                        break;
                    }
                    finally
                    {
                        CloseCryptoStream(cryptoStream);
                    }
                }
                watch.Stop();
            }

            if (exception != null)
            {
                s_Log.Error(string.Empty, exception);
            }
            else if (updateTypes.Any())
            {
                // Logged only when the file was written and the final attempt ended without an
                // exception.
                s_Log.Debug(string.Format(CultureInfo.InvariantCulture, "Successfully updated local {0} services in local cache file.  Publish={1}.  Time={2}, retries={3}.  Details: {4}", changedTypes.ToDelimitedString(), publish, watch.ElapsedMilliseconds, i, updateNames.ToDelimitedString()));
            }
        }

        /// <summary>
        /// Update the local cache file *AND HOPEFULLY, THE LOCAL CACHE* with the node
        /// information specified.
        /// 
        /// Because the system writes the entire cache, we need to try (or think) 
        /// about being a bit more atomic.  
        /// </summary>
        /// <param name="info">The information about the new document specified.</param>
        /// <param name="publish">if set to <c>true</c>, all services will be published,
        /// or not published, otherwise.</param>
        public static void SetLocalData(ServiceConnectionInfo info, bool publish)
        {
            // The null check happens here because the array overload would only fail later, inside
            // its LINQ calls.
            if (info == null) throw new ArgumentNullException("info");
            SetLocalData(new []{info}, publish);
        }

        /// <summary>
        /// Close the stream without throwing an exception.
        /// </summary>
        /// <param name="stream"></param>
        private static void CloseCryptoStream( CryptoStream stream)
        {
            // Closing a decrypting stream can throw CryptographicException, for example when the
            // data ended mid-block. Other exception types are not caught and still propagate.
            try
            {
                if(stream != null)
                {
                    stream.Close();
                }
            }
            catch(CryptographicException)
            {
                // Don't rethrow inner exception during error processing.
                // Because of the finally block, the original exception will be rethrown at end of method anyway.
            }
        }

        /// <summary>
        /// Callers pass a stream opened for exclusive write while they hold m_SaveLock.
        /// </summary>
        private static void UpdateFile(FileStream localFile, XDocument doc)
        {
            // Truncates first, so that a document shorter than the old one leaves no stale
            // encrypted bytes after the new final block.
            localFile.SetLength(0);
            // Disposing the CryptoStream writes the final padded block and also closes localFile.
            // The caller's using then disposes an already closed stream.
            using (var cryptoStream = new CryptoStream(localFile, m_DES.CreateEncryptor(), CryptoStreamMode.Write))
            {
                // The XmlWriter is disposed before the CryptoStream, so all XML reaches the
                // encryptor before the final block is written.
                using (var xWriter = XmlWriter.Create(cryptoStream))
                {
                    doc.Save(xWriter);
                }
            }

            // The in-memory copy changes only after the file write succeeded. An exception above
            // leaves the previous cache in place.
            SetCache(doc);
            MaintenanceCacheHelper.SaveMaintenanceCacheFile(doc);
        }

        /// <summary>
        /// This method is used to deliberately synchronize the network directory
        /// with the local store by loading from the network directory directly
        /// then comparing against the local store and updating (if necessary) both
        /// caches.  This can be used when stale information needs to be minimized
        /// for critical operations.
        /// </summary>
        /// <param name="networkFile">The network file.</param>
        public static XDocument Synchronize(string networkFile)
        {
            // Stays null when every attempt fails to load the network file, and null is then
            // returned.
            XDocument doc = null;
            for(var i = 0; i < m_Retries; i++)
            {
                try
                {
                    // refresh the file information.
                    var info = new FileInfo(networkFile);
                    info.Refresh();

                    // The network file is read as plain XML, not through the decryption used for
                    // the local file.
                    doc = XDocument.Load(networkFile);
                    // SetLocalData catches and logs its own failures, so the retries here only
                    // cover loading the network file. The local write is still skipped when
                    // SyncCache is false.
                    SetLocalData(doc);
                }
                catch (IsolatedStorageException)
                {
                    // Fixed delay here, unlike the growing delay used by the writers. Exceptions
                    // other than these two propagate to the caller.
                    Thread.Sleep(m_RetryDelay);
                    continue;
                }
                catch (IOException)
                {
                    Thread.Sleep(m_RetryDelay);
                    continue;
                }
                // Reached only after a successful load and hand-off, ending the retries.
                break;
            }

            return doc;
        }

        /// <summary>
        /// Returns a deep copy, so callers may change it freely without affecting the shared cache.
        /// The result is true unless the cache is the m_EmptyDoc sentinel.
        /// </summary>
        internal static bool GetLocalData(out XDocument localDoc)
        {
            bool lockTaken = false;
            bool cacheHasData;
            try
            {
                // lockTaken ensures Monitor.Exit runs only if the lock was actually acquired.
                Monitor.Enter(m_CacheLock, ref lockTaken);
                localDoc = new XDocument(m_LocalDataCache);
                // The identity check runs while still under the lock, so the copy and the flag
                // describe the same cache instance.
                cacheHasData = !ReferenceEquals(m_EmptyDoc, m_LocalDataCache);
            }
            finally
            {
                if(lockTaken) Monitor.Exit(m_CacheLock);                
            }

            return cacheHasData;
        }

        /// <summary>
        /// Only swaps the reference. Callers hand over the document and must not change it
        /// afterwards.
        /// </summary>
        private static void SetCache(XDocument doc)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_CacheLock, ref lockTaken);
                m_LocalDataCache = doc;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(m_CacheLock);
            }
        }

        /// <summary>
        /// Returns true when the file was loaded into the cache. On any final failure it installs
        /// m_EmptyDoc and returns false.
        /// </summary>
        private static bool UpdateCache()
        {
            // prevent multiple threads attempting to reload after signaling
            // and from updating the cache while saving to the file.
            lock(m_SaveLock)
            {
                Exception exception = null;
                int i;
                for(i = 0; i < m_Retries; i++)
                {
                    try
                    {
                        // open the file for reading, allowing others only to read
                        // for increased robustness when the network file changes 
                        // while we're reading this.
                        using (var localFile = GetFileStream(FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // A zero-length file, such as one just created by OpenOrCreate, is
                            // reported as empty and not retried.
                            if (localFile.Length > 0)
                            {
                                using (var cryptoStream = new CryptoStream(localFile, m_DES.CreateDecryptor(), CryptoStreamMode.Read))
                                {
                                    using (var reader = XmlReader.Create(cryptoStream))
                                    {
                                        // Stale or foreign contents are cleaned the same way the
                                        // writers clean them after reading.
                                        var doc = XDocument.Load(reader);

                                        // remove nodes with bad host information
                                        PersistServiceHelper.PurgeBadHostRecords(doc);

                                        // find any fixed hosts and ensure they are provided.
                                        PersistServiceHelper.AddFixedHosts(doc);

                                        // The cache is set before the hosts are collected, because
                                        // GetAllHosts() reads the hosts back through GetLocalData.
                                        SetCache(doc);
                                        MaintenanceCacheHelper.SaveMaintenanceCacheFile(doc);
                                        UriHelper.CacheDnsHostEntries(GetAllHosts(), false);
                                    }
                                }                               
                            }
                            else
                            {
                                exception = new DiscoveryException(m_ReadFailed, new InvalidOperationException("File is empty."));
                                break;
                            }                           
                        }

                        // success!
                        return true;
                    }
                    catch (FileNotFoundException ex)
                    {
                        // Missing file, bad XML and failed decryption are treated as permanent and
                        // end the loop at once.
                        exception = new DiscoveryException(m_ReadFailed, ex);
                        break;
                    }
                    catch (XmlException ex)
                    {
                        exception = new DiscoveryException(m_ReadFailed, ex);
                        break;
                    }
                    catch (CryptographicException ex)
                    {
                        exception = new DiscoveryException(m_ReadFailed, ex);
                        break;
                    }
                    catch(IOException ex)
                    {
                        exception = new DiscoveryException(m_ReadFailed, ex);
                        // Only general IO failures, such as a writer holding the file exclusively,
                        // are retried, with growing delay.
                        Thread.Sleep(m_RetryDelay*(i + 1));
                        // set up for retry
                    }
                }

                // log the issue
                if (exception != null)
                {
                    // Logs only the last attempt's failure. Earlier retried failures are
                    // overwritten.
                    s_Log.Error(string.Empty, exception);
                }

                // In case of no data, or corrupt data, create an empty 
                // doc, so the overlying code can still function "safely".
                SetCache(m_EmptyDoc);
                MaintenanceCacheHelper.SaveMaintenanceCacheFile(m_EmptyDoc);
                return false;
            }
        }

        /// <summary>
        /// Every file access goes through here. Readers allow shared Read, and writers pass
        /// FileShare.None to block all others during the rewrite.
        /// </summary>
        private static FileStream GetFileStream(FileMode mode, FileAccess access, FileShare share)
        {
            return File.Open(m_FileName, mode, access, share);
        }

        private static IEnumerable<string> GetAllHosts()
        {
            XDocument data;
            // When the cache holds only the sentinel, no hosts are returned and no DNS priming
            // happens.
            if (!GetLocalData(out data)) return Enumerable.Empty<string>();

            return GetAllHosts(data);
        }

        private static IEnumerable<string> GetAllHosts(XDocument doc)
        {
            // Services of every known type are gathered into one collection before their hosts are
            // taken.
            var infos = new Collection<ServiceInfo>();
            foreach (var value in ServiceInfo.ServiceTypes)
            {
                doc.GetServices(value, infos);
            }

            // Empty host names are dropped, duplicates are kept, and the query runs only when the
            // caller enumerates it.
            return infos.Select(item => item.UriHost).Where(item => !string.IsNullOrEmpty(item));
        }

        /// <summary>
        /// Always returns a new collection, which is empty when the cache has no data.
        /// </summary>
        public static Collection<ServiceInfo> GetDiscoveryServices(ServiceType serverType)
        {
            var ret = new Collection<ServiceInfo>();

            XDocument doc;
            // Reads from a copy, so later cache swaps do not change the returned services.
            if (GetLocalData(out doc))
            {
                // populate
                doc.GetServices(serverType, ret);
            }

            return ret;
        }

        public static void PublishLocal(ServiceConnectionInfo info)
        {
            // Fire-and-forget: returns before the file is touched, and any failure is silently
            // discarded.
            SafeInvokeAsync(() => SetLocalData(info, true));
        }

        public static void UnpublishLocal(ServiceConnectionInfo info)
        {
            // Same background path as PublishLocal, with publish set to false so matching services
            // are removed.
            SafeInvokeAsync(() => SetLocalData(info, false));
        }

        private static void SafeInvokeAsync(Action action)
        {
            // Each call gets its own BackgroundWorker, which runs the action on a thread-pool
            // thread. Concurrent calls then queue on m_SaveLock.
            var startup = new BackgroundWorker();
            startup.DoWork += OnDoWork;
            startup.RunWorkerAsync(action);
        }

        private static void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // suppress exceptions during startup since there are times we won't be able to create the
            // node info or update the local cache
            if (e.Argument is Action action) MethodWrapper.Invoke(action, Exception => { });
        }

        /// <summary>
        /// Checks whether or not we have rights to the folder needed to publish a service.
        /// Normally this will be true, but if the user installs Chromeleon in a non-standard
        /// location and with special permissions, this can be an issue.
        /// </summary>
        /// <returns><c>true</c> if the cache folder exists or was created.</returns>
        public static bool CreateCacheFolder()
        {
            // The folder that must hold m_FileName.
            string customCacheLocationPath = Directory.GetParent(m_FileName).FullName;
            try
            {
                if (!Directory.Exists(customCacheLocationPath))
                {
                    // A new folder copies the access rules of the sibling "Log" folder under the
                    // same parent.
                    DirectoryInfo parentFolder = Directory.GetParent(customCacheLocationPath);
                    string manualPath = parentFolder.FullName + "\\Log";
                    DirectorySecurity folderSecurity = Directory.GetAccessControl(manualPath);
                    Directory.CreateDirectory(customCacheLocationPath, folderSecurity);
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // Missing rights report false instead of throwing.
                return false;
            }
            catch (IOException)
            {
                // An IOException may come from another process creating the folder at the same
                // moment. After one short wait, the result reflects whether the folder now exists.
                Thread.Sleep(m_RetryDelay);
                return Directory.Exists(customCacheLocationPath);
            }
            catch (Exception ex)
            {
                s_Log.Error(string.Empty, ex);
                // Other failures are logged and then rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// Whether the local repository is updated immediately when we perform file operations.
        /// This is used in bulk events (like server startup, etc). 
        /// </summary>
        public static bool SyncCache { get; set; }

        /// <summary>
        /// UTC last write time of the cache file. For a missing file, File.GetLastWriteTimeUtc
        /// returns a fixed placeholder time instead of throwing.
        /// </summary>
        public static DateTime LastUpdate
        {
            get
            {
                return File.GetLastWriteTimeUtc(m_FileName);
            }
        }

        public static long Size
        {
            get
            {
                // Reports the encrypted size on disk in bytes. FileInfo.Length throws
                // FileNotFoundException when the file does not exist.
                var info = new FileInfo(m_FileName);
                return info.Length;
            }
        }
     }
}
