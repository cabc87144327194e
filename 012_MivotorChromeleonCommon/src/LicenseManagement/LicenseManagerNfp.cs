/*
 * Answers license requests in NFP mode from a cache of licenses that an earlier server granted,
 * not from a live license server. CacheRequest and CacheLicenseTotal write into that cache and
 * schedule a delayed save. RequestLicense and BulkRequestLicense read the cache, record each
 * calling client and its sessions in m_NfpSessions, and store every answer in m_RequestsInUse, so
 * a second holder of the same license gets an empty grant. Two repeating timers, started on the
 * first RequestLicense, drop clients whose heartbeat is stale or whose local process has ended.
 * All shared state is guarded by locking the cache object.
 */
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.LicenseManagement.Commands;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Timers;
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Implements ILicenseService. SetLicenseConfiguration, RemoveLicenseConfiguration,
    /// UpdateLicense, ChangeServerConfiguration, GetLicenseFileContent and GetDiagnostics are not
    /// supported and always throw.
    /// </summary>
    internal class LicenseManagerNfp : ILicenseService
    {
        /// <summary>
        /// Holds the cached license requests, the license total and the expiration date. It is also
        /// the single lock object for every dictionary and timer decision in this class.
        /// </summary>
        private readonly ILicenseNfpCache m_NfpCache;
        /// <summary>
        /// Passes a 5 s save delay, a 30 s dead-client interval and a 5 s process check.
        /// TotalMilliseconds is used because System.Timers.Timer takes its interval in
        /// milliseconds.
        /// </summary>
        public LicenseManagerNfp()
            : this(LicenseNfpCache.Create(), TimeSpan.FromSeconds(5).TotalMilliseconds, TimeSpan.FromSeconds(30).TotalMilliseconds, TimeSpan.FromSeconds(5).TotalMilliseconds)
        {
        }

        #region Fields

        /// <summary>
        /// Maps each answered request command to the result it got. Lookups match on ConsumerId,
        /// ClientId, ProcessId and ComputerName. Entries leave through Unsubscribe, dead or crashed
        /// client removal, and CacheRequest, which clears them all.
        /// </summary>
        private readonly Dictionary<RequestLicenseCommand, RequestLicenseResult> m_RequestsInUse = new Dictionary<RequestLicenseCommand, RequestLicenseResult>();

        // Store all connected clients
        private readonly Dictionary<Guid, ClientInformation> m_NfpSessions = new Dictionary<Guid, ClientInformation>();

        /// <summary>
        /// Set once by Dispose. Every Elapsed handler checks it first, because a
        /// System.Timers.Timer can still raise Elapsed on a pool thread after its timer is
        /// disposed.
        /// </summary>
        private bool m_Disposed;

        // buffer time for batched save operations.
        // If SaveTimer is running, we don't need to save the cache file. SaveTimer will save the cache file.
        private readonly Timer m_SaveTimer;

        /// <summary>
        /// Repeats at the dead-client interval and runs RemoveDeadClients.
        /// </summary>
        private readonly Timer m_DeadClientCollector;
        /// <summary>
        /// Repeats at the process-check interval and drops local clients whose process id no longer
        /// exists.
        /// </summary>
        private readonly Timer m_ProcessCheckTimer;

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseManagerNfp));

        #endregion

        /// <summary>
        /// Timers are created here but not started; intervals are in milliseconds. The two
        /// collector timers keep the default AutoReset and repeat. The save timer is stopped in its
        /// own handler, so it fires once per burst of changes.
        /// </summary>
        internal LicenseManagerNfp(ILicenseNfpCache cache, double bufferedSaveDelay, double deadClientCollectInterval, double processCheckInterval)
        {
            m_NfpCache = cache;
            m_DeadClientCollector = new Timer(deadClientCollectInterval);
            m_SaveTimer = new Timer(bufferedSaveDelay);
            m_ProcessCheckTimer = new Timer(processCheckInterval);
            m_SaveTimer.Elapsed += OnSaveTimerElapsed;
            m_DeadClientCollector.Elapsed += OnDeadClientCollectorElapsed;
            m_ProcessCheckTimer.Elapsed += OnProcessCheckTimerElapsed;
        }

        /// <summary>
        /// For each known feature, LicensesTotal and LicensesInUse both receive the sum granted by
        /// all cached requests. LicensesActiveInUse receives the sum granted to all live sessions,
        /// and floating is always 0. Example: cached grants of 1 and 2 plus one session holding 1
        /// give total 3, in use 3, active 1. It is called from GetInformation, which already holds
        /// the same lock; Monitor locks are re-entrant.
        /// </summary>
        private LicenseSummary GetLicenseSummary()
        {
            LicenseSummary summary;
            // Need lock around iterating over m_RequestsInUse
            lock (m_NfpCache)
            {
                summary = new LicenseSummary();
                foreach (var fid in LicenseFeatures.GetKnownFeatureIds())
                {
                    var total = 0;
                    var licensesInUse = 0;
                    var flagSummary = new LicenseFlagSummary
                    {
                        LicenseId = fid,
                    };

                    // Max number of fixed licenses (from cache file info)
                    foreach (var licenseInfo in m_NfpCache.LicenseRequests.Values)
                    {
                        total += licenseInfo.GrantedLicense[fid];
                    }

                    foreach (var kvp in m_NfpSessions)
                    {
                        foreach (var session in kvp.Value.Sessions)
                        {
                            licensesInUse += session.Value.GrantedLicenses[fid];
                        }
                    }

                    flagSummary.LicensesActiveInUse = licensesInUse;
                    flagSummary.LicensesInUse = total;
                    flagSummary.LicensesTotal = total;
                    flagSummary.LicensesFloating = 0;

                    summary[fid] = flagSummary;
                }
                return summary;
            }
        }

        /// <summary>
        /// Groups the sessions of all clients by session key, keeping only those the filter
        /// accepts, and returns one entry per key. It takes no lock itself and relies on
        /// GetInformation holding one.
        /// </summary>
        private IEnumerable<FullLicenseInformation> GetFullLicenseInformation(LicenseUserFilter licenseUserFilter)
        {
            var tempMap = new Dictionary<LicenseUserIdentification, List<LicenseSessionInformation>>();
            var fullLicenseInformationLines = new List<FullLicenseInformation>();
            foreach (var kvp in m_NfpSessions)
            {
                var processId = kvp.Value.ProcessId;
                var computerName = kvp.Value.ComputerName;
                // The filter sees the session key together with its client's computer name and
                // process id.
                foreach (var session in kvp.Value.Sessions.Where(session => licenseUserFilter.Accepts(session.Key, computerName, processId)))
                {
                    List<LicenseSessionInformation> sessions = null;
                    // The same key in two different clients is merged into one list of sessions.
                    if (!tempMap.TryGetValue(session.Key, out sessions))
                    {
                        sessions = new List<LicenseSessionInformation>();
                        tempMap.Add(session.Key, sessions);
                    }

                    var info = new LicenseSessionInformation
                    {
                        ComputerName = computerName,
                        ProcessId = processId,
                        GrantedFixedLicenses = session.Value.GrantedFixedLicenses,
                        GrantedFloatingLicenses = session.Value.GrantedFloatingLicenses,
                        SerialNumber = session.Value.SerialNumber,
                        RequestedLicenses = session.Value.RequestedLicenses,
                        LicenseProviderId = session.Value.LicenseProviderId,
                        Active = true,
                    };
                    sessions.Add(info);
                }
            }

            foreach (var kvp in tempMap)
            {
                var information = new FullLicenseInformation
                {
                    User = kvp.Key,
                    Sessions = kvp.Value,
                };
                fullLicenseInformationLines.Add(information);
            }

            return fullLicenseInformationLines;
        }

        /// <summary>
        /// Stores an answer from a real server so it can be handed out later in NFP mode. It first
        /// stops both collector timers and forgets all in-use requests and sessions; the timers
        /// start again with the next RequestLicense.
        /// </summary>
        public void CacheRequest(RequestLicenseCommand command, RequestLicenseResult result)
        {
            LicenseInfo licenseInfo;
            // Need lock around accesses to m_NfpCache
            lock (m_NfpCache)
            {
                // Remove any timers for dead clients
                m_DeadClientCollector.Stop();
                m_ProcessCheckTimer.Stop();
                // Forget any currently in use NFP license combinations
                m_RequestsInUse.Clear();
                m_NfpSessions.Clear();

                // This host's name is stamped as the license server on every cached entry written
                // below.
                var hostName = Dns.GetHostName();
                if (result.LicenseInfo.LicenseError == LicenseError.None)
                {
                    // Update cached request / result
                    licenseInfo = null;
                    // Update the license server information with our computer name
                    // Update the serial number -- this is required, if our cache didn't contain any license at the time of the request. We
                    // don't want to cache license information with a serial number of '0'
                    licenseInfo = new LicenseInfo(result.LicenseInfo) { LicenseServer = hostName, Mode = LicenseMode.Nfp, SerialNumber = result.LicenseInfo.SerialNumber };
                    m_NfpCache.LicenseRequests[result.LicenseProviderId] = licenseInfo;
                    // For an instrument controller, the client part of the grant is cached a
                    // second time under a client-station key named after this host, with an empty
                    // floating set. If the answer carries no client license, any client-station
                    // entry for this host (name compared without case) is removed instead, so an
                    // older grant is not served.
                    if (result.LicenseProviderId.Type == LicenseUserIdentificationType.ChromeleonInstrumentController)
                    {
                        if (result.InstrumentControllerClientLicense != null)
                        {
                            licenseInfo = new LicenseInfo(hostName,
                                result.LicenseInfo.SerialNumber,
                                result.LicenseInfo.ExpirationDate,
                                result.LicenseInfo.LicenseError,
                                LicenseMode.Nfp,
                                result.InstrumentControllerClientLicense,
                                new LicenseFlagAssignments(),
                                result.LicenseInfo.LicenseServerVersion);
                            var clientStationLicenseId = new LicenseUserIdentification(LicenseUserIdentificationType.ChromeleonClientStation, Guid.Empty, hostName);
                            m_NfpCache.LicenseRequests[clientStationLicenseId] = licenseInfo;
                        }
                        else
                        {
                            var clientLicense = m_NfpCache.LicenseRequests.Keys.FirstOrDefault(key => key.Type == LicenseUserIdentificationType.ChromeleonClientStation
                                                                                                       && string.Equals(key.Name, hostName, StringComparison.InvariantCultureIgnoreCase));
                            if (clientLicense != null)
                            {
                                m_NfpCache.LicenseRequests.Remove(clientLicense);
                            }
                        }
                    }
                }
                else
                {
                    // Remove cached request, as this is suppose to result in a 'no license available'
                    m_NfpCache.LicenseRequests.Remove(result.LicenseProviderId);
                }

                // Called inside the lock. It only arms the timer; the file is written later by
                // OnSaveTimerElapsed.
                BufferedSave();
            }
        }

        /// <summary>
        /// Replaces the cached totals completely. A null argument leaves them empty after the
        /// reset.
        /// </summary>
        public void CacheLicenseTotal(LicenseFlagAssignments assignments)
        {
            // Need lock around accesses to m_NfpCache
            lock (m_NfpCache)
            {
                // Intentionally remove all previous content from this information. Otherwise we get trouble,
                // if fewer features are available with new license files
                m_NfpCache.LicenseTotal.Reset();
                if (assignments != null)
                {
                    foreach (var id in assignments.LicenseIds)
                    {
                        m_NfpCache.LicenseTotal[id] = assignments[id];
                    }
                }

                BufferedSave();
            }
        }

        /// <summary>
        /// Starts the timer only when it is idle, so changes made during the delay share one save.
        /// Example: with a 5 s delay, changes at 0 s, 2 s and 4 s are written by a single save at
        /// about 5 s.
        /// </summary>
        private void BufferedSave()
        {
            if (!m_SaveTimer.Enabled)
            {
                m_SaveTimer.Start();
            }
        }

        /// <summary>
        /// A client is dead when its last heartbeat is more than 300 s old. That limit is fixed and
        /// separate from the timer interval. Heartbeats are refreshed only by RequestLicense. Keys
        /// are copied into a list first, because a Dictionary cannot be changed while it is being
        /// enumerated.
        /// </summary>
        private void RemoveDeadClients()
        {
            // remove dead clients 
            lock (m_NfpCache)
            {
                s_Logger.Info("Collect dead clients");
                var now = DateTime.Now;
                var deadClients = new List<Guid>(from pair in m_NfpSessions
                                                 where now - pair.Value.HeartbeatTimeStamp > TimeSpan.FromSeconds(300)
                                                 select pair.Key);

                foreach (var deadClient in deadClients)
                {
                    s_Logger.WarnFormat("Remove dead client: {0}", deadClient);
                    // Info: Client will be automatically recognized as active again if it issues a HeartBeat
                    m_NfpSessions.Remove(deadClient);
                    // Dropping the client's stored requests lets another process take those
                    // licenses with its next request.
                    var requestsToDelete = (from cmd in m_RequestsInUse
                                            where cmd.Key.ClientId.Equals(deadClient)
                                            select cmd.Key).ToList();
                    foreach (var request in requestsToDelete)
                    {
                        m_RequestsInUse.Remove(request);
                    }
                }
            }
        }

        /// <summary>
        /// Only clients whose computer name resolves to this host are checked, since process ids
        /// mean nothing across machines. The process list is read before taking the lock, which
        /// keeps the lock held for less time.
        /// </summary>
        private void OnProcessCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (m_Disposed) return;

            var ids = (from p in System.Diagnostics.Process.GetProcesses() select p.Id).ToList();
            s_Logger.Info("Check for crashed clients");
            lock (m_NfpCache)
            {
                var crashedClients = (from kvp in m_NfpSessions
                                   where kvp.Value != null
                                   && !ids.Contains(kvp.Value.ProcessId)
                                   && LicenseUtilities.IsLocalHostName(kvp.Value.ComputerName)
                                   select kvp.Key).ToList();

                foreach (var crashedClient in crashedClients)
                {
                    s_Logger.WarnFormat("Remove dead client: {0}", crashedClient);
                    // Info: Client will be automatically recognized as active again if it issues a HeartBeat
                    m_NfpSessions.Remove(crashedClient);
                    var requestsToDelete = (from cmd in m_RequestsInUse
                                            where cmd.Key.ClientId.Equals(crashedClient)
                                            select cmd.Key).ToList();
                    foreach (var request in requestsToDelete)
                    {
                        m_RequestsInUse.Remove(request);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing after Dispose; otherwise it runs RemoveDeadClients.
        /// </summary>
        private void OnDeadClientCollectorElapsed(object sender, ElapsedEventArgs e)
        {
            if (m_Disposed) return;
            RemoveDeadClients();
        }

        /// <summary>
        /// The timer is stopped before saving so that a BufferedSave arriving during Save starts a
        /// new delay. The save happens under lock(m_NfpCache).
        /// </summary>
        private void OnSaveTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Skips the save once the manager is disposed.
            if (m_Disposed) return;
            m_SaveTimer.Stop();
            lock (m_NfpCache)
            {
                m_NfpCache.Save();
            }
        }

        /// <summary>
        /// Each command goes through RequestLicense, which takes the same re-entrant lock. The
        /// whole batch therefore runs without other callers in between, and results keep the order
        /// of the commands.
        /// </summary>
        public XmlSerializationAdapter<BulkRequestLicenseResult> BulkRequestLicense(XmlSerializationAdapter<BulkRequestLicenseCommand> command)
        {
            var bulkRequest = command.DataObject;
            // Need lock around accesses to m_NfpCache
            lock (m_NfpCache)
            {
                var results = new List<RequestLicenseResult>();
                // Process each request & build new results individually
                // NFP Logic makes no real distiction here. We respond for each feature set asked for individually - merging in the grant info
                foreach (var request in bulkRequest.RequestLicenseCommands)
                {
                    var adapter = RequestLicense(new XmlSerializationAdapter<RequestLicenseCommand>(request));
                    results.Add(adapter.DataObject);
                }
                return new XmlSerializationAdapter<BulkRequestLicenseResult>(new BulkRequestLicenseResult(results));
            }
        }

        /// <summary>
        /// Order of checks: register the client and session, refresh the heartbeat, start the
        /// timers, answer Expired if the cache has expired, then try a client-station license for
        /// the requesting computer (not for instrument controllers), and finally look for a license
        /// stored under the exact consumer id.
        /// </summary>
        public XmlSerializationAdapter<RequestLicenseResult> RequestLicense(XmlSerializationAdapter<RequestLicenseCommand> command)
        {
            LicenseInfo licenseInfo = null;
            // Need lock around accesses to m_NfpCache
            lock (m_NfpCache)
            {
                var requestLicenseCommand = command.DataObject;
                // Get associated session
                LicenseSessionInformation session = null;
                ClientInformation clientInformation = null;
                // An unknown client, whether new or removed as dead, is registered again here,
                // which is how a removed client becomes active again.
                if (!m_NfpSessions.TryGetValue(requestLicenseCommand.ClientId, out clientInformation))
                {
                    clientInformation = new ClientInformation(requestLicenseCommand.ClientId, requestLicenseCommand.ComputerName, requestLicenseCommand.ProcessId);
                    m_NfpSessions[requestLicenseCommand.ClientId] = clientInformation;
                }
                clientInformation.HeartbeatTimeStamp = DateTime.Now;
                // Sessions within a client are keyed by ConsumerId, so repeat requests from one
                // consumer reuse its session.
                if (!clientInformation.Sessions.TryGetValue(requestLicenseCommand.ConsumerId, out session))
                {
                    session = new LicenseSessionInformation
                    {
                        Active = true,
                        ComputerName = requestLicenseCommand.ComputerName,
                        ProcessId = requestLicenseCommand.ProcessId,
                        LicenseProviderId = requestLicenseCommand.ConsumerId
                    };
                    clientInformation.Sessions[requestLicenseCommand.ConsumerId] = session;
                }
                // Update the requested flags - we will still only grant any flags that are in our license cache though
                session.RequestedLicenses = new LicenseFlagAssignments(requestLicenseCommand.RequestedFeatures);
                RequestLicenseResult result = null;

                string hostname = Dns.GetHostName();

                // Start the auto- process for dead clients
                if (!m_DeadClientCollector.Enabled)
                {
                    // Both timers start lazily, on the first request after construction or after
                    // CacheRequest stopped them.
                    m_DeadClientCollector.Start();
                }
                // Start the process of checking for crashed clients
                if (!m_ProcessCheckTimer.Enabled)
                    m_ProcessCheckTimer.Start();

                // Update NfpCache and check License expired
                if (m_NfpCache.NfpExpired)
                {
                    // The answer carries serial number 0 and LicenseError.Expired. The session's
                    // grants are cleared so the summary counts nothing for it. Nothing is stored
                    // in m_RequestsInUse for it.
                    licenseInfo = new LicenseInfo(hostname, 0, m_NfpCache.ExpirationDate, LicenseError.Expired, LicenseMode.Nfp, LicenseUtilities.CurrentProductVersion);
                    result = new RequestLicenseResult(licenseInfo, requestLicenseCommand.ConsumerId);

                    session.GrantedFixedLicenses.Reset();
                    session.GrantedFloatingLicenses.Reset();

                    return new XmlSerializationAdapter<RequestLicenseResult>(result);
                }

                // Not every client gets fixed grants...
                if (requestLicenseCommand.ConsumerId.Type != LicenseUserIdentificationType.ChromeleonInstrumentController)
                {
                    // Last request already exists (e.g. UI reload)
                    var cacheInUse = m_RequestsInUse.Where(pair => pair.Value.LicenseProviderId.Type == LicenseUserIdentificationType.ChromeleonClientStation
                                                      && string.Equals(pair.Value.LicenseProviderId.Name, requestLicenseCommand.ComputerName, StringComparison.InvariantCultureIgnoreCase))
                                                      .Select(pair => pair.Key)
                                                      .FirstOrDefault();

                    // No client-station license is yet handed out for this computer. The cached
                    // client-station entry for it, if any, is granted and recorded. The session
                    // then names the cache key as its provider, not the consumer id, which is why
                    // the later consumer lookup skips client-station results.
                    if (cacheInUse == null)
                    {
                        var cacheKey =
                            m_NfpCache.LicenseRequests.Keys.FirstOrDefault(key => key.Type == LicenseUserIdentificationType.ChromeleonClientStation
                                                                                       && string.Equals(key.Name, requestLicenseCommand.ComputerName, StringComparison.InvariantCultureIgnoreCase));
                        if (cacheKey != null)
                        {
                            // The cached LicenseInfo object is changed in place, so the new
                            // expiration date is also what the next save writes.
                            licenseInfo = m_NfpCache.LicenseRequests[cacheKey];
                            licenseInfo.ExpirationDate = m_NfpCache.ExpirationDate;
                            result = new RequestLicenseResult(licenseInfo, cacheKey);
                            // store it for subsequent calls.
                            m_RequestsInUse[command.DataObject] = result;
                            session.SerialNumber = licenseInfo.SerialNumber;
                            session.LicenseProviderId = cacheKey;
                            session.GrantedFixedLicenses = new LicenseFlagAssignments(licenseInfo.GrantedFixedLicense);
                            // The session receives copies of the grant sets, so resetting the
                            // session's sets leaves the cached entry unchanged.
                            session.GrantedFloatingLicenses = new LicenseFlagAssignments(new LicenseFlagAssignments(licenseInfo.GrantedFloatingLicense));

                            return new XmlSerializationAdapter<RequestLicenseResult>(result);
                        }

                    }
                    else if (cacheInUse.ProcessId == requestLicenseCommand.ProcessId && cacheInUse.ClientId == requestLicenseCommand.ClientId)
                    {
                        // Same process and client, for example after a UI reload: the stored
                        // result is returned again unchanged.
                        result = m_RequestsInUse[cacheInUse];
                        return new XmlSerializationAdapter<RequestLicenseResult>(result);
                    }
                    else
                    {
                        // Client license in use and license totally useless - we will get a fixed license instead
                        s_Logger.Info("Client station license in use - we try to get a fixed license instead");
                    }
                }

                // Last request already exists (e.g. UI reload)                
                var cachedRequest = m_RequestsInUse.Where(pair => object.Equals(pair.Key.ConsumerId, requestLicenseCommand.ConsumerId)
                                                    && pair.Value.LicenseProviderId.Type != LicenseUserIdentificationType.ChromeleonClientStation)
                                                        .Select(pair => pair.Key)
                                                        .FirstOrDefault();
                // If tool is not an Instrument Controller and currently no license is associated with it
                // check if it can get one by starting with some other tools - this is required 
                // depending on what the order is we start tools
                if (cachedRequest == null)
                {
                    // No one holds this consumer id yet. A cache entry under the exact id is used
                    // if present. Otherwise a non-controller consumer may borrow from an
                    // instrument controller on the same computer, else it gets NoLicenseAvailable.
                    if (!m_NfpCache.LicenseRequests.TryGetValue(requestLicenseCommand.ConsumerId, out licenseInfo))
                    {
                        LicenseInfo icLicenseInfo = null;
                        if (requestLicenseCommand.ConsumerId.Type != LicenseUserIdentificationType.ChromeleonInstrumentController)
                        {
                            // Computer names are compared here with case, unlike the
                            // client-station lookups above. The controller's stored grant must
                            // have no error, be unexpired and contain at least one license id.
                            var cachedClientRequest = m_RequestsInUse.Where(pair => pair.Key.ConsumerId.Type == LicenseUserIdentificationType.ChromeleonInstrumentController
                                                && string.Equals(pair.Key.ComputerName, requestLicenseCommand.ComputerName))
                                    .Select(pair => pair.Value)
                                    .FirstOrDefault();
                            // Okay, We found another tool that was granted a license
                            // Then the current tool needs at least a hidden client station license and then
                            // we check for the client station license - do we have one?
                            if (cachedClientRequest != null && cachedClientRequest.LicenseInfo.LicenseError == LicenseError.None && !cachedClientRequest.LicenseInfo.Expired && cachedClientRequest.LicenseInfo.GrantedLicense.LicenseIds.Any())
                            {
                                // Use ClientStation flags, as these specify which InstrumentController functions are enabled
                                var flags = new LicenseFlagAssignments(requestLicenseCommand.RequestedFeatures);
                                // Add this to our available licenses (also cache this information)
                                icLicenseInfo = new LicenseInfo(hostname, cachedClientRequest.LicenseInfo.SerialNumber, m_NfpCache.ExpirationDate, LicenseError.None, LicenseMode.Nfp, flags, new LicenseFlagAssignments(), LicenseUtilities.CurrentProductVersion);
                            }

                        }

                        if (icLicenseInfo == null)
                        {
                            // This error answer is also stored below. A later request for the same
                            // consumer id from another process then takes the in-use path instead
                            // of this one.
                            licenseInfo = new LicenseInfo(hostname, LicenseError.NoLicenseAvailable, LicenseMode.Nfp, LicenseUtilities.CurrentProductVersion);
                            s_Logger.Info("There is no cached license information (no NFP license available) for the specific license user");
                        }
                        else
                            licenseInfo = icLicenseInfo;
                    }
                    else
                    {
                        // As with the client-station entry, the expiration date is written into
                        // the cached object itself.
                        licenseInfo.ExpirationDate = m_NfpCache.ExpirationDate;
                    }
                    session.SerialNumber = licenseInfo.SerialNumber;
                    session.LicenseProviderId = requestLicenseCommand.ConsumerId;
                    session.GrantedFixedLicenses = new LicenseFlagAssignments(licenseInfo.GrantedFixedLicense);
                    session.GrantedFloatingLicenses = new LicenseFlagAssignments(licenseInfo.GrantedFloatingLicense);
                    result = new RequestLicenseResult(licenseInfo, requestLicenseCommand.ConsumerId);
                    // store it for subsequent calls.
                    m_RequestsInUse[command.DataObject] = result;

                    // The stored key is the incoming command, so later lookups can compare its
                    // ClientId, ProcessId and ConsumerId.
                    return new XmlSerializationAdapter<RequestLicenseResult>(result);
                }

                // Last request already exists (e.g. module start / stop)
                if (cachedRequest.ProcessId.Equals(command.DataObject.ProcessId) && cachedRequest.ClientId.Equals(command.DataObject.ClientId)) // reload from same process
                {
                    // The stored result is returned again only for the same process and client,
                    // for example after a module restarts.
                    result = m_RequestsInUse[cachedRequest];
                    return new XmlSerializationAdapter<RequestLicenseResult>(result);
                }

                s_Logger.Warn("NFP License already requested (in use) for the specific license user");

                // The consumer is held by another process. The answer reports no error but carries
                // only host name, error and mode, and this session's grants are cleared.
                licenseInfo = new LicenseInfo(hostname, LicenseError.None, LicenseMode.Nfp, LicenseUtilities.CurrentProductVersion);
                result = new RequestLicenseResult(licenseInfo, requestLicenseCommand.ConsumerId);

                session.GrantedFixedLicenses.Reset();
                session.GrantedFloatingLicenses.Reset();

                return new XmlSerializationAdapter<RequestLicenseResult>(result);
            }
        }

        /// <summary>
        /// Removes every stored request and the session entry for the client id. The cache and the
        /// timers stay as they are.
        /// </summary>
        public void Unsubscribe(XmlSerializationAdapter<UnsubscribeCommand> command)
        {
            var requestsToDelete = new List<RequestLicenseCommand>();
            lock (m_NfpCache)
            {
                var requestCommand = (from req in m_RequestsInUse where req.Key.ClientId.Equals(command.DataObject.ClientId) select req.Key).ToList();
                requestsToDelete.AddRange(requestCommand);
                foreach (var request in requestsToDelete)
                {
                    m_RequestsInUse.Remove(request);
                }
                m_NfpSessions.Remove(command.DataObject.ClientId);
            }
        }

        public XmlSerializationAdapter<SetLicenseConfigurationResult> SetLicenseConfiguration(XmlSerializationAdapter<SetLicenseConfigurationCommand> command)
        {
            // Not implemented. Used by other servers but not used by us
            throw new LicenseException(LicenseExceptionType.CommunicationException);
        }

        /// <summary>
        /// Unsupported in this mode, the same as SetLicenseConfiguration.
        /// </summary>
        public XmlSerializationAdapter<RemoveLicenseConfigurationResult> RemoveLicenseConfiguration(XmlSerializationAdapter<RemoveLicenseConfigurationCommand> command)
        {
            throw new LicenseException(LicenseExceptionType.CommunicationException);
        }

        public XmlSerializationAdapter<UpdateLicenseResult> UpdateLicense(XmlSerializationAdapter<UpdateLicenseCommand> command)
        {
            throw new LicenseException(LicenseExceptionType.CommunicationException);
        }

        public XmlSerializationAdapter<ChangeServerConfigurationResult> ChangeServerConfiguration(XmlSerializationAdapter<ChangeServerConfigurationCommand> command)
        {
            throw new LicenseException(LicenseExceptionType.CommunicationException);
        }

        /// <summary>
        /// Fills only the sections the request asks for and leaves the rest at their defaults. Full
        /// information is concatenated over all filters, so a session accepted by two filters
        /// appears twice.
        /// </summary>
        public XmlSerializationAdapter<LicenseManagementInformation> GetInformation(XmlSerializationAdapter<LicenseManagementInformationRequest> command)
        {
            // Need lock around accesses to m_NfpCache
            lock (m_NfpCache)
            {
                var information = new LicenseManagementInformation();
                if (command.DataObject.WantFullInformation)
                {
                    var fullInformationLines = new List<FullLicenseInformation>();
                    foreach (var filter in command.DataObject.RequestFullInformation)
                    {
                        fullInformationLines.AddRange(GetFullLicenseInformation(filter));
                    }
                    information.FullInformation = fullInformationLines;
                }

                if (command.DataObject.RequestServerInformation)
                {
                    // The values are fixed for NFP mode: serial number 0 and installation mode
                    // off. The error only tells expired apart from none.
                    var serverInfo = new LicenseServerInformation
                    {
                        InstallationMode = false,
                        LicenseError = m_NfpCache.NfpExpired ? LicenseError.Expired : LicenseError.None,
                        Mode = LicenseMode.Nfp,
                        ComputerName = Dns.GetHostName(),
                        OsVersion = Environment.OSVersion.VersionString,
                        SerialNo = 0,
                        ExpirationDate = m_NfpCache.ExpirationDate,
                        LicenseServerVersion = LicenseUtilities.CurrentProductVersion.ToString()
                    };
                    information.ServerInformation = serverInfo;
                }

                if (command.DataObject.RequestSummary)
                {
                    information.Summary = GetLicenseSummary();
                }

                if (command.DataObject.RequestUserOrGroupLicenseFlags)
                {
                    information.UserOrGroupLicenseFlags = LicenseFeatures.UserOrGroupLicenseFlags;
                }

                if (command.DataObject.RequestInstrumentControllerLicenseFlags)
                {
                    information.InstrumentControllerLicenseFlags = LicenseFeatures.InstrumentControllerLicenseFlags;
                }

                if (command.DataObject.RequestLicenseTotal)
                {
                    // A FeatureSet is built from the cache totals and returned in place of the
                    // cache object.
                    information.LicenseTotal = new FeatureSet(m_NfpCache.LicenseTotal);
                }

                return new XmlSerializationAdapter<LicenseManagementInformation>(information);
            }
        }

        public XmlSerializationAdapter<GetLicenseFileContentResult> GetLicenseFileContent(XmlSerializationAdapter<GetLicenseFileContentCommand> command)
        {
            throw new LicenseException(LicenseExceptionType.CommunicationException);
        }


        public XmlSerializationAdapter<GetDiagnosticsResult> GetDiagnostics(XmlSerializationAdapter<GetDiagnosticsCommand> command)
        {
            throw new LicenseException(LicenseExceptionType.CommunicationException);
        }

        /// <summary>
        /// GC.SuppressFinalize is called because Dispose(true) already released the timers.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only once, guarded by m_Disposed. The timers are released only when disposing is
        /// true, while the flag is set in either case.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources
                    m_SaveTimer.Dispose();
                    m_DeadClientCollector.Dispose();
                    m_ProcessCheckTimer.Dispose();
                }
                m_Disposed = true;
            }
        }
    }
}
