/*
 * Builds the WCF host starters run by the raw file server, keyed by host name plus certificate
 * version. In the public set, each of V1 and V2 that the global setting allows gets one starter
 * per host name hosted here. The TxP execution starters also get opening and closing handlers that
 * retain and release the shared XVault engine. The in-process set has one starter without a
 * certificate version for each host that is hosted here and supports in-process use. Each starter
 * class builds its transport security context once, caches it, and supplies its own throttle
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using log4net;
using ProtoBuf.Serializers;
using ProtoBuf.ServiceModel;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Services;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Server.Replication;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    /// <summary>
    /// Every enum switch here has a throwing default, so a new InternalWcfHostNames member must be
    /// placed in IsHostedOnRawFileServer before a host set can be built.
    /// </summary>
    internal static class WcfHostStarterFactory
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(WcfHostStarterFactory));

        /// <summary>
        /// Picks the certificate-based starter for one of the three hosts served here; any other
        /// name throws ArgumentOutOfRangeException.
        /// </summary>
        internal static IWcfHostStarter Create(InternalWcfHostNames wcfHostName, TransportSecurityCertificateVersion certificateVersion)
        {
            switch (wcfHostName)
            {
                    case InternalWcfHostNames.LegacyRawFileServer:
                    return new LegacyRawFileServerWcfHostStarter<IRawFileService>(certificateVersion);
                    case InternalWcfHostNames.RawFileServer:
                    return new RawFileServerWcfHostStarter<IRawFileServiceExt>(certificateVersion);
                case InternalWcfHostNames.TxpExectionService:
                    return new TxpExecutionServiceWcfHostStarter<ITxpExecutionService>(certificateVersion);
                default:
                    throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);
            }
        }

        /// <summary>
        /// Key for an in-process starter; the literal None stands where a certificate version would
        /// go, so RawFileServer gives RawFileServer_None, in the same Name_Version form as the
        /// public keys.
        /// </summary>
        private static string CreateUniqueWcfHostKey(InternalWcfHostNames wcfHostName)
        {
            return string.Format("{0}_{1}", wcfHostName, "None");
        }

        /// <summary>
        /// Uses the parameterless constructors, so the starter has no certificate version;
        /// TxpExectionService has no case here and throws, which is why the in-process loop filters
        /// with SupportsInternalProcess first.
        /// </summary>
        private static IWcfHostStarter CreateInternalWcfHostProvider(InternalWcfHostNames wcfHostName)
        {
            switch (wcfHostName)
            {
                    case InternalWcfHostNames.LegacyRawFileServer:
                    return new LegacyRawFileServerWcfHostStarter<IRawFileService>();
                    case InternalWcfHostNames.RawFileServer:
                    return new RawFileServerWcfHostStarter<IRawFileServiceExt>();
                default:
                    throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);
            }
        }

        /// <summary>
        /// Certificate-secured hosts; the argument is tested against V1 and V2 one at a time to
        /// choose which versions get starters.
        /// </summary>
        internal static IDictionary<string, IWcfHostStarter> CreatePublicWcfHosts(TransportSecurityCertificateVersion globalSecurityCertificateVersions)
        {
            return CreateWcfHosts(globalSecurityCertificateVersions);
        }

        /// <summary>
        /// Hosts without a certificate version, for use inside the process.
        /// </summary>
        internal static IDictionary<string, IWcfHostStarter> CreateInprocessWcfHosts()
        {
            return CreateWcfHosts();
        }

        private static IDictionary<string, IWcfHostStarter> CreateWcfHosts()
        {
            IDictionary<string, IWcfHostStarter> wcfHosts = new Dictionary<string, IWcfHostStarter>();

            foreach (InternalWcfHostNames wcfHostName in Enum.GetValues(typeof(InternalWcfHostNames)))
            {
                // The || short-circuits, so names not hosted here are skipped before
                // SupportsInternalProcess is asked. Traced over the enum, only LegacyRawFileServer
                // and RawFileServer pass, giving two entries; TxpExectionService is hosted but not
                // in-process.
                if(!IsHostedOnRawFileServer(wcfHostName) || !SupportsInternalProcess(wcfHostName))
                    continue;
          
                IWcfHostStarter internalHostProvider = CreateInternalWcfHostProvider(wcfHostName);
                if (internalHostProvider != null)
                {
                    var wcfHostKey = CreateUniqueWcfHostKey(wcfHostName);
                    // Add throws ArgumentException if a key repeats.
                    wcfHosts.Add(wcfHostKey, internalHostProvider);
                }
                else
                {
                    s_Log.ErrorFormat("There is no wcf host provider for '{0}' using no certificate version.", wcfHostName);
                }
            }

            return wcfHosts;
        }

        private static IDictionary<string, IWcfHostStarter> CreateWcfHosts(TransportSecurityCertificateVersion globalSecurityCertificateVersions)
        {
            IDictionary<string, IWcfHostStarter> wcfHosts = new Dictionary<string, IWcfHostStarter>();

            // The versions themselves: the enum's other members are further names for them and their union.
            foreach (TransportSecurityCertificateVersion certificateVersion in new[] { TransportSecurityCertificateVersion.V1, TransportSecurityCertificateVersion.V2 })
            {
                // A version the check rejects adds nothing; when both pass, the three hosted names
                // give six entries, e.g. TxpExectionService_V1 and TxpExectionService_V2.
                if (!EnhancedSecurityServerStartupConfiguration.IsAllowedCertificateVersion(globalSecurityCertificateVersions, certificateVersion)) 
                    continue;
                
                foreach (InternalWcfHostNames wcfHostName in Enum.GetValues(typeof(InternalWcfHostNames)))
                {
                    // Unlike the in-process loop, this one keeps TxpExectionService, so that host
                    // gets starters only in this certificate-based set.
                    if (!IsHostedOnRawFileServer(wcfHostName))
                        continue;
                    
                    // The starter comes back with its opening and closing handlers already
                    // assigned.
                    IWcfHostStarter wcfHostProvider = CreateWcfHostProviderWithEventHandler(wcfHostName, certificateVersion);
                    if (wcfHostProvider != null)
                    {
                        // The version is part of the key, so the V1 and V2 starters of the same
                        // host can sit side by side.
                        var wcfHostKey = CreateUniqueWcfHostKey(wcfHostName, certificateVersion);
                        wcfHosts.Add(wcfHostKey, wcfHostProvider);
                    }
                    else
                    {
                        s_Log.ErrorFormat("There is no wcf host provider for '{0}' using certificate version {1}.", wcfHostName, certificateVersion);
                    }
                }
            }

            return wcfHosts;
        }

        /// <summary>
        /// Classifies each listed host name. The default throws instead of returning false, so an
        /// unlisted name stops host creation rather than being quietly left out. Where the default
        /// label sits among the cases does not affect matching.
        /// </summary>
        internal static bool IsHostedOnRawFileServer(InternalWcfHostNames wcfHostName)
        {
            switch (wcfHostName)
            {
                    case InternalWcfHostNames.LegacyRawFileServer: 
                    case InternalWcfHostNames.RawFileServer:
                    case InternalWcfHostNames.TxpExectionService:
                return true;
                default:
                throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);
                case InternalWcfHostNames.DataServiceService:
                case InternalWcfHostNames.TxpCreationService:
                case InternalWcfHostNames.SchedulerService:
                case InternalWcfHostNames.DataProcessingService:
                return false;
            }
        }


        /// <summary>
        /// Only the two raw file hosts can run without a certificate version; this must agree with
        /// CreateInternalWcfHostProvider, which throws for any other name.
        /// </summary>
        private static bool SupportsInternalProcess(InternalWcfHostNames wcfHostName)
        {
            switch (wcfHostName)
            {
                    case InternalWcfHostNames.LegacyRawFileServer: 
                    case InternalWcfHostNames.RawFileServer: 
                return true;
                default:
                throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);
                case InternalWcfHostNames.TxpExectionService:
                case InternalWcfHostNames.DataServiceService:
                case InternalWcfHostNames.TxpCreationService:
                case InternalWcfHostNames.SchedulerService:
                case InternalWcfHostNames.DataProcessingService:
                return false;
            }
        }

        /// <summary>
        /// Key for a certificate-based starter built from the enum names, e.g. TxpExectionService
        /// and V1 give TxpExectionService_V1.
        /// </summary>
        internal static string CreateUniqueWcfHostKey(InternalWcfHostNames wcfHostName, TransportSecurityCertificateVersion certificateVersion)
        {
            return string.Format("{0}_{1}", wcfHostName, certificateVersion);
        }

        /// <summary>
        /// Takes its handlers from GetOpeningAndClosingEventHandler; for the raw file hosts both
        /// are null.
        /// </summary>
        private static IWcfHostStarter CreateWcfHostProviderWithEventHandler(InternalWcfHostNames wcfHostName, TransportSecurityCertificateVersion certificateVersion)
        {
            IWcfHostStarter hostProvider = Create(wcfHostName, certificateVersion);
            if (hostProvider == null)
                return null;
            
            EventHandler openingEventHandler, closingEventHandler;
            GetOpeningAndClosingEventHandler(wcfHostName, out openingEventHandler, out closingEventHandler);

            hostProvider.OnOpening = openingEventHandler;
            hostProvider.OnClosing = closingEventHandler;

            return hostProvider;
        }

        /// <summary>
        /// Both outputs start as null, so the raw file hosts end up with no handlers; only the TxP
        /// execution host gets them, and any other name throws.
        /// </summary>
        private static void GetOpeningAndClosingEventHandler(InternalWcfHostNames wcfHostName, out EventHandler openingEventHandler, out EventHandler closingEventHandler)
        {
            openingEventHandler = null;
            closingEventHandler = null;
    
            switch (wcfHostName)
            {
                case InternalWcfHostNames.TxpExectionService:
                    openingEventHandler = TxpExecutionHostOnOpening;
                    closingEventHandler = TxpExecutionHostOnClosing;
                        break;
                default:
                throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);
                case InternalWcfHostNames.LegacyRawFileServer:
                case InternalWcfHostNames.RawFileServer:
                    break;
            }
        }
     
        /// <summary>
        /// Releases one hold taken by the opening handler; the engine is stopped asynchronously
        /// only when no holds remain, so closing the V1 host leaves the engine running for an open
        /// V2 host.
        /// </summary>
        private static void TxpExecutionHostOnClosing(object sender, EventArgs eventArgs)
        {
            var xVaultEngine = ServiceLocator.GetService<IXVaultEngine>();
            // With no engine registered in the locator, opening and closing do nothing.
            if (xVaultEngine == null) return;

            xVaultEngine.StopAsyncWhenAllReleased();
        }

        /// <summary>
        /// Each TxP host takes a hold as it opens, before the engine is started; with both V1 and
        /// V2 hosts open the count is two, and one closing does not stop the engine.
        /// </summary>
        private static void TxpExecutionHostOnOpening(object sender, EventArgs eventArgs)
        {
            var xVaultEngine = ServiceLocator.GetService<IXVaultEngine>();
            if (xVaultEngine == null) return;

            xVaultEngine.Retain();
            // The second host to open finds the engine already running and only adds its hold.
            if (!xVaultEngine.IsRunning)
                xVaultEngine.Run();
        }
    }

    /// <summary>
    /// Hosts the TxP execution service on an address derived from the host of the root address,
    /// with protobuf-net on its endpoint and its own throttle parameters.
    /// </summary>
    internal sealed class TxpExecutionServiceWcfHostStarter<T> : CompatibilityWcfHostStarterBase<T> where T : class
    {
        /// <summary>
        /// Built on the first GetTransportSecurityContext call and returned unchanged afterwards,
        /// whatever address or version later calls pass.
        /// </summary>
        private TransportSecurityContext<T> m_Context;
        private readonly string m_ReadableWcfHostName = "TxP Execution Service";

        public TxpExecutionServiceWcfHostStarter(TransportSecurityCertificateVersion certificateVersion)
            : base(certificateVersion)
        {
        }

        protected override ServiceHost CreateServiceHost(string serviceAddress, out ServiceEndpoint serviceEndpoint)
        {
            // The protobuf-net behavior goes onto the endpoint the base class creates, before the
            // host is handed back.
            ServiceHost serviceHost = base.CreateServiceHost(serviceAddress, out serviceEndpoint);

            // workaround missing protobuf-net behaviors set in config.
            serviceEndpoint.Behaviors.Add(new ProtoEndpointBehavior());
          
            return serviceHost;
        }

        protected override ITransportSecurityContext<T> GetTransportSecurityContext(string address, TransportSecurityCertificateVersion transportSecurityCertificateVersion)
        {
            if (m_Context == null)
            {
                // address is http address but endpoint hostname with port is needed
                string host = Data.Common.Addressing.ExtractHost(address);
                Log.Debug(string.Format("Extracted host name '{0}' of root address '{1}' will be used to create service endpoint.", host, address));

                // The scheme of the requested address is compared with the scheme of the generated
                // one below.
                string scheme = ExtractScheme(address);

                // The service URI is generated from the host alone, so any path in the requested
                // address plays no part.
                Uri serviceAddress = Data.Common.Addressing.TxpExecutionServiceUri(host);
                ITransportSecurityStrategyParameters parameters = new TxpExecutionServiceTransportSecurityInput(serviceAddress);

                // On a scheme mismatch, a scheme the parameters support means the two addresses
                // disagree, while an unsupported scheme is reported along with the one to use.
                // Both cases throw ArgumentException for address, and no context is cached.
                if (serviceAddress.Scheme != scheme)
                {
                    throw parameters.IsSupportedScheme(scheme) ? new ArgumentException(string.Format("Service Address missmatch requested: '{0}' generated: '{1}'", address, serviceAddress), "address") : new ArgumentException(string.Format("Service Address protocol not supported: '{0}' Use: '{1}'", scheme, serviceAddress.Scheme), "address");
                }

                Log.Debug(string.Format("Generated service address will be '{0}'", serviceAddress));

                IServerTransportSecurityStrategyParameters serverParameters = new ServerTransportSecurityStrategyParameters(
                    typeof(TxpExecutionService),
                    transportSecurityCertificateVersion,
                    parameters
                    );

                ServerTransportSecurityStrategy strategy = GetServerTransportSecurityStrategy(serverParameters);
                // Cached, so the scheme check and strategy creation run only once per starter.
                m_Context = new TransportSecurityContext<T>(strategy);
            }

            return m_Context;
        }

        /// <summary>
        /// UriBuilder supplies http when the string has no scheme, so a bare name such as server
        /// yields http; null or empty input throws StringArgumentNullOrEmptyException.
        /// </summary>
        private static string ExtractScheme(string address)
        {
            if (string.IsNullOrEmpty(address))
                throw new StringArgumentNullOrEmptyException("address");

            var uri = new UriBuilder(address);
            string scheme = uri.Scheme;
            return scheme;
        }

        protected override string ReadableWcfHostName
        {
            get
            {
                return CertificateEndpointUtil.GetNameInclSecurityVersion(m_ReadableWcfHostName);
            }
        }

        /// <summary>
        /// Sessions, calls and instances each have their own configuration parameter, and the
        /// session value is 500, five times the 100 of the raw file hosts.
        /// </summary>
        protected override IWcfThrottleSetting GetWcfThrottleSetting()
        {
            return new WcfThrottleSetting
            {
                ParamNameWcfThrottleMaxConcurrentSessions = "WcfThrottleMaxConcurrentReplicationUploadSessions",
                MaxConcurrentSessionsConfigValue = 500,
                SupportsSeparateThrottlingSettings = true,
                ParamNameWcfThrottleMaxConcurrentCalls = "WcfThrottleMaxConcurrentReplicationUploadCalls",
                ParamNameWcfThrottleMaxConcurrentInstances = "WcfThrottleMaxConcurrentReplicationUploadInstances",
                WcfHostName =  string.Format("{0} Throttle", ReadableWcfHostName),
            };
        }
    }

    /// <summary>
    /// Hosts the extended raw file service under the MS/ subpath of the root address, with or
    /// without a certificate version.
    /// </summary>
    internal sealed class RawFileServerWcfHostStarter<T> : CompatibilityWcfHostStarterBase<T> where T : class
    {
        private TransportSecurityContext<T> m_Context;
        private readonly string m_ReadableWcfHostName = "MS Service";

        public RawFileServerWcfHostStarter(TransportSecurityCertificateVersion certificateVersion)
            : base(certificateVersion)
        {
        }

        /// <summary>
        /// Used for in-process hosts, which have no certificate version.
        /// </summary>
        public RawFileServerWcfHostStarter()
        {
        }

        protected override string ReadableWcfHostName
        {
            get
            {
                return CertificateEndpointUtil.GetNameInclSecurityVersion(m_ReadableWcfHostName);
            }
        }

        /// <summary>
        /// Returns the cached context when there is one; otherwise builds it once for the extended
        /// implementation, using the adapted address.
        /// </summary>
        protected override ITransportSecurityContext<T> GetTransportSecurityContext(string address, TransportSecurityCertificateVersion transportSecurityCertificateVersion)
        {
            if (m_Context != null)
                return m_Context;
            
            IServerTransportSecurityStrategyParameters serverParameters = new ServerTransportSecurityStrategyParameters(
                typeof(RawFileServiceExtImplementation),
                transportSecurityCertificateVersion,
                new RawFileServerTransportSecurityInput(AdaptAddress(address))
                );

            ServerTransportSecurityStrategy strategy = GetServerTransportSecurityStrategy(serverParameters);
            m_Context = new TransportSecurityContext<T>(strategy);
            return m_Context;
        }

        protected override IWcfThrottleSetting GetWcfThrottleSetting()
        {
            return new WcfThrottleSetting
            {
                ParamNameWcfThrottleMaxConcurrentSessions = "WcfThrottleMaxConcurrentMSHostSessions",
                MaxConcurrentSessionsConfigValue = 100,
                SupportsSeparateThrottlingSettings = true,
                ParamNameWcfThrottleMaxConcurrentCalls = "WcfThrottleMaxConcurrentMSHostCalls",
                ParamNameWcfThrottleMaxConcurrentInstances = "WcfThrottleMaxConcurrentMSHostInstances",
                WcfHostName = string.Format("{0} Throttle", ReadableWcfHostName),
            };
        }

        static string AdaptAddress(string address)
        {
            string adaptedAddress = address;

            if (!adaptedAddress.EndsWith("/"))
                adaptedAddress += "/";

            adaptedAddress += "MS/";

            return adaptedAddress;
        }
    }

    /// <summary>
    /// Hosts the original raw file service on the root address as given.
    /// </summary>
    internal sealed class LegacyRawFileServerWcfHostStarter<T> : CompatibilityWcfHostStarterBase<T> where T : class
    {
        private TransportSecurityContext<T> m_Context;
        private readonly string m_ReadableWcfHostName = "Raw File Service";

        public LegacyRawFileServerWcfHostStarter(TransportSecurityCertificateVersion certificateVersion)
            : base(certificateVersion)
        {
        }

        public LegacyRawFileServerWcfHostStarter()
        {
        }

        protected override string ReadableWcfHostName
        {
            get
            {
                return CertificateEndpointUtil.GetNameInclSecurityVersion(m_ReadableWcfHostName);
            }
        }

        /// <summary>
        /// Same caching as the other starters, but the address is passed on without adaptation.
        /// </summary>
        protected override ITransportSecurityContext<T> GetTransportSecurityContext(string address, TransportSecurityCertificateVersion transportSecurityCertificateVersion)
        {
            if (m_Context != null)
                return m_Context;

            IServerTransportSecurityStrategyParameters serverParameters = new ServerTransportSecurityStrategyParameters(
                typeof(RawFileServiceImplementation),
                transportSecurityCertificateVersion,
                new LegacyRawFileServerTransportSecurityInput(address)
                );

            ServerTransportSecurityStrategy strategy = GetServerTransportSecurityStrategy(serverParameters);
            m_Context = new TransportSecurityContext<T>(strategy);
            return m_Context;
        }

        /// <summary>
        /// Only the session limit has a parameter here, and SupportsSeparateThrottlingSettings is
        /// left unset, unlike the other two starters.
        /// </summary>
        protected override IWcfThrottleSetting GetWcfThrottleSetting()
        {
            return new WcfThrottleSetting
            {
                ParamNameWcfThrottleMaxConcurrentSessions = "WcfThrottleMaxConcurrentRawFileHostSessions",
                MaxConcurrentSessionsConfigValue = 100,
                WcfHostName = string.Format("{0} Throttle", ReadableWcfHostName),
            };
        }
    }
}
