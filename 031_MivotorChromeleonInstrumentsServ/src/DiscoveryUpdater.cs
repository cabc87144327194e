/*
 * Keeps a discovery service's registrations of this host's server and its instruments up to date.
 * Public Update calls and configuration-change events queue keyed commands into a shared list,
 * replacing any pending command with the same key, and signal a background worker. The worker
 * wakes on that signal or every two seconds, drains the list under a lock and runs the commands in
 * order. When no status command has succeeded for 1800 wake-ups it adds an Online status
 * republish. Commands failing with InvalidOperationException or TimeoutException go back to the
 * queue front with the rest of their batch. Sequence URI elements are cached per instrument
 * address so that later full republishes carry them along.
 */
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using static Mivotor.Chromeleon.Discovery.Interfaces.Addressing;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Common.Utilities;
using Mivotor.InstrumentServerInterfaces;
using log4net;
using Addressing = Mivotor.InstrumentServerInterfaces.Addressing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using DiscoveryServiceInfo = Mivotor.Chromeleon.Discovery.Interfaces.ServiceInfo;

namespace Mivotor.Chromeleon.Instruments.Server
{
    public static class DiscoveryUpdater
    {
        /// <summary>
        /// Fixed queue keys for the status and configuration commands. Instrument commands are
        /// keyed by their URI string, so pending work of each kind collapses to one entry.
        /// </summary>
        private static readonly string m_StatusId = "Status";
        private static readonly string m_ConfigurationId = "Configuration";

        private static object m_Token = new object();
        /// <summary>
        /// Snapshot of the published instruments, set by StartMonitoring and replaced after each
        /// configuration change. DoConfigurationChange compares it by name to find removed
        /// instruments, so StartMonitoring must run before any configuration command.
        /// </summary>
        private static List<ServiceInfo> m_Instruments;
        private static DiscoveryException m_Error;
        private static IDiscoveryAccess m_DiscoveryAccess;

        /// <summary>
        /// Index 0 in the worker's wait array. WaitAny reports the lowest signaled index, so a stop
        /// request wins over a simultaneous wake signal.
        /// </summary>
        private static AutoResetEvent m_WorkerFinished = new AutoResetEvent(false);
        /// <summary>
        /// Set whenever a command is queued, so the worker runs it without waiting out the
        /// two-second timeout.
        /// </summary>
        private static AutoResetEvent m_WorkerWaken = new AutoResetEvent(false);
        private static Thread m_Worker;
        /// <summary>
        /// Pending commands, with at most one per Id because every enqueue first removes any
        /// same-Id entry. The list itself is also the lock for all access to it.
        /// </summary>
        private static List<CommandInfo> m_Commands = new List<CommandInfo>();
        /// <summary>
        /// Last sequence URI element per registered instrument address. The instrument DoUpdate
        /// writes it, possibly with a null value, and AddInstrument reads it. Both lock the
        /// dictionary itself.
        /// </summary>
        private static Dictionary<string, XElement> m_SequenceElements = new Dictionary<string, XElement>();

