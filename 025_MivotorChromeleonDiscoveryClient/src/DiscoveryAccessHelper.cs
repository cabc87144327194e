/*
 * Routes discovery publish, unpublish and subscribe requests through one background worker thread.
 * The worker drains a locked command queue and runs each command against a persist service, which
 * is a file-based, WCF-based or in-memory store chosen from a locator XML file. Initialize must be
 * called first: it starts the file watcher and the worker and hooks app-domain unload and
 * application exit, and Reset undoes all of that. Location and PersistService are created lazily
 * and are swapped when the locator file changes or SetSource is called. Subscriber callbacks are
 * kept per service type, and GetServices filters what they receive by the logged-on user's rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using log4net;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Net;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Discovery.Client.Properties;
using Mivotor.Chromeleon.Discovery.Interfaces;
using static Mivotor.Chromeleon.Discovery.Interfaces.Addressing;
using Mivotor.Common.Utilities;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Collections.ObjectModel;


namespace Mivotor.Chromeleon.Discovery.Client
{
    /// <summary>
    /// All state is static, so it is shared by every DiscoveryAccess registered in the same app
    /// domain. Most public entry points only validate their input and enqueue a CommandInfo; the
    /// matching private method runs later on the worker thread.
    /// </summary>
    internal static class DiscoveryAccessHelper
    {
        #region Nested types

        /// <summary>
        /// Each value selects one branch of the switch in DoWork. Dispose does not act on any
        /// services; it disposes the persist service carried by the command.
        /// </summary>
        private enum CommandType
        {
            Publish,
            Unpublish,
            Subscribe,
            Unsubscribe,
            Dispose,
            PublishExternal,
            UnpublishExternal,
            UnsubscribeUnused
        }

        /// <summary>
        /// One queued unit of work. The persist service is stored when the command is built, so a
        /// later swap of PersistService does not redirect commands that are already queued.
        /// </summary>
        private class CommandInfo
        {
            #region Fields

            private IPersistService m_PersistService;
            private ServiceConnectionInfo m_ServiceConnectionInfo;

            #endregion Fields

            #region Public Constructors

            /// <summary>
            /// With no callback, DoWork runs the command and drops any exception it throws, because
            /// nothing is there to receive it.
            /// </summary>
            public CommandInfo(CommandType commandType, ServiceConnectionInfo serviceConnectionInfo, IPersistService persistService)
                : this(commandType, serviceConnectionInfo, persistService, null)
            { }

            /// <summary>
            /// The assignments go through the validating setters, so a null connection info or
            /// persist service throws InvalidOperationException here, before anything can be
            /// queued.
            /// </summary>
            public CommandInfo(CommandType commandType, ServiceConnectionInfo serviceConnectionInfo, IPersistService persistService, AsyncCallback asyncCallback)
            {
                CommandType = commandType;
                ServiceConnectionInfo = serviceConnectionInfo;
                PersistService = persistService;
                AsyncCallback = asyncCallback;
            }

            #endregion Public Constructors

            #region Public Properties

            public CommandType CommandType { get; set; }

            public AsyncCallback AsyncCallback { get; set; }

            public ServiceConnectionInfo ServiceConnectionInfo
            {
                get
                {
                    return m_ServiceConnectionInfo;
                }
                set
                {
                    // Because null is rejected, the worker methods can read ServiceConnectionInfo
                    // without checking it. Commands that need no connection data, such as Dispose,
                    // pass an empty ServiceConnectionInfo instead.
                    if (value == null)
                        throw new InvalidOperationException("ServiceConnectionInfo cannot be null");

                    m_ServiceConnectionInfo = value;
                }
            }

            public IPersistService PersistService
            {
                get
                {
                    return m_PersistService;
                }
                set
                {
                    if (value == null)
                        throw new InvalidOperationException("PersistService cannot be null");

                    m_PersistService = value;
                }
            }

            #endregion Public Properties
        } //CommandInfo

        #endregion Nested types

        static ILog s_Log = LogManager.GetLogger(typeof(DiscoveryAccessHelper));

        /// <summary>
        /// Element and attribute names of the locator XML. SaveSource writes them and GetSource
        /// reads them back, so changing one makes settings already saved on disk fall back to their
        /// defaults when read.
        /// </summary>
        static readonly string m_RootNode = "Locator";
        static readonly string m_TypeAttribute = "Type";
        static readonly string m_PathAttribute = "Path";
        static readonly string m_ReceivingPushAttribute = "ReceivingPush";
        static readonly string m_PollingAttribute = "Polling";
        static readonly string m_PollingIntervalAttribute = "Interval";
        static readonly string m_DefaultOrgUnitAttribute = "DefaultOrgUnit";
        static readonly string m_DefaultOrgUnitIdAttribute = "DefaultOrgUnitID";
        static readonly string m_CertificatesAttribute = "Certificates";
        static readonly string m_VersionAttribute = "Version";
        static readonly string m_RecentPathTag = "RecentPath";

        /// <summary>
        /// Attempt count shared by RetryAction, SaveSource and GetSource. With the 1 s
        /// user-management pause, RetryAction can wait up to 9 × 1 s before its last failure is
        /// thrown; with the 250 ms pause, GetSource waits at most 9 × 250 ms = 2.25 s.
        /// </summary>
        static readonly int m_Retries = 10;

        static readonly TimeSpan m_UserManagementRetryTimeout = TimeSpan.FromSeconds(1);
        static readonly TimeSpan m_RetryTimeout = TimeSpan.FromMilliseconds(250);
        /// <summary>
        /// Polling interval used when the locator file has no Interval attribute or its value does
        /// not parse as a number.
        /// </summary>
        static readonly TimeSpan s_DefaultInterval = TimeSpan.FromSeconds(20);

        /// <summary>
        /// The current store. The PersistService getter creates it lazily; the setter queues
        /// disposal of the replaced store on the worker, while the Location setter disposes it
        /// directly.
        /// </summary>
        static IPersistService m_PersistService;

        /// <summary>
        /// m_Location is the active location. m_CachedLocation holds the last GetSource result and
        /// is cleared when the locator file changes or after a save. The two default locations are
        /// built once, on first use.
        /// </summary>
        static DiscoveryLocation m_Location;
        static DiscoveryLocation m_DefaultServerLocation;
        static DiscoveryLocation m_DefaultFileLocation;
        static DiscoveryLocation m_CachedLocation;
        /// <summary>
        /// A non-null watcher is how Initialize tells that it has already run in this app domain.
        /// </summary>
        static FileWatcher m_Watcher;
        static readonly object m_InitializationLock = new object();
        static string m_ConfigurationFilePath;
        /// <summary>
        /// Snapshot taken by Backup and read by Restore. While it is null, Restore does nothing.
        /// </summary>
        static XDocument m_ServicesBackup;

        /// <summary>
        /// Services this process has published, grouped by type. AddPublisher keeps at most one
        /// entry per comparer-equal service, and HookPublishersAsync republishes from this map.
        /// </summary>
        static Dictionary<ServiceType, List<ServiceInfo>> m_Publishers = new Dictionary<ServiceType, List<ServiceInfo>>();
        /// <summary>
        /// One subscriber list per service type. The static constructor fills it for
        /// ServiceInfo.ServiceTypes, and GetHandlerForType adds any other type on demand.
        /// </summary>
        static Dictionary<ServiceType, SafeEvents<DiscoveryEventArgs>> m_ServicesChanged = new Dictionary<ServiceType, SafeEvents<DiscoveryEventArgs>>();
        static readonly ServiceInfoComparer s_Comparer = new ServiceInfoComparer();
        static PropertyChangeManager m_PropertyChangeManager;

        /// <summary>
        /// Set the first time Initialize handles the ApplicationExit hook, even when
        /// resetOnApplicationExit is false, so the exit hook is considered at most once until Reset
        /// clears the flag.
        /// </summary>
        static bool m_HookedDomainUnload;
        /// <summary>
        /// App domains whose DomainUnload is hooked. When the last one unloads, OnDomainUnload
        /// calls Reset.
        /// </summary>
        static List<AppDomain> m_HookedDomains = new List<AppDomain>();
        /// <summary>
        /// Every registered DiscoveryAccess instance. The Sandboxed property is derived from this
        /// list, and Register uses it to keep all entries on one sandbox model.
        /// </summary>
        static List<IDiscoveryAccess> m_Registrants = new List<IDiscoveryAccess>();

        /// <summary>
        /// Null until IsServiceTypeUnfiltered first succeeds. After that it holds the service types
        /// from the entry assembly's visibility attribute, possibly none.
        /// </summary>
        static ServiceType[] m_UnfilteredTypes;

        //worker thread to take care of cross-domain communications
        static Thread m_Worker;
        /// <summary>
        /// The worker waits on both events: finished is index 0 and waken is index 1. Because they
        /// are auto-reset, several Set calls made before the worker wakes count as one wake, which
        /// is enough since the worker drains the whole queue each time.
        /// </summary>
        static AutoResetEvent m_WorkerFinished = new AutoResetEvent(false);
        static AutoResetEvent m_WorkerWaken = new AutoResetEvent(false);
        /// <summary>
        /// Command queue guarded by its own lock. Every producer adds under the lock and then sets
        /// m_WorkerWaken; the worker runs commands in the order they were added.
        /// </summary>
        static List<CommandInfo> m_Commands = new List<CommandInfo>();
        /// <summary>
        /// Builds a subscriber list for every known type before any Subscribe call, so
        /// RegisterSubscriber and RaiseServiceEvent normally find an existing entry.
        /// </summary>
        static DiscoveryAccessHelper()
        {
            foreach (var type in ServiceInfo.ServiceTypes)
            {
                m_ServicesChanged.Add(type, new SafeEvents<DiscoveryEventArgs>());
            }
        }

        /// <summary>
        /// Registers a DiscoveryAccess instance.Must have the same Sandboxed flag as
        /// other registered instances.
        /// </summary>
        /// <param name="discoveryAccess"></param>
        public static void Register(IDiscoveryAccess discoveryAccess)
        {
            // The first registrant fixes the sandbox model. For example, if a sandboxed instance
            // is registered first, Sandboxed is true, and registering a non-sandboxed instance
            // afterwards throws InvalidOperationException.
            lock (m_Registrants)
            {
                if (m_Registrants.Any() && discoveryAccess.Sandboxed != Sandboxed)
                {
                    throw new InvalidOperationException("Mixing different Sandbox models");
                }

                m_Registrants.Add(discoveryAccess);
            }
        }

        /// <summary>
        /// Returns true if any of the registered DiscoveryAccess <see cref="IDiscoveryAccess.Sandboxed"/> properties are true.
        /// </summary>
        public static bool Sandboxed { get { return m_Registrants.Any(registrant => registrant.Sandboxed); } }

        /// <summary>
        /// Ensures that the helper can handle publish/subscribe requests.
        /// </summary>
        /// <param name="resetOnApplicationExit">Specify false to prevent the Discovery Access Helper from
        /// resetting itself on application exit.</param>
        public static void Initialize(Boolean resetOnApplicationExit = true)
        {
            // Each part is created only when it is missing, so repeated calls are cheap. A later
            // call from another app domain only adds that domain's unload hook.
            lock (m_InitializationLock)
            {
                if (m_Watcher == null)
                {
                    // When the locator file changes, OnLocatorFileChanged reads it again and
                    // assigns the result to Location, which rebuilds the store if the location
                    // differs.
                    m_Watcher = new FileWatcher(ConfigurationFilePath);
                    m_Watcher.FileChanged += OnLocatorFileChanged;

                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "DiscoveryAccess initialized for {0}", Process.GetCurrentProcess().ProcessName);
                    s_Log.Info(message);
                }

                //the worker thread will run until there is a thread abort.
                //this will occur in second app domain when a connection to the first app domain
                //is severed.
                if (m_Worker == null)
                {
                    // Marked as a background thread, so it does not keep the process alive. The
                    // current thread's logon data is passed in because that data is thread-local
                    // and the worker would otherwise run without it.
                    m_Worker = new Thread(DoWork) { IsBackground = true, Name = "DiscoveryAccessWorker" };
                    //must start with the logon info of the initializing thread
                    m_Worker.Start(LogonData.ThreadLocalLogonUserData);
                }

                // The flag is set whether or not the exit hook is attached. A later
                // Initialize(true) therefore does not attach it either, until Reset clears the
                // flag.
                if (!m_HookedDomainUnload)
                {
                    m_HookedDomainUnload = true;
                    if (resetOnApplicationExit)
                        Application.ApplicationExit += OnApplicationExit;
                }

                lock (m_HookedDomains)
                {
                    // Checking Contains first keeps each domain subscribed to DomainUnload only
                    // once, so the single removal in OnDomainUnload is enough.
                    if (!m_HookedDomains.Contains(AppDomain.CurrentDomain))
                    {
                        m_HookedDomains.Add(AppDomain.CurrentDomain);
                        AppDomain.CurrentDomain.DomainUnload += OnDomainUnload;
                    }
                }
            }
        }

        /// <summary>
        /// Called when an app domain is unloading.
        /// Resets the helper if there are no remaining second app domains.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnDomainUnload(object sender, EventArgs e)
        {
            // The locks are taken in the same order as in Initialize and Reset (initialization
            // lock first, then the domain list), which avoids lock-order deadlocks. Reset takes
            // m_InitializationLock again while it is held, which Monitor allows on the same
            // thread.
            lock (m_InitializationLock)
            {
                lock (m_HookedDomains)
                {
                    AppDomain.CurrentDomain.DomainUnload -= OnDomainUnload;
                    m_HookedDomains.Remove(AppDomain.CurrentDomain);

                    if (!m_HookedDomains.Any())
                        Reset();
                }
            }
        }

        /// <summary>
        /// Called when the Application exits.
        /// Resets the helper if it was initialized.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnApplicationExit(object sender, EventArgs e)
        {
            // do not Reset() if we are on the system monitor thread
            if (Thread.CurrentThread.Name != "SystemEventMonitor")
                Reset();
        }

        /// <summary>
        /// Tears down in a fixed order: unhooks application exit, unhooks every app domain,
        /// disposes the watcher, clears the store through the PersistService setter, and finally
        /// stops and joins the worker. After it returns, Initialize can start everything again.
        /// </summary>
        public static void Reset()
        {
            lock (m_InitializationLock)
            {
                if (m_HookedDomainUnload)
                {
                    m_HookedDomainUnload = false;
                    Application.ApplicationExit -= OnApplicationExit;
                }

                lock (m_HookedDomains)
                {
                    foreach (var appDomain in m_HookedDomains)
                    {
                        appDomain.DomainUnload -= OnDomainUnload;
                    }

                    m_HookedDomains.Clear();
                }

                if (m_Watcher != null)
                {
                    m_Watcher.FileChanged -= OnLocatorFileChanged;
                    m_Watcher.Dispose();
                    m_Watcher = null;

                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "DiscoveryAccess reset for {0}", Process.GetCurrentProcess().ProcessName);
                    s_Log.Info(message);
                }

                // Going through the setter queues a Dispose command for the previous store, so a
                // store still in use by queued commands is disposed in queue order rather than at
                // once.
                PersistService = null;

                if (m_Worker != null)
                {
                    // Join blocks until DoWork returns, so Reset must not be called from the
                    // worker thread itself.
                    m_WorkerFinished.Set();
                    m_Worker.Join();
                    m_Worker = null;
                }
            }
        }

        /// <summary>
        /// Runs for the lifetime of one Initialize/Reset cycle. It adopts the logon data passed in,
        /// then sleeps until it is either stopped or woken to run queued commands.
        /// </summary>
        private static void DoWork(object parameter)
        {
            var originalLoginUserData = parameter as LogonUserData;
            if (originalLoginUserData != null)
            {
                LogonData.ThreadLocalLogonUserData = originalLoginUserData;
            }

            // WaitAny returns the lowest index among signaled handles, so when both events are
            // set, the stop request wins and the loop exits.
            var waitHandles = new WaitHandle[] { m_WorkerFinished, m_WorkerWaken };

            while (true)
            {
                int whichHandleIndex = WaitHandle.WaitAny(waitHandles);
                switch (whichHandleIndex)
                {
                    case 0: //worker finished
                        return;
                    case 1:  //worker waken

                        //swap out the list of commands -> don't hold the lock while executing them
                        CommandInfo[] commands;
                        // The queue is copied and cleared under the lock, then the commands run
                        // without it. Producers, including callbacks that enqueue more work,
                        // therefore never block on a command that is running.
                        lock (m_Commands)
                        {
                            commands = m_Commands.ToArray();
                            m_Commands.Clear();
                        }

                        foreach (var command in commands)
                        {
                            var asyncResult = new AsyncResult<Exception>(); //asynch result pre-allocated to save stack space in case server is busy...

                            // Any exception from a command is caught so the worker keeps running.
                            // It reaches the caller only through the callback's AsyncResult.State;
                            // without a callback it is lost.
                            try
                            {
                                switch (command.CommandType)
                                {
                                    case CommandType.Publish:
                                        Publish(command);
                                        break;
                                    case CommandType.Unpublish:
                                        Unpublish(command);
                                        break;
                                    case CommandType.Subscribe:
                                        HookSubscription(command);
                                        break;
                                    case CommandType.Unsubscribe:
                                        UnhookSubscription(command);
                                        break;
                                    case CommandType.UnsubscribeUnused:
                                        UnhookUnusedSubsciption(command);
                                        break;
                                    case CommandType.Dispose:
                                        command.PersistService.Dispose();
                                        break;
                                    case CommandType.PublishExternal:
                                        PublishExternal(command);
                                        break;
                                    case CommandType.UnpublishExternal:
                                        UnpublishExternal(command);
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                asyncResult.State = ex;
                            }

                            // The callback runs on the worker thread after the command has
                            // finished. Commands a callback enqueues run on the next wake.
                            if (command.AsyncCallback != null)
                            {
                                asyncResult.IsCompleted = true;
                                command.AsyncCallback(asyncResult);
                            }
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Callback when a file change is made to the locator.  It is guaranteed that subscribing and publishing will have been
        /// retried by the time this is called.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        static void OnLocatorFileChanged(object sender, FileSystemEventArgs eventArgs)
        {
            // The cache is cleared first so GetFactoryParameters, through GetSource, reads the
            // changed file instead of returning the previous location.
            m_CachedLocation = null;
            Location = GetFactoryParameters();
        }

        static string ConfigurationFilePath
        {
            get
            {
                // Computed once, as the locator file name under the common application data
                // folder. SaveSource writes this path and GetSource and the watcher read it.
                if (string.IsNullOrEmpty(m_ConfigurationFilePath))
                {
                    var rootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    m_ConfigurationFilePath = Path.Combine(rootPath, @"Mivotor\Chromeleon\DiscoveryLocator.xml");
                }
                return m_ConfigurationFilePath;
            }
        }

        /// <summary>
        /// Maps the location's factory type to a new store: file-based and WCF stores receive the
        /// location's path, and the in-memory store needs none. An unrecognised factory type yields
        /// null, which callers treat as "keep the current store" or as an invalid location.
        /// </summary>
        static IPersistService GetPersistService(DiscoveryLocation location, Action<ServiceType> handler)
        {
            switch (location.FactoryType)
            {
                case FactoryType.FileBased:
                    return new FilePersistService(location.Path, handler);
                case FactoryType.WcfBased:
                    return new WCFPersistService(location.Path, handler);
                case FactoryType.MemoryBased:
                    return new MemoryPersistService(handler);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Updates m_PersistService based on the values taken from the configuration file.
        /// </summary>
        static void UpdatePersistenceService()
        {
            // Reading Location may, on first use, load the locator file and initialise user
            // management. A null store leaves the existing one in place.
            var persistService = GetPersistService(Location, RaiseServiceEvent);

            if (persistService != null)
                PersistService = persistService;
        }

        /// <summary>
        /// Returns the persist service.
        /// </summary>
        /// <returns></returns>
        internal static IPersistService PersistService
        {
            get
            {
                // The first read builds the store from Location. The getter can still return null
                // if the location's factory type is not recognised.
                if (m_PersistService == null)
                    UpdatePersistenceService();

                return m_PersistService;
            }
            set
            {
                // The old store is disposed on the worker rather than here. Commands queued
                // earlier still hold that store, and they run before the Dispose command because
                // the queue keeps its order.
                if (value != m_PersistService)
                {
                    var oldPersistService = m_PersistService;
                    m_PersistService = value;

                    if (oldPersistService != null)
                    {
                        var info = new CommandInfo(CommandType.Dispose, new ServiceConnectionInfo(), oldPersistService);
                        lock (m_Commands)
                        {
                            m_Commands.Add(info);
                        }
                        m_WorkerWaken.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Example: if the action fails three times and then succeeds, it sleeps 3 × 1 s and logs
        /// Attempt=4. If all 10 attempts fail, the last exception is rethrown with its original
        /// stack after 9 sleeps.
        /// </summary>
        static void RetryAction(Action action, string description)
        {
            // The action is tried up to m_Retries times. The last failure is logged and thrown again.
            for (int i = 0; i < m_Retries; i++)
            {
                try
                {
                    action();
                    s_Log.InfoFormat("Succeeded: {0}.  Attempt={1}", description, i + 1);
                    break;
                }
                catch (Exception e)
                {
                    if (i < (m_Retries - 1))
                    {
                        Thread.Sleep(m_UserManagementRetryTimeout);
                    }
                    else
                    {
                        s_Log.Error("Failed: " + description, e);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Skipped entirely when sandboxed. The four steps run in order, each under RetryAction; if
        /// any of them still fails, the catch swallows it and the remaining steps are not run,
        /// leaving the earlier values in place.
        /// </summary>
        static void InitUserManagement()
        {
            if (!Sandboxed)
            {
                try
                {
                    //1. refresh user mode
                    RetryAction(LogonData.RefreshUserModeConfiguration, "LogonData.RefreshUserModeConfiguration");

                    //2. initialize default org. unit
                    var orgUnit = (null != m_Location) && (null != m_Location.DefaultOrgUnit) ? m_Location.DefaultOrgUnit : string.Empty;
                    // Uses the active location's default org unit, or an empty string when there
                    // is no location or it has none.
                    RetryAction(() => LogonData.InitComputerDefaultOrgUnit(orgUnit), "Set Default Org Unit to " + orgUnit);

                    //3. refresh global policies
                    RetryAction(LogonData.RefreshGlobalPolicies, "LogonData.RefreshGlobalPolicies");

                    //4. initialize the name policy
                    var policy = (NetworkNamePolicy)(-1);
                    // The cast -1 is a placeholder outside the enum's normal values. The name
                    // policy is applied only when this read returns something else.
                    RetryAction(() => policy = LogonData.GlobalPoliciesOfComputer.NetworkNamePolicy, "Get Network Name Policy");

                    if ((int)policy != -1)
                    {
                        UriHelper.NamePolicy = policy;
                        s_Log.InfoFormat("UriHelper.NamePolicy = {0}", UriHelper.NamePolicy);
                    }
                }
                catch
                {
                    //when the CDS isn't yet available we don't want to set these values to something wrong!
                }
            }
        }

        static DiscoveryLocation Location
        {
            get
            {
                // m_Location is assigned before InitUserManagement runs. That call can read
                // Location again, and with the field already set it returns at once instead of
                // loading again.
                if (null == m_Location)
                {
                    //take care to initialze the m_Location variable before doing the initialize of the user manager
                    //or else we'll spin around when looking up the service
                    m_Location = GetFactoryParameters();
                    InitUserManagement();
                }
                return m_Location;
            }
            set
            {
                // When the location changes: stop raising events from the old store, unsubscribe
                // from the old push host, dispose the old store, clear the queue files, record the
                // old path as recent, switch, rebuild the store, notify listeners, resubscribe all
                // types and reinitialise user management.
                if (value != m_Location)
                {
                    //unhook previous
                    PersistService.RaiseEventsForType(ServiceType.All, false);

                    //before recreating service, unsubscribe from previous host
                    if ((null != m_Location) && m_Location.ReceivingPush)
                    {
                        try
                        {
                            // Sends this host's subscriber record with EmptySubscriptions to the
                            // previous endpoint so that endpoint stops pushing here. Only
                            // DiscoveryException is caught and logged; other exceptions propagate
                            // and leave the switch unfinished.
                            string hostName = UriHelper.NetworkAppropriateLocalHostName;
                            ServiceInfo subscriber = SubscriptionManager.CreateSubscriberInfo(hostName, SubscriptionManager.EmptySubscriptions);
                            SubscriptionQueue.UpdateSubscriptions(subscriber, m_Location.EndpointName, false);
                        }
                        catch (DiscoveryException de)
                        {
                            s_Log.Warn("Failed to unsubscribe from previous domain controller " + m_Location.EndpointName, de);
                        }
                    }

                    // Disposed directly rather than through the PersistService setter, and set to
                    // null so the lazy getter cannot return the disposed store.
                    if (m_PersistService != null)
                    {
                        m_PersistService.Dispose();
                        m_PersistService = null;
                    }

                    SubscriptionQueue.ClearSubscriptionFiles();
                    PublisherQueue.ClearPublisherFiles();

                    // The previous path is kept in the recent-path list, which SaveSource writes
                    // back to the locator file.
                    if ((null != m_Location) && !String.IsNullOrEmpty(m_Location.Path))
                    {
                        DiscoveryLocation.AddRecentPath(m_Location.Path);
                    }

                    //make this change before any calls to PersistService -> will lazy initialize with the new value
                    m_Location = value;

                    //recreate m_PersistService with the default services from the configuration file
                    UpdatePersistenceService();

                    // Listeners are notified only after the new store exists, so a handler that
                    // reads PersistService sees the new location.
                    PropertyChangeManager.RaiseEvent(DiscoveryAccessPropertyNames.Source, value);

                    // Need to force asynch subscription again/hook and re-subscribe in case our subscriber info gets removed.
                    HookSubscriptionAsync(ServiceType.All, SilentAsyncCallback);
                    // Runs again so the default org unit and name policy follow the new location.
                    InitUserManagement();

                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Handled configuration change.");
                    s_Log.Info(message);
                }
            }
        }

        /// <summary>
        /// The callback is registered locally first, which also fires it with the current services.
        /// The store-level subscription is then queued for the worker.
        /// </summary>
        public static void SubscribeAsync(ServiceType type, EventHandler<DiscoveryEventArgs> callback, AsyncCallback asyncCallback)
        {
            RegisterSubscriber(type, callback);
            HookSubscriptionAsync(type, asyncCallback);
        }

        /// <summary>
        /// Unlike SubscribeAsync, the store subscription runs on the calling thread.
        /// SubscribingFailHandler logs a failure and throws DiscoveryException to the caller.
        /// </summary>
        public static void Subscribe(ServiceType type, EventHandler<DiscoveryEventArgs> callback)
        {
            RegisterSubscriber(type, callback);
            HookSubscription(new CommandInfo(CommandType.Subscribe, new ServiceConnectionInfo(type), PersistService));
        }

        /// <summary>
        /// Calls to this method are removed unless TRACE_CALLER is defined. When present, it logs
        /// the method names of the current stack as one delimited line.
        /// </summary>
        [Conditional("TRACE_CALLER")]
        static void TraceCaller()
        {
            var st = new StackTrace();
            var sf = st.GetFrames();

            var function = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Discovery Trace: {0}", sf.Select(frame => frame.GetMethod().Name).ToDelimitedString());
            s_Log.Info(function);
        }

        /// <summary>
        /// All is expanded into each type in ServiceInfo.ServiceTypes. For each type, the callback
        /// is added to that type's list and then fired asynchronously with the filtered services,
        /// so subscribing to All fires it once per type.
        /// </summary>
        static void RegisterSubscriber(ServiceType type, EventHandler<DiscoveryEventArgs> callback)
        {
            if (ServiceType.All == type)
            {
                foreach (var serviceType in ServiceInfo.ServiceTypes)
                    RegisterSubscriber(serviceType, callback);
            }
            else
            {
                var handler = GetHandlerForType(type);
                // RaiseServiceEvent raises while holding this same lock, so adding a callback
                // cannot overlap a raise in progress.
                lock (handler)
                {
                    handler.Add(callback);
                }

                // call back with what's in the file now.
                Collection<ServiceInfo> services = GetServices(type);
                // Fired with a null sender and without waiting, so a slow callback does not hold
                // up registration.
                callback.FireAsync(null, new DiscoveryEventArgs(services, type));
            }
        }

        /// <summary>
        /// The current store is captured when the command is queued. If the location changes before
        /// the worker runs it, the subscription goes to the old store.
        /// </summary>
        static void HookSubscriptionAsync(ServiceType type, AsyncCallback asyncCallback)
        {
            var info = new CommandInfo(CommandType.Subscribe, new ServiceConnectionInfo(type), PersistService, asyncCallback);
            lock (m_Commands)
            {
                m_Commands.Add(info);
            }
            m_WorkerWaken.Set();
        }

        /// <summary>
        /// A null command or store is a no-op. Failures go to SubscribingFailHandler, which throws
        /// DiscoveryException.
        /// </summary>
        static void HookSubscription(CommandInfo info)
        {
            if (info != null && info.PersistService != null)
            {
                MethodWrapper.Invoke<ServiceType, IPersistService>(HookSubscriptionCore,
                    info.ServiceConnectionInfo.ServiceType,
                    info.PersistService,
                    SubscribingFailHandler);
            }
        }

        /// <summary>
        /// For All, each type is subscribed in turn. An exception on one type stops the loop, so
        /// the types after it stay unsubscribed.
        /// </summary>
        static void HookSubscriptionCore(ServiceType type, IPersistService persistService)
        {
            if (ServiceType.All == type)
            {
                foreach (var serviceType in ServiceInfo.ServiceTypes)
                    persistService.SubscribeService(serviceType);
            }
            else
            {
                persistService.SubscribeService(type);
            }
        }

        /// <summary>
        /// Removes the callback now, then queues a command that unhooks only the types left with no
        /// callbacks.
        /// </summary>
        public static void UnsubscribeAsync(ServiceType type, EventHandler<DiscoveryEventArgs> callback, AsyncCallback asyncCallback)
        {
            UnregisterSubscriber(type, callback);
            UnhookUnusedSubscriptionAsyc(type, asyncCallback);
        }

        /// <summary>
        /// Despite being the synchronous-looking variant, the store-level unhooking is still
        /// queued, with SilentAsyncCallback, so this returns before the store stops sending.
        /// </summary>
        public static void Unsubscribe(ServiceType type, EventHandler<DiscoveryEventArgs> callback)
        {
            UnregisterSubscriber(type, callback);
            UnhookUnusedSubscriptionAsyc(type, SilentAsyncCallback);
        }

        /// <summary>
        /// All is expanded the same way as in RegisterSubscriber, so a callback registered for All
        /// is removed from every type.
        /// </summary>
        static void UnregisterSubscriber(ServiceType type, EventHandler<DiscoveryEventArgs> callback)
        {
            if (ServiceType.All == type)
            {
                foreach (var serviceType in ServiceInfo.ServiceTypes)
                    UnregisterSubscriber(serviceType, callback);
            }
            else
            {
                var handler = GetHandlerForType(type);
                lock (handler)
                {
                    handler.Remove(callback);
                }
            }
        }

        /// <summary>
        /// The command runs on the worker; UnhookUnusedSubsciption decides there which types have
        /// no subscribers left.
        /// </summary>
        static void UnhookUnusedSubscriptionAsyc(ServiceType type, AsyncCallback asyncCallback)
        {
            var info = new CommandInfo(CommandType.UnsubscribeUnused, new ServiceConnectionInfo(type), PersistService, asyncCallback);
            lock (m_Commands)
            {
                m_Commands.Add(info);
            }
            m_WorkerWaken.Set();
        }

        /// <summary>
        /// All is split into one command per type, each carrying the same store and callback. For
        /// each single type, the store subscription is removed only when no callbacks remain.
        /// Example: two callbacks on type X, one unsubscribes, the count is 1, and X stays
        /// subscribed.
        /// </summary>
        static void UnhookUnusedSubsciption(CommandInfo info)
        {
            if (info != null)
            {
                var type = info.ServiceConnectionInfo.ServiceType;
                if (ServiceType.All == type)
                {
                    foreach (var serviceType in ServiceInfo.ServiceTypes)
                    {
                        var newInfo = new CommandInfo(info.CommandType,
                            new ServiceConnectionInfo(serviceType),
                            info.PersistService,
                            info.AsyncCallback);
                        UnhookUnusedSubsciption(newInfo);
                    }
                }
                else
                {
                    var handler = GetHandlerForType(type);
                    // Checking the count and unhooking under the handler lock means a concurrent
                    // RegisterSubscriber for the same type waits until the unhook decision is
                    // finished.
                    lock (handler)
                    {
                        if (handler.SubscriberCount == 0)
                            UnhookSubscription(info);
                    }
                }
            }
        }

        /// <summary>
        /// Queues an unconditional store unsubscription, without the subscriber-count check used by
        /// UnhookUnusedSubsciption.
        /// </summary>
        static void UnhookSubscriptionAsync(ServiceType type, AsyncCallback asyncCallback)
        {
            var info = new CommandInfo(CommandType.Unsubscribe, new ServiceConnectionInfo(type), PersistService, asyncCallback);
            lock (m_Commands)
            {
                m_Commands.Add(info);
            }
            m_WorkerWaken.Set();
        }

        /// <summary>
        /// UnsubscribingFailHandler logs the failure and throws DiscoveryException, which this
        /// catch drops. A failed unsubscription therefore reaches neither the caller nor the
        /// callback's State.
        /// </summary>
        static void UnhookSubscription(CommandInfo info)
        {
            try
            {
                if (info != null && info.PersistService != null)
                {
                    MethodWrapper.Invoke<ServiceType, IPersistService>(UnhookSubscriptionCore,
                        info.ServiceConnectionInfo.ServiceType,
                        info.PersistService,
                        UnsubscribingFailHandler);
                }
            }
            catch (DiscoveryException)
            {
            }
        }
        /// <summary>
        /// For All, each type is unsubscribed in turn; the first exception stops the loop.
        /// </summary>
        static void UnhookSubscriptionCore(ServiceType type, IPersistService persistService)
        {
            if (ServiceType.All == type)
            {
                foreach (var serviceType in ServiceInfo.ServiceTypes)
                {
                    persistService.UnsubscribeService(serviceType);
                }
            }
            else
            {
                persistService.UnsubscribeService(type);
            }
        }

        /// <summary>
        /// Used where the caller does not care about the outcome: it only hands the result to
        /// AsyncResultHelper for cleanup.
        /// </summary>
        public static void SilentAsyncCallback(IAsyncResult asyncResult)
        {
            AsyncResultHelper.CleanupAsyncResult(asyncResult);
        }

        /// <summary>
        /// Reads PersistService, which may build the store on first use. Returns false when no
        /// store can be created.
        /// </summary>
        public static bool IsNotifyingSubscribers
        {
            get
            {
                return (PersistService != null) && PersistService.IsNotifyingSubscribers;
            }
        }

        /// <summary>
        /// Sends a synthetic subscriber named SubscriberCleanup with empty subscriptions and an
        /// extra marker element to the current endpoint. A DiscoveryException is logged and not
        /// thrown.
        /// </summary>
        public static void CleanupSubscribers()
        {
            // clean up any bad subscriber
            var subscriberInfo = SubscriptionManager.CreateSubscriberInfo("SubscriberCleanup", SubscriptionManager.EmptySubscriptions);
            //extra service data to differentiate it for the subscription manager.
            subscriberInfo.ServiceData.Add(new XElement(ServiceInfoPropertyNames.RemoveProblemSubscriberTag));

            try
            {
                SubscriptionQueue.UpdateSubscriptions(subscriberInfo, Location.EndpointName, false);
            }
            catch (DiscoveryException de)
            {
                var message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Failed to cleanup subscribers on host {0}", Location.EndpointName);
                s_Log.Error(message, de);
            }
        }

        /// <summary>
        /// Validates before queuing, so bad input throws on the caller's thread instead of arriving
        /// through the callback. Every service is checked first, so a single bad entry rejects the
        /// whole batch. Example: a movable type with a poorly specified host throws
        /// DiscoveryException, and nothing is queued.
        /// </summary>
        public static void PublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
        {
            try
            {
                if (info == null)
                    throw new ArgumentNullException("info");

                if (null == info.Services)
                    throw new ArgumentException("Invalid info");

                s_Log.DebugFormat("DiscoveryAccessHelper.PublishAsync: info={0}", info);

                bool movableServiceType = ServiceInfo.MovableServiceTypes.Contains(info.ServiceType);
                bool localPublishServiceType = ServiceInfo.LocalPublishOnlyServiceTypes.Contains(info.ServiceType);

                foreach (ServiceInfo serviceInfo in info.Services)
                {
                    // Check for a poorly specified host.
                    if (movableServiceType && serviceInfo.HasPoorlySpecifiedHost)
                    {
                        throw new DiscoveryException("Cannot publish services where the address does not have a well-specified absolute host.");
                    }

                    // Check if this service must be local but isn't.
                    if (localPublishServiceType && (!UriHelper.IsHostLocal(serviceInfo.UriHost)))
                    {
                        throw new DiscoveryException("Cannot publish non-local services of this type");
                    }
                }

                // Captures the current store at enqueue time, as the other queuing methods do.
                var req = new CommandInfo(CommandType.Publish, info, PersistService, asyncCallback);
                lock (m_Commands)
                {
                    m_Commands.Add(req);
                }
                m_WorkerWaken.Set();
            }
            catch (Exception e)
            {
                s_Log.Error("DiscoveryAccessHelper.PublishAsync Error", e);
                throw;
            }
        }

        /// <summary>
        /// Publishes the services one by one; an exception on one stops the rest, and the worker
        /// hands it to the callback.
        /// </summary>
        static void Publish(CommandInfo publishInfo)
        {
            if (null != publishInfo && null != publishInfo.ServiceConnectionInfo && null != publishInfo.PersistService)
            {
                var serviceConnectionInfo = publishInfo.ServiceConnectionInfo;

                foreach (var service in serviceConnectionInfo.Services)
                {
                    Publish(serviceConnectionInfo.ServiceType, service, publishInfo.PersistService);
                }
            }
        }
        /// <summary>
        /// Repeats the host checks, because synchronous callers reach this without PublishAsync.
        /// Every exception is logged and rethrown.
        /// </summary>
        public static void Publish(ServiceType type, ServiceInfo serviceInfo, IPersistService persistService)
        {
            try
            {
                if (null == serviceInfo)
                    throw new ArgumentNullException("serviceInfo");

                s_Log.DebugFormat("DiscoveryAccessHelper.Publish: type={0}, serviceInfo={1}", type, serviceInfo);

                bool movableServiceType = ServiceInfo.MovableServiceTypes.Contains(type);
                bool localPublishServiceType = ServiceInfo.LocalPublishOnlyServiceTypes.Contains(type);

                // Check for a poorly specified host.
                if (movableServiceType && serviceInfo.HasPoorlySpecifiedHost)
                {
                    throw new DiscoveryException("Cannot publish service where the address does not have a well-specified absolute host.");
                }

                // Check if this service must be local but isn't.
                if (localPublishServiceType && (!UriHelper.IsHostLocal(serviceInfo.UriHost)))
                {
                    throw new DiscoveryException("Cannot publish non-local services of this type");
                }

                // On failure, PublishingFailHandler logs and throws DiscoveryException wrapping
                // the cause.
                MethodWrapper.Invoke<ServiceType, ServiceInfo, IPersistService, bool>(PublishCore, type, serviceInfo, persistService, PublishingFailHandler);
            }
            catch (Exception e)
            {
                s_Log.Error("DiscoveryAccessHelper.Publish Error", e);
                throw;
            }
        }

        /// <summary>
        /// Delegates to LocalBackupHelper; no queue and no store are involved.
        /// </summary>
        public static void PublishLocal(ServiceConnectionInfo info)
        {
            LocalBackupHelper.PublishLocal(info);
        }

        public static void UnpublishLocal(ServiceConnectionInfo info)
        {
            LocalBackupHelper.UnpublishLocal(info);
        }

        /// <summary>
        /// Builds a temporary store for the given location, with a no-op change handler, then
        /// validates the services. The publish command and a Dispose command for that store are
        /// added under one lock. No other command can come between them, so the temporary store is
        /// disposed right after it is used.
        /// </summary>
        public static void PublishExternalAsync(ServiceConnectionInfo info, DiscoveryLocation location, AsyncCallback asyncCallback)
        {
            if (null == info)
                throw new ArgumentNullException("info");

            if (null == location)
                throw new ArgumentNullException("location");

            var persistService = GetPersistService(location, type => { });
            if (null == persistService)
                throw new ArgumentException("Invalid location");

            if (null == info.Services)
                throw new ArgumentException("Invalid info");

            bool movableServiceType = ServiceInfo.MovableServiceTypes.Contains(info.ServiceType);
            bool localPublishServiceType = ServiceInfo.LocalPublishOnlyServiceTypes.Contains(info.ServiceType);

            foreach (ServiceInfo serviceInfo in info.Services)
            {
                // Check for a poorly specified host.
                if (movableServiceType && serviceInfo.HasPoorlySpecifiedHost)
                {
                    throw new DiscoveryException("Cannot publish services where the address does not have a well-specified absolute host.");
                }

                // Check if this service must be local but isn't.
                if (localPublishServiceType && (!UriHelper.IsHostLocal(serviceInfo.UriHost)))
                {
                    throw new DiscoveryException("Cannot publish non-local services of this type");
                }
            }

            var request = new CommandInfo(CommandType.PublishExternal, info, persistService, asyncCallback);
            var dispose = new CommandInfo(CommandType.Dispose, new ServiceConnectionInfo(), persistService);
            lock (m_Commands)
            {
                m_Commands.Add(request);
                m_Commands.Add(dispose);
            }
            m_WorkerWaken.Set();
        }

        /// <summary>
        /// Same per-service loop as Publish(CommandInfo), but against the external store.
        /// </summary>
        static void PublishExternal(CommandInfo publishInfo)
        {
            if (null != publishInfo && null != publishInfo.ServiceConnectionInfo && null != publishInfo.PersistService)
            {
                var serviceConnectionInfo = publishInfo.ServiceConnectionInfo;

                foreach (var service in serviceConnectionInfo.Services)
                {
                    PublishExternal(serviceConnectionInfo.ServiceType, service, publishInfo.PersistService);
                }
            }
        }

        /// <summary>
        /// Unlike Publish, this checks no hosts and does not record the service in m_Publishers, so
        /// HookPublishersAsync never republishes it.
        /// </summary>
        public static void PublishExternal(ServiceType type, ServiceInfo serviceInfo, IPersistService persistService)
        {
            if (null == serviceInfo)
                throw new ArgumentNullException("serviceInfo");

            MethodWrapper.Invoke<ServiceType, ServiceInfo, IPersistService, bool>(PublishExternalCore, type, serviceInfo, persistService, PublishingFailHandler);
        }

        /// <summary>
        /// Tries to add first and falls back to update. Example: if the service already exists,
        /// AddService returns false, UpdateService returns true, and the result is true. Only when
        /// both fail is the result false.
        /// </summary>
        static bool PublishExternalCore(ServiceType type, ServiceInfo serviceInfo, IPersistService persistService)
        {
            if (!persistService.AddService(type, serviceInfo) && !persistService.UpdateService(type, serviceInfo))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Always returns true; failures surface only as exceptions handled by
        /// PublishingFailHandler.
        /// </summary>
        static bool PublishCore(ServiceType type, ServiceInfo serviceInfo, IPersistService persistService)
        {
            s_Log.DebugFormat("DiscoveryAccessHelper.PublishCore: type={0}, serviceInfo={1}", type, serviceInfo);

            // Create a new serviceInfo instance that has no Acl and OrgUnit.
            // This means the service will get Everyone-Full-Control access and no relationship to an organizational unit.
            // We do this BEFORE we publish as it may be in an unatomic state.
            serviceInfo = new ServiceInfo(serviceInfo.Name, serviceInfo.Address, serviceInfo.ServiceData);

            // The stripped copy is recorded as a local publisher before the store is written, so a
            // later RemovePublisher compares against the same stripped form that UnpublishCore
            // builds.
            AddPublisher(type, serviceInfo);
            // A false result from AddService is taken to mean the service already exists, and it
            // is then updated instead.
            if ((persistService != null) && (!persistService.AddService(type, serviceInfo)))
            {
                //note: only update if already exists, if new -> add it!
                persistService.UpdateService(type, serviceInfo);
            }

            return true;
        }

        /// <summary>
        /// Replaces a comparer-equal entry rather than adding a second one. As long as entries are
        /// added only here, each type's list holds at most one copy per service.
        /// </summary>
        static void AddPublisher(ServiceType type, ServiceInfo serviceInfo)
        {
            if (!m_Publishers.ContainsKey(type))
            {
                m_Publishers.Add(type, new List<ServiceInfo>());
            }

            var existingInfo = m_Publishers[type].FirstOrDefault(info => s_Comparer.Equals(info, serviceInfo));
            if (null != existingInfo)
            {
                m_Publishers[type].Remove(existingInfo);
            }

            m_Publishers[type].Add(serviceInfo);
        }

        /// <summary>
        /// Removes every comparer-equal entry. A type with no list is ignored.
        /// </summary>
        static void RemovePublisher(ServiceType type, ServiceInfo serviceInfo)
        {
            if (m_Publishers.ContainsKey(type))
            {
                m_Publishers[type].RemoveAll(info => s_Comparer.Equals(info, serviceInfo));
            }
        }

        /// <summary>
        /// Queues one PublishAsync per recorded type, with the recorded list as its services. Each
        /// goes through PublishAsync's validation again.
        /// </summary>
        static void HookPublishersAsync(AsyncCallback asyncCallback)
        {
            foreach (var kvp in m_Publishers)
            {
                var info = new ServiceConnectionInfo(kvp.Key, kvp.Value);
                PublishAsync(info, asyncCallback);
            }
        }

        /// <summary>
        /// The mirror of HookPublishersAsync: queues one UnpublishAsync per recorded type.
        /// </summary>
        static void UnhookPublishersAsync(AsyncCallback asyncCallback)
        {
            foreach (var kvp in m_Publishers)
            {
                var info = new ServiceConnectionInfo(kvp.Key, kvp.Value);
                UnpublishAsync(info, asyncCallback);
            }
        }

        /// <summary>
        /// Each fail handler logs and throws DiscoveryException with a resource message. Their
        /// return types only fit the Invoke overload they are passed to; none of them ever returns.
        /// </summary>
        static bool PublishingFailHandler(Exception exception)
        {
            s_Log.Error(Resources.PublishFailed, exception);
            throw new DiscoveryException(Resources.PublishFailed, exception);
        }

        static void SubscribingFailHandler(Exception exception)
        {
            s_Log.Error(Resources.SubscribeFailed, exception);
            throw new DiscoveryException(Resources.SubscribeFailed, exception);
        }

        static bool UnpublishingFailHandler(Exception exception)
        {
            s_Log.Error(Resources.UnpublishFailed, exception);
            throw new DiscoveryException(Resources.UnpublishFailed, exception);
        }

        static void UnsubscribingFailHandler(Exception exception)
        {
            s_Log.Error(Resources.UnsubscribeFailed, exception);
            throw new DiscoveryException(Resources.UnsubscribeFailed, exception);
        }

        static Collection<ServiceInfo> GetServicesFailHandler(Exception exception)
        {
            s_Log.Error(Resources.GetServicesFailed, exception);
            throw new DiscoveryException(Resources.GetServicesFailed, exception);
        }

        /// <summary>
        /// Checks only for null input; unlike PublishAsync, no host checks are made before queuing.
        /// </summary>
        public static void UnpublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            if (info.Services == null)
                throw new ArgumentException("Invalid info");

            var command = new CommandInfo(CommandType.Unpublish, info, PersistService, asyncCallback);
            lock (m_Commands)
            {
                m_Commands.Add(command);
            }
            m_WorkerWaken.Set();
        }

        /// <summary>
        /// Unpublishes the services in order; the first exception stops the rest.
        /// </summary>
        static void Unpublish(CommandInfo publishInfo)
        {
            if (null != publishInfo && null != publishInfo.ServiceConnectionInfo && null != publishInfo.PersistService)
            {
                var serviceConnectionInfo = publishInfo.ServiceConnectionInfo;

                foreach (var service in serviceConnectionInfo.Services)
                {
                    Unpublish(serviceConnectionInfo.ServiceType, service, publishInfo.PersistService);
                }
            }
        }

        /// <summary>
        /// The synchronous path: UnpublishingFailHandler turns a failure into DiscoveryException
        /// for the caller.
        /// </summary>
        public static void Unpublish(ServiceType type, ServiceInfo serviceInfo, IPersistService persistService)
        {
            MethodWrapper.Invoke<ServiceType, ServiceInfo, IPersistService, bool>(UnpublishCore, type, serviceInfo, persistService, UnpublishingFailHandler);
        }

        /// <summary>
        /// Runs immediately against a temporary store for the location. It returns false at the
        /// first service the store does not remove, leaving the services after it untouched, and
        /// true only if all are removed.
        /// </summary>
        public static bool UnpublishExternal(ServiceConnectionInfo info, DiscoveryLocation location)
        {
            if (null == info)
                throw new ArgumentNullException("info");

            if (null == location)
                throw new ArgumentNullException("location");

            var persistService = GetPersistService(location, type => { });
            if (null == persistService)
                throw new ArgumentException("Invalid location");

            foreach (var serviceInfo in info.Services)
            {
                if (!persistService.RemoveService(info.ServiceType, serviceInfo))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Like PublishExternalAsync, it queues the removal and the disposal of the temporary store
        /// together under one lock, but it checks no hosts or services.
        /// </summary>
        public static void UnpublishExternalAsync(ServiceConnectionInfo info, DiscoveryLocation location, AsyncCallback asyncCallback)
        {
            if (null == info)
                throw new ArgumentNullException("info");

            if (null == location)
                throw new ArgumentNullException("location");

            var persistService = GetPersistService(location, type => { });
            if (null == persistService)
                throw new ArgumentException("Invalid location");

            var request = new CommandInfo(CommandType.UnpublishExternal, info, persistService, asyncCallback);
            var dispose = new CommandInfo(CommandType.Dispose, new ServiceConnectionInfo(), persistService);
            lock (m_Commands)
            {
                m_Commands.Add(request);
                m_Commands.Add(dispose);
            }
            m_WorkerWaken.Set();
        }

        static void UnpublishExternal(CommandInfo publishInfo)
        {
            if (null != publishInfo && null != publishInfo.ServiceConnectionInfo && null != publishInfo.PersistService)
            {
                var serviceConnectionInfo = publishInfo.ServiceConnectionInfo;

                foreach (var service in serviceConnectionInfo.Services)
                {
                    UnpublishExternal(serviceConnectionInfo.ServiceType, service, publishInfo.PersistService);
                }
            }
        }

        public static void UnpublishExternal(ServiceType type, ServiceInfo serviceInfo, IPersistService persistService)
        {
            if (null == serviceInfo)
                throw new ArgumentNullException("serviceInfo");

            MethodWrapper.Invoke<ServiceType, ServiceInfo, IPersistService, bool>(UnpublishExternalCore, type, serviceInfo, persistService, UnpublishingFailHandler);
        }

        /// <summary>
        /// The store's result is passed through, so the caller sees false when the service was not
        /// removed.
        /// </summary>
        static bool UnpublishExternalCore(ServiceType type, ServiceInfo serviceInfo, IPersistService persistService)
        {
            return persistService.RemoveService(type, serviceInfo);
        }

        /// <summary>
        /// Always returns true. The store's RemoveService result is ignored, so removing something
        /// that is not there is not an error.
        /// </summary>
        static bool UnpublishCore(ServiceType type, ServiceInfo serviceInfo, IPersistService persistService)
        {
            // Create a new serviceInfo instance that has no Acl and OrgUnit.
            // This means the service will get Everyone-Full-Control access and no relationship to an organizational unit.
            // We do this BEFORE we unpublish to match the publish case (see AddPublisher()).
            serviceInfo = new ServiceInfo(serviceInfo.Name, serviceInfo.Address, serviceInfo.ServiceData);

            // Removed from the local record first, so it will not be republished even if the store
            // call below throws.
            RemovePublisher(type, serviceInfo);

            if (persistService != null)
            {
                persistService.RemoveService(type, serviceInfo);
            }

            return true;
        }

        /// <summary>
        /// Returns the whole list when the user is logged on with ModifyGlobalSecuritySettings,
        /// when the entry assembly marks the type as unfiltered, or for LocalSiteSettings.
        /// Otherwise each service must pass ServiceIsVisibleToCurrentUser. The conditions are
        /// evaluated left to right, so the assembly attribute is read only when the privilege check
        /// fails.
        /// </summary>
        public static Collection<ServiceInfo> GetServices(ServiceType type)
        {
            var services = PersistService.GetDiscoveryServices(type);

            if ((LogonData.IsLoggedOn && LogonData.HasPrivilege("ModifyGlobalSecuritySettings")) ||
                IsServiceTypeUnfiltered(type) ||
                type == ServiceType.LocalSiteSettings)
            {
                return services;
            }

            // The filtered result is always a new collection, so changing it does not touch the
            // store's list.
            return new Collection<ServiceInfo>(services.Where(ServiceIsVisibleToCurrentUser).ToList());
        }

        public static DateTimeOffset GetMostRecentUpdateTime(ServiceType type)
        {
            var services = PersistService.GetDiscoveryServices(type);
            return GetMostRecentUpdateTime(services);
        }

        /// <summary>
        /// Services without LastUpdated are skipped. Example: one service at 10:00, one at 11:00
        /// and one with no value give 11:00; an empty sequence gives DateTimeOffset.MinValue.
        /// </summary>
        public static DateTimeOffset GetMostRecentUpdateTime(IEnumerable<ServiceInfo> services)
        {
            // return most recent update time;
            DateTimeOffset mostRecent = DateTimeOffset.MinValue;
            foreach (var service in services)
            {
                if ((null != service.LastUpdated) && (service.LastUpdated.Value > mostRecent))
                {
                    mostRecent = service.LastUpdated.Value;
                }
            }

            return mostRecent;
        }

        /// <summary>
        /// Org units must be enabled. The privilege is then checked in the context of the service's
        /// own org unit.
        /// </summary>
        private static bool UserExemptFromAccessControl(string orgUnitName)
        {
            return LogonData.AreOrgUnitsEnabled &&
                    LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", orgUnitName);
        }

        static bool ServiceIsVisibleToCurrentUser(ServiceInfo info)
        {
            try
            {
                //have two ways for users to have access to our services:
                //1. they have specific rights as inscribed in the Acl
                //2. their orgID combined with the service orgID gives them "access" to the data/service
                // -or-
                //3. They are exempt from Access Control List (ACL) if they are logged on and have the ModifyGlobalSecuritySettings
                //privilege in the context of the service's organization unit.
                var result = LogonData.IsLoggedOn &&
                    (LogonData.HasAccess(info.Acl) || UserExemptFromAccessControl(info.OrgUnit)) &&
                    LogonData.LogonUserData.CanSeeDataOfOrgUnit(info.OrgUnit);

                return result;
            }
            catch (EndpointNotFoundException e)
            {
                // Endpoint and timeout failures hide the service instead of failing the whole
                // list. Any other exception propagates out of GetServices.
                s_Log.Warn("Could not verify user access to service", e);
                //To prevent having servers in the list not be available
                //return false if an exception was thrown
                return false;
            }
            catch (TimeoutException e2)
            {
                s_Log.Warn("Could not verify user access to service", e2);
                //To prevent having servers in the list not be available
                //return false if an exception was thrown
                return false;
            }
        }


        /// <summary>
        /// Reads the visibility attribute from the entry assembly once and caches the types. There
        /// is no entry assembly, for example when the process is started from unmanaged code, or no
        /// attribute, gives an empty list, so nothing is unfiltered. If ServiceType.All is in the
        /// list, every type is unfiltered.
        /// </summary>
        static bool IsServiceTypeUnfiltered(ServiceType type)
        {
            if (null == m_UnfilteredTypes)
            {
                var types = new ServiceType[0];
                try
                {
                    var assembly = Assembly.GetEntryAssembly();
                    if (null != assembly)
                    {
                        var attribute = assembly.GetCustomAttributes(typeof(DiscoveryResourceVisibilityAttribute), false)
                            .OfType<DiscoveryResourceVisibilityAttribute>()
                            .FirstOrDefault();
                        if (null != attribute)
                            types = attribute.ServiceTypes;
                    }
                    else
                        s_Log.Warn("DiscoveryAccessHelper.IsServiceTypeUnfiltered Assembly=null");
                }
                catch (Exception ex)
                {
                    // The exception is rethrown before the cache is set, so the next call tries to
                    // read the attribute again.
                    s_Log.Warn("DiscoveryAccessHelper.IsServiceTypeUnfiltered Exception=" + ex.Message);
                    throw;
                }
                m_UnfilteredTypes = types;
            }

            return m_UnfilteredTypes.Contains(type) || m_UnfilteredTypes.Contains(ServiceType.All);
        }


        /// <summary>
        /// Conditional method.  Used for code which will warn on a condition.
        /// </summary>
        [Conditional("WarnIfFiltered")]
        static void WarnIfFiltered()
        {
            // Calls are removed unless WarnIfFiltered is defined. The instrument-server and
            // scheduler accounts are not warned about; any other caller gets a warning with the
            // current stack trace.
            if (LogonData.IsLoggedOn)
            {
                // ReSharper disable PossibleNullReferenceException
                if (LogonData.LoggedOnUser.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER)
                    return;
                if (LogonData.LoggedOnUser.Id == UserManagerConst.USER_ID_SCHEDULER)
                    return;
                // ReSharper restore PossibleNullReferenceException
            }

            s_Log.Warn("DiscoveryAccessHelper.GetServices returning filtered list" + Environment.NewLine + Environment.StackTrace);
        }

        /// <summary>
        /// Rejects an empty path, or a file-based path whose directory does not exist. If the new
        /// source equals the saved one, nothing happens. Otherwise Location is switched first,
        /// which rebuilds the store, and the new location is then written to the locator file.
        /// </summary>
        public static void SetSource(DiscoveryLocation source)
        {
            if (string.IsNullOrEmpty(source.Path) || ((source.FactoryType == FactoryType.FileBased) && (!Directory.Exists(source.Path))))
            {
                throw new ArgumentException(Resources.InvalidDiscoveryLocation, "source");
            }

            var previous = GetSource();
            if (!source.Equals(previous))
            {
                Location = new DiscoveryLocation(source);
                SaveSource(Location);
            }
        }

        /// <summary>
        /// Stamps the location with the newest version, overwriting its Version field, and rewrites
        /// the locator file from scratch. An IOException is retried up to 10 times, 250 ms apart.
        /// After a successful write, the store subscriptions are refreshed and the cache is
        /// cleared.
        /// </summary>
        static void SaveSource(DiscoveryLocation source)
        {
            source.Version = DiscoveryLocation.MaxVersion;
            Exception exception = null;

            for (int i = 0; i < m_Retries; i++)
            {
                try
                {
                    using (var stream = File.Create(ConfigurationFilePath))
                    {
                        var locator = new XElement(m_RootNode,
                            new XAttribute(m_TypeAttribute, source.FactoryType.ToString()),
                            new XAttribute(m_PathAttribute, source.Path),
                            new XAttribute(m_ReceivingPushAttribute, source.ReceivingPush),
                            new XAttribute(m_PollingAttribute, source.Polling),
                            new XAttribute(m_PollingIntervalAttribute, source.PollingInterval.TotalSeconds),
                            new XAttribute(m_DefaultOrgUnitAttribute, source.DefaultOrgUnit),
                            new XAttribute(m_DefaultOrgUnitIdAttribute, source.DefaultOrgUnitId),
                            new XAttribute(m_CertificatesAttribute, source.CertificateVersions),
                            new XAttribute(m_VersionAttribute, source.Version));

                        //add the elements for the recent paths
                        foreach (string path in DiscoveryLocation.RecentPaths)
                        {
                            locator.Add(new XElement(m_RecentPathTag, path));
                        }

                        var xml = new XDocument(locator);
                        using (var writer = XmlWriter.Create(stream))
                        {
                            xml.Save(writer);
                        }
                    }

                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Saved discovery location: {0}", source);
                    s_Log.Info(message);

                    // Both branches register DummyEventHandler for every type and queue a command.
                    // When it finishes, UnhookingAsyncCallback removes the dummy and unhooks the
                    // types that have no real subscribers. With push enabled, the subscribe is
                    // sent first, so types with subscribers are hooked to the new host.
                    if (source.ReceivingPush)
                    {
                        SubscribeAsync(ServiceType.All, DummyEventHandler, UnhookingAsyncCallback);
                    }
                    else
                    {
                        UnsubscribeAsync(ServiceType.All, DummyEventHandler, UnhookingAsyncCallback);
                    }

                    //don't want to use old settings until we update it explicitly
                    m_CachedLocation = null;

                    return;
                }
                catch (IOException ex)
                {
                    //if we fail to write try again...
                    exception = new DiscoveryException("Failed to save discovery location.", ex);
                    Thread.Sleep(m_RetryTimeout);
                }
            }

            // Reached only after every attempt threw IOException, so the exception is set.
            s_Log.Error(string.Empty, exception);
            throw exception;
        }

        /// <summary>
        /// Returns a copy of the cached location, so callers cannot change the cache. Otherwise it
        /// starts from the default WCF location on this host and reads the file. A missing or
        /// corrupt file keeps that default, an IOException is retried, and the result is cached
        /// either way.
        /// </summary>
        public static DiscoveryLocation GetSource()
        {
            var result = m_CachedLocation;
            if (null != result)
            {
                return new DiscoveryLocation(result);
            }

            var location = new DiscoveryLocation(DefaultServerLocation);

            for (int i = 0; i < m_Retries; i++)
            {
                try
                {
                    using (var stream = File.OpenRead(ConfigurationFilePath))
                    {
                        using (var reader = XmlReader.Create(stream))
                        {
                            var configuration = XDocument.Load(reader);
                            var rootElement = configuration.XPathSelectElement(m_RootNode);
                            // Type and Path are read without a missing-attribute check. The Type
                            // text must be the exact name of a FactoryType value for Enum.Parse to
                            // succeed.
                            var typeName = rootElement.Attribute(m_TypeAttribute).Value;
                            var type = (FactoryType)Enum.Parse(typeof(FactoryType), typeName);
                            var path = rootElement.Attribute(m_PathAttribute).Value;

                            var receivingPushAttribute = rootElement.Attribute(m_ReceivingPushAttribute);
                            var receivingPush = false;
                            if (receivingPushAttribute != null)
                            {
                                // TryParse sets its output to false when it fails, so an
                                // unreadable value gives false, and the same holds for Polling
                                // below. Only a missing Polling attribute keeps its default of
                                // true.
                                Boolean.TryParse(receivingPushAttribute.Value, out receivingPush);
                            }

                            var pollingAttribute = rootElement.Attribute(m_PollingAttribute);
                            var polling = true;
                            if (pollingAttribute != null)
                            {
                                Boolean.TryParse(pollingAttribute.Value, out polling);
                            }

                            var pollingAIntervalttribute = rootElement.Attribute(m_PollingIntervalAttribute);
                            var interval = s_DefaultInterval;
                            if (pollingAIntervalttribute != null)
                            {
                                double seconds;
                                // Example: "30" gives a 30 s interval. A value that does not parse
                                // keeps the 20 s default.
                                if (double.TryParse(pollingAIntervalttribute.Value, out seconds))
                                {
                                    interval = TimeSpan.FromSeconds(seconds);
                                }
                            }

                            var orgUnitAttribute = rootElement.Attribute(m_DefaultOrgUnitAttribute);
                            var orgUnit = orgUnitAttribute != null ? orgUnitAttribute.Value : string.Empty;
                            
                            var orgUnitIdAttribute = rootElement.Attribute(m_DefaultOrgUnitIdAttribute);
                            // Guid.Parse throws FormatException on a malformed value. None of the
                            // handlers below catch it, so it leaves GetSource.
                            var orgUnitId = orgUnitIdAttribute != null ? Guid.Parse(orgUnitIdAttribute.Value) : Guid.Empty;

                            var certsAttribute = rootElement.Attribute(m_CertificatesAttribute);
                            CertificateVersions certs = CertificateVersions.Both;
                            if (null != certsAttribute && !String.IsNullOrEmpty(certsAttribute.Value))
                            {
                                // A missing, empty or unrecognised value selects Both.
                                if (!Enum.TryParse(certsAttribute.Value, out certs))
                                {
                                    certs = CertificateVersions.Both;
                                }
                            }

                            var versionAttribute = rootElement.Attribute(m_VersionAttribute);
                            Version version = new Version();
                            if (null != versionAttribute && !String.IsNullOrEmpty(versionAttribute.Value))
                            {
                                // A missing or empty attribute leaves version 0.0. A value that
                                // does not parse leaves the null that TryParse returns on failure.
                                Version.TryParse(versionAttribute.Value, out version);
                            }

                            //retrieve recent paths
                            IEnumerable<string> paths = from item in rootElement.Elements(m_RecentPathTag) select item.Value;
                            // Every read that is not served from the cache adds the file's recent
                            // paths to the shared list again.
                            foreach (string recentPath in paths)
                            {
                                DiscoveryLocation.AddRecentPath(recentPath);
                            }

                            location = new DiscoveryLocation(type, path, receivingPush, polling, interval, orgUnit) { DefaultOrgUnitId = orgUnitId, CertificateVersions = certs, Version = version };
                        }
                    }
                    break;
                }
                catch (FileNotFoundException)
                {
                    s_Log.DebugFormat("Locator file not found.");
                    break;
                }
                catch (XmlException e)
                {
                    s_Log.Error("Locator file corrupt.", e);    // The locator file has been corrupted
                    break;
                }
                catch (IOException e) //exceptions included exist also exceptions on read errors
                {
                    if (i < (m_Retries - 1))
                    {
                        Thread.Sleep(m_RetryTimeout);
                    }
                    else
                    {
                        s_Log.Error("Locator file read error.", e);
                        break;
                    }
                }
            }

            // The cache gets its own copy, so changes made to the returned object do not leak into
            // later GetSource results.
            m_CachedLocation = new DiscoveryLocation(location);
            return location;
        }

        /// <summary>
        /// Created on first access and shared by all callers. The Location setter raises Source
        /// changes through it.
        /// </summary>
        public static PropertyChangeManager PropertyChangeManager
        {
            get
            {
                if (m_PropertyChangeManager == null)
                    m_PropertyChangeManager = new PropertyChangeManager();
                return m_PropertyChangeManager;
            }
        }

        /// <summary>
        /// Throws when no store can be created. A store that guarantees availability is copied,
        /// type by type, into a fresh document; otherwise the local backup data is used as the
        /// snapshot.
        /// </summary>
        public static void Backup()
        {
            if (PersistService == null)
            {
                throw new InvalidOperationException();
            }

            if (PersistService.GuaranteesAvailability)
            {
                m_ServicesBackup = new System.Xml.Linq.XDocument(PersistServiceHelper.CreateEmptyDocument());
                foreach (var type in ServiceInfo.ServiceTypes)
                {
                    foreach (var service in PersistService.GetDiscoveryServices(type))
                    {
                        PersistServiceHelper.AddService(m_ServicesBackup, type, service);
                    }
                }
            }
            else
            {
                LocalBackupHelper.GetLocalData(out m_ServicesBackup);
            }
        }

        /// <summary>
        /// Restores into the current store, so events are raised for the restored types.
        /// </summary>
        public static void Restore(Func<ServiceInfo, Boolean> match)
        {
            Restore(match, PersistService);
        }

        /// <summary>
        /// When the location equals the current factory parameters under ==, the live store is
        /// used. Otherwise a temporary store of the matching type is created and disposed by the
        /// using block. An unrecognised factory type restores nothing.
        /// </summary>
        public static void Restore(Func<ServiceInfo, Boolean> match, DiscoveryLocation location)
        {
            if (null == location)
                throw new ArgumentNullException("location");

            if (location == GetFactoryParameters())
            {
                Restore(match, PersistService);
            }
            else
            {
                switch (location.FactoryType)
                {
                    case FactoryType.FileBased:
                        using (var persistService = new FilePersistService(location.Path, serviceType => { }))
                        {
                            Restore(match, persistService);
                        }
                        break;
                    case FactoryType.WcfBased:
                        using (var persistService = new WCFPersistService(location.Path, serviceType => { }))
                        {
                            Restore(match, persistService);
                        }
                        break;
                    case FactoryType.MemoryBased:
                        using (var persistService = new MemoryPersistService(serviceType => { }))
                        {
                            Restore(match, persistService);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing until Backup has run. Services matching the predicate are added type by
        /// type, and a failed add does not stop the others. Events are raised only for the live
        /// store, once per type that had at least one successful add. Example: three services of
        /// type X added gives one event for X.
        /// </summary>
        public static void Restore(Func<ServiceInfo, Boolean> match, IPersistService persistService)
        {
            if (null == match)
                throw new ArgumentNullException("match");

            if (null == persistService)
                throw new ArgumentNullException("persistService");

            if (m_ServicesBackup != null)
            {
                var types = new List<ServiceType>();
                foreach (var type in ServiceInfo.ServiceTypes)
                {
                    var services = PersistServiceHelper.GetServices(m_ServicesBackup, type, match);

                    foreach (var service in services)
                    {
                        //restore whatever service remained available even if some failed.
                        if (persistService.AddService(type, service))
                        {
                            types.Add(type);
                        }
                    }
                }

                //raise appropriate events
                if (persistService == PersistService)
                {
                    foreach (var type in types.Distinct())
                    {
                        RaiseServiceEvent(type);
                    }
                }
            }
        }

        static DiscoveryLocation DefaultServerLocation
        {
            get
            {
                //initialize once
                if (null == m_DefaultServerLocation)
                {
                    // Asks for Both certificate versions when old domain-controller data is
                    // present, otherwise only New.
                    var certificateVersions = PublisherManager.OldDomainControllerDataPresent ? CertificateVersions.Both : CertificateVersions.New;
                    var hostName = Dns.GetHostName();
                    m_DefaultServerLocation = new DiscoveryLocation(FactoryType.WcfBased, hostName) { CertificateVersions = certificateVersions };
                }
                return m_DefaultServerLocation;
            }
        }

        static DiscoveryLocation DefaultFileLocation
        {
            get
            {
                //initialize once
                if (null == m_DefaultFileLocation)
                {
                    //use file publishing for file centric file
                    var rootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    // A file-based location in the product's folder under common application data,
                    // built once.
                    m_DefaultFileLocation = new DiscoveryLocation(FactoryType.FileBased, Path.Combine(rootPath, @"Mivotor\Chromeleon"));
                }
                return m_DefaultFileLocation;
            }
        }

        /// <summary>
        /// A no-op callback that lets SaveSource drive subscribe and unsubscribe commands without a
        /// real listener.
        /// </summary>
        internal static void DummyEventHandler(object sender, DiscoveryEventArgs args)
        {
        }

        internal static void UnhookingAsyncCallback(IAsyncResult asyncResult)
        {
            // Runs on the worker as a command callback. The unsubscribe it queues runs on the next
            // wake, after the current batch has finished.
            UnsubscribeAsync(ServiceType.All, DummyEventHandler, SilentAsyncCallback);

            // Let cleanup occur after unsubscribe to avoid race conditions where
            // host is pushing results to client as client tries to close channel (leading to error
            // in SubscriberDatagram.GetSubscriberInfo).
            SilentAsyncCallback(asyncResult);
        }

        /// <summary>
        /// A sandboxed process always uses an in-memory store with an empty path and never reads
        /// the locator file.
        /// </summary>
        internal static DiscoveryLocation GetFactoryParameters()
        {
            if (Sandboxed)
            {
                return new DiscoveryLocation(FactoryType.MemoryBased, string.Empty);
            }
            else
            {
                return GetSource();
            }
        }

        /// <summary>
        /// All is expanded into each concrete type. The services are fetched and filtered before
        /// the lock is taken, and then the event is raised with a null sender under the same lock
        /// that RegisterSubscriber uses.
        /// </summary>
        internal static void RaiseServiceEvent(ServiceType type)
        {
            if (ServiceType.All == type)
            {
                foreach (var serviceType in ServiceInfo.ServiceTypes)
                    RaiseServiceEvent(serviceType);
            }
            else
            {
                var services = GetServices(type);
                var handler = GetHandlerForType(type);
                lock (handler)
                {
                    handler.RaiseEvent(new DiscoveryEventArgs(services, type), null);
                }
            }
        }

        /// <summary>
        /// Returns null for All, so every caller must expand All before asking. Any other type
        /// always gets a non-null list, created under the dictionary lock if it is missing.
        /// </summary>
        static SafeEvents<DiscoveryEventArgs> GetHandlerForType(ServiceType type)
        {
            if (ServiceType.All == type)
            {
                return null;
            }

            // Types outside ServiceInfo.ServiceTypes (no section in the store, e.g. a connection
            // check) get their subscriber list when first asked for.
            lock (m_ServicesChanged)
            {
                SafeEvents<DiscoveryEventArgs> handler;
                if (!m_ServicesChanged.TryGetValue(type, out handler))
                {
                    handler = new SafeEvents<DiscoveryEventArgs>();
                    m_ServicesChanged.Add(type, handler);
                }
                return handler;
            }
        }
    }
}
