/*
 * Obtains license information from a license service through proxies, keeps results per request,
 * and raises LicenseChanged when a known result changes. In normal mode GetLicense serves a cached
 * result or asks the service. The first call starts a heartbeat thread that re-requests every
 * cached command once a minute and feeds each answer through UpdateCache. In tool mode the
 * heartbeat thread starts in the constructor and polls license totals and server information
 * instead. GetLicense blocks until the first poll, then builds licenses locally from those totals.
 * Later polls that see changed totals rebuild and announce the license of every remembered
 * request. m_CacheSync guards all state shared between callers, the heartbeat thread and pool
 * tasks, and Dispose stops the heartbeat and unsubscribes in the background.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Common.LicenseManagement.Commands;
using Mivotor.Common.Serialization;
using log4net;
using System.Linq;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Default implementation of ILicenseClient.
    /// This class provides a synchronized wrapper for the asynchronous proxy.
    /// </summary>
    /// <remarks>
    /// Implements <see cref="Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient" /> using WaitHandles
    /// </remarks>
    public class LicenseClient : ILicenseClient, IDisposable
    {
        /// <summary>
        /// Timeout handed to the caller-facing proxy and the normal heartbeat proxy; GetLicense
        /// still stops waiting on its own after 5 seconds.
        /// </summary>
        private const int ClientOperationTimeoutSeconds = 120;

        /// <summary>
        /// Pause between heartbeat passes, 60000 ms = 60 s; it is also the timeout of the wait on
        /// m_HeartBeatExitEvent, so a signal from Dispose ends the wait at once.
        /// </summary>
        private const int HeartBeatIntervalMilliseconds = 60000;

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseClient));
        /// <summary>
        /// Guards m_LicenseCache, m_ToolModeRequests, m_ManagementInformation,
        /// m_ToolModeInitialized and m_HeartBeatStarted, which caller threads, pool tasks and the
        /// heartbeat thread all touch.
        /// </summary>
        private readonly object m_CacheSync = new object();
        /// <summary>
        /// Random per instance and part of every RequestLicenseCommand, so cache lookups only match
        /// this client's commands; also identifies the client when unsubscribing.
        /// </summary>
        private readonly Guid m_ClientId;
        /// <summary>
        /// Set once by Dispose; the heartbeat loop's WaitOne returns true and the loop ends.
        /// </summary>
        private readonly AutoResetEvent m_HeartBeatExitEvent;
        private readonly Thread m_HeartBeatThread;
        /// <summary>
        /// Used by GetLicense tasks, GetInformation and Unsubscribe; each heartbeat thread creates
        /// its own proxy instead.
        /// </summary>
        private readonly LicenseProxy m_Proxy = new LicenseProxy(TimeSpan.FromSeconds(ClientOperationTimeoutSeconds));
        private readonly bool m_ToolMode;

        /// <summary>
        /// Keyed by the whole command, so a hit needs RequestLicenseCommand equality, consumer and
        /// features included; GetLicense drops an entry for the same consumer whose features differ
        /// before asking again.
        /// </summary>
        private readonly Dictionary<RequestLicenseCommand, RequestLicenseResult> m_LicenseCache = new Dictionary<RequestLicenseCommand, RequestLicenseResult>();

        /// <summary>
        /// Set by the background unsubscribe only when it succeeds; Dispose waits on it for at most
        /// 500 ms.
        /// </summary>
        private readonly ManualResetEvent m_ProxyDisposedEvent = new ManualResetEvent(false);

        /// <summary>
        /// Tool mode only: the latest feature set asked for by each consumer, overwritten by a
        /// later GetLicense for the same id, and re-evaluated by HeartBeatTool when totals change.
        /// </summary>
        private readonly Dictionary<LicenseUserIdentification, IFeatureSet> m_ToolModeRequests = new Dictionary<LicenseUserIdentification, IFeatureSet>();

        /// <summary>
        /// Manual reset, so once the first tool poll sets it, every later GetLicenseToolMode call
        /// passes without blocking; before that all such calls wait.
        /// </summary>
        private readonly ManualResetEvent m_ToolModeWaitEvent = new ManualResetEvent(false);

        /// <summary>
        /// Set only at the end of Dispose; OnLicenseChanged raises nothing once it is true.
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// Makes sure the heartbeat thread is started only once, since a second Thread.Start would
        /// throw ThreadStateException.
        /// </summary>
        private bool m_HeartBeatStarted;

        /// <summary>
        /// Tool mode snapshot from the latest poll; null when that poll failed with a
        /// LicenseException.
        /// </summary>
        private LicenseManagementInformation m_ManagementInformation;

        /// <summary>
        /// False until HeartBeatTool finishes its first pass, which only stores the snapshot and
        /// announces nothing.
        /// </summary>
        private bool m_ToolModeInitialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseClient"/> class.
        /// </summary>
        public LicenseClient()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseClient"/> class.
        /// </summary>
        /// <param name="toolMode"> if <c>true</c> tool mode is activated</param>
        public LicenseClient(bool toolMode)
        {
            this.m_ToolMode = toolMode;

            this.m_ClientId = Guid.NewGuid();
            this.m_HeartBeatExitEvent = new AutoResetEvent(false);

            // The thread body depends on the mode; background threads do not keep the process
            // alive on shutdown.
            this.m_HeartBeatThread = toolMode
                ? new Thread(this.HeartBeatTool)
                {
                    Name = "HeartBeatTool",
                    IsBackground = true,
                    Priority = ThreadPriority.BelowNormal
                }
                : new Thread(this.HeartBeat)
                {
                    Name = "HeartBeat",
                    IsBackground = true,
                    Priority = ThreadPriority.BelowNormal
                };

            // Tool mode starts polling at once so GetLicenseToolMode callers can be released.
            // Normal mode waits for the first GetLicense, because before then the cache holds
            // nothing to check.
            if (toolMode)
            {
                this.m_HeartBeatThread.Start();
                this.m_HeartBeatStarted = true;
            }
        }

        /// <summary>
        /// Occurs when an license state has been changed.
        /// </summary>
        public event EventHandler<LicenseChangedEventArgs> LicenseChanged;

        /// <summary>
        /// ToolMode license retrieval
        /// </summary>
        /// <param name="requestedFeatures"> The requested features. </param>
        /// <returns> The <see cref="ILicenseInfo"/>. </returns>
        private ILicenseInfo GetLicenseToolMode(IFeatureSet requestedFeatures)
        {
            // No timeout: a caller blocks here until HeartBeatTool has finished its first pass,
            // successful or not.
            this.m_ToolModeWaitEvent.WaitOne();
            s_Logger.Info("GetLicenseToolMode");

            // Only used for the fallback license when no usable server information exists.
            var localHostName = System.Net.Dns.GetHostName();

            LicenseInfo licenseInfo = null;
            lock (this.m_CacheSync)
            {
                // Both totals and server information are needed; if either is missing or the last
                // poll failed, the fallback below reports UnknownError.
                if (this.m_ManagementInformation != null && this.m_ManagementInformation.LicenseTotal != null && this.m_ManagementInformation.ServerInformation != null)
                {
                    LicenseFlagAssignments licenseAssignedFeatures = new LicenseFlagAssignments();
                    // A feature is granted in full or not at all, compared against the total
                    // alone. Example: total 3, requested 2, so 2 are assigned; total 1, requested
                    // 2, so the feature is left out.
                    foreach (String featureId in requestedFeatures.LicenseIds)
                    {
                        if (this.m_ManagementInformation.LicenseTotal[featureId] >= requestedFeatures[featureId])
                        {
                            licenseAssignedFeatures[featureId] = requestedFeatures[featureId];
                        }
                    }

                    Version licenseServerVersion;
                    // A version string that cannot be parsed becomes an empty Version instead of
                    // failing the request.
                    if (!LicenseUtilities.TryGetVersion(this.m_ManagementInformation.ServerInformation.LicenseServerVersion, out licenseServerVersion))
                    {
                        licenseServerVersion = new Version();
                    }

                    licenseInfo = new LicenseInfo(
                        this.m_ManagementInformation.ServerInformation.ComputerName,
                        this.m_ManagementInformation.ServerInformation.SerialNo,
                        this.m_ManagementInformation.ServerInformation.ExpirationDate,
                        this.m_ManagementInformation.ServerInformation.LicenseError,
                        this.m_ManagementInformation.ServerInformation.Mode,
                        licenseAssignedFeatures,
                        new LicenseFlagAssignments(),
                        licenseServerVersion);
                }
                else
                {
                    // Fallback license: the local host name, UnknownError, standard mode and the
                    // product's own version.
                    licenseInfo = new LicenseInfo(
                        localHostName,
                        LicenseError.UnknownError,
                        LicenseMode.Standard,
                        LicenseUtilities.CurrentProductVersion);
                }
            }

            return licenseInfo;
        }

        /// <summary>
        /// Caches the result.
        /// Fires a license changed event if the result is different from the one
        /// stored in the cache.
        /// </summary>
        /// <param name="command">The command that resulted in the result.</param>
        /// <param name="result">The result.</param>
        private void UpdateCache(RequestLicenseCommand command, RequestLicenseResult result)
        {
            // A null command or result leaves the cache untouched and raises no event.
            if (command == null)
            {
                s_Logger.Warn("Skipping update of license cache because of empty command");
                return;
            }

            if (result == null)
            {
                s_Logger.Warn("Skipping update of license cache because of empty result");
                return;
            }

            var fireChanged = false;
            RequestLicenseResult cacheContent;
            // Compare and store happen under one lock so two threads with results for the same
            // command cannot both see the old value.
            lock (this.m_CacheSync)
            {
                // An equal cached result changes nothing and raises no event; a different one
                // replaces it and marks a change.
                if (this.m_LicenseCache.TryGetValue(command, out cacheContent))
                {
                    //// cached -> compare
                    if (!cacheContent.Equals(result))
                    {
                        fireChanged = true;
                        this.m_LicenseCache[command] = result;
                    }
                }
                else
                {
                    //// not cached -> store and fire event
                    this.m_LicenseCache[command] = result;
                    fireChanged = true;
                }
            }

            // The event is raised after the lock is released, so handlers run without holding
            // m_CacheSync and do not block other threads.
            if (fireChanged)
            {
                // The event carries the consumer from the command and the new license info.
                this.OnLicenseChanged(new LicenseChangedEventArgs(command.ConsumerId, result.LicenseInfo));
            }
        }

        /// <summary>
        /// Checks the license.
        /// </summary>
        /// <param name="service">The service.</param>
        private void CheckLicense(ILicenseService service)
        {
            //// Invalidating the cache and checking only known features for changes
            //// would be more elegant but requires detailed knowledge about the
            //// implementation of the server logic.

            //// Copy keys because we modify the entries in the cache during iteration
            IEnumerable<RequestLicenseCommand> commands;
            // The keys are copied under the lock because UpdateCache changes the dictionary, and
            // changing a Dictionary while enumerating it throws. Commands added after the copy are
            // checked on the next beat.
            lock (this.m_CacheSync)
            {
                commands = new List<RequestLicenseCommand>(this.m_LicenseCache.Keys);
            }

            // Used to build a faulted license when the service call throws a LicenseException.
            var localHostName = System.Net.Dns.GetHostName();

            foreach (var command in commands)
            {
                RequestLicenseResult result = null;

                try
                {
                    // Only LicenseException is turned into a faulted result, so the failure is
                    // cached and announced like any other change. Other exceptions leave the
                    // method and skip the remaining commands.
                    try
                    {
                        s_Logger.Info("Hearbeat Request License");
                        result =
                            service.RequestLicense(
                                new XmlSerializationAdapter<RequestLicenseCommand>(command))
                                .DataObject;
                    }
                    catch (LicenseException exception)
                    {
                        s_Logger.Error(
                            "Failed to retrieve client license - is your local service running?", exception);
                        var licenseInfo = exception.ToFaultedLicenseInfo(localHostName, LicenseMode.Standard);
                        result = new RequestLicenseResult(licenseInfo, command.ConsumerId);
                    }
                }
                finally
                {
                    // Runs even when another exception type is leaving the method; result is then
                    // null and only a warning is written. A null DataObject also ends up here.
                    if (result != null)
                    {
                        this.UpdateCache(command, result);
                    }
                    else
                    {
                        s_Logger.Warn(
                            "Null reference for the license result therefore we skip cache modifications.");
                    }
                }
            }
        }

        /// <summary>
        /// Called when license changed event fires.
        /// </summary>
        /// <param name="args">The <see cref="Mivotor.Chromeleon.Common.LicenseManagement.LicenseChangedEventArgs"/> instance containing the event data.</param>
        private void OnLicenseChanged(LicenseChangedEventArgs args)
        {
            // After Dispose no event is raised, even for results still arriving from pool tasks.
            if (!this.m_Disposed)
            {
                string identifierType = string.Empty;
                string identifierString = string.Empty;

                // The identifier strings only feed the log lines; args without a user id are still
                // passed on unchanged.
                if (args != null && args.UserIdentification != null)
                {
                    identifierString = args.UserIdentification.Id.ToString();
                    identifierType = args.UserIdentification.Type.ToString();
                }

                // Copying the delegate to a local means a handler removed between the null check
                // and the call cannot cause a NullReferenceException. Handlers run on whichever
                // thread found the change: the heartbeat thread, a pool task or the caller.
                EventHandler<LicenseChangedEventArgs> handler = this.LicenseChanged;
                if (handler != null)
                {
                    s_Logger.InfoFormat("License changed event fired - ID: {0}, {1}",
                        identifierString, identifierType);
                    handler(this, args);
                }
                else
                {
                    s_Logger.InfoFormat("No handler for license changed event - ID: {0}, {1}",
                        identifierString, identifierType);
                }
            }
        }

        /// <summary>
        /// Heartbeats this thread.
        /// </summary>
        private void HeartBeat()
        {
            s_Logger.InfoFormat("Client heart beat thread started: {0}", this.m_ClientId);

            // HeartBeatThread gets its own proxy to avoid additional locking.
            var proxy = new LicenseProxy(TimeSpan.FromSeconds(ClientOperationTimeoutSeconds));

            // Waits first and checks afterwards, so the first check comes 60 s after start;
            // WaitOne returns true once Dispose sets the exit event, ending the loop.
            while (!this.m_HeartBeatExitEvent.WaitOne(HeartBeatIntervalMilliseconds, false))
            {
                try
                {
                    s_Logger.InfoFormat("Heart Beat: {0}", this.m_ClientId);
                    this.CheckLicense(proxy);
                }
                catch (ThreadAbortException)
                {
                    s_Logger.Warn("License client heartbeat thread was aborted");
                }
            }
        }

        /// <summary>
        /// Checks the license tool mode.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <returns>The result</returns>
        private static LicenseManagementInformation CheckLicenseToolMode(ILicenseService service)
        {
            LicenseManagementInformation result = null;

            try
            {
                // Asks for both the per-feature totals and the server information, the two parts
                // GetLicenseToolMode needs.
                var requestLicenseInformation = new LicenseManagementInformationRequest()
                {
                    RequestLicenseTotal = true,
                    RequestServerInformation = true
                };
                result = service.GetInformation(new XmlSerializationAdapter<LicenseManagementInformationRequest>(requestLicenseInformation)).DataObject;
            }
            catch (LicenseException exception)
            {
                // A failure is only logged; null is returned, and HeartBeatTool and
                // GetLicenseToolMode treat that as "no information".
                s_Logger.Error(exception);
            }

            return result;
        }
        
        /// <summary>
        /// Heart beat tool mode thread
        /// </summary>
        private void HeartBeatTool()
        {
            s_Logger.InfoFormat("Client heart beat thread started (tool): {0}", this.m_ClientId);

            // HeartBeatThread gets its own proxy to avoid additional locking.
            var proxy = new LicenseProxy();
            bool licenseChanged;

            // A do-while loop, so the first poll runs immediately and can release
            // m_ToolModeWaitEvent, unlike HeartBeat, which waits a full interval first.
            do
            {
                try
                {
                    s_Logger.InfoFormat("Heart Beat (tool): {0}", this.m_ClientId);

                    var result = CheckLicenseToolMode(proxy);
                    var currentLicenseInfos = new Dictionary<LicenseUserIdentification, ILicenseInfo>();
                    lock (this.m_CacheSync)
                    {
                        // Later passes compare the new poll with the stored one; the first pass
                        // only stores it and opens m_ToolModeWaitEvent.
                        if (this.m_ToolModeInitialized)
                        {
                            if (result != null && this.m_ManagementInformation != null)
                            {
                                if (result.LicenseTotal != null && this.m_ManagementInformation.LicenseTotal != null)
                                {
                                    // Only known feature ids are compared; any differing total
                                    // counts as a change. Example: feature A had total 2 and now
                                    // has 3, so licenseChanged is true.
                                    licenseChanged = LicenseFeatures.GetKnownFeatureIds().Any(knownFeatureId => result.LicenseTotal[knownFeatureId] != this.m_ManagementInformation.LicenseTotal[knownFeatureId]);
                                }
                                else
                                {
                                    // Here at least one side lacks totals; it counts as a change
                                    // unless both lack them.
                                    licenseChanged = result.LicenseTotal != null || this.m_ManagementInformation.LicenseTotal != null;
                                }
                            }
                            else
                            {
                                // Here at least one snapshot is null, from a failed poll; it
                                // counts as a change unless both are null.
                                licenseChanged = result != null || this.m_ManagementInformation != null;
                            }

                            // Stored even when nothing changed, so new server information with
                            // equal totals is kept without raising events.
                            this.m_ManagementInformation = result;
                            if (licenseChanged)
                            {
                                // Keys are copied before iterating. GetLicenseToolMode takes
                                // m_CacheSync again, which Monitor allows on the same thread, and
                                // its wait event is already set by now.
                                foreach (var requestId in this.m_ToolModeRequests.Keys.ToList())
                                {
                                    IFeatureSet requestedFeature;
                                    if (this.m_ToolModeRequests.TryGetValue(requestId, out requestedFeature))
                                    {
                                        var licenseInfo = this.GetLicenseToolMode(requestedFeature);
                                        currentLicenseInfos.Add(requestId, licenseInfo);
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.m_ManagementInformation = result;
                            this.m_ToolModeInitialized = true;
                            this.m_ToolModeWaitEvent.Set();
                        }
                    }

                    // Events are raised after the lock is released, one per remembered consumer.
                    // Example: two consumers registered and one total changed, so two
                    // LicenseChanged events.
                    foreach (var currentLicenseInfo in currentLicenseInfos)
                    {
                        this.OnLicenseChanged(new LicenseChangedEventArgs(currentLicenseInfo.Key, currentLicenseInfo.Value));
                    }
                }
                catch (ThreadAbortException)
                {
                    s_Logger.Warn("License client heartbeat thread (tool) was aborted");
                }
            } while (!this.m_HeartBeatExitEvent.WaitOne(HeartBeatIntervalMilliseconds, false));
        }

        /// <summary>
        /// Gets the license.
        /// </summary>
        /// <param name="id">The consumer identification.</param>
        /// <param name="requestedFeatures">The requested capabilities.</param>
        /// <returns>The <see cref="ILicenseInfo"/>.</returns>
        public ILicenseInfo GetLicense(LicenseUserIdentification id, IFeatureSet requestedFeatures)
        {
            // Uses the cache when a matching entry exists.
            return this.GetLicense(id, requestedFeatures, false);
        }

        /// <summary>
        /// Gets the license.
        /// </summary>
        /// <param name="id">The consumer identification.</param>
        /// <param name="requestedFeatures">The requested capabilities.</param>
        /// <param name="forceUpdate">If set to <c>true</c> the cache is not used to deliver the license.</param>
        /// <returns>The <see cref="ILicenseInfo"/>.</returns>
        public ILicenseInfo GetLicense(LicenseUserIdentification id, IFeatureSet requestedFeatures, bool forceUpdate)
        {
            s_Logger.Info("GetLicense");
            
            RequestLicenseResult result = null;

            var localHostName = System.Net.Dns.GetHostName();
            // Client id, consumer id and features together decide whether a cached entry counts as
            // the same request.
            var command = new RequestLicenseCommand(this.m_ClientId, id, requestedFeatures);
            ILicenseInfo licenseInfo = null;
            try
            {
                // Tool mode skips the cache and the proxy. It records the request so later total
                // changes re-evaluate it, and returns before the heartbeat-start block below; that
                // thread already runs.
                if (this.m_ToolMode)
                {
                    lock (this.m_CacheSync)
                    {
                        this.m_ToolModeRequests[id] = requestedFeatures;
                    }

                    return this.GetLicenseToolMode(requestedFeatures);
                }

                if (!forceUpdate)
                {
                    lock (this.m_CacheSync)
                    {
                        //// get the key that's equivalent to our command
                        //// ... since commands are used as keys we can just
                        //// ask the cache for the corresponding result.

                        var request =
                           this.m_LicenseCache.Keys.FirstOrDefault(
                               cmd =>
                                   cmd.ConsumerId.Equals(id)
                                   && cmd.ClientId.Equals(this.m_ClientId));

                        if (request != null)
                        {
                            if (request.Equals(command))
                            {
                                result = this.m_LicenseCache[command];
                            }
                            else
                            {
                                //// request is stale because the requested features changed,
                                //// invalidate here
                                this.m_LicenseCache.Remove(request);
                            }
                        }
                    }
                }

                // Reached on a cache miss, a stale entry or forceUpdate; a forced request still
                // goes through UpdateCache, so a differing answer raises LicenseChanged.
                if (result == null)
                {
                    // The request runs on a pool task so the caller can stop waiting after 5
                    // seconds while the task goes on.
                    var task = Task<RequestLicenseResult>.Factory.StartNew(() =>
                    {
                        RequestLicenseResult res = null;

                        try
                        {
                            s_Logger.Info("Client Request License");
                            // Retrieve license info.
                            res = this.m_Proxy.RequestLicense(new XmlSerializationAdapter<RequestLicenseCommand>(command)).DataObject;
                        }
                        catch (LicenseException exception)
                        {
                            s_Logger.Error("Failed to retrieve client license - is your local service running?", exception);
                            licenseInfo = exception.ToFaultedLicenseInfo(localHostName, LicenseMode.Standard);
                            res = new RequestLicenseResult(licenseInfo, id);
                        }

                        // The task updates the cache even after the caller has given up. A real
                        // answer that differs from the interim entry replaces it and raises
                        // LicenseChanged, which is how late results reach consumers.
                        this.UpdateCache(command, res);
                        return res;
                    });

                    var waiter = TimeSpan.FromSeconds(5);

                    //// we might be running the server in the same process and the UI is likely
                    //// to block on the call to GetLicense.
                    //// ... adding a constant timeout of only 5s

                    if (task.Wait(waiter))
                    {
                        result = task.Result;
                    }
                    else
                    {
                        s_Logger.Warn("License request takes too long, returning demo license for the meantime");

                        // The interim license grants every requested feature, with mode Interim,
                        // no error, serial 0 and no expiry date. It is cached, so the heartbeat
                        // also re-requests it.
                        LicenseFlagAssignments licenseAssignedFeatures = new LicenseFlagAssignments(command.RequestedFeatures);
                        LicenseFlagAssignments licenseUnassignedFeatures = new LicenseFlagAssignments();
                        LicenseInfo grantedLicenseInfo = new LicenseInfo(
                            localHostName,
                            0L,
                            (DateTimeOffset?)null,
                            LicenseError.None,
                            LicenseMode.Interim,
                            licenseUnassignedFeatures,
                            licenseAssignedFeatures,
                            LicenseUtilities.CurrentProductVersion);
                        result = new RequestLicenseResult(grantedLicenseInfo, command.ConsumerId);
                        this.UpdateCache(command, result);
                    }

                    licenseInfo = result.LicenseInfo;
                }
                else
                {
                    licenseInfo = result.LicenseInfo;
                }
            }
            catch (LicenseException exception)
            {
                s_Logger.Error("Failed to retrieve client license", exception);

                licenseInfo = exception.ToFaultedLicenseInfo(localHostName, LicenseMode.Standard);
                lock (this.m_CacheSync)
                {
                    this.m_LicenseCache[command] = new RequestLicenseResult(licenseInfo, id);
                }
            }

            // Normal mode starts the heartbeat after the first GetLicense; the flag is checked
            // under the lock, so concurrent first calls start it only once.
            lock (this.m_CacheSync)
            {
                if (!this.m_HeartBeatStarted)
                {
                    this.m_HeartBeatThread.Start();
                    this.m_HeartBeatStarted = true;
                }
            }

            return licenseInfo;
        }

        /// <summary>
        /// Gets the license information.
        /// </summary>
        /// <param name="which">Which informatioin shall be retrieved.</param>
        /// <returns>Management information about the license server..</returns>
        public LicenseManagementInformation GetInformation(LicenseManagementInformationRequest which)
        {
            try
            {
                s_Logger.Info("GetInformation");
                // Goes straight to the service on every call; nothing is cached here.
                return this.m_Proxy.GetInformation(new XmlSerializationAdapter<LicenseManagementInformationRequest>(which)).DataObject;
            }
            catch (LicenseException exception)
            {
                // Unlike GetLicense there is no fallback result; the exception is logged and
                // passed on to the caller.
                s_Logger.Error("GetInformation failed", exception);
                throw;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Nothing is left for a finalizer to do once Dispose has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // A second Dispose does nothing.
            if (!this.m_Disposed)
            {
                if (disposing)
                {
                    s_Logger.Info("License client disposing");

                    // Tells the heartbeat loop to stop without joining the thread, so a pass in
                    // progress may still finish.
                    this.m_HeartBeatExitEvent.Set();

                    // Unsubscribe runs on a pool thread so Dispose is not held for the full proxy
                    // timeout; if it fails, m_ProxyDisposedEvent is never set.
                    ThreadPool.QueueUserWorkItem(call =>
                                                 {
                                                     try
                                                     {
                                                         var command = new UnsubscribeCommand(this.m_ClientId);

                                                         this.m_Proxy.Unsubscribe(
                                                             new XmlSerializationAdapter<UnsubscribeCommand>(command));

                                                         this.m_ProxyDisposedEvent.Set();
                                                     }
                                                     catch (Exception exception)
                                                     {
                                                         s_Logger.Warn(
                                                             "Failed to unsubscribe - this is a pity but not a real problem",
                                                             exception);
                                                     }
                                                 });

                    // Waits at most 500 ms for the unsubscribe; after that Dispose goes on whether
                    // or not it finished.
                    this.m_ProxyDisposedEvent.WaitOne(500);

                    s_Logger.Info("License client disposed");
                }

                // From here on OnLicenseChanged stays silent, including for pool tasks that finish
                // later.
                this.m_Disposed = true;
            }
        }
    }
}