        private static ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(Utilities)));

        /// <summary>
        /// Defines the possible values for an instrument status.
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// Offline status means the server or instrument are not available.
            /// </summary>
            Offline = 0,

            /// <summary>
            /// Online status means the server and instrument are reachable.
            /// </summary>
            Online = 1,
        }

        /// <summary>
        /// Must be set before a status or configuration command runs. Both call it directly and use
        /// the returned list to look up ACLs and controlling users by instrument name.
        /// </summary>
        internal static Func<List<InstrumentData>> InstrumentDataRetriever { get; set; }

        /// <summary>
        /// The shared client instance is fetched and initialized on first read. A value assigned
        /// through the setter is used as given, without Initialize.
        /// </summary>
        public static IDiscoveryAccess DiscoveryAccess
        {
            get
            {
                if (m_DiscoveryAccess == null)
                {
                    m_DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Instance;
                    m_DiscoveryAccess.Initialize(true);
                }

                return m_DiscoveryAccess;
            }
            set
            {
                m_DiscoveryAccess = value;
            }
        }

        public static bool V1EndpointsSupported
        {
            get
            {
                return DiscoveryAccess.CertificateVersions.HasFlag(CertificateVersions.V1);
            }
        }

        /// <summary>
        /// Takes the instrument snapshot, subscribes to configuration changes and starts the worker
        /// only if none is running. A repeated call refreshes the snapshot and subscribes the
        /// handler again, but it does not start a second worker.
        /// </summary>
        public static void StartMonitoring()
        {
            m_Instruments = new List<ServiceInfo>(WcfInstrumentServer.GetCurrentInstruments());

            if (RealTimeKernelStatus.Instance != null)
            {
                RealTimeKernelStatus.Instance.ConfigurationChanged += OnConfigurationChange;
            }

            if (m_Worker == null)
            {
                m_Worker = new Thread(DoWork);
                m_Worker.IsBackground = true;
                m_Worker.Name = "DiscoveryUpdater";
                m_Worker.Start();
            }
        }

        /// <summary>
        /// Unsubscribes, signals the finish event and blocks until the worker exits, which includes
        /// waiting for any command it is running. Commands still queued stay in m_Commands.
        /// </summary>
        public static void StopMonitoring()
        {
            if (RealTimeKernelStatus.Instance != null)
            {
                RealTimeKernelStatus.Instance.ConfigurationChanged -= OnConfigurationChange;
            }

            if (m_Worker != null)
            {
                m_WorkerFinished.Set();
                m_Worker.Join();
                m_Worker = null;
            }
        }

        private static void DoWork()
        {
            var waitHandles = new WaitHandle[] { m_WorkerFinished, m_WorkerWaken };
            var waitDelay = TimeSpan.FromSeconds(2.0);
            var statusDelay = TimeSpan.FromMinutes(60.0);
            // Number of two-second waits in sixty minutes: 36,000,000,000 ticks / 20,000,000 ticks
            // = 1800.
            var statusDelayModulo = statusDelay.Ticks / waitDelay.Ticks;

            var delayCounter = 0L;

            while (true)
            {
                var handleIndex = WaitHandle.WaitAny(waitHandles, waitDelay);

                switch (handleIndex)
                {
                    case 0: // WorkerFinished
                        return;

                    case 1: // WorkerWaken
                    case WaitHandle.WaitTimeout:
                        break;

                    default:
                        continue;
                }

                // Every wake-up counts, whether signaled or timed out. Frequent commands therefore
                // bring the periodic status sooner than an hour, which is only the idle interval.
                ++delayCounter;

                List<CommandInfo> commands;
                bool lockTaken = false;
                try
                {
                    // Copy and clear under the lock so the commands run without holding it. Update
                    // calls on other threads can queue new work meanwhile.
                    Monitor.Enter(m_Commands, ref lockTaken);

                    commands = m_Commands.ToList();
                    m_Commands.Clear();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_Commands);
                    }
                }

                if (delayCounter >= statusDelayModulo)
                {
                    // The added status command is skipped when the batch already holds a status
                    // command, because that one resets the counter when it succeeds.
                    if (!commands.Any(item => item.Id == m_StatusId))
                    {
                        commands.Add(new CommandInfo(m_StatusId, () => DiscoveryUpdater.DoUpdate(Status.Online)));
                    }
                }

                // Commands run in queue order. delayCounter resets only when a status command
                // returns without throwing.
                for (int commandIndex = 0; commandIndex < commands.Count; commandIndex++)
                {
                    try
                    {
                        commands[commandIndex].Command();

                        if (commands[commandIndex].Id == m_StatusId)
                        {
                            delayCounter = 0;
                        }
                    }
                    catch (InvalidOperationException exception)
                    {
                        // On the first InvalidOperationException or TimeoutException, the failing
                        // command and every later one in the batch are requeued and the loop
                        // stops. Other exception types are not caught in this method.
                        ReinsertCommandsForRetryLater(commands, commandIndex, exception);
                        break;
                    }
                    catch (TimeoutException exception)
                    {
                        ReinsertCommandsForRetryLater(commands, commandIndex, exception);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the batch end back to the failing index and inserts each command at position
        /// 0, so the reinserted commands keep their order ahead of newer work. A command is dropped
        /// if the same Id was queued while the batch ran, so the newer request wins. Example: batch
        /// [A,B,C] fails at B while C was requeued, giving queue [B,C-new]. The wake event is not
        /// set, so the retry waits for the next timeout or signal.
        /// </summary>
        private static void ReinsertCommandsForRetryLater(List<CommandInfo> commands, int index, Exception exception)
        {
            var warning = string.Format(CultureInfo.InvariantCulture, "DiscoveryUpdater DoWork exception for command Id={0}", commands[index].Id);

            sm_Log.Warn(warning, exception);

            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_Commands, ref lockTaken);

                for (int insertionIndex = commands.Count - 1; insertionIndex >= index; insertionIndex--)
                {
                    if (!m_Commands.Any(item => item.Id == commands[insertionIndex].Id))
                    {
                        m_Commands.Insert(0, commands[insertionIndex]);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_Commands);
                }
            }
        }

        /// <summary>
        /// Queues a publish of one instrument's sequence URI, keyed by the URI string. A pending
        /// request for the same instrument is replaced, so only the latest item is sent. A null
        /// sequenceItem is allowed and blanks the published value.
        /// </summary>
        public static void Update(Uri instrumentUri, SequenceQueueItem sequenceItem)
        {
            if (null == instrumentUri)
            {
                throw new ArgumentNullException("instrumentUri");
            }

            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_Commands, ref lockTaken);

                string id = instrumentUri.ToString();
                Action action = () => DoUpdate(instrumentUri, sequenceItem);

                m_Commands.RemoveAll(item => item.Id == id);
                m_Commands.Add(new CommandInfo(id, action));
                m_WorkerWaken.Set();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_Commands);
                }
            }
        }

        private static void DoUpdate(Uri instrumentUri, SequenceQueueItem sequenceItem)
        {
            // get the instrument service info from the data store
            var instrumentInfo = DiscoveryAccess.GetServices(ServiceType.Instrument)
                .FirstOrDefault(item => InstrumentUri.IsUriMatch(instrumentUri, new Uri(item.Address)));

            // update the service info with new sequence uri (if found)
            if (instrumentInfo != null)
            {
                // instrumentInfo is the first registered instrument whose address matches under
                // InstrumentUri.IsUriMatch. If none matches, nothing is cached or published. The
                // sequence element is created only when there is a URL to store. Otherwise an
                // existing element is blanked rather than removed.
                var me = instrumentInfo.ServiceData.Element(InstrumentAccessDiscoveryHelper.SequenceUriTag);
                if (sequenceItem != null && sequenceItem.SequenceUrl != null)
                {
                    if (me == null)
                    {
                        me = new XElement(InstrumentAccessDiscoveryHelper.SequenceUriTag);
                        instrumentInfo.ServiceData.Add(me);
                    }
                    // Stored escaped with Uri.EscapeDataString, so a space becomes %20.
                    me.Value = Uri.EscapeDataString(sequenceItem.SequenceUrl.ToString());
                }
                else if (me != null)
                {
                    me.Value = string.Empty;
                }

                // publish updated service info
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_SequenceElements, ref lockTaken);

                    // Keyed by the registered address. AddInstrument looks the element up by the
                    // address it builds, so the element is reattached only when the two strings
                    // are equal.
                    m_SequenceElements[instrumentInfo.Address] = me;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_SequenceElements);
                    }
                }

                var instrumentInfoUpdate = new ServiceConnectionInfo(ServiceType.Instrument);
                instrumentInfoUpdate.Services.Add(instrumentInfo);
                // The publish is asynchronous, and its outcome only updates Error through
                // CheckAsyncResult. A failure reported there does not requeue this command.
                DiscoveryAccess.PublishAsync(instrumentInfoUpdate, CheckAsyncResult);
            }
        }

        /// <summary>
        /// Queues a status republish under the single status Id. Repeated calls before the worker
        /// runs keep only the last status.
        /// </summary>
        public static void Update(Status status)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_Commands, ref lockTaken);

                string id = m_StatusId;
                Action action = () => DiscoveryUpdater.DoUpdate(status);

                m_Commands.RemoveAll(item => item.Id == id);
                m_Commands.Add(new CommandInfo(id, action));
                m_WorkerWaken.Set();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_Commands);
                }
            }
        }

        /// <summary>
        /// Publishes this host's server record and one record per current instrument with the given
        /// status. When Online, it also unpublishes same-host registrations of either type that the
        /// comparer finds absent from what was just published. Instruments missing from the
        /// retrieved data are skipped. After all publishing, an InvalidOperationException is thrown
        /// so the worker requeues this status command.
        /// </summary>
        private static void DoUpdate(Status status)
        {
            var instrumentDataList = InstrumentDataRetriever();
            var myHostName = Dns.GetHostName();
            var instruments = WcfInstrumentServer.GetCurrentInstruments();
            // The instrument count covers every current instrument, including any later skipped
            // for missing data.
            var serviceData = GetServiceData(status, InstrumentData.ServerAccessControlList, instruments.Count);

            var serverInfo = new ServiceConnectionInfo(ServiceType.ChromeleonServer);
            // Registered under the upper-cased host name with the V1 service URI as its address,
            // while BindingVersions advertises V2.
            var serviceInfo = new DiscoveryServiceInfo(Dns.GetHostName().ToUpper(),
                Addressing.InstrumentServerServiceUri(myHostName, Addressing.InstrumentBindingVersions.V1, CertificateVersions.V1).ToString(), serviceData)
            {
                CertificateVersions = DiscoveryAccess.CertificateVersions,
                BindingVersions = Addressing.InstrumentBindingVersions.V2.ToString(),
                CompressionEnabled = true
            };

            serverInfo.Services.Add(serviceInfo);
            DiscoveryAccess.PublishAsync(serverInfo, CheckAsyncResult);

            if (status == Status.Online) // purge stale server registrations of this host
            {
                var purgeInfo = new ServiceConnectionInfo(ServiceType.ChromeleonServer);
                var comparer = new ServiceInfoComparer();
                // Same-host server entries that the comparer does not match to the one just
                // published are marked unregistered and sent for unpublishing.
                var defunctInstrumentInfos = new List<DiscoveryServiceInfo>(DiscoveryAccess.GetServices(ServiceType.ChromeleonServer)
                    .Where(item => UriHelper.IsHostMatch(item.Host, myHostName) && !serverInfo.Services.Contains(item, comparer)));

                foreach (var defunctInstrumentInfo in defunctInstrumentInfos)
                {
                    defunctInstrumentInfo.Registered = false;
                    purgeInfo.Services.Add(defunctInstrumentInfo);
                }

                DiscoveryAccess.UnpublishAsync(purgeInfo, CheckAsyncResult);
            }

            bool mismatch = false;
            var instrumentInfo = new ServiceConnectionInfo(ServiceType.Instrument);
            var instrumentServer = new Chromeleon.Instruments.Server.Bridge.InstrumentServer();
            foreach (var instrument in instruments)
            {
                // check the instrument servers list should always contain record for these instrument. Otherwise, no access control information found. 
                try
                {
                    var name = instrument.Name;
                    // Acl and UserName throw when the name is missing from instrumentDataList. The
                    // instrument is then left out of this publish and of the purge comparison, so
                    // when Online its existing registration is purged too.
                    var acl = Acl(instrumentDataList, name);
                    var userName = UserName(instrumentDataList, name);
                    AddInstrument(instrumentInfo, name, instrument.Address, status, acl, userName);
                }
                catch (InvalidOperationException)
                {
                    mismatch = true;
                }
            }

            DiscoveryAccess.PublishAsync(instrumentInfo, CheckAsyncResult);

            if (status == Status.Online) // purge stale instrument registrations of this host
            {
                var purgeInfo = new ServiceConnectionInfo(ServiceType.Instrument);
                var comparer = new ServiceInfoComparer();
                var defunctInstrumentInfos = new List<DiscoveryServiceInfo>(DiscoveryAccess.GetServices(ServiceType.Instrument)
                    .Where(item => UriHelper.IsHostMatch(item.Host, myHostName) && !instrumentInfo.Services.Contains(item, comparer)));

                foreach (var defunctInstrumentInfo in defunctInstrumentInfos)
                {
                    defunctInstrumentInfo.Registered = false;
                    purgeInfo.Services.Add(defunctInstrumentInfo);
                }

                DiscoveryAccess.UnpublishAsync(purgeInfo, CheckAsyncResult);
            }

            // Thrown last so that every other record is still published. The worker treats it like
            // a timeout and requeues the command.
            if (mismatch)
            {
                var warning = "DoUpdate: instrument mismatch";
                throw new InvalidOperationException(warning);
            }
        }

        private static void AddInstrument(ServiceConnectionInfo instrumentInfo, string name, Uri instrumentServiceUri, Status status,
            IEnumerable<IAccessControlEntry> acl, string userName)
        {
            AddInstrument(instrumentInfo, name, instrumentServiceUri.ToString(), status, acl, userName);
        }

        /// <summary>
        /// Builds the address as baseAddress?escapedName, so name 'LC 1' gives
        /// '&lt;base&gt;?LC%201'. It then adds one record to instrumentInfo. A null or empty name
        /// adds nothing. The user is published only for Online.
        /// </summary>
        private static void AddInstrument(ServiceConnectionInfo instrumentInfo, string name, string baseAddress, Status status,
            IEnumerable<IAccessControlEntry> acl, string userName)
        {
            DiscoveryServiceInfo serviceInfo = null;

            if (!string.IsNullOrEmpty(name))
            {
                var instrumentServiceAddress = string.Format(CultureInfo.InvariantCulture, "{0}?{1}", baseAddress, Uri.EscapeDataString(name));
                var serviceData = GetServiceData(status, acl);

                serviceInfo = new DiscoveryServiceInfo(name, instrumentServiceAddress, serviceData)
                {
                    User = status == Status.Online ? userName : string.Empty,
                    CertificateVersions = DiscoveryAccess.CertificateVersions,
                    BindingVersions = Addressing.InstrumentBindingVersions.V2.ToString(),
                    CompressionEnabled = true
                };

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_SequenceElements, ref lockTaken);

                    if (m_SequenceElements.ContainsKey(instrumentServiceAddress))
                    {
                        var sequenceElement = m_SequenceElements[instrumentServiceAddress];
                        if (sequenceElement != null)
                        {
                            // The cached element usually already belongs to another tree, and
                            // XContainer.Add then attaches a copy, so the cached element and
                            // earlier records stay unchanged.
                            serviceInfo.ServiceData.Add(sequenceElement);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_SequenceElements);
                    }
                }

                instrumentInfo.Services.Add(serviceInfo);
            }
        }

        /// <summary>
        /// Success clears Error. A failure stores the exception through an as cast, so an exception
        /// that is not a DiscoveryException also leaves Error null.
        /// </summary>
        private static void CheckAsyncResult(IAsyncResult asyncResult)
        {
            AsyncResultHelper.CheckAsyncResult(asyncResult,
                () => Error = null,
                exception => Error = exception as DiscoveryException);
        }

        /// <summary>
        /// Reflects only the most recently completed asynchronous publish or unpublish from any
        /// command.
        /// </summary>
        public static DiscoveryException Error
        {
            get
            {
                return m_Error;
            }
            private set
            {
                m_Error = value;
            }
        }

        private static XElement GetServiceData(Status status, IEnumerable<IAccessControlEntry> acl)
        {
            var serviceData = DiscoveryServiceInfo.CreateServiceDataNode(status == Status.Online, string.Empty, acl,
                DiscoveryAccess.Source.DefaultOrgUnit, true);

            return serviceData;
        }

        /// <summary>
        /// Extends the base service data with the instrument count as decimal text, so 3 becomes
        /// "3".
        /// </summary>
        private static XElement GetServiceData(Status status, IEnumerable<IAccessControlEntry> acl, int count)
        {
            var serviceData = GetServiceData(status, acl);

            var instrumentCount = new XElement(InstrumentAccessDiscoveryHelper.InstrumentCountTag);
            instrumentCount.Value = count.ToString();
            serviceData.Add(instrumentCount);

            return serviceData;
        }

        private static string ServiceInfoToString(ServiceInfo serviceInfo)
        {
            return string.Format("{0}@{1}", serviceInfo.Name, serviceInfo.Address);
        }

        /// <summary>
        /// Only queues work under the configuration Id, so a burst of change events collapses into
        /// one DoConfigurationChange run on the worker thread.
        /// </summary>
        private static void OnConfigurationChange(object sender, EventArgs args)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_Commands, ref lockTaken);

                string id = m_ConfigurationId;
                Action action = () => DiscoveryUpdater.DoConfigurationChange();

                m_Commands.RemoveAll(item => item.Id == id);
                m_Commands.Add(new CommandInfo(id, action));
                m_WorkerWaken.Set();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_Commands);
                }
            }
        }

        private static void DoConfigurationChange()
        {
            var instrumentDataList = InstrumentDataRetriever();
            var currentServices = WcfInstrumentServer.GetCurrentInstruments();
            // Removed instruments are snapshot entries whose name, ignoring case, no longer
            // appears among the current ones. The query is deferred over m_Instruments, so it must
            // be enumerated before the snapshot is cleared below.
            var removedServices = m_Instruments.Where(service => !currentServices.Any(currentService =>
                string.Compare(currentService.Name, service.Name, StringComparison.OrdinalIgnoreCase) == 0));

            var purge = new ServiceConnectionInfo(ServiceType.Instrument);
            foreach (var removedService in removedServices)
            {
                // Unpublished with Offline status, no ACL and the address taken from the snapshot.
                AddInstrument(purge, removedService.Name, removedService.Address, Status.Offline, null, string.Empty);
            }
            DiscoveryAccess.UnpublishAsync(purge, CheckAsyncResult);

            var mismatch = false;
            var add = new ServiceConnectionInfo(ServiceType.Instrument);
            // Every current instrument is republished Online. As in the status update, instruments
            // missing from the retrieved data are skipped.
            foreach (var currentService in currentServices)
            {
                // check the instrument servers list should always contain record for these instrument. Otherwise, no access control information found. 
                try
                {
                    var name = currentService.Name;
                    var acl = Acl(instrumentDataList, name);
                    var userName = UserName(instrumentDataList, name);
                    AddInstrument(add, name, currentService.Address, Status.Online, acl, userName);
                }
                catch (InvalidOperationException)
                {
                    mismatch = true;
                }
            }
            DiscoveryAccess.PublishAsync(add, CheckAsyncResult);

            // The snapshot is replaced even when instruments were skipped. A retry of this command
            // after the exception below therefore does not unpublish the removed instruments
            // again.
            m_Instruments.Clear();
            m_Instruments.AddRange(currentServices);

            if (mismatch)
            {
                var warning = "DoConfigurationChange: instrument mismatch";
                throw new InvalidOperationException(warning);
            }
        }

        /// <summary>
        /// Matches by name ignoring case, and the first match wins. A missing entry is logged and
        /// raised as InvalidOperationException, which callers count as a mismatch.
        /// </summary>
        private static IEnumerable<IAccessControlEntry> Acl(IEnumerable<InstrumentData> data, string name)
        {
            var instrumentData = data.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));
            if (instrumentData != null)
            {
                return instrumentData.AccessControlList;
            }

            var error = string.Format(CultureInfo.InvariantCulture, "Could not retrieve actual ACL for instrument '{0}'", name);
            sm_Log.Error(error);

            throw new InvalidOperationException(error);
        }

        /// <summary>
        /// Returns the controlling user's Name, or FullName when Name is null, empty or whitespace.
        /// An instrument with no controlling user gives an empty string, and a missing instrument
        /// throws as in Acl.
        /// </summary>
        private static string UserName(IEnumerable<InstrumentData> data, string name)
        {
            var instrumentData = data.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));
            if (instrumentData != null)
            {
                if (instrumentData.ControllingUserData != null && instrumentData.ControllingUserData.User != null)
                {
                    var userName = instrumentData.ControllingUserData.User.Name;
                    return string.IsNullOrWhiteSpace(userName) ? instrumentData.ControllingUserData.User.FullName : userName;
                }
                return string.Empty;
            }

            var error = string.Format(CultureInfo.InvariantCulture, "Could not retrieve actual UserName for instrument '{0}'", name);
            sm_Log.Error(error);

            throw new InvalidOperationException(error);
        }

        /// <summary>
        /// Pairs a queue key with its work. Deduplication on enqueue and on reinsertion compares
        /// only the key.
        /// </summary>
        private class CommandInfo
        {
            public CommandInfo(string id, Action command)
            {
                Id = id;
                Command = command;
            }

            public string Id { get; set; }

            public Action Command { get; set; }
        }
    }
}
