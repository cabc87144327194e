/*
 * Serves license requests from client processes by sharing a hardware dongle's per-feature license
 * counts between a fixed pool, held by configured users, and a floating pool made of whatever the
 * fixed assignments leave over. Each public ILicenseService call reads State and then either runs
 * the private master logic here, forwards the call to another license server through the proxy
 * module, or answers from the NFP module when no such server is reachable. Pools, client
 * subscriptions, configuration and the proxy cache are shared by service calls, timers and the
 * CheckState and PollProxy threads, so every access goes through the reentrant m_ManagerSync
 * monitor. Configuration is saved to XML a couple of seconds after each change, and a
 * discovery-server master keeps an encrypted copy of its last good dongle license so it can fall
 * back to a grace-period license when the dongle disappears.
 */
using Mivotor.Chromeleon.Common.LicenseManagement.Commands;
using Mivotor.Chromeleon.Common.LicenseManagement.Utilities;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Serialization;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Xml;
using Timer = System.Timers.Timer;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// The public interface methods near the end are the service entry points. The private
    /// overloads with the same names hold the master-side logic and are reached only while State is
    /// Master; Proxy state only reads or updates m_ProxyCache locally.
    /// </summary>
    internal class LicenseManager : ILicenseService
    {
        /// <summary>
        /// Root element of every diagnostics document. MergeLocalProxyDiagnostics looks the root up
        /// by this name in documents returned by another server, so both sides must use the same
        /// name or the local proxy section is not appended.
        /// </summary>
        private const string DiagnosticNode = "Diagnostics";
        /// <summary>
        /// Doubles as the boolean key in the saved configuration file and as the element name of
        /// the install-mode value in the General diagnostics section.
        /// </summary>
        private const string InstallModeId = "InstallMode";
        /// <summary>
        /// Key of the serialized LicenseConfigurationDictionary in the configuration file;
        /// ReadConfiguration and WriteConfiguration must use the same key.
        /// </summary>
        private const string ConfigurationId = "LicenseConfiguration";
        /// <summary>
        /// Key of the DongleFailureCache object inside the encrypted cache document; shared by
        /// ReadDongleFailureCache and SaveDongleFailureCache.
        /// </summary>
        private const string DongleFailureCacheId = "DongleFailureCache";

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseManager));
        /// <summary>
        /// Guards only the static notification timestamps in NeedToCheck, which runs on thread-pool
        /// tasks outside m_ManagerSync.
        /// </summary>
        private static readonly object s_Lock = new object();
        /// <summary>
        /// Minimum spacing between two global-policy refreshes for expiry notifications; State
        /// getter calls can fire far more often than this.
        /// </summary>
        private static readonly TimeSpan s_GlobalPoliciesCheckInterval = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Static, so the throttling and the resend interval apply across every LicenseManager
        /// instance in the process, not per instance.
        /// </summary>
        private static DateTimeOffset? s_LastNotificationCheck;
        private static DateTimeOffset? s_LastNotificationSent;

        /// <summary>
        /// Delayed-save timer: RequestSaveConfiguration starts it and its handler stops it before
        /// writing, so several changes within 2 seconds produce one file write.
        /// </summary>
        private readonly Timer m_SaveTimer = new Timer(TimeSpan.FromSeconds(2).TotalMilliseconds);
        /// <summary>
        /// Every 30 seconds the dead-client collector drops subscriptions and proxy cache entries
        /// whose heartbeat is older than 300 seconds.
        /// </summary>
        private readonly Timer m_DeadClientCollector = new Timer(TimeSpan.FromSeconds(30).TotalMilliseconds);
        /// <summary>
        /// Grace before a lost dongle counts as a failure: started when the license core reports a
        /// disconnected dongle and stopped if it comes back within 120 seconds.
        /// </summary>
        private readonly Timer m_DongleFailureTimer = new Timer(TimeSpan.FromSeconds(120).TotalMilliseconds);
        /// <summary>
        /// Every 5 seconds local clients whose process id no longer exists are unsubscribed.
        /// </summary>
        private readonly Timer m_ProcessCheckTimer = new Timer(TimeSpan.FromSeconds(5).TotalMilliseconds);

        /// <summary>
        /// Checked only by the save-timer handler, so a save that is still pending when the object
        /// is disposed is dropped.
        /// </summary>
        private bool m_Disposed;
        /// <summary>
        /// Empty means "use the default"; the path properties fill these on first use, and only the
        /// injecting constructor sets the configuration path up front.
        /// </summary>
        private string m_DongleFailureCachePath = String.Empty;
        private string m_LicenseConfigurationPath = String.Empty;

        /// <summary>
        /// Monitor for all mutable instance state. Monitor locks are reentrant, so the many nested
        /// calls that lock again (RequestLicense into UpdateSessionInformation, ApplyConfiguration
        /// into the LicenseConfiguration property, and so on) do not deadlock on the same thread.
        /// </summary>
        private readonly object m_ManagerSync = new object();
        /// <summary>
        /// Per configured user: the fixed counts that user currently owns and which client process
        /// holds them. ApplyConfiguration and ForcePoolRefresh replace or rebuild it wholesale, and
        /// install-mode instrument assignment edits single counts in place.
        /// </summary>
        private Dictionary<LicenseUserIdentification, FixedPoolAssignment> m_FixedPool = new Dictionary<LicenseUserIdentification, FixedPoolAssignment>();
        /// <summary>
        /// Per feature: licenses available for floating grants, normally the dongle total minus the
        /// sum of fixed assignments. Install-mode instrument requests move counts from here into
        /// fixed assignments and back.
        /// </summary>
        private LicenseFlagAssignments m_FloatingPool = new LicenseFlagAssignments();
        /// <summary>
        /// Per feature: floating licenses currently granted to sessions. The code expects
        /// m_FloatingInUse never to exceed m_FloatingPool, and logs an error where a calculation
        /// would break that.
        /// </summary>
        private readonly LicenseFlagAssignments m_FloatingInUse = new LicenseFlagAssignments();
        private readonly ILicenseCore m_LicenseCore;
        /// <summary>
        /// Last good dongle license of this machine, encrypted on disk; used for the grace period
        /// after a dongle failure. Null when no cache exists or when it was written by another
        /// computer.
        /// </summary>
        private DongleFailureCache m_DongleFailureCache;
        /// <summary>
        /// Current license source for all pool calculations; assigning through the
        /// DongleLicenseInfo property rebuilds or clears the pools.
        /// </summary>
        private DongleLicenseInfo m_DongleLicenseInfo;
        /// <summary>
        /// Clients keyed by client id with their per-consumer sessions. An entry is created by the
        /// first RequestLicense from that client and removed by ReleaseLicenses.
        /// </summary>
        private readonly Dictionary<Guid, ClientInformation> m_ClientSubscription = new Dictionary<Guid, ClientInformation>();
        /// <summary>
        /// Released clients that still had instrument-controller or client-station sessions are
        /// kept here so GetFullLicenseInformation and diagnostics can show them as inactive; they
        /// hold no pool counts.
        /// </summary>
        private readonly Dictionary<Guid, ClientInformation> m_OfflineClientSubscription = new Dictionary<Guid, ClientInformation>();
        /// <summary>
        /// Set when the configured fixed assignments exceed the dongle totals; while set,
        /// RequestLicense grants nothing and reports TooManyFixedLicenses.
        /// </summary>
        private bool m_InsufficientDongleLicenses;
        private LicenseConfigurationDictionary m_LicenseConfigurationDict;
        private LicenseManagerNfp m_NfpModul;
        private LicenseProxy m_ProxyModul;
        /// <summary>
        /// Starts as Master; CheckState moves it to Proxy when no dongle, demo license or local
        /// discovery role is present, and failures in proxy calls move Proxy to Nfp.
        /// </summary>
        private ModuleState m_State = ModuleState.Master;
        /// <summary>
        /// Signalled only by Dispose so the PollProxy loop ends; otherwise the one-minute wait
        /// times out and the next round starts.
        /// </summary>
        private AutoResetEvent m_PollProxyIntervalEvent;
        /// <summary>
        /// Reset while Master so the poll thread blocks after its current round, set in Proxy or
        /// Nfp state so it runs.
        /// </summary>
        private ManualResetEvent m_PollProxyPauseEvent;
        /// <summary>
        /// Last command and remote result per client and consumer, filled in every state by the
        /// public RequestLicense. In Proxy state it answers repeated identical requests locally,
        /// and PollProxy replays its commands as one bulk request every minute to keep the remote
        /// sessions alive.
        /// </summary>
        private Dictionary<CachedProxyKey, CachedProxyValue> m_ProxyCache = new Dictionary<CachedProxyKey, CachedProxyValue>();
        /// <summary>
        /// Created in Initialize but started only on the first switch away from Master in the State
        /// setter.
        /// </summary>
        private Thread m_PollProxyThread;
        /// <summary>
        /// Defaults to true when the configuration file has no value; ReadConfiguration and
        /// ChangeServerConfiguration overwrite it, and it decides whether instrument-controller
        /// requests may resize their fixed assignments.
        /// </summary>
        private bool m_InstallMode = true;
        /// <summary>
        /// Only the injecting constructor can turn this off; when off, a missing dongle never
        /// switches to the grace-period license.
        /// </summary>
        private readonly bool m_SupportDongleGracePeriod = true;

        /// <summary>
        /// Uses the real LicenseCore and the default configuration path under
        /// LicenseConstants.LicenseConfigurationStore.
        /// </summary>
        public LicenseManager()
        {
            m_LicenseCore = new LicenseCore();
            Initialize();
        }

        /// <summary>
        /// Variant for injecting the core and the file location; the dongle failure cache path
        /// still uses the default store.
        /// </summary>
        public LicenseManager(ILicenseCore licenseCore, string configurationPath, bool supportDongleGracePeriod = true)
        {
            // A null or empty path is rejected because the path property would otherwise silently
            // fall back to the default store.
            if (String.IsNullOrEmpty(configurationPath))
                throw new ArgumentException("configurationPath");

            // Must be set before Initialize, which reads it to decide on the grace-period start.
            m_SupportDongleGracePeriod = supportDongleGracePeriod;
            m_LicenseCore = licenseCore;
            m_LicenseConfigurationPath = configurationPath;
            Initialize();
        }

        /// <summary>
        /// Dictionary key for m_ProxyCache with value equality over client id and consumer id. Both
        /// properties are only set in the constructor, so the hash stays stable while the key sits
        /// in a dictionary.
        /// </summary>
        private class CachedProxyKey
        {
            public CachedProxyKey(Guid clientId, LicenseUserIdentification consumerId)
            {
                ClientId = clientId;
                ConsumerId = consumerId;
            }

            public LicenseUserIdentification ConsumerId { get; private set; }
            public Guid ClientId { get; private set; }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                CachedProxyKey other = obj as CachedProxyKey;
                if (other == null)
                    return false;

                // Equality of ConsumerId relies on LicenseUserIdentification.Equals; two keys with
                // the same client and consumer select the same cache entry.
                if (!other.ClientId.Equals(ClientId) || !other.ConsumerId.Equals(ConsumerId))
                    return false;

                return true;
            }

            /// <summary>
            /// XOR of both hashes: keys that are Equals give equal hashes, as Dictionary requires.
            /// </summary>
            public override int GetHashCode()
            {
                // ReSharper disable once NonReadonlyMemberInGetHashCode
                return ConsumerId.GetHashCode() ^ ClientId.GetHashCode();
            }
        }

        /// <summary>
        /// One proxy cache entry; Result is null until a remote answer arrives or after the command
        /// changed, which tells callers to ask the remote server again.
        /// </summary>
        private class CachedProxyValue
        {
            public CachedProxyValue(RequestLicenseCommand command, RequestLicenseResult result)
            {
                Command = command;
                Result = result;
                // Local time, compared against DateTime.Now by the dead-client collector; an entry
                // not refreshed for 300 seconds is removed and its client unsubscribed.
                HeartbeatTimeStamp = DateTime.Now;
            }

            public DateTime HeartbeatTimeStamp { get; set; }
            public RequestLicenseCommand Command { get; set; }
            public RequestLicenseResult Result { get; set; }
        }

        /// <summary>
        /// Fixed assignments of one configured user plus who holds them. LicenseInUse makes the
        /// fixed set exclusive: while one client process holds it, RequestLicense does not hand it
        /// to another session.
        /// </summary>
        private class FixedPoolAssignment
        {
            public FixedPoolAssignment()
            {
                LicenseInUse = false;
                Assignments = new LicenseFlagAssignments();
            }

            /// <summary>
            /// Keeps the passed object as its Assignments, so every caller hands in a freshly
            /// constructed LicenseFlagAssignments to avoid sharing counts with a configuration
            /// entry.
            /// </summary>
            public FixedPoolAssignment(LicenseFlagAssignments assignments)
            {
                LicenseInUse = false;
                Assignments = assignments;
            }

            public LicenseFlagAssignments Assignments { get; private set; }

            public bool LicenseInUse { get; private set; }

            public int ProcessId { get; private set; }

            public Guid ClientId { get; private set; }

            /// <summary>
            /// Records the holder; RequestLicense later compares ClientId and ProcessId with a new
            /// instrument-controller request to detect a holder that never unsubscribed.
            /// </summary>
            public void SetLicenseUsage(int processId, Guid clientId)
            {
                ProcessId = processId;
                ClientId = clientId;
                LicenseInUse = true;
            }

            /// <summary>
            /// Called from ReleaseLicenses; resets the holder to process 0 and Guid.Empty so the
            /// next request can claim the fixed set.
            /// </summary>
            public void ClearLicenseUsage()
            {
                ProcessId = 0;
                ClientId = Guid.Empty;
                LicenseInUse = false;
            }
        }

        /// <summary>
        /// Used in Proxy state: the remote server's diagnostics XML gets a Proxy Cache section
        /// describing this server's cache appended to its root. On any parse or build error the
        /// exception text is returned in place of XML, so consumers of the diagnostics string must
        /// accept either form.
        /// </summary>
        private string MergeLocalProxyDiagnostics(string diagnostics)
        {
            lock (m_ManagerSync)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // No resolver means the remote document is parsed without fetching external
                    // DTDs or entities.
                    doc.XmlResolver = null;
                    doc.LoadXml(diagnostics);

                    // If the remote document has another root, the section is not added and the
                    // document is returned re-serialized but otherwise unchanged.
                    XmlNode diagNode = doc.SelectSingleNode($"/{DiagnosticNode}");
                    if (diagNode != null)
                    {
                        CreateProxyCacheDiagnostics(diagNode);
                    }

                    return doc.InnerXml;
                }
                catch (Exception ex)
                {
                    return ex.ToString();
                }
            }
        }

        /// <summary>
        /// Builds an element named id with a single Value attribute. Feature ids and other ids
        /// become element names, so each must be a valid XML name; XmlDocument throws for invalid
        /// names, and the callers then return the exception text instead of a document.
        /// </summary>
        private static XmlElement CreateDiagnosticNode(XmlDocument doc, string id, string value)
        {
            // Element names come from ids while values go through a text node, so values with XML
            // special characters are escaped rather than breaking the document.
            XmlElement element = doc.CreateElement(id);
            XmlAttribute attribute = doc.CreateAttribute("Value");
            attribute.AppendChild(doc.CreateTextNode(value));
            element.Attributes.Append(attribute);
            return element;
        }

        /// <summary>
        /// Writes one element per known feature with Pool, InUse and Available attributes, where
        /// Available is Pool minus InUse; for example a pool of 5 with 2 in use shows Available 3.
        /// </summary>
        private void CreateFloatingPoolDiagnostics(XmlNode diagnostics)
        {
            // OwnerDocument is null only when the node is itself a document; then nothing is
            // added.
            XmlDocument owner = diagnostics.OwnerDocument;
            if (owner != null)
            {
                var section = CreateDiagnosticNode(owner, "Section", "Floating Pool");
                diagnostics.AppendChild(section);

                foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                {
                    var feature = owner.CreateElement(featureId);

                    var totalAttribute = owner.CreateAttribute("Pool");
                    feature.Attributes.Append(totalAttribute);

                    var inUseAttribute = owner.CreateAttribute("InUse");
                    feature.Attributes.Append(inUseAttribute);

                    var availableAttribute = owner.CreateAttribute("Available");
                    feature.Attributes.Append(availableAttribute);

                    // Each lookup uses the feature id as indexer key, so features without an entry
                    // report whatever default the flag-assignment type returns for an unknown id.
                    totalAttribute.AppendChild(owner.CreateTextNode(m_FloatingPool[featureId].ToString()));
                    inUseAttribute.AppendChild(owner.CreateTextNode(m_FloatingInUse[featureId].ToString()));
                    availableAttribute.AppendChild(owner.CreateTextNode((m_FloatingPool[featureId] - m_FloatingInUse[featureId]).ToString()));
                    section.AppendChild(feature);
                }
            }
        }

        /// <summary>
        /// One Definition element per fixed-pool user, with the holder flag and that user's fixed
        /// count for every known feature.
        /// </summary>
        private void CreateFixedPoolDiagnostics(XmlNode diagnostics)
        {
            XmlDocument owner = diagnostics.OwnerDocument;
            if (owner != null)
            {
                var section = CreateDiagnosticNode(owner, "Section", "Fixed Pool");
                diagnostics.AppendChild(section);

                foreach (var pair in m_FixedPool)
                {
                    var assignment = owner.CreateElement("Definition");
                    assignment.AppendChild(CreateDiagnosticNode(owner, "User", pair.Key.ToString()));
                    assignment.AppendChild(CreateDiagnosticNode(owner, "InUse", pair.Value.LicenseInUse.ToString()));

                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                    {
                        var feature = CreateDiagnosticNode(owner, featureId, pair.Value.Assignments[featureId].ToString());
                        assignment.AppendChild(feature);
                    }

                    section.AppendChild(assignment);
                }
            }
        }

        /// <summary>
        /// General state: current module state, install mode, the insufficient-license flag and
        /// whether the dead-client timer is running.
        /// </summary>
        private void CreateGeneralDiagnostics(XmlNode diagnostics)
        {
            XmlDocument owner = diagnostics.OwnerDocument;
            if (owner != null)
            {

                var section = CreateDiagnosticNode(owner, "Section", "General");
                diagnostics.AppendChild(section);

                section.AppendChild(CreateDiagnosticNode(owner, "ServerState", m_State.ToString()));
                section.AppendChild(CreateDiagnosticNode(owner, InstallModeId, m_InstallMode.ToString()));
                section.AppendChild(CreateDiagnosticNode(owner, "InsufficientDongleLicenses", m_InsufficientDongleLicenses.ToString()));
                section.AppendChild(CreateDiagnosticNode(owner, "DeadClientCollectorRunning", m_DeadClientCollector.Enabled.ToString()));
            }
        }

        /// <summary>
        /// Dumps the saved configuration entries with their fixed and floating counts; LastUsed is
        /// converted to local time for display.
        /// </summary>
        private void CreateConfigurationDiagnostics(XmlNode diagnostics)
        {
            XmlDocument owner = diagnostics.OwnerDocument;
            if (owner != null)
            {
                var section = CreateDiagnosticNode(owner, "Section", "License Configuration");
                diagnostics.AppendChild(section);

                foreach (var configurationPair in LicenseConfiguration)
                {
                    var configuration = owner.CreateElement("ConfigurationEntry");
                    configuration.AppendChild(CreateDiagnosticNode(owner, "User", configurationPair.Key.ToString()));
                    configuration.AppendChild(CreateDiagnosticNode(owner, "LastUsed", configurationPair.Value.LastUsed.ToLocalTime().ToString()));
                    configuration.AppendChild(CreateDiagnosticNode(owner, "Comment", configurationPair.Value.Comment));

                    var fixedLicenses = owner.CreateElement("FixedLicenses");
                    configuration.AppendChild(fixedLicenses);

                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                    {
                        var fixedLicense = CreateDiagnosticNode(owner, featureId, configurationPair.Value.FixLicenses[featureId].ToString());
                        fixedLicenses.AppendChild(fixedLicense);
                    }

                    var floatingLicenses = owner.CreateElement("FloatingLicenses");
                    configuration.AppendChild(floatingLicenses);

                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                    {
                        var floatingLicense = CreateDiagnosticNode(owner, featureId, configurationPair.Value.FloatingLicenses[featureId].ToString());
                        floatingLicenses.AppendChild(floatingLicense);
                    }

                    section.AppendChild(configuration);
                }
            }
        }

        /// <summary>
        /// Describes every proxy cache entry, including the cached command and, when present, the
        /// remote result with its license info and granted counts.
        /// </summary>
        private void CreateProxyCacheDiagnostics(XmlNode diagnostics)
        {
            XmlDocument owner = diagnostics.OwnerDocument;
            if (owner != null)
            {
                var section = CreateDiagnosticNode(owner, "Section", "Proxy Cache");
                diagnostics.AppendChild(section);

                // The host name tells which server wrote this section once it is merged into
                // another server's diagnostics.
                section.AppendChild(CreateDiagnosticNode(owner, "Computer", Dns.GetHostName()));

                foreach (var cache in m_ProxyCache)
                {
                    var entry = owner.CreateElement("CacheEntry");
                    var key = owner.CreateElement("CacheKey");
                    var value = owner.CreateElement("CacheValue");
                    entry.AppendChild(key);
                    entry.AppendChild(value);

                    key.AppendChild(CreateDiagnosticNode(owner, "ClientId", cache.Key.ClientId.ToString()));
                    key.AppendChild(CreateDiagnosticNode(owner, "ConsumerId", cache.Key.ConsumerId.ToString()));

                    value.AppendChild(CreateDiagnosticNode(owner, "HeartbeatTimeStamp", cache.Value.HeartbeatTimeStamp.ToString()));

                    var command = owner.CreateElement("RequestCommand");
                    value.AppendChild(command);

                    command.AppendChild(CreateDiagnosticNode(owner, "ClientId", cache.Value.Command.ClientId.ToString()));
                    command.AppendChild(CreateDiagnosticNode(owner, "ConsumerId", cache.Value.Command.ConsumerId.ToString()));
                    command.AppendChild(CreateDiagnosticNode(owner, "ComputerName", cache.Value.Command.ComputerName));
                    command.AppendChild(CreateDiagnosticNode(owner, "ProcessId", cache.Value.Command.ProcessId.ToString()));

                    var requestedFeatures = owner.CreateElement("RequestedFeatures");
                    command.AppendChild(requestedFeatures);

                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                    {
                        var requestedFeature = CreateDiagnosticNode(owner, featureId, cache.Value.Command.RequestedFeatures[featureId].ToString());
                        requestedFeatures.AppendChild(requestedFeature);
                    }

                    // Result is null while a changed or new command has not yet been answered, so
                    // such entries show only the command.
                    if (cache.Value.Result != null)
                    {
                        var result = owner.CreateElement("RequestResult");
                        value.AppendChild(result);

                        result.AppendChild(CreateDiagnosticNode(owner, "LicenseProviderId", cache.Value.Result.LicenseProviderId.ToString()));
                        // Only set for instrument-controller requests whose computer matches a
                        // configured client station.
                        if (cache.Value.Result.InstrumentControllerClientLicense != null)
                        {
                            var icsLicense = owner.CreateElement("InstrumentControllerClientLicense");
                            result.AppendChild(icsLicense);
                            foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                            {
                                var license = CreateDiagnosticNode(owner, featureId, cache.Value.Result.InstrumentControllerClientLicense[featureId].ToString());
                                icsLicense.AppendChild(license);
                            }
                        }

                        var licenseInfo = owner.CreateElement("LicenseInfo");
                        result.AppendChild(licenseInfo);

                        licenseInfo.AppendChild(CreateDiagnosticNode(owner, "CanExpire", cache.Value.Result.LicenseInfo.CanExpire.ToString()));
                        // A missing expiration date is written as an empty value rather than
                        // omitted, so every entry has the same shape.
                        licenseInfo.AppendChild(CreateDiagnosticNode(owner, "ExpirationDate", cache.Value.Result.LicenseInfo.ExpirationDate.HasValue ? cache.Value.Result.LicenseInfo.ExpirationDate.ToString() : string.Empty));
                        licenseInfo.AppendChild(CreateDiagnosticNode(owner, "Expired", cache.Value.Result.LicenseInfo.Expired.ToString()));
                        licenseInfo.AppendChild(CreateDiagnosticNode(owner, "LicenseError", cache.Value.Result.LicenseInfo.LicenseError.ToString()));
                        licenseInfo.AppendChild(CreateDiagnosticNode(owner, "LicenseServer", !String.IsNullOrEmpty(cache.Value.Result.LicenseInfo.LicenseServer) ? cache.Value.Result.LicenseInfo.LicenseServer : string.Empty));
                        licenseInfo.AppendChild(CreateDiagnosticNode(owner, "Mode", cache.Value.Result.LicenseInfo.Mode.ToString()));

                        var grantedFixed = owner.CreateElement("GrantedFixedLicenses");
                        licenseInfo.AppendChild(grantedFixed);

                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            var grantedFix = CreateDiagnosticNode(owner, featureId, cache.Value.Result.LicenseInfo.GrantedFixedLicense[featureId].ToString());
                            grantedFixed.AppendChild(grantedFix);
                        }

                        var grantedFloating = owner.CreateElement("GrantedFloatingLicenses");
                        licenseInfo.AppendChild(grantedFloating);

                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            var grantedFloat = CreateDiagnosticNode(owner, featureId, cache.Value.Result.LicenseInfo.GrantedFloatingLicense[featureId].ToString());
                            grantedFloating.AppendChild(grantedFloat);
                        }
                    }

                    section.AppendChild(entry);
                }
            }
        }

        /// <summary>
        /// Static and parameterised so the same layout serves both the online and the offline
        /// subscription dictionaries.
        /// </summary>
        private static void CreateSubscriptionDiagnostics(XmlNode diagnostics, string sectionName, IEnumerable<KeyValuePair<Guid, ClientInformation>> subscriptions)
        {
            XmlDocument owner = diagnostics.OwnerDocument;
            if (owner != null)
            {
                var section = CreateDiagnosticNode(owner, "Section", sectionName);
                diagnostics.AppendChild(section);

                foreach (var subscription in subscriptions)
                {
                    var client = owner.CreateElement("Subscription");
                    section.AppendChild(client);

                    client.AppendChild(CreateDiagnosticNode(owner, "ClientId", subscription.Key.ToString()));
                    // Null or empty computer names are written as an empty string so
                    // CreateDiagnosticNode never receives null.
                    client.AppendChild(CreateDiagnosticNode(owner, "Computername", String.IsNullOrEmpty(subscription.Value.ComputerName) ? String.Empty : subscription.Value.ComputerName));
                    client.AppendChild(CreateDiagnosticNode(owner, "HasSessions", subscription.Value.HasSessions.ToString()));
                    client.AppendChild(CreateDiagnosticNode(owner, "ProcessId", subscription.Value.ProcessId.ToString()));
                    client.AppendChild(CreateDiagnosticNode(owner, "HeartbeatTimeStamp", subscription.Value.HeartbeatTimeStamp.ToString()));

                    var sessions = owner.CreateElement("Sessions");
                    client.AppendChild(sessions);

                    foreach (var session in subscription.Value.Sessions)
                    {
                        var s = owner.CreateElement("Session");
                        sessions.AppendChild(s);

                        s.AppendChild(CreateDiagnosticNode(owner, "User", session.Key.ToString()));
                        s.AppendChild(CreateDiagnosticNode(owner, "Active", session.Value.Active.ToString()));
                        s.AppendChild(CreateDiagnosticNode(owner, "Computername", String.IsNullOrEmpty(session.Value.ComputerName) ? String.Empty : session.Value.ComputerName));
                        s.AppendChild(CreateDiagnosticNode(owner, "ProcessId", session.Value.ProcessId.ToString()));
                        s.AppendChild(CreateDiagnosticNode(owner, "LicenseProviderId", session.Value.LicenseProviderId.ToString()));

                        var grantedFixedLicenses = owner.CreateElement("GrantedFixedLicenses");
                        s.AppendChild(grantedFixedLicenses);

                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            var grantedFixedLicense = CreateDiagnosticNode(owner, featureId, session.Value.GrantedFixedLicenses[featureId].ToString());
                            grantedFixedLicenses.AppendChild(grantedFixedLicense);
                        }

                        var grantedFloating = owner.CreateElement("GrantedFloatingLicenses");
                        s.AppendChild(grantedFloating);

                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            var grantedFloatingLicense = CreateDiagnosticNode(owner, featureId, session.Value.GrantedFloatingLicenses[featureId].ToString());
                            grantedFloating.AppendChild(grantedFloatingLicense);
                        }

                        var requested = owner.CreateElement("RequestedLicenses");
                        s.AppendChild(requested);

                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            var requestedLicense = CreateDiagnosticNode(owner, featureId, session.Value.RequestedLicenses[featureId].ToString());
                            requested.AppendChild(requestedLicense);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Master-side diagnostics: all sections are produced under one lock, so the pools,
        /// subscriptions and cache shown belong to the same moment.
        /// </summary>
        private GetDiagnosticsResult GetDiagnostics(GetDiagnosticsCommand command)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                var diagNode = doc.CreateElement(DiagnosticNode);
                doc.AppendChild(diagNode);

                // Section order here is the element order of the resulting document.
                lock (m_ManagerSync)
                {
                    CreateGeneralDiagnostics(diagNode);
                    CreateFixedPoolDiagnostics(diagNode);
                    CreateFloatingPoolDiagnostics(diagNode);
                    CreateConfigurationDiagnostics(diagNode);
                    CreateSubscriptionDiagnostics(diagNode, "Online Subscriptions", m_ClientSubscription);
                    CreateSubscriptionDiagnostics(diagNode, "Offline Subscriptions", m_OfflineClientSubscription);
                    CreateProxyCacheDiagnostics(diagNode);
                }

                // Any exception inside the lock yields the exception text as the diagnostics
                // string instead of XML.
                return new GetDiagnosticsResult(doc.InnerXml);
            }
            catch (Exception ex)
            {
                return new GetDiagnosticsResult(ex.ToString());
            }
        }

        /// <summary>
        /// Adjusts an existing session to a new requested feature set when the same client and
        /// consumer request again. Non-instrument consumers only have their floating grants shrunk
        /// or grown; instrument controllers have their fixed grants re-planned, but only in install
        /// mode. Pool counts change together with the session, so m_FloatingInUse stays equal to
        /// the floating grants handed out.
        /// </summary>
        private void UpdateSessionInformation(IFeatureSet newRequestedFeatures, LicenseUserIdentification consumerId, LicenseSessionInformation sessionInformation)
        {
            lock (m_ManagerSync)
            {
                s_Logger.Info("UpdateSessionInformation called");
                // Instrument controllers and everybody else follow different rules: only
                // instrument controllers may turn floating capacity into fixed assignments.
                if (consumerId.Type != LicenseUserIdentificationType.ChromeleonInstrumentController)
                {
                    // Clearing first makes features outside the client category end at zero
                    // instead of keeping an old request value.
                    sessionInformation.RequestedLicenses.Reset();

                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds(FeatureCategory.ClientFeature))
                    {
                        sessionInformation.RequestedLicenses[featureId] = newRequestedFeatures[featureId];
                        // Positive change means the session holds more than it now asks for;
                        // negative means it needs more. Example: 3 granted, 1 requested gives
                        // change 2; 1 granted, 3 requested gives change -2.
                        var change = sessionInformation.GrantedLicenses[featureId] - newRequestedFeatures[featureId];

                        if (change > 0)
                        {
                            // Surplus goes back to the pool only when it can be taken entirely
                            // from floating grants; fixed grants are never reduced on this path.
                            if (sessionInformation.GrantedFloatingLicenses[featureId] >= change)
                            {
                                sessionInformation.GrantedFloatingLicenses[featureId] -= change;
                                m_FloatingInUse[featureId] -= change;
                            }
                        }
                        else
                        {
                            // Free floating capacity. Example: pool 5, in use 4, session needs 2
                            // more: remaining 1 is less than 2, so the session gets 1 and in-use
                            // becomes 5, equal to the pool.
                            int remaining = m_FloatingPool[featureId] - m_FloatingInUse[featureId];
                            int assignment = Math.Abs(change);

                            if (remaining >= assignment)
                            {
                                m_FloatingInUse[featureId] += assignment;
                                sessionInformation.GrantedFloatingLicenses[featureId] += assignment;
                            }
                            else
                            {
                                sessionInformation.GrantedFloatingLicenses[featureId] += remaining;
                                m_FloatingInUse[featureId] = m_FloatingPool[featureId];
                            }
                        }
                    }
                }
                else
                {
                    // Instrument controllers record the full new request; outside install mode
                    // their grants are left as they are.
                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                    {
                        sessionInformation.RequestedLicenses[featureId] = newRequestedFeatures[featureId];
                    }

                    // Three passes follow: release fixed counts above the request, grow fixed
                    // counts from free floating capacity, then cover any shortfall with the next
                    // higher instrument feature.
                    if (m_InstallMode)
                    {
                        // 1. Check fixed assignments, if less than requested -> take fixed -> but only up to the fixed limit
                        // 2. Take floating, if still less -> move from fixed to floating

                        // That means a instrument control client doesn't get fixed licenses in excess of the assignment.

                        var fixedTemp = new LicenseFlagAssignments(sessionInformation.GrantedFixedLicenses);
                        // Collects per-feature shortfalls left after the second pass; only these
                        // reach AssignEquivalentInstrumentLicense.
                        var additionalAssignments = new LicenseFlagAssignments();

                        // Works on fixedTemp so the session's grants change only after all passes.
                        // Example: fixed 3, request 1: change 2, fixedTemp becomes 1, the floating
                        // pool grows by 2 and the user's fixed-pool assignment drops to 1.
                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds(FeatureCategory.ServerFeature))
                        {
                            // Excluded features keep their fixed count untouched by these passes
                            // (see SkipLicense).
                            if (SkipLicense(featureId))
                                continue;

                            var change = fixedTemp[featureId] - newRequestedFeatures[featureId];
                            if (change > 0)
                            {
                                fixedTemp[featureId] -= change;
                                m_FloatingPool[featureId] += change;
                                // Indexing m_FixedPool requires a fixed-pool entry for this
                                // consumer; the install-mode path of RequestLicense creates one
                                // when the session is first set up.
                                m_FixedPool[consumerId].Assignments[featureId] -= change;
                            }
                        }

                        // Second pass: for each shortfall, AssignInstrumentLicense converts free
                        // floating capacity into fixed count, possibly less than asked; whatever
                        // is still lacking is remembered.
                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds(FeatureCategory.ServerFeature))
                        {
                            if (SkipLicense(featureId))
                                continue;

                            var change = fixedTemp[featureId] - newRequestedFeatures[featureId];
                            if (change < 0)
                            {
                                var assignment = Math.Abs(change);
                                // Updates fixedTemp, the consumer's fixed-pool assignment and the
                                // floating pool together.
                                AssignInstrumentLicense(featureId, assignment, fixedTemp, consumerId);
                                var remaining = newRequestedFeatures[featureId] - fixedTemp[featureId];
                                if (remaining > 0)
                                {
                                    // Example: request 4, fixed 1, only 2 free:
                                    // AssignInstrumentLicense raises fixed to 3, leaving 1 to be
                                    // covered by an equivalent feature.
                                    additionalAssignments[featureId] = remaining;
                                }
                            }
                        }

                        // Only ids with a shortfall are iterated;
                        // AssignEquivalentInstrumentLicense ignores ids outside its chain.
                        foreach (var featureId in additionalAssignments.LicenseIds)
                        {
                            AssignEquivalentInstrumentLicense(featureId, additionalAssignments[featureId], fixedTemp, consumerId);
                        }

                        // Update grants
                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            // Copies all known features back, including ones the passes skipped,
                            // so the session ends up with exactly fixedTemp.
                            sessionInformation.GrantedFixedLicenses[featureId] = fixedTemp[featureId];
                        }

                        // The configuration is kept in step with what the instrument controller
                        // actually holds, so a restart or pool refresh rebuilds the same
                        // assignment.
                        LicenseConfigurationEntry configurationEntry;
                        if (LicenseConfiguration.TryGetValue(consumerId, out configurationEntry))
                        {
                            // Only a real difference replaces the entry, keeping its comment; an
                            // unchanged session leaves the stored entry as it is.
                            if (!configurationEntry.FixLicenses.Equals(sessionInformation.GrantedFixedLicenses) ||
                                !configurationEntry.FloatingLicenses.Equals(sessionInformation.GrantedFloatingLicenses))
                            {
                                var changed = new LicenseConfigurationEntry(consumerId, sessionInformation.GrantedFixedLicenses, sessionInformation.GrantedFloatingLicenses) { Comment = configurationEntry.Comment };
                                LicenseConfiguration[consumerId] = changed;
                            }
                        }
                        else
                        {
                            // First install-mode adjustment for a consumer without configuration
                            // gets a new entry with no comment.
                            var added = new LicenseConfigurationEntry(consumerId, sessionInformation.GrantedFixedLicenses, sessionInformation.GrantedFloatingLicenses);
                            LicenseConfiguration[consumerId] = added;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Master-side handling of one license request. The client is registered or its heartbeat
        /// refreshed, then one of four modes applies: insufficient dongle licenses, expired dongle
        /// license and unsupported client version each record the request with empty grants and an
        /// error, while normal mode reuses or creates a session and grants fixed and floating
        /// licenses from the pools.
        /// </summary>
        private RequestLicenseResult RequestLicense(RequestLicenseCommand command)
        {
            lock (m_ManagerSync)
            {
                LicenseFlagAssignments instrumentControllerLicense = null;
                LicenseFlagAssignments total = null;

                LicenseUserIdentification licenseProviderId = command.ConsumerId;
                LicenseSessionInformation sessionInformation = null;
                // This server's host name, reported to the client as the license server in
                // LicenseInfo.
                string computerName = Dns.GetHostName();
                LicenseInfo licenseInfo = null;
                IFeatureSet requestedFeatures = command.RequestedFeatures;

                ClientInformation clientInfo = null;
                // First request from a client id creates its subscription with the computer name
                // and process id from this command; later requests keep those values.
                if (!m_ClientSubscription.TryGetValue(command.ClientId, out clientInfo))
                {
                    clientInfo = new ClientInformation(command.ClientId, command.ComputerName, command.ProcessId);
                    m_ClientSubscription.Add(command.ClientId, clientInfo);
                    s_Logger.InfoFormat("Add client subscription: {0}, client count: {1}", command.ClientId, m_ClientSubscription.Count);
                }
                // Every request counts as a heartbeat; the dead-client collector releases clients
                // whose heartbeat is older than 300 seconds.
                clientInfo.HeartbeatTimeStamp = DateTime.Now;

                // Checked first, so a configuration that exceeds the dongle blocks every grant
                // even when the license itself is valid.
                if (m_InsufficientDongleLicenses) // No sufficient licenses mode
                {
                    licenseInfo = new LicenseInfo(computerName, DongleLicenseInfo.SerialNumber, DongleLicenseInfo.ExpirationDate, LicenseError.TooManyFixedLicenses, DongleLicenseInfo.Mode, LicenseUtilities.CurrentProductVersion);

                    if (!clientInfo.Sessions.TryGetValue(command.ConsumerId, out sessionInformation))
                    {
                        sessionInformation = new LicenseSessionInformation { Active = true, ComputerName = command.ComputerName, ProcessId = command.ProcessId, LicenseProviderId = command.ConsumerId };
                        clientInfo.Sessions[command.ConsumerId] = sessionInformation;
                    }

                    // The session is kept so it shows up in diagnostics and full information, but
                    // its grants are replaced with empty sets.
                    sessionInformation.SerialNumber = DongleLicenseInfo.SerialNumber;
                    sessionInformation.RequestedLicenses = new LicenseFlagAssignments(requestedFeatures);
                    sessionInformation.GrantedFixedLicenses = new LicenseFlagAssignments();
                    sessionInformation.GrantedFloatingLicenses = new LicenseFlagAssignments();
                }
                else if (DongleLicenseInfo.Expired) // Dongle license expired mode
                {
                    // Same recording as above, reported as Expired.
                    licenseInfo = new LicenseInfo(computerName, DongleLicenseInfo.SerialNumber, DongleLicenseInfo.ExpirationDate, LicenseError.Expired, DongleLicenseInfo.Mode, LicenseUtilities.CurrentProductVersion);

                    if (!clientInfo.Sessions.TryGetValue(command.ConsumerId, out sessionInformation))
                    {
                        sessionInformation = new LicenseSessionInformation { Active = true, ComputerName = command.ComputerName, ProcessId = command.ProcessId, LicenseProviderId = command.ConsumerId };
                        clientInfo.Sessions[command.ConsumerId] = sessionInformation;
                    }
                    sessionInformation.SerialNumber = DongleLicenseInfo.SerialNumber;
                    sessionInformation.RequestedLicenses = new LicenseFlagAssignments(requestedFeatures);
                    sessionInformation.GrantedFixedLicenses = new LicenseFlagAssignments();
                    sessionInformation.GrantedFloatingLicenses = new LicenseFlagAssignments();
                }
                else if (!LicenseUtilities.IsLicenseRequestAllowed(LicenseUtilities.CurrentProductVersion, command.ProgramVersion))
                {
                    // Clients whose program version LicenseUtilities.IsLicenseRequestAllowed
                    // rejects get no grants and a version error.
                    licenseInfo = new LicenseInfo(computerName, DongleLicenseInfo.SerialNumber, DongleLicenseInfo.ExpirationDate, LicenseError.ServerVersionNotSupported, DongleLicenseInfo.Mode, LicenseUtilities.CurrentProductVersion);
                    if (!clientInfo.Sessions.TryGetValue(command.ConsumerId, out sessionInformation))
                    {
                        sessionInformation = new LicenseSessionInformation { Active = true, ComputerName = command.ComputerName, ProcessId = command.ProcessId, LicenseProviderId = command.ConsumerId };
                        clientInfo.Sessions[command.ConsumerId] = sessionInformation;
                    }
                    sessionInformation.SerialNumber = DongleLicenseInfo.SerialNumber;
                    sessionInformation.RequestedLicenses = new LicenseFlagAssignments(requestedFeatures);
                    sessionInformation.GrantedFixedLicenses = new LicenseFlagAssignments();
                    sessionInformation.GrantedFloatingLicenses = new LicenseFlagAssignments();
                }
                else // Normal mode
                {
                    // Filled by one of the branches below and reported back in LicenseInfo.
                    LicenseFlagAssignments grantedFixedLicenses = null;
                    LicenseFlagAssignments grantedFloatingLicenses = null;

                    // RemoteWindows client support
                    var found = (from pair in m_FixedPool where pair.Key.Type == LicenseUserIdentificationType.ChromeleonClientStation && String.Equals(pair.Key.Name, command.ComputerName, StringComparison.InvariantCultureIgnoreCase) select pair.Key).FirstOrDefault();
                    // A client station configured for the requesting computer, matched by name
                    // ignoring case. Instrument controllers on that computer get a copy of the
                    // station's fixed assignments in InstrumentControllerClientLicense; other
                    // consumers may take the station's fixed set as their provider below.
                    if (found != null)
                    {
                        if (command.ConsumerId.Type == LicenseUserIdentificationType.ChromeleonInstrumentController)
                        {
                            instrumentControllerLicense = new LicenseFlagAssignments(m_FixedPool[found].Assignments);
                        }
                    }

                    // Repeated request from the same client and consumer: the existing session is
                    // resized and its provider id, chosen on the first request, is reported again.
                    if (clientInfo.Sessions.TryGetValue(command.ConsumerId, out sessionInformation))
                    {
                        UpdateSessionInformation(requestedFeatures, command.ConsumerId, sessionInformation);

                        grantedFixedLicenses = sessionInformation.GrantedFixedLicenses;
                        grantedFloatingLicenses = sessionInformation.GrantedFloatingLicenses;
                        licenseProviderId = sessionInformation.LicenseProviderId;
                    }
                    else
                    {
                        // New session: grants start empty and are filled from the fixed pool
                        // first, then from floating capacity.
                        grantedFixedLicenses = new LicenseFlagAssignments();
                        grantedFloatingLicenses = new LicenseFlagAssignments();

                        // Non-instrument consumers: the station of the requesting computer is
                        // preferred as fixed provider when it is free, then the consumer's own
                        // fixed entry when free.
                        if (command.ConsumerId.Type != LicenseUserIdentificationType.ChromeleonInstrumentController)
                        {
                            LicenseUserIdentification licenseUser = null;
                            // If the station's fixed set is already held, licenseUser stays null
                            // and the consumer's own entry is tried next.
                            if (found != null && m_FixedPool.ContainsKey(found))
                            {
                                licenseUser = m_FixedPool[found].LicenseInUse ? null : found;
                            }

                            if (licenseUser == null && m_FixedPool.ContainsKey(command.ConsumerId) && !m_FixedPool[command.ConsumerId].LicenseInUse)
                            {
                                licenseUser = command.ConsumerId;
                            }

                            // The chosen provider's fixed set is marked as held by this client
                            // process and copied feature by feature into the grants.
                            if (licenseUser != null)
                            {
                                licenseProviderId = licenseUser;
                                m_FixedPool[licenseUser].SetLicenseUsage(command.ProcessId, command.ClientId);
                                foreach (var featureId in m_FixedPool[licenseUser].Assignments.LicenseIds)
                                {
                                    grantedFixedLicenses[featureId] = m_FixedPool[licenseUser].Assignments[featureId];
                                }
                            }

                            // Floating covers only the part of each request above the fixed grant,
                            // and only in full. Example: request 3, fixed 1, pool 5 with 4 in use:
                            // 2 are needed but 1 is free, so no floating license is granted for
                            // that feature.
                            foreach (var featureId in requestedFeatures.LicenseIds)
                            {
                                int grant = requestedFeatures[featureId] - grantedFixedLicenses[featureId];
                                // Partial floating grants are never given on this path, unlike in
                                // UpdateSessionInformation.
                                if (grant > 0 && (m_FloatingPool[featureId] - m_FloatingInUse[featureId] >= grant))
                                {
                                    m_FloatingInUse[featureId] += grant;
                                    grantedFloatingLicenses[featureId] = grant;
                                }
                            }
                        }
                        else
                        {
                            // Instrument controllers can only use their own fixed entry, never a
                            // station's.
                            if (m_FixedPool.ContainsKey(command.ConsumerId))
                            {
                                if (m_FixedPool[command.ConsumerId].LicenseInUse)
                                {
                                    FixedPoolAssignment inUse = m_FixedPool[command.ConsumerId];
                                    // Held by another client or process: that holder is treated as
                                    // gone and its licenses are released so this request can take
                                    // over the fixed set.
                                    if (inUse.ClientId != command.ClientId || inUse.ProcessId != command.ProcessId)
                                    {
                                        s_Logger.WarnFormat("It seems the instrument controller \"{0}\" didn't unsubscribe in a correct manner, therefore we try to release the consumed licenses", command.ComputerName);
                                        ReleaseLicenses(inUse.ClientId);
                                    }
                                }

                                // Checked again because ReleaseLicenses above may just have freed
                                // it.
                                if (!m_FixedPool[command.ConsumerId].LicenseInUse)
                                {
                                    // This feature is granted as 1 whenever the controller gets
                                    // its fixed set, independent of the configured count; the loop
                                    // below skips it so the 1 is kept.
                                    grantedFixedLicenses["ICS_2x00_GradientGeneration"] = 1;
                                    m_FixedPool[command.ConsumerId].SetLicenseUsage(command.ProcessId, command.ClientId);
                                    foreach (var featureId in m_FixedPool[command.ConsumerId].Assignments.LicenseIds)
                                    {
                                        if (featureId.Equals("ICS_2x00_GradientGeneration"))
                                            continue;

                                        grantedFixedLicenses[featureId] = m_FixedPool[command.ConsumerId].Assignments[featureId];
                                    }
                                }
                            }

                            // Install mode lets an instrument controller's fixed assignment follow
                            // its request: excess fixed counts return to the floating pool,
                            // shortfalls are taken from free floating capacity or from the next
                            // higher instrument feature.
                            if (m_InstallMode)
                            {
                                // Set again because the fixed set may not have been granted above,
                                // for example when the consumer had no fixed-pool entry yet.
                                grantedFixedLicenses["ICS_2x00_GradientGeneration"] = 1;
                                // 1. Check fixed assignments, if less than requested -> take fixed -> but only up to the fixed limit
                                // 2. Take floating, if still less -> move from fixed to floating

                                // That means a instrument control client doesn't get fixed licenses in excess of the assignment.

                                FixedPoolAssignment fixedAssignment;
                                // A consumer seen for the first time gets an empty fixed entry,
                                // already marked as held by this process so no other request takes
                                // it.
                                if (!m_FixedPool.TryGetValue(command.ConsumerId, out fixedAssignment))
                                {
                                    fixedAssignment = new FixedPoolAssignment();
                                    fixedAssignment.SetLicenseUsage(command.ProcessId, command.ClientId);
                                    m_FixedPool.Add(command.ConsumerId, fixedAssignment);
                                }

                                var additionalAssignments = new LicenseFlagAssignments();

                                foreach (var featureId in LicenseFeatures.GetKnownFeatureIds(FeatureCategory.ServerFeature))
                                {
                                    if (SkipLicense(featureId))
                                        continue;

                                    // Negative change means more fixed than requested. Example:
                                    // fixed 4, request 2: both the grant and the fixed-pool entry
                                    // drop by 2 and the floating pool grows by 2.
                                    var change = requestedFeatures[featureId] - grantedFixedLicenses[featureId];
                                    if (change < 0)
                                    {
                                        var assignmentChange = Math.Abs(change);
                                        grantedFixedLicenses[featureId] -= assignmentChange;
                                        m_FloatingPool[featureId] += assignmentChange;
                                        m_FixedPool[command.ConsumerId].Assignments[featureId] -= assignmentChange;
                                    }
                                }

                                // Positive change means a shortfall; AssignInstrumentLicense
                                // raises the grant from free floating capacity as far as it goes.
                                foreach (var featureId in LicenseFeatures.GetKnownFeatureIds(FeatureCategory.ServerFeature))
                                {
                                    if (SkipLicense(featureId))
                                        continue;

                                    var change = requestedFeatures[featureId] - grantedFixedLicenses[featureId];
                                    if (change > 0)
                                    {
                                        // grantedFixedLicenses is updated in place, so remaining
                                        // below is computed from the new grant.
                                        AssignInstrumentLicense(featureId, change, grantedFixedLicenses, command.ConsumerId);
                                        var remaining = requestedFeatures[featureId] - grantedFixedLicenses[featureId];
                                        if (remaining > 0)
                                        {
                                            additionalAssignments[featureId] = remaining;
                                        }
                                    }
                                }

                                // Shortfalls are offered to the next feature in the instrument
                                // chain, e.g. an IC_Control_SE shortfall to InstrumentClassOne.
                                foreach (var featureId in additionalAssignments.LicenseIds)
                                {
                                    AssignEquivalentInstrumentLicense(featureId, additionalAssignments[featureId], grantedFixedLicenses, command.ConsumerId);
                                }

                                // In install mode the controller's configuration always becomes
                                // exactly its fixed grants with no floating part, keeping any
                                // existing comment.
                                var entry = new LicenseConfigurationEntry(command.ConsumerId, grantedFixedLicenses, new LicenseFlagAssignments());
                                LicenseConfigurationEntry configurationEntry;
                                if (LicenseConfiguration.TryGetValue(command.ConsumerId, out configurationEntry))
                                {
                                    entry.Comment = configurationEntry.Comment;
                                }

                                LicenseConfiguration[command.ConsumerId] = entry;
                            }
                        }

                        // The provider id is the consumer itself unless a station or other fixed
                        // entry was chosen above.
                        sessionInformation = new LicenseSessionInformation
                        {
                            ProcessId = command.ProcessId,
                            ComputerName = command.ComputerName,
                            LicenseProviderId = licenseProviderId,
                            SerialNumber = DongleLicenseInfo.SerialNumber,
                            Active = true
                        };

                        // Add cannot collide: TryGetValue failed above and the lock has been held
                        // since.
                        clientInfo.Sessions.Add(command.ConsumerId, sessionInformation);

                        sessionInformation.GrantedFixedLicenses = grantedFixedLicenses;
                        sessionInformation.GrantedFloatingLicenses = grantedFloatingLicenses;

                        // Requested counts are recorded for every known feature, not only the ones
                        // in the command's LicenseIds.
                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            sessionInformation.RequestedLicenses[featureId] = requestedFeatures[featureId];
                        }
                    }

                    // Normal-mode info carries the dongle's own error and the grants of this
                    // session.
                    licenseInfo = new LicenseInfo(computerName, DongleLicenseInfo.SerialNumber, DongleLicenseInfo.ExpirationDate,
                            DongleLicenseInfo.LicenseError, DongleLicenseInfo.Mode, grantedFixedLicenses, grantedFloatingLicenses, LicenseUtilities.CurrentProductVersion);

                    // The dongle totals go back only in normal mode; the other modes return an
                    // empty set through the ?? below.
                    total = new LicenseFlagAssignments(DongleLicenseInfo.AvailableLicense);
                }

                // LastUsed is refreshed in every mode, including the refused ones, whenever the
                // consumer has a configuration entry.
                LicenseConfigurationEntry existing;
                if (LicenseConfiguration.TryGetValue(command.ConsumerId, out existing))
                {
                    existing.LastUsed = DateTime.Now;
                }

                var result = new RequestLicenseResult(licenseInfo, licenseProviderId) { InstrumentControllerClientLicense = instrumentControllerLicense, LicenseTotal = total ?? new LicenseFlagAssignments() };
                return result;
            }
        }

        /// <summary>
        /// Moves up to remaining licenses of one feature from free floating capacity into the
        /// consumer's fixed assignment. The grant and m_FixedPool get the same new value, and
        /// m_FloatingPool (the capacity, not the in-use count) shrinks by what was moved. Example:
        /// pool 3, in use 1, fixed 1, remaining 4: 2 are free, fixed becomes 3 and the pool drops
        /// to 1.
        /// </summary>
        private void AssignInstrumentLicense(string id, int remaining, LicenseFlagAssignments grantedFixedLicenses, LicenseUserIdentification consumerId)
        {
            lock (m_ManagerSync)
            {
                // m_FixedPool[consumerId] below requires an existing fixed-pool entry for the
                // consumer.
                var remainingFloating = m_FloatingPool[id] - m_FloatingInUse[id];
                if (remainingFloating < 0)
                {
                    s_Logger.Error("AssignInstrumentLicense: Wrong floating calculation");
                    remainingFloating = 0;
                }

                int newAssignment;
                // Takes everything asked for when enough is free, otherwise only what is free.
                if (remainingFloating >= remaining)
                {
                    newAssignment = grantedFixedLicenses[id] + remaining;
                }
                else
                {
                    newAssignment = grantedFixedLicenses[id] + remainingFloating;
                }

                // Equals the amount actually taken; it is what leaves the floating pool.
                var floatingChange = newAssignment - grantedFixedLicenses[id];

                grantedFixedLicenses[id] = newAssignment;
                m_FixedPool[consumerId].Assignments[id] = newAssignment;

                // Only a negative remaining argument could make this negative; the clamp keeps the
                // pool from growing on such input.
                if (floatingChange < 0)
                {
                    s_Logger.Error("AssignInstrumentLicense: Violation of instrument controller limitation. This should never happen");
                    floatingChange = 0;
                }

                m_FloatingPool[id] -= floatingChange;
            }
        }

        /// <summary>
        /// Covers a shortfall with the next feature in the chain IC_Control_SE, InstrumentClassOne,
        /// InstrumentClassTwo, InstrumentClassThree. Any other id, including the last one, ends
        /// without assigning. Example: 2 lacking on IC_Control_SE with 1 free on
        /// InstrumentClassOne: 1 is assigned on InstrumentClassOne and the last 1 is tried on
        /// InstrumentClassTwo.
        /// </summary>
        private void AssignEquivalentInstrumentLicense(string id, int remaining, LicenseFlagAssignments grantedFixedLicenses, LicenseUserIdentification consumerId)
        {
            lock (m_ManagerSync)
            {
                // Nothing to cover, or a non-positive argument from a caller, ends immediately.
                if (remaining <= 0)
                    return;

                // The id is replaced by its successor, so all code below works on the higher
                // feature.
                if (id.Equals("IC_Control_SE"))
                {
                    id = "InstrumentClassOne";
                }
                else if (id.Equals("InstrumentClassOne"))
                {
                    id = "InstrumentClassTwo";
                }
                else if (id.Equals("InstrumentClassTwo"))
                {
                    id = "InstrumentClassThree";
                }
                else
                {
                    return;
                }

                // Same capacity check as AssignInstrumentLicense, but on the successor feature.
                var remainingFloating = m_FloatingPool[id] - m_FloatingInUse[id];
                if (remainingFloating < 0)
                {
                    s_Logger.Error("AssignEquivalentInstrumentLicense: Wrong floating calculation");
                    remainingFloating = 0;
                }

                int newAssignment;
                if (remainingFloating >= remaining)
                {
                    newAssignment = grantedFixedLicenses[id] + remaining;
                }
                else
                {
                    newAssignment = grantedFixedLicenses[id] + remainingFloating;
                    // Recursion handles the rest on the next feature; this level only changes its
                    // own id's counts after the call, so the two levels never touch the same
                    // feature.
                    AssignEquivalentInstrumentLicense(id, remaining - remainingFloating, grantedFixedLicenses, consumerId);
                }

                var floatingChange = newAssignment - grantedFixedLicenses[id];

                // The fixed-pool entry for the consumer must exist, as in AssignInstrumentLicense.
                grantedFixedLicenses[id] = newAssignment;
                m_FixedPool[consumerId].Assignments[id] = newAssignment;

                if (floatingChange < 0)
                {
                    s_Logger.Error(string.Format("AssignEquivalentInstrumentLicense: Violation of instrument controller limitation. This should never happen"));
                    floatingChange = 0;
                }

                m_FloatingPool[id] -= floatingChange;
            }
        }

        /// <summary>
        /// Groups sessions by consumer across online clients (Active true) and offline clients
        /// (Active false) that the filter accepts, attaches each consumer's configuration entry,
        /// then adds configuration entries without any session when the session-less filter accepts
        /// them.
        /// </summary>
        private IEnumerable<FullLicenseInformation> GetFullLicenseInformation(LicenseUserFilter licenseUserFilter)
        {
            lock (m_ManagerSync)
            {
                // One list per consumer, because the same consumer can have sessions in several
                // clients.
                var group = new Dictionary<LicenseUserIdentification, List<LicenseSessionInformation>>();
                var fullInformation = new List<FullLicenseInformation>();

                foreach (var onlineSubscription in m_ClientSubscription)
                {
                    var processId = onlineSubscription.Value.ProcessId;
                    var computerName = onlineSubscription.Value.ComputerName;
                    // The filter sees the consumer plus the client's computer name and process id,
                    // not the session's own values.
                    foreach (var session in onlineSubscription.Value.Sessions.Where(session => licenseUserFilter.Accepts(session.Key, computerName, processId)))
                    {
                        List<LicenseSessionInformation> sessions = null;
                        if (!group.TryGetValue(session.Key, out sessions))
                        {
                            sessions = new List<LicenseSessionInformation>();
                            group.Add(session.Key, sessions);
                        }

                        // A new record per session, but the grant and request objects are the
                        // session's own instances, not copies, so later pool changes show up in
                        // the returned data.
                        var licenseInformation = new LicenseSessionInformation
                        {
                            ComputerName = computerName,
                            ProcessId = processId,
                            GrantedFixedLicenses = session.Value.GrantedFixedLicenses,
                            GrantedFloatingLicenses = session.Value.GrantedFloatingLicenses,
                            RequestedLicenses = session.Value.RequestedLicenses,
                            SerialNumber = session.Value.SerialNumber,
                            LicenseProviderId = session.Value.LicenseProviderId,
                            Active = true
                        };
                        sessions.Add(licenseInformation);
                    }
                }

                // Offline records carry no serial number and are marked inactive.
                foreach (var offlineSubscription in m_OfflineClientSubscription)
                {
                    var processId = offlineSubscription.Value.ProcessId;
                    var computerName = offlineSubscription.Value.ComputerName;
                    foreach (var session in offlineSubscription.Value.Sessions.Where(session => licenseUserFilter.Accepts(session.Key, computerName, processId)))
                    {
                        List<LicenseSessionInformation> sessions = null;
                        if (!group.TryGetValue(session.Key, out sessions))
                        {
                            sessions = new List<LicenseSessionInformation>();
                            group.Add(session.Key, sessions);
                        }

                        var licenseInformation = new LicenseSessionInformation
                        {
                            ComputerName = computerName,
                            ProcessId = processId,
                            GrantedFixedLicenses = session.Value.GrantedFixedLicenses,
                            GrantedFloatingLicenses = session.Value.GrantedFloatingLicenses,
                            RequestedLicenses = session.Value.RequestedLicenses,
                            LicenseProviderId = session.Value.LicenseProviderId,
                            Active = false
                        };
                        sessions.Add(licenseInformation);
                    }
                }

                foreach (var pair in group)
                {
                    var info = new FullLicenseInformation
                        {
                            User = pair.Key,
                            Sessions = pair.Value,
                        };

                    // Configuration stays null for consumers with sessions but no configuration
                    // entry.
                    LicenseConfigurationEntry configuration = null;
                    LicenseConfiguration.TryGetValue(pair.Key, out configuration);
                    info.Configuration = configuration;

                    fullInformation.Add(info);
                }

                // Add configuration entries without sessions
                foreach (var pair in LicenseConfiguration.Values)
                {
                    // Consumers already listed with sessions are not added a second time.
                    if (!group.ContainsKey(pair.User))
                    {
                        // A separate rule decides whether a session-less entry matches the filter.
                        if (LicenseUtilities.AcceptedByAnySessionLessFilter(new[] { licenseUserFilter }, pair.User))
                        {
                            fullInformation.Add(new FullLicenseInformation(pair));
                        }
                    }
                }

                return fullInformation;
            }
        }

        /// <summary>
        /// Validates every entry first so an unsupported user type fails the whole command before
        /// anything changes; then merges the entries into a copy of the configuration and lets
        /// ApplyConfiguration decide whether the copy becomes live.
        /// </summary>
        private SetLicenseConfigurationResult SetLicenseConfiguration(SetLicenseConfigurationCommand command)
        {
            lock (m_ManagerSync)
            {
                // Working on a copy means a rejected configuration leaves the live dictionary and
                // pools untouched.
                var copy = new LicenseConfigurationDictionary(LicenseConfiguration); // Update on copy

                // The ArgumentException is not a LicenseException, so the public wrapper logs it
                // as unknown and rethrows it as is.
                foreach (var entry in command.Entries)
                {
                    if (entry.User.Type == LicenseUserIdentificationType.None || entry.User.Type == LicenseUserIdentificationType.UnknownEnumValue)
                        throw new ArgumentException("License user type " + entry.User.Type + " not supported.");
                }

                // An entry for a user already configured replaces that user's entry entirely.
                foreach (var entry in command.Entries)
                {
                    copy[entry.User] = entry;
                }

                // Only the users named in the command count as affected when deciding about
                // insufficient dongle licenses.
                var error = ApplyConfiguration(copy.Values, command.Entries.Select(item => item.User));
                var result = new SetLicenseConfigurationResult(error);
                return result;
            }
        }

        /// <summary>
        /// Validates a complete candidate configuration against the dongle totals and the running
        /// sessions, and commits it only if no check fails. It returns DongleLicenseExpired,
        /// InsufficientDongleLicenses or SessionBreak on the first failing check, leaving the live
        /// state unchanged. On success live sessions are reconciled with the new fixed assignments,
        /// and the new pools and holders replace the old ones.
        /// </summary>
        private LicenseConfigurationError ApplyConfiguration(IEnumerable<LicenseConfigurationEntry> totalConfigurationEntries, IEnumerable<LicenseUserIdentification> affectedEntries)
        {
            lock (m_ManagerSync)
            {
                // With an expired dongle license nothing can be validated against it, so every
                // change is refused.
                if (DongleLicenseInfo.Expired)
                {
                    s_Logger.Warn("Dongle License Expired - can't save the configuration");
                    return LicenseConfigurationError.DongleLicenseExpired;
                }

                // Features whose summed fixed assignments exceed the dongle total.
                var revert = new HashSet<string>();
                LicenseFlagAssignments fixedAssignments = new LicenseFlagAssignments();
                Dictionary<LicenseUserIdentification, FixedPoolAssignment> fixedPool = new Dictionary<LicenseUserIdentification, FixedPoolAssignment>();
                var data = new LicenseConfigurationDictionary();
                LicenseFlagAssignments floatingPool = new LicenseFlagAssignments();
                // Every comparison below is against the dongle totals, not the current floating
                // pool.
                IFeatureSet dongleLicenses = DongleLicenseInfo.AvailableLicense;

                // Builds the candidate dictionary and fixed pool while summing fixed counts per
                // feature. Example: dongle total 5, two users with 3 fixed each: after the second
                // entry the sum 6 exceeds 5, so the feature lands in revert.
                foreach (var configurationEntry in totalConfigurationEntries)
                {
                    data[configurationEntry.User] = configurationEntry;
                    fixedPool[configurationEntry.User] = new FixedPoolAssignment(new LicenseFlagAssignments(configurationEntry.FixLicenses));

                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                    {
                        if (featureId.Equals("ICS_2x00_GradientGeneration"))
                            continue;

                        // The special gradient feature is excluded from every sum here, matching
                        // its fixed handling in RequestLicense.
                        fixedAssignments[featureId] += configurationEntry.FixLicenses[featureId];

                        if (fixedAssignments[featureId] > dongleLicenses[featureId])
                        {
                            revert.Add(featureId);
                        }
                    }
                }

                // Overcommitting is refused only when an affected user's type can be assigned the
                // feature's category; otherwise the configuration is still saved, flagged as
                // insufficient further down.
                if (revert.Count > 0)
                {
                    foreach (var featureId in revert)
                    {
                        var category = LicenseFeatures.GetFeatureCategory(featureId);
                        // Any single matching affected user is enough to refuse the whole change.
                        if (affectedEntries.Any(item => item.Type.CanBeAssigned(category)))
                        {
                            s_Logger.Warn("Insufficient dongle licenses - configuration error");
                            return LicenseConfigurationError.InsufficientDongleLicenses;
                        }
                    }
                }

                // Candidate floating pool per feature: dongle total minus the candidate fixed sum,
                // clamped at 0.
                foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                {
                    if (featureId.Equals("ICS_2x00_GradientGeneration"))
                        continue;

                    int remaining = dongleLicenses[featureId] - fixedAssignments[featureId];
                    if (remaining < 0)
                    {
                        s_Logger.Warn("There are more fixed assignments than dongle licenses");
                        remaining = 0;
                    }

                    floatingPool[featureId] = remaining;
                }

                // Check for session violation
                foreach (var violated in m_FixedPool.Keys.Where(id => !fixedPool.ContainsKey(id)))
                {
                    // Removing a user whose fixed set is currently held would leave a running
                    // session without its provider, so the change is refused.
                    if (m_FixedPool[violated].LicenseInUse)
                    {
                        s_Logger.Warn("The new configuration would result in a session violation. The new fixed pool contains no definition for a running fixed session");
                        return LicenseConfigurationError.SessionBreak;
                    }
                }

                // Per feature: licenses that user sessions would have to move from fixed to
                // floating when their provider's fixed count shrinks.
                var floatingChangeUse = new LicenseFlagAssignments();
                //Check floating sessions for violation
                foreach (var onlineSubscriptions in m_ClientSubscription)
                {
                    // Walks every online session whose provider stays in the candidate fixed pool
                    // and compares its fixed grant with the provider's new assignment.
                    var clientInformation = onlineSubscriptions.Value;
                    foreach (var sessionInformation in clientInformation.Sessions)
                    {
                        // Only fixed
                        FixedPoolAssignment licenseProviderValue = null;
                        if (fixedPool.TryGetValue(sessionInformation.Value.LicenseProviderId, out licenseProviderValue))
                        {
                            foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                            {
                                if (featureId.Equals("ICS_2x00_GradientGeneration"))
                                    continue;

                                // Positive delta means the session holds more fixed licenses than
                                // the new assignment gives its provider.
                                int delta = sessionInformation.Value.GrantedFixedLicenses[featureId] - licenseProviderValue.Assignments[featureId];
                                if (delta > 0)
                                {
                                    // Remark: For the providers of the fixed license users only
                                    if (sessionInformation.Key.Type == LicenseUserIdentificationType.ChromeleonUser || sessionInformation.Key.Type == LicenseUserIdentificationType.WindowsUser)
                                    {
                                        // User sessions can keep working on floating licenses for
                                        // the excess, so the excess is counted against the
                                        // floating capacity.
                                        floatingChangeUse[featureId] = delta;
                                    }
                                    else
                                    {
                                        // Any other consumer type, such as an instrument
                                        // controller, cannot lose fixed licenses while running, so
                                        // the change is refused.
                                        s_Logger.WarnFormat("The new configuration would result in an instrument controller session violation. Affected id: {0}. Affected session: {1}", featureId, sessionInformation.Value);
                                        return LicenseConfigurationError.SessionBreak;
                                    }
                                }
                            }
                        }
                    }
                }

                // The floating licenses in use plus the excess that would move from fixed must fit
                // the candidate floating pool. Example: pool 4, in use 3, moving 2: 5 exceeds 4,
                // so the change is refused.
                foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                {
                    if (featureId.Equals("ICS_2x00_GradientGeneration"))
                        continue;

                    if (m_FloatingInUse[featureId] + floatingChangeUse[featureId] > floatingPool[featureId])
                    {
                        s_Logger.WarnFormat("Can't save license configuration - configuration would break the current floating license sessions. Affected ID: {0}", featureId);
                        return LicenseConfigurationError.SessionBreak;
                    }
                }

                // Entries that exist before and after keep their LastUsed time instead of the
                // value the command supplied.
                foreach (var configuration in LicenseConfiguration)
                {
                    LicenseConfigurationEntry value;
                    if (data.TryGetValue(configuration.Key, out value))
                    {
                        value.LastUsed = configuration.Value.LastUsed;
                    }
                }

                // The setter moves the SaveRequested handler to the new dictionary and schedules a
                // save.
                LicenseConfiguration = data;

                // Accepted but overcommitted: the configuration is stored and grants are blocked
                // via the flag, while pools and sessions are left as they are.
                if (revert.Count > 0)
                {
                    m_InsufficientDongleLicenses = true;
                    return LicenseConfigurationError.None;
                }

                // Reconciles each running session with its provider's new fixed assignment.
                foreach (var onlineSubscriptions in m_ClientSubscription)
                {
                    var clientInformation = onlineSubscriptions.Value;
                    foreach (var sessionInformation in clientInformation.Sessions)
                    {
                        // Only fixed
                        FixedPoolAssignment licenseProviderValue;
                        if (fixedPool.TryGetValue(sessionInformation.Value.LicenseProviderId, out licenseProviderValue))
                        {
                            var session = sessionInformation.Value;
                            foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                            {
                                if (featureId.Equals("ICS_2x00_GradientGeneration"))
                                    continue;

                                // User sessions above the new assignment have the excess moved to
                                // floating, matching the floatingChangeUse check above; other
                                // types cannot reach here because that check refused them.
                                if (session.GrantedFixedLicenses[featureId] > licenseProviderValue.Assignments[featureId])
                                {
                                    if (sessionInformation.Key.Type == LicenseUserIdentificationType.ChromeleonUser || sessionInformation.Key.Type == LicenseUserIdentificationType.WindowsUser)
                                    {
                                        // move the excess fixed licenses to floating
                                        var change = session.GrantedFixedLicenses[featureId] - licenseProviderValue.Assignments[featureId];
                                        // The moved amount now counts as floating in use, so the
                                        // floating check above guaranteed it fits.
                                        session.GrantedFixedLicenses[featureId] -= change;
                                        session.GrantedFloatingLicenses[featureId] += change;
                                        m_FloatingInUse[featureId] += change;
                                    }
                                }
                                else if (session.GrantedFixedLicenses[featureId] < licenseProviderValue.Assignments[featureId])
                                {
                                    // A session below its provider's new assignment is raised to
                                    // it, for any consumer type.
                                    var change = licenseProviderValue.Assignments[featureId] - session.GrantedFixedLicenses[featureId];
                                    if (sessionInformation.Key.Type == LicenseUserIdentificationType.ChromeleonInstrumentController)
                                    {
                                        var newValue = session.GrantedFixedLicenses[featureId] + change;
                                        change = newValue - session.GrantedFixedLicenses[featureId];
                                        if (change < 0)
                                        {
                                            s_Logger.Error("Violation of instrument controller limitation. This should never happen");
                                        }
                                    }
                                    // Example: assignment grows from 2 to 4 while the session
                                    // holds 2: change 2, the session's fixed grant becomes 4.
                                    session.GrantedFixedLicenses[featureId] += change;
                                }
                            }
                        }
                    }
                }

                // Update fixed assignments
                foreach (var id in fixedPool.Keys.Where(userId => m_FixedPool.ContainsKey(userId))) // Keep assignments
                {
                    // Users that stay configured keep their current holder, so the running session
                    // still owns its fixed set in the new pool.
                    if (m_FixedPool[id].LicenseInUse)
                    {
                        fixedPool[id].SetLicenseUsage(m_FixedPool[id].ProcessId, m_FixedPool[id].ClientId);
                    }
                }

                // From here the new pools are live; floating counts in use are kept as they are.
                m_FixedPool = fixedPool;
                m_FloatingPool = floatingPool;
                // A configuration that passed all checks without overcommitting clears the earlier
                // insufficient state.
                if (m_InsufficientDongleLicenses)
                {
                    s_Logger.Info("The new configuration fixed the insufficient dongle license issue");
                    m_InsufficientDongleLicenses = false;
                }
                return LicenseConfigurationError.None;
            }
        }

        /// <summary>
        /// Passes the new license file content to the license core and returns success or the
        /// localized description of the core's error.
        /// </summary>
        private UpdateLicenseResult UpdateLicense(UpdateLicenseCommand command)
        {
            lock (m_ManagerSync)
            {
                var result = new LicenseUpdateResult();

                string license = command.LicenseFileContent;
                // The core's own result decides success; pool changes, if any, come through the
                // core's LicenseChanged event handled in OnLicenseCoreLicenseChanged.
                var error = m_LicenseCore.UpdateLicense(license);
                if (error == UpdateResult.Successful)
                {
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = error.GetLocalizedDescription();
                }

                return new UpdateLicenseResult(result);
            }
        }

        /// <summary>
        /// Reports this server's host, OS, license mode, expiry, serial number, error, version and
        /// install mode.
        /// </summary>
        private LicenseServerInformation GetServerInformation()
        {
            var info = new LicenseServerInformation();
            lock (m_ManagerSync)
            {
                info.ComputerName = Dns.GetHostName();
                info.OsVersion = LicenseUtilities.GetOsVersion();
                info.Mode = DongleLicenseInfo.Mode;
                info.ExpirationDate = DongleLicenseInfo.ExpirationDate;
                info.SerialNo = DongleLicenseInfo.SerialNumber;
                var licenseError = LicenseError.None;
                // The insufficient-license state is reported as TooManyFixedLicenses in place of
                // the dongle's own error.
                if (m_InsufficientDongleLicenses)
                {
                    licenseError = LicenseError.TooManyFixedLicenses;
                }
                else
                {
                    licenseError = DongleLicenseInfo.LicenseError;
                }
                info.LicenseError = licenseError;
                info.LicenseServerVersion = LicenseUtilities.CurrentProductVersion.ToString();
                info.InstallationMode = m_InstallMode;
            }

            return info;
        }

        /// <summary>
        /// Builds per-feature usage figures from the fixed pool, the online sessions and the
        /// floating pool.
        /// </summary>
        private LicenseSummary GetLicenseSummaryInformation()
        {
            lock (m_ManagerSync)
            {
                var summary = new LicenseSummary();

                foreach (var feature in LicenseFeatures.GetKnownFeatureIds())
                {
                    int fixedAssignment = 0;
                    int fixedClientAssignment = 0;
                    int floatingClientAssignment = 0;

                    var summaryEntry = new LicenseFlagSummary { LicenseId = feature };
                    // Sum of configured fixed counts over all users, whether or not the fixed sets
                    // are held.
                    foreach (var pair in m_FixedPool.Values)
                    {
                        fixedAssignment += pair.Assignments[feature];
                    }

                    foreach (var pair in m_ClientSubscription)
                    {
                        foreach (var session in pair.Value.Sessions)
                        {
                            fixedClientAssignment += session.Value.GrantedFixedLicenses[feature];
                            floatingClientAssignment += session.Value.GrantedFloatingLicenses[feature];
                        }
                    }

                    // Active use counts what online sessions actually hold. Example: sessions with
                    // 2 fixed and 1 floating give 3.
                    summaryEntry.LicensesActiveInUse = fixedClientAssignment + floatingClientAssignment;
                    // In use counts every fixed assignment as used even if no session holds it,
                    // plus floating grants. Example: 4 fixed assigned, 1 floating granted gives 5.
                    summaryEntry.LicensesInUse = fixedAssignment + floatingClientAssignment;
                    summaryEntry.LicensesTotal = DongleLicenseInfo.AvailableLicense[feature];
                    // Free floating capacity at this moment.
                    summaryEntry.LicensesFloating = m_FloatingPool[feature] - m_FloatingInUse[feature];
                    summary[feature] = summaryEntry;
                }

                return summary;
            }
        }

        /// <summary>
        /// Returns a deferred query; it is evaluated when enumerated, which in GetInformation
        /// happens in AddRange while the caller still holds m_ManagerSync.
        /// </summary>
        private IEnumerable<LicenseConfigurationEntry> GetLicenseConfiguration(LicenseUserFilter licenseUserFilter)
        {
            lock (m_ManagerSync)
            {
                var configurationEntries = from pair in LicenseConfiguration where licenseUserFilter.Accepts(pair.Key) select pair.Value;
                return configurationEntries;
            }
        }
        
        /// <summary>
        /// Removes the configuration of the listed users by applying the remaining entries; on
        /// success, sessions of removed instrument controllers and client stations are also dropped
        /// from the offline subscriptions so they no longer show up.
        /// </summary>
        private RemoveLicenseConfigurationResult RemoveLicenseConfiguration(RemoveLicenseConfigurationCommand command)
        {
            lock (m_ManagerSync)
            {
                // An entry survives unless some listed user Equals its key; the null test relies
                // on identifications being reference types.
                var remaining =
                    new List<LicenseConfigurationEntry>(
                        from entry in LicenseConfiguration
                        where command.Entries.FirstOrDefault(user => user.Equals(entry.Key)) == null
                        select entry.Value);

                // The listed users count as affected, so removing entries can still be refused for
                // running sessions.
                var error = ApplyConfiguration(remaining, command.Entries);
                if (error == LicenseConfigurationError.None)
                {
                    foreach (var item in command.Entries)
                    {
                        // User-type sessions never sit in offline subscriptions (ReleaseLicenses
                        // removes them), so only these two types need cleaning.
                        if (item.Type == LicenseUserIdentificationType.ChromeleonInstrumentController || item.Type == LicenseUserIdentificationType.ChromeleonClientStation)
                        {
                            foreach (var offlineClient in m_OfflineClientSubscription)
                            {
                                offlineClient.Value.Sessions.Remove(item);
                            }
                        }
                    }
                }

                var result = new RemoveLicenseConfigurationResult(error);
                return result;
            }
        }

        /// <summary>
        /// Fills only the parts the request asks for; everything is collected under one lock, and
        /// the nested locks in the helpers reenter.
        /// </summary>
        private LicenseManagementInformation GetInformation(LicenseManagementInformationRequest request)
        {
            lock (m_ManagerSync)
            {
                var info = new LicenseManagementInformation();
                // Each configuration filter adds its matches, so a user matched by two filters
                // appears twice.
                if (request.WantConfiguration)
                {
                    var configuration = new List<LicenseConfigurationEntry>();
                    foreach (var filter in request.RequestConfiguration)
                    {
                        configuration.AddRange(GetLicenseConfiguration(filter));
                    }

                    info.Configuration = configuration;
                }

                if (request.WantFullInformation)
                {
                    var fullInfo = new List<FullLicenseInformation>();
                    foreach (var filter in request.RequestFullInformation)
                    {
                        fullInfo.AddRange(GetFullLicenseInformation(filter));
                    }

                    info.FullInformation = fullInfo;
                }

                if (request.RequestServerInformation)
                {
                    info.ServerInformation = GetServerInformation();
                }

                if (request.RequestSummary)
                {
                    info.Summary = GetLicenseSummaryInformation();
                }

                if (request.RequestLicenseFileContent)
                {
                    // Reuses the master-side overload; its command argument is not read.
                    info.LicenseFileContent = GetLicenseFileContent(new GetLicenseFileContentCommand()).FileContent;
                }

                if (request.RequestUserOrGroupLicenseFlags)
                {
                    info.UserOrGroupLicenseFlags = LicenseFeatures.UserOrGroupLicenseFlags;
                }

                if (request.RequestInstrumentControllerLicenseFlags)
                {
                    info.InstrumentControllerLicenseFlags = LicenseFeatures.InstrumentControllerLicenseFlags;
                }

                if (request.RequestLicenseTotal)
                {
                    info.LicenseTotal = new FeatureSet(DongleLicenseInfo.AvailableLicense);
                }

                return info;
            }
        }

        /// <summary>
        /// Applies a server configuration change; a null change is accepted and does nothing.
        /// </summary>
        private ChangeServerConfigurationResult ChangeServerConfiguration(ChangeServerConfigurationCommand command)
        {
            lock (m_ManagerSync)
            {
                var change = command.Change;

                if (change == null)
                    return new ChangeServerConfigurationResult();

                if (change.InstallationMode.HasValue)
                {
                    // The new install mode affects later requests and pool refreshes immediately;
                    // it reaches the file through the delayed save.
                    m_InstallMode = change.InstallationMode.Value;
                    s_Logger.InfoFormat("Install mode: {0}", m_InstallMode);
                    RequestSaveConfiguration();
                }

                return new ChangeServerConfigurationResult();
            }
        }

        private GetLicenseFileContentResult GetLicenseFileContent(GetLicenseFileContentCommand contentCommand)
        {
            string result = string.Empty;
            lock (m_ManagerSync)
            {
                // Without license info the content is an empty string.
                if (DongleLicenseInfo != null)
                {
                    result = DongleLicenseInfo.LicenseFileContent;
                }
            }

            return new GetLicenseFileContentResult(result);
        }

        /// <summary>
        /// Sets up timers, events and threads and loads the stored state. Both files are read
        /// before DongleLicenseInfo is set, because the property setter rebuilds the pools from the
        /// configuration just read and may need the failure cache.
        /// </summary>
        private void Initialize()
        {
            // The process check is the only timer started before the license state is known.
            m_ProcessCheckTimer.Elapsed += OnProcessCheckTimerElapsed;
            m_ProcessCheckTimer.Start();

            m_SaveTimer.Elapsed += OnSaveTimerElapsed;

            // Until changed, this makes IsDiscoveryServer true, so a fresh instance behaves as the
            // discovery server.
            DiscoveryHost = "localhost"; // Default

            // Events must exist before the threads start and before the State setter can touch
            // them.
            m_PollProxyIntervalEvent = new AutoResetEvent(false);
            m_PollProxyPauseEvent = new ManualResetEvent(false);
            m_CheckStateIntervalEvent = new AutoResetEvent(false);

            ReadDongleFailureCache();
            ReadConfiguration();
            // The core's current view of the dongle decides between normal start and grace-period
            // start.
            DongleLicenseInfo licenseInfo = m_LicenseCore.DongleLicenseInfo;
            // Grace-period start: a discovery-server master without dongle and not in demo mode
            // uses the cached license of this machine, if one exists, instead of clearing the
            // pools.
            if (m_SupportDongleGracePeriod && !licenseInfo.DongleConnected && licenseInfo.Mode != LicenseMode.Demo && IsDiscoveryServer() && DongleCache != null) // Master without dongle but DFP cache file
            {
                if (!DongleCache.Activated)
                {
                    DongleCache.Activate();
                    SaveDongleFailureCache(DongleCache);
                }
                // Uses the cached license info, whose mode was set to DongleGracePeriod when
                // OnLicenseCoreLicenseChanged wrote it.
                DongleLicenseInfo = DongleCache.LicenseInfo;
                ReportDongleFailure();
                s_Logger.Warn("No dongle available - switch to the dongle grace period");
            }
            else
            {
                // The setter rebuilds or clears the pools depending on dongle presence and mode.
                DongleLicenseInfo = licenseInfo;
            }

            m_DeadClientCollector.Elapsed += OnDeadClientCollectorElapsed;
            m_DeadClientCollector.Start();

            // Handlers for license changes and dongle failure are attached after the initial
            // license is in place.
            m_LicenseCore.LicenseChanged += OnLicenseCoreLicenseChanged;
            m_DongleFailureTimer.Elapsed += OnDongleUnavailabilityToleranceElapsed;
            // Background threads do not keep the process alive; the poll thread is only started
            // when State leaves Master.
            m_PollProxyThread = new Thread(PollProxy) { Name = "PollProxy", IsBackground = true, Priority = ThreadPriority.BelowNormal };
            m_CheckStateThread = new Thread(CheckState) { Name = "CheckState", IsBackground = true, Priority = ThreadPriority.BelowNormal };
            m_CheckStateThread.Start();
        }

        /// <summary>
        /// Created in Initialize; set by Dispose to end the CheckState loop.
        /// </summary>
        private AutoResetEvent m_CheckStateIntervalEvent;
        private Thread m_CheckStateThread;

        /// <summary>
        /// Asks for a save without writing: the timer handler writes once and stops the timer, so
        /// bursts of changes are coalesced into one write.
        /// </summary>
        private void RequestSaveConfiguration()
        {
            s_Logger.DebugFormat("Request save configuration");
            // A running timer means a save is already pending and will include this change.
            if (!m_SaveTimer.Enabled)
            {
                m_SaveTimer.Start();
            }
        }

        /// <summary>
        /// Loads install mode and configuration entries from the XML file if it exists; then
        /// negative fixed counts are reset to 0. Read errors are logged and the defaults or partly
        /// read values stay in place.
        /// </summary>
        private void ReadConfiguration()
        {
            lock (m_ManagerSync)
            {
                if (File.Exists(LicenseConfigurationPath))
                {
                    // The share flags let other processes write or delete the file while it is
                    // being read.
                    using (FileStream fs = new FileStream(LicenseConfigurationPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(fs);
                            CmDataReader reader = new CmDataReader(doc);
                            // Writes straight into m_InstallMode.
                            reader.Source.ReadBoolean(InstallModeId, out m_InstallMode, true);
                            var copy = LicenseConfiguration;
                            // The reader fills the existing configuration dictionary; the ref
                            // argument lets it hand back a replacement object.
                            reader.Source.ReadObject(ConfigurationId, copy, true, ref copy);
                            s_Logger.InfoFormat("Install mode: {0}", m_InstallMode);

                            // Entries from the file are not checked against the dongle here; that
                            // happens when DongleLicenseInfo is set afterwards.
                            CheckConfiguration();
                        }
                        catch (Exception ex)
                        {
                            s_Logger.Error("Failed to read the license configuration", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves install mode and configuration to the XML file; failures are logged only, and the
        /// next change triggers another attempt.
        /// </summary>
        private void WriteConfiguration()
        {
            lock (m_ManagerSync)
            {
                try
                {
                    s_Logger.Info("Save license configuration");
                    CmDataWriter writer = new CmDataWriter();
                    writer.Target.WriteBoolean(InstallModeId, m_InstallMode);

                    writer.Target.WriteObject(ConfigurationId, LicenseConfiguration);

                    // Overwrites the whole file each time.
                    writer.XmlDocument.Save(LicenseConfigurationPath);
                }
                catch (Exception ex)
                {
                    s_Logger.Error("Failed to save the license configuration", ex);
                }
            }
        }

        /// <summary>
        /// Loads the encrypted dongle failure cache; a cache written on another computer is ignored
        /// so a copied file cannot provide a grace-period license here.
        /// </summary>
        private void ReadDongleFailureCache()
        {
            lock (m_ManagerSync)
            {
                if (File.Exists(DongleFailureCachePath))
                {
                    using (FileStream fs = new FileStream(DongleFailureCachePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(fs);
                            // Decryption happens in place on the loaded document before the reader
                            // sees it.
                            LicenseUtilities.DecryptDocument(doc);
                            CmDataReader reader = new CmDataReader(doc, new[] { typeof(DongleFailureCache) });
                            var cache = reader.Source.ReadKnownObject<DongleFailureCache>(DongleFailureCacheId, true);
                            // Only a cache that matches the local computer is kept.
                            if (cache.IsLocalComputer())
                            {
                                m_DongleFailureCache = cache;
                            }
                            else
                            {
                                s_Logger.WarnFormat("Dongle failure data from another machine: {0}", cache.ComputerName);
                            }
                        }
                        catch (Exception ex)
                        {
                            s_Logger.Error("Failed to read the license configuration", ex);
                        }
                    }
                }
                else
                {
                    s_Logger.Warn("No dongle failure cache available");
                }
            }
        }

        /// <summary>
        /// Writes the dongle failure both to the application event log and to the station audit
        /// trail.
        /// </summary>
        private void ReportDongleFailure()
        {
            LicenseUtilities.WriteApplicationEventLog(Resources.DongleFailure, EventLogEntryType.Error);
            StationAuditTrailHelper.AddStationAudit(Resources.DongleFailure, "LicenseServiceError", EventLogEntryType.Error);
        }

        /// <summary>
        /// Encrypts and writes the cache; null is ignored and write errors are logged only.
        /// </summary>
        private void SaveDongleFailureCache(DongleFailureCache cache)
        {
            if (cache == null)
                return;

            lock (m_ManagerSync)
            {
                try
                {
                    s_Logger.Info("Save dongle failure cache");
                    CmDataWriter writer = new CmDataWriter();
                    writer.Target.WriteObject(DongleFailureCacheId, cache);

                    // The encrypted document is what reaches the disk, never the plain one.
                    var doc = LicenseUtilities.EncryptDocument(writer.XmlDocument);
                    doc.Save(DongleFailureCachePath);
                }
                catch (Exception ex)
                {
                    s_Logger.Error("Failed to save the dongle failure cache", ex);
                }
            }
        }

        /// <summary>
        /// Called when the server stops being Master, so a stale cache cannot start a grace period
        /// later; failures are logged.
        /// </summary>
        private void DeleteDongleFailureCacheFile()
        {
            try
            {
                if (File.Exists(DongleFailureCachePath))
                {
                    File.Delete(DongleFailureCachePath);
                    s_Logger.Warn("Dongle failure cache file deleted");
                }
            }
            catch(Exception ex)
            {
                s_Logger.Error("Failed to delete the dongle failure cache file", ex);
            }
        }

        /// <summary>
        /// Empties both pools and the fixed pool and drops the sessions of online clients.
        /// Subscriptions and offline clients stay, so clients keep their ids and get new sessions
        /// on their next request.
        /// </summary>
        private void ClearPool()
        {
            lock (m_ManagerSync)
            {
                s_Logger.Info("Clear the license pool");
                m_FixedPool.Clear();
                m_FloatingInUse.Reset();
                m_FloatingPool.Reset();

                // Sessions go together with the pool counts; keeping them would leave grants that
                // no pool counts anymore.
                foreach (var pair in m_ClientSubscription)
                {
                    pair.Value.Sessions.Clear();
                }
            }
        }

        /// <summary>
        /// Resets negative fixed counts in the loaded configuration to 0 so the pool arithmetic
        /// never starts from negative values.
        /// </summary>
        private void CheckConfiguration()
        {
            lock (m_ManagerSync)
            {
                foreach (var configurationPair in LicenseConfiguration)
                {
                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                    {
                        if (featureId.Equals("ICS_2x00_GradientGeneration"))
                            continue;

                        if (configurationPair.Value.FixLicenses[featureId] < 0)
                        {
                            s_Logger.Error("Invalid configuration: negative values are not allowed");
                            configurationPair.Value.FixLicenses[featureId] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the fixed and floating pools from the configuration and the dongle totals, and
        /// drops all online sessions. Entries are processed in dictionary order, so earlier entries
        /// claim dongle licenses first; a later instrument controller in install mode has its
        /// shortfall trimmed and covered by higher instrument features, while any other shortfall
        /// marks the configuration as insufficient and empties the pools.
        /// </summary>
        private void ForcePoolRefresh()
        {
            lock (m_ManagerSync)
            {
                s_Logger.Info("Refresh the license pool");
                m_FixedPool.Clear();
                m_FloatingPool.Reset();
                m_FloatingInUse.Reset();

                // With a license error the pools stay empty; only the session clearing at the end
                // runs.
                if (DongleLicenseInfo.LicenseError == LicenseError.None)
                {
                    // Dongle licenses not yet claimed by earlier entries.
                    var remaining = new LicenseFlagAssignments(DongleLicenseInfo.AvailableLicense);
                    var fixedAssignment = new Dictionary<LicenseUserIdentification, LicenseFlagAssignments>();

                    // Each entry gets a working copy of its fixed counts in fixedAssignment, which
                    // is written back to the entries after all checks passed.
                    foreach (var configurationEntry in LicenseConfiguration)
                    {
                        var missing = new LicenseFlagAssignments();
                        var replacement = new LicenseFlagAssignments(configurationEntry.Value.FixLicenses);
                        fixedAssignment.Add(configurationEntry.Key, replacement);
                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            if (featureId.Equals("ICS_2x00_GradientGeneration"))
                                continue;

                            // Non-negative change means the dongle still has enough for this
                            // entry. Example: 5 left, entry wants 3: 2 stay unclaimed.
                            var change = remaining[featureId] - replacement[featureId];
                            if (change >= 0)
                            {
                                remaining[featureId] -= replacement[featureId];
                                if (remaining[featureId] < 0)
                                {
                                    s_Logger.Error("Negative fixed assignment during configuration update - this should never happen");
                                    remaining[featureId] = 0;
                                }
                            }
                            else
                            {
                                // Only instrument controllers in install mode may be trimmed;
                                // their fixed counts are adjusted to what the dongle still has.
                                if (configurationEntry.Key.Type == LicenseUserIdentificationType.ChromeleonInstrumentController && m_InstallMode)
                                {
                                    var assignment = Math.Abs(change);
                                    replacement[featureId] -= assignment;
                                    if (replacement[featureId] < 0)
                                    {
                                        s_Logger.Error("Negative fixed assignment during configuration update - this should never happen");
                                        replacement[featureId] = 0;
                                    }
                                    // Example: 2 left, controller wants 3: its assignment becomes
                                    // 2, 1 is missing and 0 are left of this feature.
                                    missing[featureId] = assignment;
                                    remaining[featureId] = 0;
                                }
                                else
                                {
                                    // Any other overcommitted entry stops the rebuild with empty
                                    // pools.
                                    s_Logger.Warn("Insufficient dongle licenses - configuration error");
                                    m_InsufficientDongleLicenses = true;
                                    ClearPool();
                                    return;
                                }
                            }
                        }

                        // The trimmed amount is taken from higher instrument features; if the
                        // chain cannot cover it, the configuration counts as insufficient.
                        foreach (var featureId in missing.LicenseIds)
                        {
                            if (!ReArrangeConfig(featureId, missing[featureId], remaining, replacement))
                            {
                                s_Logger.Warn("Insufficient dongle licenses - configuration error");
                                m_InsufficientDongleLicenses = true;
                                ClearPool();
                                return;
                            }
                        }
                    }

                    // Sum of the final fixed counts per feature, used to size the floating pool.
                    var claimedTotal = new LicenseFlagAssignments();
                    foreach (var pair in LicenseConfiguration)
                    {
                        var fixedAssignments = fixedAssignment[pair.Key];
                        foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                        {
                            claimedTotal[featureId] += fixedAssignments[featureId];
                            // The trimmed and re-arranged counts replace the stored fixed counts,
                            // so the configuration now matches the pool.
                            pair.Value.FixLicenses[featureId] = fixedAssignments[featureId];
                        }

                        // Fresh fixed-pool entries carry no holder, which matches the sessions
                        // being dropped below.
                        m_FixedPool[pair.Key] = new FixedPoolAssignment(new LicenseFlagAssignments(pair.Value.FixLicenses));
                    }

                    // Floating pool per feature is the dongle total minus the claimed fixed total,
                    // clamped at 0.
                    var floatingPoolAssignment = new LicenseFlagAssignments(DongleLicenseInfo.AvailableLicense);
                    foreach (var featureId in LicenseFeatures.GetKnownFeatureIds())
                    {
                        if (featureId.Equals("ICS_2x00_GradientGeneration"))
                            continue;

                        // Example: 10 on the dongle, 7 claimed as fixed: 3 float.
                        var floatingAssignment = floatingPoolAssignment[featureId] - claimedTotal[featureId];
                        if (floatingAssignment < 0)
                        {
                            s_Logger.Error("There are more fixed assignments than dongle licenses");
                        }

                        m_FloatingPool[featureId] = floatingAssignment >= 0 ? floatingAssignment : 0;
                    }
                }

                // Runs even with a license error; every grant handed out before is gone, matching
                // the reset in-use counts.
                foreach (var pair in m_ClientSubscription)
                {
                    pair.Value.Sessions.Clear();
                }
            }
        }

        /// <summary>
        /// Covers missing licenses of a feature with the next feature in the chain IC_Control_SE,
        /// InstrumentClassOne, InstrumentClassTwo, InstrumentClassThree, taking them from
        /// featureBuffer (unclaimed dongle licenses) into fixedAssignments. It returns false when
        /// the chain ends before everything is covered. Example: 3 missing, 1 left of
        /// InstrumentClassOne: 1 is taken, then 2 are looked for on InstrumentClassTwo.
        /// </summary>
        private static bool ReArrangeConfig(string featureId, int missing, LicenseFlagAssignments featureBuffer, LicenseFlagAssignments fixedAssignments)
        {
            if (missing < 0)
            {
                s_Logger.Error("There was an error during the assignment of a higher feature id. This should never happen");
                throw new ArgumentException("missing");
            }

            // Ids outside the chain, and InstrumentClassThree as its end, return false
            // immediately.
            if (featureId.Equals("IC_Control_SE"))
            {
                featureId = "InstrumentClassOne";
            }
            else if (featureId.Equals("InstrumentClassOne"))
            {
                featureId = "InstrumentClassTwo";
            }
            else if (featureId.Equals("InstrumentClassTwo"))
            {
                featureId = "InstrumentClassThree";
            }
            else
            {
                return false;
            }

            // Positive change means the successor cannot cover everything; all of it is taken and
            // the rest moves one step up.
            var change = missing - featureBuffer[featureId];
            if (change > 0)
            {
                // All remaining licenses of the successor go to this entry before recursing.
                fixedAssignments[featureId] += featureBuffer[featureId];
                if (fixedAssignments[featureId] < 0)
                {
                    s_Logger.Error("Negative fixed assignment - this should never happen");
                    fixedAssignments[featureId] = 0;
                }
                featureBuffer[featureId] = 0;
                return ReArrangeConfig(featureId, change, featureBuffer, fixedAssignments);
            }

            // Enough is left: exactly the missing count is moved from the buffer into the fixed
            // assignment.
            fixedAssignments[featureId] += missing;
            if (fixedAssignments[featureId] < 0)
            {
                s_Logger.Error("Negative fixed assignment - this should never happen");
                fixedAssignments[featureId] = 0;
            }
            featureBuffer[featureId] -= missing;
            if (featureBuffer[featureId] < 0)
            {
                s_Logger.Error("Negative feature buffer - this should never happen");
                featureBuffer[featureId] = 0;
            }

            return true;
        }

        /// <summary>
        /// Releases everything a client holds: fixed sets are freed for their next holder and
        /// floating grants return to the pool. User sessions are dropped; a client that still has
        /// instrument-controller or client-station sessions moves to the offline subscriptions for
        /// later queries, otherwise it disappears.
        /// </summary>
        private void ReleaseLicenses(Guid clientId)
        {
            lock (m_ManagerSync)
            {
                ClientInformation clientInformation = null;
                if (m_ClientSubscription.TryGetValue(clientId, out clientInformation))
                {
                    s_Logger.InfoFormat("Client: {0} - unsubscribed", clientId.ToString("N"));
                    if (clientInformation.Sessions.Count > 0)
                    {
                        // Every session is released, including the instrument and station sessions
                        // that are kept for offline display.
                        foreach (var sessionInformation in clientInformation.Sessions)
                        {
                            // The fixed set of the session's provider is freed, which may be a
                            // station's set rather than the consumer's own.
                            if (m_FixedPool.ContainsKey(sessionInformation.Value.LicenseProviderId))
                            {
                                var fixedLicenseUser = m_FixedPool[sessionInformation.Value.LicenseProviderId];
                                fixedLicenseUser.ClearLicenseUsage();
                            }

                            // Only features present in the session's floating grants are returned.
                            foreach (var id in sessionInformation.Value.GrantedFloatingLicenses.LicenseIds)
                            {
                                if (id.Equals("ICS_2x00_GradientGeneration"))
                                    continue;

                                // Protects the in-use count from going negative if the bookkeeping
                                // got out of step; the error is logged instead.
                                if (m_FloatingInUse[id] < sessionInformation.Value.GrantedFloatingLicenses[id])
                                {
                                    m_FloatingInUse[id] = 0;
                                    s_Logger.Error("ReleaseLicense - Wrong floating calculation");
                                }
                                else
                                {
                                    m_FloatingInUse[id] -= sessionInformation.Value.GrantedFloatingLicenses[id];
                                }
                            }
                        }
                    }

                    // Consumers other than instrument controllers and client stations are dropped;
                    // the other two stay for offline queries.
                    var userPendingOffline = from found in clientInformation.Sessions where (found.Key.Type != LicenseUserIdentificationType.ChromeleonInstrumentController && found.Key.Type != LicenseUserIdentificationType.ChromeleonClientStation) select found.Key;

                    // Materialised first because the dictionary cannot be modified while the query
                    // enumerates it.
                    var userReady = new List<LicenseUserIdentification>(userPendingOffline);
                    foreach (var userId in userReady)
                    {
                        clientInformation.Sessions.Remove(userId);
                    }

                    // Whatever HasSessions reports after the removal decides between offline and
                    // removal.
                    if (clientInformation.HasSessions) // offline
                    {
                        // keep for a while to be able to query for details
                        s_Logger.Info("Client was marked as \"offline\"");
                        m_OfflineClientSubscription[clientId] = clientInformation;
                    }
                    else
                    {
                        s_Logger.Info("Client was removed because there was no session for offline data");
                    }

                    // Removed from online in both cases; the offline copy, if any, is the same
                    // object.
                    m_ClientSubscription.Remove(clientId);
                }
            }
        }

        #region ILicenseService Members

        /// <summary>
        /// Detects a request travelling in a circle between license servers. Each server adds its
        /// host name to the command's trace; finding itself already in the trace raises a
        /// CircularReferenceException. A null trace is not checked.
        /// </summary>
        private static void UpdateLicenseHops(ITraceLicenseHops licenseHops)
        {
            if (licenseHops != null)
            {
                var hostName = Dns.GetHostName();
                // Example: trace A, B and this host is A: the request came back, so it is refused.
                if (licenseHops.ContainsHost(hostName))
                {
                    s_Logger.ErrorFormat("Circular reference -> Traced Hosts: {0}; Target: {1}", licenseHops.PrintTrace(), hostName);
                    throw new LicenseException(LicenseExceptionType.CircularReferenceException);
                }

                licenseHops.AddHost(hostName);
            }
        }

        /// <summary>
        /// Master-side bulk handling: each command is answered through RequestLicense and cached,
        /// except commands whose feature set differs from an active session's, which get a null
        /// result so the sender must resend them singly. Results line up with the commands by
        /// position.
        /// </summary>
        private BulkRequestLicenseResult BulkRequestLicense(BulkRequestLicenseCommand command)
        {
            lock (m_ManagerSync)
            {
                s_Logger.Info("Handle bulk request as master");

                var results = new List<RequestLicenseResult>();
                foreach (RequestLicenseCommand requestLicenseCommand in command.RequestLicenseCommands)
                {
                    // Key for recording the answer in this server's own proxy cache.
                    CachedProxyKey key = new CachedProxyKey(requestLicenseCommand.ClientId, requestLicenseCommand.ConsumerId);

                    ClientInformation clientInformation;
                    if (m_ClientSubscription.TryGetValue(requestLicenseCommand.ClientId, out clientInformation))
                    {
                        LicenseSessionInformation sessionInformation;
                        if (clientInformation.Sessions.TryGetValue(requestLicenseCommand.ConsumerId, out sessionInformation))
                        {
                            // The bulk path only keeps existing sessions alive; a changed request
                            // needs the single-request path.
                            if (sessionInformation.Active && !requestLicenseCommand.RequestedFeatures.Equals(sessionInformation.RequestedLicenses))
                            {
                                s_Logger.Info("There was a command change which can't be handled via the bulk request");
                                results.Add(null);
                                continue;
                            }
                        }
                    }

                    var result = RequestLicense(requestLicenseCommand);

                    results.Add(result);
                    // The master keeps the answer too, so the dead-client collector can time out
                    // clients that stop sending.
                    m_ProxyCache[key] = new CachedProxyValue(requestLicenseCommand, result);
                }

                return new BulkRequestLicenseResult(results);
            }
        }

        /// <summary>
        /// Proxy-side bulk handling from a downstream proxy: answers only from this server's cache
        /// and never calls the remote server here. PollProxy forwards cached commands later.
        /// </summary>
        private BulkRequestLicenseResult BulkProxyRequestLicense(BulkRequestLicenseCommand command)
        {
            lock (m_ManagerSync)
            {
                s_Logger.Info("Handle bulk request as proxy - only proxy cache update");

                List<RequestLicenseResult> results = new List<RequestLicenseResult>();
                foreach (RequestLicenseCommand requestLicenseCommand in command.RequestLicenseCommands)
                {
                    RequestLicenseResult licenseResult = null;
                    var key = new CachedProxyKey(requestLicenseCommand.ClientId, requestLicenseCommand.ConsumerId);
                    // Unknown clients get a null result and are not added to the cache.
                    if (m_ProxyCache.ContainsKey(key) && m_ProxyCache[key] != null)
                    {
                        // A matching command with a result refreshes the heartbeat and returns the
                        // cached answer.
                        if (m_ProxyCache[key].Command.Equals(requestLicenseCommand) && m_ProxyCache[key].Result != null)
                        {
                            m_ProxyCache[key].HeartbeatTimeStamp = DateTime.Now;
                            licenseResult = m_ProxyCache[key].Result;
                        }
                        else
                        {
                            // A changed command replaces the entry with no result, so PollProxy
                            // forwards the new command in its next round.
                            m_ProxyCache[key] = new CachedProxyValue(requestLicenseCommand, null);
                        }
                    }

                    // Nulls keep positions aligned with the commands.
                    results.Add(licenseResult);
                }

                return new BulkRequestLicenseResult(results);
            }
        }

        #endregion

        /// <summary>
        /// Proxy-state background loop. Each round checks the remote server with a GetInformation
        /// call, replays the cached commands as one bulk request and stores the answers in the
        /// cache. Then it blocks on the pause event (reset while Master) and waits one minute or
        /// until Dispose signals the interval event.
        /// </summary>
        private void PollProxy()
        {
            s_Logger.Info("Poll proxy thread started");
            do
            {
                try
                {
                    s_Logger.Info("PollProxy - Connection check...");
                    // An empty information request only proves that the remote server can be
                    // reached; communication failures surface as LicenseException.
                    ProxyModule.GetInformation(new XmlSerializationAdapter<LicenseManagementInformationRequest>(new LicenseManagementInformationRequest()));
                    s_Logger.Info("PollProxy - Connection check - successful");

                    Dictionary<CachedProxyKey, CachedProxyValue> copy;

                    lock (m_ManagerSync)
                    {
                        // A reachable remote server ends Nfp state.
                        if (State == ModuleState.Nfp)
                        {
                            State = ModuleState.Proxy;
                        }

                        s_Logger.Info("Bulk license proxy request");
                        // Snapshot taken under the lock so the remote call below runs without
                        // holding it.
                        copy = new Dictionary<CachedProxyKey, CachedProxyValue>(m_ProxyCache);
                    }

                    // Commands keep the snapshot order, which the results must match position by
                    // position.
                    List<RequestLicenseCommand> bulkSource = copy.Values.Select(cachedProxyValue => cachedProxyValue.Command).ToList();

                    if (bulkSource.Count > 0)
                    {
                        var bulkRequestCommand = new XmlSerializationAdapter<BulkRequestLicenseCommand>(new BulkRequestLicenseCommand(bulkSource));

                        // Remote call outside the lock; the cache may change meanwhile, which the
                        // checks below handle.
                        var bulkLicenseResult = ProxyModule.BulkRequestLicense(bulkRequestCommand);
                        lock (m_ManagerSync)
                        {
                            var bulkResults = bulkLicenseResult.DataObject.BulkLicenseResult.ToList();
                            // Results that cannot be matched by position are discarded together
                            // with the whole cache.
                            if (bulkResults.Count != bulkSource.Count)
                            {
                                s_Logger.Error("Clear the proxy cache because of different bulk requests <-> bulk results count");
                                m_ProxyCache.Clear();
                            }
                            else
                            {
                                // The enumerator walks results in step with bulkSource; the
                                // finally disposes it however the loop ends.
                                var enumerator = bulkResults.GetEnumerator();
                                try
                                {
                                    foreach (RequestLicenseCommand bulkRequest in bulkSource)
                                    {
                                        if (enumerator.MoveNext())
                                        {
                                            var key = new CachedProxyKey(bulkRequest.ClientId, bulkRequest.ConsumerId);
                                            if (m_ProxyCache.ContainsKey(key) && m_ProxyCache[key] != null)
                                            {
                                                // A result is stored only when the entry still holds
                                                // the command that was sent; a command changed
                                                // meanwhile waits for the next round.
                                                if (bulkRequest.Equals(m_ProxyCache[key].Command))
                                                {
                                                    m_ProxyCache[key].Result = enumerator.Current;
                                                }
                                                else
                                                {
                                                    s_Logger.Info("Command changed therefore we skip the proxy result");
                                                }
                                            }
                                            else
                                            {
                                                s_Logger.Info("Client removed therefore we skip the proxy result");
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    enumerator.Dispose();
                                }
                            }
                        }
                    }
                }
                catch (LicenseException lex)
                {
                    s_Logger.Info("PollProxy - Connection check - failed", lex);
                    // Remote server unreachable: a non-Master server switches to Nfp and later
                    // rounds try again.
                    if (lex.ExceptionType == LicenseExceptionType.CommunicationException)
                    {
                        lock (m_ManagerSync)
                        {
                            if (State != ModuleState.Master)
                            {
                                State = ModuleState.Nfp;
                            }
                        }
                    }
                    else if (lex.ExceptionType == LicenseExceptionType.CircularReferenceException)
                    {
                        // A circular route means the cached commands came back to this server, so
                        // they are dropped.
                        lock (m_ManagerSync)
                        {
                            s_Logger.Error("Clear the proxy cache", lex);
                            m_ProxyCache.Clear();
                        }
                    }
                    else
                    {
                        // Other license exceptions are rethrown out of the thread method.
                        throw;
                    }
                }

                // Blocks here while State is Master (event reset); Dispose sets it so the thread
                // can reach the loop test.
                m_PollProxyPauseEvent.WaitOne();
            } while (!m_PollProxyIntervalEvent.WaitOne(TimeSpan.FromMinutes(1), false));
            s_Logger.Info("Poll proxy thread finished");
        }

        /// <summary>
        /// Ids left out of the instrument fixed and floating re-planning passes; their counts are
        /// handled elsewhere or not at all.
        /// </summary>
        private bool SkipLicense(string licenseId)
        {
            if (licenseId.Equals("DDKDeveloper") || licenseId.Equals("ICS_2x00_GradientGeneration") || licenseId.Equals("SdkDeveloper"))
                return true;

            return false;
        }

        /// <summary>
        /// True when DiscoveryHost names this computer, as decided by
        /// LicenseUtilities.IsLocalHostName; the default localhost counts as local.
        /// </summary>
        private bool IsDiscoveryServer()
        {
            lock (m_ManagerSync)
            {
                var hostName = DiscoveryHost;

                if (LicenseUtilities.IsLocalHostName(hostName))
                {
                    s_Logger.Debug("Local computer is acting as discovery server");
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// State loop every 3 seconds: a connected dongle, a demo license or the local discovery
        /// role makes this server Master, otherwise a Master drops to Proxy. Proxy and Nfp are left
        /// alone here; PollProxy and failed remote calls switch between them. Errors are logged and
        /// the loop continues until Dispose signals.
        /// </summary>
        private void CheckState()
        {
            s_Logger.DebugFormat("Check state thread started: {0}", Thread.CurrentThread.ManagedThreadId);

            do
            {
                try
                {
                    lock (m_ManagerSync)
                    {
                        DongleLicenseInfo licenseInfo = DongleLicenseInfo;
                        // A connected dongle always wins, whatever the discovery role.
                        if (licenseInfo.DongleConnected)
                        {
                            State = ModuleState.Master;
                        }
                        else
                        {
                            bool discoveryService = IsDiscoveryServer();
                            // Without a dongle, demo mode or being the discovery server still
                            // keeps the server as Master.
                            if (licenseInfo.Mode == LicenseMode.Demo || discoveryService)
                            {
                                State = ModuleState.Master;
                            }
                            else if (State == ModuleState.Master)
                            {
                                // The setter clears the pools and starts or resumes the poll
                                // thread.
                                State = ModuleState.Proxy;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catching here keeps the background thread alive after one failed check.
                    s_Logger.Error("Error during state check", ex);
                }
            } while (!m_CheckStateIntervalEvent.WaitOne(TimeSpan.FromSeconds(3), false));

            s_Logger.Debug("Check state thread finished");
        }

        #region Properties

        /// <summary>
        /// Configuration entries per user. The getter creates an empty dictionary on first use; the
        /// setter moves the SaveRequested subscription to the new dictionary and schedules a save,
        /// so each replacement reaches the file.
        /// </summary>
        private LicenseConfigurationDictionary LicenseConfiguration
        {
            get
            {
                lock (m_ManagerSync)
                {
                    // Lazy creation also wires the save request, so changes raised by the
                    // dictionary itself are persisted.
                    if (m_LicenseConfigurationDict == null)
                    {
                        m_LicenseConfigurationDict = new LicenseConfigurationDictionary();
                        m_LicenseConfigurationDict.SaveRequested += OnLicenseConfigurationSaveRequested;
                    }

                    return m_LicenseConfigurationDict;
                }
            }
            set
            {
                lock (m_ManagerSync)
                {
                    // Detaching from the old dictionary keeps it from scheduling saves after it
                    // was replaced.
                    if (m_LicenseConfigurationDict != null)
                        m_LicenseConfigurationDict.SaveRequested -= OnLicenseConfigurationSaveRequested;

                    m_LicenseConfigurationDict = value;
                    if (m_LicenseConfigurationDict != null)
                    {
                        m_LicenseConfigurationDict.SaveRequested += OnLicenseConfigurationSaveRequested;
                        // A replaced dictionary is saved even if its content matches the old one.
                        RequestSaveConfiguration();
                    }
                }
            }
        }

        /// <summary>
        /// The license source for pool calculations. Setting it rebuilds the pools through
        /// ForcePoolRefresh, or clears them when no dongle is connected and neither a demo nor a
        /// grace-period license applies; both paths drop all online sessions.
        /// </summary>
        private DongleLicenseInfo DongleLicenseInfo
        {
            get
            {
                lock (m_ManagerSync)
                {
                    return m_DongleLicenseInfo;
                }
            }
            set
            {
                lock (m_ManagerSync)
                {
                    m_DongleLicenseInfo = value;
                    // Grace-period and demo licenses count as usable even without a dongle.
                    if (!m_DongleLicenseInfo.DongleConnected && m_DongleLicenseInfo.Mode != LicenseMode.Demo && m_DongleLicenseInfo.Mode != LicenseMode.DongleGracePeriod)
                    {
                        s_Logger.Warn("No dongle connected and no demo license file available");
                        ClearPool();
                    }
                    else
                    {
                        // Rebuilding also drops sessions, so clients get new grants on their next
                        // request.
                        ForcePoolRefresh();

                    }
                }
            }
        }

        /// <summary>
        /// Host of the server this one forwards to in Proxy state; read by ProxyModule and
        /// IsDiscoveryServer, so a change takes effect on their next use.
        /// </summary>
        public string DiscoveryHost { get; set; }

        /// <summary>
        /// Client for the remote license server, created lazily from a fixed endpoint template with
        /// the host replaced by DiscoveryHost. Later accesses compare the current address's host
        /// with DiscoveryHost and swap only the host, keeping scheme, port and path.
        /// </summary>
        private LicenseProxy ProxyModule
        {
            get
            {
                lock (m_ManagerSync)
                {
                    var host = DiscoveryHost;

                    // With an empty discovery host the template's own host stays in the address
                    // and an error is logged.
                    if (m_ProxyModul == null)
                    {
                        var builder = new UriBuilder("net.tcp://localhost:1325/Chromeleon/Licensing/V2");
                        if (!String.IsNullOrEmpty(host))
                        {
                            builder.Host = host.Trim();
                        }
                        else
                        {
                            s_Logger.Error("It seems the discovery host is null or empty");
                        }
                        m_ProxyModul = new LicenseProxy(builder.ToString());
                    }
                    else
                    {
                        // Errors while updating the address are logged and the existing client is
                        // returned unchanged.
                        try
                        {
                            if (!string.IsNullOrEmpty(host))
                            {
                                host = host.Trim();
                                Uri oldAddress;

                                // An address that cannot be parsed is rebuilt from the template
                                // with the new host.
                                if (Uri.TryCreate(m_ProxyModul.Address, UriKind.RelativeOrAbsolute, out oldAddress))
                                {
                                    if (!string.Equals(oldAddress.Host, host, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        s_Logger.Info("Discovery server changed");

                                        // UriBuilder keeps everything but the host from the old
                                        // address.
                                        var builder = new UriBuilder(oldAddress)
                                        {
                                            Host = host
                                        };
                                        m_ProxyModul.Address = builder.ToString();
                                    }
                                }
                                else
                                {
                                    UriBuilder builder = new UriBuilder("net.tcp://localhost:1325/Chromeleon/Licensing/V2") { Host = host };
                                    m_ProxyModul.Address = builder.ToString();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            s_Logger.Error("Failure during discovery host changed check", ex);
                        }
                    }

                    return m_ProxyModul;
                }
            }
        }

        /// <summary>
        /// Lazily created NFP module; it answers requests in Nfp state and receives copies of
        /// Proxy-state results in RequestLicense.
        /// </summary>
        private LicenseManagerNfp NfpModul
        {
            get
            {
                lock (m_ManagerSync)
                {
                    if (m_NfpModul == null)
                    {
                        m_NfpModul = new LicenseManagerNfp();
                    }
                    return m_NfpModul;
                }
            }
        }

        /// <summary>
        /// Defaults to License.xml in the license configuration store unless a constructor supplied
        /// a path.
        /// </summary>
        private string LicenseConfigurationPath
        {
            get
            {
                if (String.IsNullOrEmpty(m_LicenseConfigurationPath))
                {
                    m_LicenseConfigurationPath = Path.Combine(LicenseConstants.LicenseConfigurationStore, "License.xml");
                }
                return m_LicenseConfigurationPath;
            }
        }

        /// <summary>
        /// Always in the same store as the default configuration file.
        /// </summary>
        private string DongleFailureCachePath
        {
            get
            {
                if (String.IsNullOrEmpty(m_DongleFailureCachePath))
                {
                    m_DongleFailureCachePath = Path.Combine(LicenseConstants.LicenseConfigurationStore, "Dfp.exml");
                }
                return m_DongleFailureCachePath;
            }
        }

        /// <summary>
        /// Getter: while Master, each read starts a background notification check, throttled by
        /// NeedToCheck to once a minute. Setter: entering Master pauses the poll thread; entering
        /// Proxy or Nfp discards the dongle failure cache, clears the pools, starts the poll thread
        /// on first use and lets it run.
        /// </summary>
        public ModuleState State
        {
            get
            {
                lock (m_ManagerSync)
                {
                    if (m_State == ModuleState.Master)
                    {
                        // Fire-and-forget; the check reads license info under the lock on its own
                        // and logs its own errors.
                        Task.Run(() => CheckForLicenseNotifications());
                    }

                    return m_State;
                }
            }
            // Setting the same state again does nothing, so repeated writes from CheckState are
            // cheap.
            set
            {
                lock (m_ManagerSync)
                {
                    if (m_State != value)
                    {
                        if (m_State == ModuleState.Nfp && value == ModuleState.Proxy)
                        {
                            s_Logger.WarnFormat("Switching back from NFP");
                        }

                        if (m_State == ModuleState.Proxy && value == ModuleState.Nfp)
                        {
                            s_Logger.WarnFormat("Switching to NFP");
                        }

                        s_Logger.InfoFormat("State changed: {0}", value);
                        m_State = value;

                        if (m_State == ModuleState.Master)
                        {
                            s_Logger.Info("Poll proxy thread paused");
                            // The poll thread finishes its current round and then blocks on this
                            // event.
                            m_PollProxyPauseEvent.Reset();
                        }
                        else
                        {
                            // A non-Master server must not later start a grace period from an old
                            // cache, so both the field and the file go.
                            DongleCache = null;
                            DeleteDongleFailureCacheFile();
                            ClearPool();
                            // Started once, on the first switch away from Master; later switches
                            // only set the pause event.
                            if (!m_PollProxyThread.IsAlive)
                            {
                                m_PollProxyIntervalEvent.Reset();
                                m_PollProxyThread.Start();
                            }
                            // Releases the poll thread whether it was just started or paused.
                            m_PollProxyPauseEvent.Set();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting a non-null cache writes it to disk immediately; setting null clears only the
        /// field.
        /// </summary>
        public DongleFailureCache DongleCache
        {
            get { return m_DongleFailureCache; }
            set
            {
                m_DongleFailureCache = value;
                if (m_DongleFailureCache != null)
                {
                    SaveDongleFailureCache(m_DongleFailureCache);
                }
            }
        }

        #endregion

        #region Member Definition

        /// <summary>
        /// Raised by the configuration dictionary; routed through the delayed save.
        /// </summary>
        private void OnLicenseConfigurationSaveRequested(object sender, EventArgs e)
        {
            s_Logger.Info("Configuration requested save operation");
            RequestSaveConfiguration();
        }

        /// <summary>
        /// Runs every 5 seconds: collects clients on this computer whose process id no longer
        /// exists, from both the subscriptions and the proxy cache, and unsubscribes each. The
        /// process list is read before taking the lock so the slow call does not block other
        /// callers.
        /// </summary>
        private void OnProcessCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            HashSet<Guid> candidates = new HashSet<Guid>();

            // Collect all locally executed processes which are acting as license consumer
            List<int> ids = (from p in Process.GetProcesses() select p.Id).ToList();
            // Only local computer names are checked, because process ids of other computers mean
            // nothing here.
            s_Logger.Info("Check for crashed clients");

            lock (m_ManagerSync)
            {
                candidates.UnionWith((from kvp in m_ClientSubscription.Where(kvp => kvp.Value != null && !ids.Contains(kvp.Value.ProcessId) && LicenseUtilities.IsLocalHostName(kvp.Value.ComputerName)) select kvp.Key).ToList());
                // Proxy cache entries of dead local processes are removed right away; their client
                // ids join the candidates.
                var proxyClients = (from pkp in m_ProxyCache.Where(pkp => pkp.Value != null && pkp.Value.Command != null && !ids.Contains(pkp.Value.Command.ProcessId) && LicenseUtilities.IsLocalHostName(pkp.Value.Command.ComputerName)) select pkp.Key).ToList();
                foreach (var key in proxyClients)
                {
                    s_Logger.WarnFormat("Remove client from proxy cache: {0}", key.ClientId);
                    m_ProxyCache.Remove(key);
                    candidates.Add(key.ClientId);
                }
            }

            // Unsubscribing happens outside the lock because in Proxy state it calls the remote
            // server.
            foreach (var candidate in candidates)
            {
                try
                {
                    s_Logger.WarnFormat("Release license for crashed client: {0}", candidate);
                    // Going through the public Unsubscribe applies the current state's rules,
                    // including forwarding in Proxy state.
                    Unsubscribe(new XmlSerializationAdapter<UnsubscribeCommand>(new UnsubscribeCommand(candidate)));
                }
                catch (Exception ex)
                {
                    var message = String.Format("Failed to unsubscribe: {0}", candidate);
                    s_Logger.Error(message, ex);
                }
            }
        }

        /// <summary>
        /// Fires once 120 seconds after the dongle vanished: the failure is reported and the server
        /// switches to the cached grace-period license, or to an empty license info when no cache
        /// exists.
        /// </summary>
        private void OnDongleUnavailabilityToleranceElapsed(object sender, ElapsedEventArgs e)
        {
            s_Logger.Warn("Dongle unavalibility tolerance elapsed.");
            if (m_DongleFailureTimer != null)
            {
                m_DongleFailureTimer.Stop();
                ReportDongleFailure();
            }
            // Activation is saved before the license switch, so a restart keeps the grace period
            // going.
            if (DongleCache != null)
            {
                s_Logger.Warn("Switching to the dongle grace period (demo mode)");
                DongleCache.Activate();
                SaveDongleFailureCache(DongleCache);
                DongleLicenseInfo = DongleCache.LicenseInfo;
            }
            else
            {
                s_Logger.Warn("No dongle failure data available");
                // An empty license info drives the DongleLicenseInfo setter to clear or rebuild
                // the pools from its own values.
                DongleLicenseInfo = new DongleLicenseInfo();
            }
        }

        /// <summary>
        /// Debounced save: the timer is stopped before writing so the next RequestSaveConfiguration
        /// starts a new 2-second delay.
        /// </summary>
        private void OnSaveTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!m_Disposed)
            {
                // After Dispose the handler does nothing, so a pending save is dropped.
                m_SaveTimer.Stop();
                WriteConfiguration();
            }
        }

        /// <summary>
        /// Every 30 seconds: clients and proxy cache entries whose heartbeat is older than 300
        /// seconds are unsubscribed outside the lock.
        /// </summary>
        private void OnDeadClientCollectorElapsed(object sender, ElapsedEventArgs e)
        {
            var candidates = new HashSet<Guid>();

            lock (m_ManagerSync)
            {
                s_Logger.InfoFormat("Collect dead clients");
                var now = DateTime.Now;
                // Example: a client last heard from 310 seconds ago is released; one at 290
                // seconds stays until the next run.
                candidates.UnionWith((from found in m_ClientSubscription where (now - found.Value.HeartbeatTimeStamp) > TimeSpan.FromSeconds(300) select found.Key).ToList());

                // Cache entries use their own heartbeat, refreshed by new requests and by bulk
                // answers from the cache.
                var clear = (from entry in m_ProxyCache where (now - entry.Value.HeartbeatTimeStamp) > TimeSpan.FromSeconds(300) select entry.Key).ToList();
                foreach (var key in clear)
                {
                    s_Logger.InfoFormat("Remove client from proxy cache: {0}", key.ClientId);
                    m_ProxyCache.Remove(key);
                    candidates.Add(key.ClientId);
                }
            }

            // Failures for one client are logged and do not stop the others.
            foreach (var candidate in candidates)
            {
                try
                {
                    s_Logger.WarnFormat("Release license for dead client: {0}", candidate);
                    Unsubscribe(new XmlSerializationAdapter<UnsubscribeCommand>(new UnsubscribeCommand(candidate)));
                }
                catch (Exception ex)
                {
                    var message = String.Format("Failed to unsubscribe: {0}", candidate);
                    s_Logger.Error(message, ex);
                }
            }
        }

        /// <summary>
        /// Reacts to the license core reporting a change. A discovery-server master with
        /// grace-period support and a non-demo license caches each good dongle license, and when
        /// the dongle goes away starts the tolerance timer instead of switching at once. In all
        /// other cases the timer is stopped and the new license info is applied, rebuilding the
        /// pools.
        /// </summary>
        private void OnLicenseCoreLicenseChanged(object sender, EventArgs e)
        {
            lock (m_ManagerSync)
            {
                // A new license gets a fresh chance; the pool rebuild sets the flag again if the
                // configuration still exceeds the dongle.
                m_InsufficientDongleLicenses = false;
                DongleLicenseInfo licenseInfo = m_LicenseCore.DongleLicenseInfo;
                s_Logger.WarnFormat("License changed: {0}", licenseInfo);

                bool considerDongleFailure = false;
                // Demo licenses and non-discovery servers never use the grace-period mechanism.
                if (m_SupportDongleGracePeriod && licenseInfo.Mode != LicenseMode.Demo && IsDiscoveryServer())
                {
                    if (licenseInfo.DongleConnected)
                    {
                        if (licenseInfo.LicenseError == LicenseError.None)
                        {
                            // The cache holds a copy marked as disconnected and in grace-period
                            // mode, so using it later puts the server straight into that mode.
                            var clone = new DongleLicenseInfo(licenseInfo) { DongleConnected = false, Mode = LicenseMode.DongleGracePeriod };
                            DongleCache = new DongleFailureCache(clone);
                        }
                        else
                        {
                            s_Logger.Warn("Dongle connected with license error, no DFP cache written");
                        }
                    }
                    else
                    {
                        // The current license info stays in effect while the timer runs; a dongle
                        // returning within 120 seconds leaves the pools untouched.
                        considerDongleFailure = true;
                        if (!m_DongleFailureTimer.Enabled)
                        {
                            s_Logger.Warn("It seems the dongle is temporarily not available");
                            m_DongleFailureTimer.Start();
                        }
                    }
                }

                // Reached for a connected dongle or when grace periods do not apply.
                if (!considerDongleFailure)
                {
                    if (m_DongleFailureTimer.Enabled)
                    {
                        m_DongleFailureTimer.Stop();
                        s_Logger.Warn("It seems the dongle is back again");
                    }

                    // Applying the new info rebuilds or clears the pools and drops all sessions.
                    DongleLicenseInfo = licenseInfo;
                }
            }
        }

        /// <summary>
        /// Sends an expiry warning e-mail for grace-period licenses and for expiring licenses
        /// without a dongle. It checks at most once a minute, needs an expiration date, enabled
        /// notifications and a recipient in the global policies, and sends again only after the
        /// configured resend interval. Errors are logged and never reach the State getter that
        /// started it.
        /// </summary>
        private void CheckForLicenseNotifications()
        {
            try
            {
                DongleLicenseInfo info;
                // The property locks too; the outer lock only makes the read and its use explicit.
                lock (m_ManagerSync)
                {
                    info = DongleLicenseInfo;
                }

                bool demo;
                // Grace-period licenses always qualify; demo stays false and selects the
                // grace-period texts.
                if (info.Mode == LicenseMode.DongleGracePeriod)
                {
                    demo = false;
                }
                else if (!info.DongleConnected && info.CanExpire)
                {
                    // Without a dongle and with an expirable license the demo texts are used, but
                    // only inside the notice period.
                    demo = true;
                }
                else
                {
                    return;
                }

                // The per-minute throttle is applied before the policies are refreshed, so the
                // refresh itself is rate limited.
                if (NeedToCheck())
                {
                    LogonData.RefreshGlobalPolicies();

                    if (info.ExpirationDate.HasValue && LogonData.GlobalPolicies.LicenseGracePeriodNotificationEnabled && !string.IsNullOrEmpty(LogonData.GlobalPolicies.LicenseGracePeriodNotificationRecipient))
                    {
                        if (!demo || InDemoLicenseNotificationPeriod(info.ExpirationDate))
                        {
                            // Example: resend interval 24 and last mail 30 hours ago: sent again.
                            // An interval of 0 or less sends only the first mail.
                            if (s_LastNotificationSent == null || (LogonData.GlobalPolicies.LicenseGracePeriodResendInterval > 0 && DateTimeOffset.UtcNow - s_LastNotificationSent > TimeSpan.FromHours(LogonData.GlobalPolicies.LicenseGracePeriodResendInterval)))
                            {
                                var timeLeft = info.ExpirationDate.Value - DateTimeOffset.UtcNow;
                                // Nothing is sent once the expiration time has passed.
                                if (timeLeft.TotalMilliseconds > 0)
                                {
                                    var subject = !demo ? string.Format(Resources.LicenseGracePeriodNotificationEmailSubject, GetTimeLeftString(timeLeft)) : string.Format(Resources.LicenseExpirationNotificationEmailSubject, GetTimeLeftString(timeLeft));
                                    var body = !demo ? string.Format(Resources.LicenseGracePeriodNotificationEmailBody, Environment.MachineName, GetTimeLeftString(timeLeft), info.ExpirationDate, info.SerialNumber) : string.Format(Resources.LicenseExpirationNotificationEmailBody, Environment.MachineName, GetTimeLeftString(timeLeft), info.ExpirationDate, info.SerialNumber);

                                    // The timestamp is updated only after a send, so failed sends
                                    // are retried at the next check.
                                    LogonData.SendEmailNotification(new EmailNotificationCommand(Guid.Empty, LogonData.GlobalPolicies.LicenseGracePeriodNotificationRecipient, subject, body));
                                    s_LastNotificationSent = DateTimeOffset.UtcNow;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                s_Logger.ErrorFormat("Exception occurred while trying to check/send license grace period warning email: {0}", ex);
            }
        }

        /// <summary>
        /// Returns true and stores the time when no check was made yet or the last one is older
        /// than s_GlobalPoliciesCheckInterval; otherwise false.
        /// </summary>
        private static bool NeedToCheck()
        {
            lock (s_Lock)
            {
                if (s_LastNotificationCheck == null || (DateTimeOffset.UtcNow - s_LastNotificationCheck > s_GlobalPoliciesCheckInterval))
                {
                    s_LastNotificationCheck = DateTimeOffset.UtcNow;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when less than the policy's notice period in days remains. Example: notice period
        /// 14 and 10 days left gives true. Callers must pass a date with a value.
        /// </summary>
        private static bool InDemoLicenseNotificationPeriod(DateTimeOffset? expirationDate)
        {
            return expirationDate.Value - DateTimeOffset.UtcNow < TimeSpan.FromDays(LogonData.GlobalPolicies.LicenseGracePeriodNoticePeriod);
        }

        /// <summary>
        /// Picks the largest whole unit with the singular text for exactly one. Example: 1 day 5
        /// hours gives the one-day text; 3 hours 20 minutes gives the hours text with 3. Under one
        /// minute the result is an empty string.
        /// </summary>
        private static string GetTimeLeftString(TimeSpan timeLeft)
        {
            if (timeLeft.Days > 1)
            {
                return string.Format(Resources.LicenseNotificationTimeLeftDays, timeLeft.Days);
            }
            else if (timeLeft.Days == 1)
            {
                return string.Format(Resources.LicenseNotificationTimeLeftDay);
            }
            else if (timeLeft.Hours > 1)
            {
                return string.Format(Resources.LicenseNotificationTimeLeftHours, timeLeft.Hours);
            }
            else if (timeLeft.Hours == 1)
            {
                return string.Format(Resources.LicenseNotificationTimeLeftHour);
            }
            else if (timeLeft.Minutes > 1)
            {
                return string.Format(Resources.LicenseNotificationTimeLeftMinutes, timeLeft.Minutes);
            }
            else if (timeLeft.Minutes == 1)
            {
                return string.Format(Resources.LicenseNotificationTimeLeftMinute);
            }
            return string.Empty;
        }

        #endregion

        #region Interface: ILicenseService

        /// <summary>
        ///     Bulk version of ILicenseService.RequestLicense. If the module switched to proxy mode then the consumer id and
        ///     feature set must not be changed else there will be a session violation.
        /// </summary>
        /// <param name="command">Collection of client information and requested features</param>
        /// <returns>Collection of result of the requests. Remark: This doesn't mean a license was granted!</returns>
        public XmlSerializationAdapter<BulkRequestLicenseResult> BulkRequestLicense(XmlSerializationAdapter<BulkRequestLicenseCommand> command)
        {
            // Stays null if State holds none of the three handled values.
            XmlSerializationAdapter<BulkRequestLicenseResult> result = null;
            try
            {
                // State is read once; the switch uses this snapshot even if the state changes
                // during the call.
                var state = State;

                s_Logger.InfoFormat("State: {0}, BulkRequestLicense", state);

                // Each command in the bulk is traced separately, so a loop in any of them fails
                // the whole bulk.
                lock (m_ManagerSync)
                {
                    foreach (RequestLicenseCommand licenseCommand in command.DataObject.RequestLicenseCommands)
                    {
                        UpdateLicenseHops(licenseCommand);
                    }
                }

                switch (state)
                {
                    case ModuleState.Nfp:
                        result = NfpModul.BulkRequestLicense(command);
                        break;
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<BulkRequestLicenseResult>(BulkRequestLicense(command.DataObject));
                        break;
                    // A proxy answers bulk requests only from its cache; PollProxy forwards the
                    // commands later.
                    case ModuleState.Proxy:
                        result = new XmlSerializationAdapter<BulkRequestLicenseResult>(BulkProxyRequestLicense(command.DataObject));
                        break;
                }
            }
            catch (LicenseException lex)
            {
                // License exceptions become typed service faults for the remote caller; other
                // exceptions are logged and rethrown.
                s_Logger.Info("BulkRequestLicense failed", lex);
                throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
            }
            catch (Exception ex)
            {
                s_Logger.Error("BulkRequestLicense failed - Unknown error", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        ///     The result consist of the license id and the number of floating or fixed assignments.
        /// </summary>
        /// <param name="command">The feature ids and number of requested used-case based assignments.</param>
        /// <returns>
        ///     The result consist of the license id and the granted number of floating or fixed assignments or a zero entry
        ///     to indicate no assignment was granted. !!The result only indicates the possible session, however it doesn't
        ///     grants a usage of a feature. This has to check by using the command license.!!
        /// </returns>
        public XmlSerializationAdapter<RequestLicenseResult> RequestLicense(XmlSerializationAdapter<RequestLicenseCommand> command)
        {
            // Built before the try so the finally can record the request in the cache whatever
            // happens.
            var key = new CachedProxyKey(command.DataObject.ClientId, command.DataObject.ConsumerId);
            XmlSerializationAdapter<RequestLicenseResult> result = null;
            try
            {
                // Read once; the switch uses this value even if State changes during the call.
                var state = State;
                s_Logger.InfoFormat("State: {0}, RequestLicense", state);

                // Loop detection runs before any state-specific work.
                UpdateLicenseHops(command.DataObject);

                switch (state)
                {
                    case ModuleState.Nfp:
                        result = NfpModul.RequestLicense(command);
                        break;
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<RequestLicenseResult>(RequestLicense(command.DataObject));
                        break;
                    case ModuleState.Proxy:
                        // The lock is held across the remote call, so other callers wait until the
                        // remote server answers or fails.
                        lock (m_ManagerSync)
                        {
                            // Prefer the local license information
                            // Remark: The cache doesn't slow down the response time
                            try
                            {
                                // An unchanged request with a stored result is answered locally
                                // without a remote round trip.
                                if (m_ProxyCache.ContainsKey(key) && m_ProxyCache[key] != null)
                                {
                                    if (command.DataObject.Equals(m_ProxyCache[key].Command))
                                    {
                                        if (m_ProxyCache[key].Result != null)
                                        {
                                            s_Logger.Info("Handle license request from the local license cache");
                                            result = new XmlSerializationAdapter<RequestLicenseResult>(m_ProxyCache[key].Result);
                                        }
                                    }
                                    else
                                    {
                                        // A changed request clears the stored result, so the
                                        // remote answer below replaces it.
                                        s_Logger.Info("Client found but different command");
                                        m_ProxyCache[key].Command = command.DataObject;
                                        m_ProxyCache[key].Result = null;
                                    }
                                }

                                if (result == null)
                                {
                                    s_Logger.Info("Delegate license request to another license server");
                                    result = ProxyModule.RequestLicense(command);
                                }
                            }
                            catch (LicenseException lex)
                            {
                                // Remote server unreachable: a non-Master server switches to Nfp
                                // and this request is answered by the NFP module.
                                if (lex.ExceptionType == LicenseExceptionType.CommunicationException)
                                {
                                    s_Logger.Info("RequestLicense failed - there was a communication issue", lex);
                                    if (State != ModuleState.Master)
                                    {
                                        State = ModuleState.Nfp;
                                    }
                                    // The NFP answer is returned and, through the lines below,
                                    // cached like a remote one.
                                    result = NfpModul.RequestLicense(command);
                                    s_Logger.Info("RequestLicense - returning NFP data");
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                        // The NFP module keeps the last Proxy-state answer and the totals so it
                        // can answer once the remote server is unreachable.
                        NfpModul.CacheRequest(command.DataObject, result.DataObject);
                        NfpModul.CacheLicenseTotal(result.DataObject.LicenseTotal);
                        break;
                }
            }
            catch (LicenseException lex)
            {
                s_Logger.Info("RequestLicense failed", lex);
                throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
            }
            catch (Exception ex)
            {
                s_Logger.Error("RequestLicense failed - Unknown error", ex);
                throw;
            }
            finally
            {
                // Runs in every state and also on failure, replacing the entry and its heartbeat;
                // a failed request leaves a null result so the next one goes to the remote server.
                lock (m_ManagerSync)
                {
                    RequestLicenseResult resultDataObject = null;
                    if (result != null)
                    {
                        resultDataObject = result.DataObject;
                    }
                    m_ProxyCache[key] = new CachedProxyValue(command.DataObject, resultDataObject);
                }
            }

            return result;
        }

        /// <summary>
        ///     Releases all resources of a client. After call any returned license object will become invalid - operations
        ///     on it will throw an exception.
        /// </summary>
        /// <param name="command">Information about the identity of the client.</param>
        public void Unsubscribe(XmlSerializationAdapter<UnsubscribeCommand> command)
        {
            // Releases a client according to the current state and then removes its proxy cache
            // entries in every state.
            var state = State;
            s_Logger.InfoFormat("State: {0}, Unsubscribe", state);

            Guid clientId = command.DataObject.ClientId;
            // Nfp and Master calls run inline and their exceptions reach the caller; in Proxy
            // state the remote call runs on a task and only license exceptions are logged.
            switch (state)
            {
                case ModuleState.Nfp:
                    NfpModul.Unsubscribe(command);
                    break;
                case ModuleState.Master:
                    ReleaseLicenses(clientId);
                    break;
                case ModuleState.Proxy:
                    // The caller does not wait for the remote server; cache entries are removed
                    // right away below.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            ProxyModule.Unsubscribe(command);
                        }
                        catch (LicenseException lex)
                        {
                            s_Logger.Warn("Unsubscribe failed", lex);
                        }
                    }
                        );
                    break;
            }

            // Every entry of this client goes, whatever consumers it held.
            lock (m_ManagerSync)
            {
                var toRemove = (from cmd in m_ProxyCache where cmd.Key.ClientId == clientId select cmd.Key).ToList();
                foreach (var key in toRemove)
                {
                    s_Logger.InfoFormat("Remove client from proxy cache: {0}", clientId);
                    m_ProxyCache.Remove(key);
                }
            }
        }

        /// <summary>
        ///     Sets the given license fixed assignments and floating pool for the desired user, computer or process.
        /// </summary>
        /// <param name="command">Desired licenses workspaces</param>
        /// <returns>The result of the command. It indicates whether the command was successful.</returns>
        public XmlSerializationAdapter<SetLicenseConfigurationResult> SetLicenseConfiguration(XmlSerializationAdapter<SetLicenseConfigurationCommand> command)
        {
            XmlSerializationAdapter<SetLicenseConfigurationResult> result = null;
            try
            {
                var state = State;
                s_Logger.InfoFormat("State: {0}, SetLicenseConfiguration", state);

                UpdateLicenseHops(command.DataObject);

                // Read once; the switch uses this snapshot even if State changes during the call.
                switch (state)
                {
                    case ModuleState.Nfp:
                        // Without a reachable master the configuration cannot change; the caller
                        // gets a communication fault.
                        throw new LicenseException(LicenseExceptionType.CommunicationException);
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<SetLicenseConfigurationResult>(SetLicenseConfiguration(command.DataObject));
                        break;
                    case ModuleState.Proxy:
                        // A proxy forwards the change unchanged; the remote master applies it.
                        result = ProxyModule.SetLicenseConfiguration(command);
                        break;
                }
            }
            catch (LicenseException lex)
            {
                s_Logger.Warn("SetLicenseConfiguration failed", lex);
                throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
            }
            catch (Exception ex)
            {
                s_Logger.Error("SetLicenseConfiguration failed - Unknown error", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        ///     Removes the license configuration for a given license user identification (user, workstation or server
        ///     identification).
        /// </summary>
        /// <param name="command">Any number of existing license user identifications.</param>
        /// <returns>The result of the command. It indicates whether the command was successful.</returns>
        public XmlSerializationAdapter<RemoveLicenseConfigurationResult> RemoveLicenseConfiguration(XmlSerializationAdapter<RemoveLicenseConfigurationCommand> command)
        {
            XmlSerializationAdapter<RemoveLicenseConfigurationResult> result = null;
            try
            {
                // Read once; the switch uses this snapshot even if State changes during the call.
                var state = State;
                s_Logger.InfoFormat("State: {0}, RemoveLicenseConfiguration", state);

                UpdateLicenseHops(command.DataObject);

                switch (state)
                {
                    // Unlike setting a configuration, removal is passed to the NFP module in Nfp
                    // state.
                    case ModuleState.Nfp:
                        result = NfpModul.RemoveLicenseConfiguration(command);
                        break;
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<RemoveLicenseConfigurationResult>(RemoveLicenseConfiguration(command.DataObject));
                        break;
                    case ModuleState.Proxy:
                        result = ProxyModule.RemoveLicenseConfiguration(command);
                        break;
                }
            }
            catch (LicenseException lex)
            {
                s_Logger.Warn("RemoveLicenseConfiguration failed", lex);
                throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
            }
            catch (Exception ex)
            {
                s_Logger.Error("RemoveLicenseConfiguration failed - Unknown error", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        ///     Updates the current license information by the supplied license file content.
        /// </summary>
        /// <param name="command">The license file exported by the AWS.</param>
        /// <returns>Result of the command.</returns>
        public XmlSerializationAdapter<UpdateLicenseResult> UpdateLicense(XmlSerializationAdapter<UpdateLicenseCommand> command)
        {
            // Result of the current state's handler; stays null if State holds none of the three
            // handled values.
            XmlSerializationAdapter<UpdateLicenseResult> result = null;
            try
            {
                var state = State;
                s_Logger.InfoFormat("State: {0}, UpdateLicense", state);

                UpdateLicenseHops(command.DataObject);

                switch (state)
                {
                    // In Nfp state the NFP module handles the update; in Proxy state it goes to
                    // the remote server and not to the local license core.
                    case ModuleState.Nfp:
                        result = NfpModul.UpdateLicense(command);
                        break;
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<UpdateLicenseResult>(UpdateLicense(command.DataObject));
                        break;
                    case ModuleState.Proxy:
                        result = ProxyModule.UpdateLicense(command);
                        break;
                }
            }
            catch (LicenseException lex)
            {
                s_Logger.Warn("UpdateLicenseFailed failed", lex);
                throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
            }
            catch (Exception ex)
            {
                s_Logger.Error("UpdateLicenseFailed failed - Unknown error", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        ///     Gets feature specific license options and the configured results you have need to extract for yourself.
        /// </summary>
        /// <param name="command">License management information which should be queried.</param>
        /// <returns>The result of the query. Only the requested results are initialized.</returns>
        public XmlSerializationAdapter<LicenseManagementInformation> GetInformation(XmlSerializationAdapter<LicenseManagementInformationRequest> command)
        {
            // Result of the current state's handler; stays null if State holds none of the three
            // handled values.
            XmlSerializationAdapter<LicenseManagementInformation> result = null;
            try
            {
                var state = State;
                s_Logger.InfoFormat("State: {0}, GetInformation", state);

                UpdateLicenseHops(command.DataObject);

                switch (state)
                {
                    case ModuleState.Nfp:
                        result = NfpModul.GetInformation(command);
                        break;
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<LicenseManagementInformation>(GetInformation(command.DataObject));
                        break;
                    case ModuleState.Proxy:
                        result = ProxyModule.GetInformation(command);
                        break;
                }
            }
            catch (LicenseException lex)
            {
                s_Logger.Warn("GetInformation failed", lex);
                // Only communication failures fall back to the NFP module; other license
                // exceptions become faults.
                if (lex.ExceptionType == LicenseExceptionType.CommunicationException)
                {
                    lock (m_ManagerSync)
                    {
                        if (State != ModuleState.Master)
                        {
                            State = ModuleState.Nfp;
                        }
                    }
                    // The state may already be Nfp here, so the retry goes straight to the NFP
                    // module.
                    result = NfpModul.GetInformation(command);
                    s_Logger.Info("GetInformation retrieved from the NFP module");
                }
                else
                {
                    throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("GetInformation failed - Unknown error", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Routes an install-mode change by state; in Proxy state it changes the remote master's
        /// setting, not this server's.
        /// </summary>
        public XmlSerializationAdapter<ChangeServerConfigurationResult> ChangeServerConfiguration(XmlSerializationAdapter<ChangeServerConfigurationCommand> command)
        {
            XmlSerializationAdapter<ChangeServerConfigurationResult> result = null;
            try
            {
                var state = State;
                s_Logger.InfoFormat("State: {0}, ChangeServerConfiguration", state);

                // Loop detection runs before the state switch, as in the other entry points.
                UpdateLicenseHops(command.DataObject);

                switch (state)
                {
                    case ModuleState.Nfp:
                        result = NfpModul.ChangeServerConfiguration(command);
                        break;
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<ChangeServerConfigurationResult>(ChangeServerConfiguration(command.DataObject));
                        break;
                    case ModuleState.Proxy:
                        result = ProxyModule.ChangeServerConfiguration(command);
                        break;
                }
            }
            catch (LicenseException lex)
            {
                s_Logger.Warn("ChangeServerConfiguration failed", lex);
                throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
            }
            catch (Exception ex)
            {
                s_Logger.Error("ChangeServerConfiguration failed - Unknown error", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns the license file content of whichever server this one currently relies on.
        /// </summary>
        public XmlSerializationAdapter<GetLicenseFileContentResult> GetLicenseFileContent(XmlSerializationAdapter<GetLicenseFileContentCommand> command)
        {
            XmlSerializationAdapter<GetLicenseFileContentResult> result = null;
            try
            {
                var state = State;
                s_Logger.InfoFormat("State: {0}, GetLicenseFile", state);

                UpdateLicenseHops(command.DataObject);

                // In Proxy state the remote server's license file is returned, not this server's.
                switch (state)
                {
                    case ModuleState.Nfp:
                        result = NfpModul.GetLicenseFileContent(command);
                        break;
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<GetLicenseFileContentResult>(GetLicenseFileContent(command.DataObject));
                        break;
                    case ModuleState.Proxy:
                        result = ProxyModule.GetLicenseFileContent(command);
                        break;
                }
            }
            catch (LicenseException lex)
            {
                s_Logger.Warn("GetLicenseFile failed", lex);
                throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
            }
            catch (Exception ex)
            {
                s_Logger.Error("GetLicenseFile failed - Unknown error", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns the diagnostics XML of the server that holds the license state; a proxy adds its
        /// own cache section.
        /// </summary>
        public XmlSerializationAdapter<GetDiagnosticsResult> GetDiagnostics(XmlSerializationAdapter<GetDiagnosticsCommand> command)
        {
            XmlSerializationAdapter<GetDiagnosticsResult> result = null;
            try
            {
                var state = State;
                s_Logger.InfoFormat("State: {0}, GetDiagnostics", state);

                UpdateLicenseHops(command.DataObject);

                switch (state)
                {
                    case ModuleState.Nfp:
                        result = NfpModul.GetDiagnostics(command);
                        break;
                    case ModuleState.Master:
                        result = new XmlSerializationAdapter<GetDiagnosticsResult>(GetDiagnostics(command.DataObject));
                        break;
                    case ModuleState.Proxy:
                        result = ProxyModule.GetDiagnostics(command);
                        // The remote document gets this proxy's cache section; a merge error turns
                        // the whole string into the error text.
                        result.DataObject.Diagnostics = MergeLocalProxyDiagnostics(result.DataObject.Diagnostics);
                        break;
                }
            }
            catch (LicenseException lex)
            {
                s_Logger.Warn("GetDiagnostics failed", lex);
                throw new FaultException<LicenseServiceFault>(new LicenseServiceFault(lex.ExceptionType));
            }
            catch (Exception ex)
            {
                s_Logger.Error("GetDiagnostics failed - Unknown error", ex);
                throw;
            }

            return result;
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Releases timers and the core and signals both background threads to finish.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call does anything; the finalizer path skips managed resources.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // Timers are disposed before the core so their handlers stop firing against a
                    // disposed core.
                    m_ProcessCheckTimer.Dispose();
                    m_DongleFailureTimer.Dispose();
                    m_SaveTimer.Dispose();
                    m_DeadClientCollector.Dispose();
                    m_LicenseCore.Dispose();

                    // Signalling both wait events ends the PollProxy and CheckState loops at their
                    // next wait; setting the pause event also wakes a paused poll thread so it can
                    // see the interval event.
                    m_PollProxyIntervalEvent.Set();
                    m_CheckStateIntervalEvent.Set();
                    m_PollProxyPauseEvent.Set();
                }
                // Only the save handler reads this flag; other handlers do not check it.
                m_Disposed = true;
            }
        }

        #endregion
    }
}
