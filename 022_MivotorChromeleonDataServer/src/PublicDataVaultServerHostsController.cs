/*
 * Controls the publicly reachable data vault hosts: it keeps their list, opens and closes them,
 * and registers them with or removes them from discovery through each host's publisher. The
 * certificate version flags passed to the constructor decide which WCF host creators
 * GetDataServiceHostCreatorList returns, and they also configure the raw file server host.
 * SetReasonForClosing stores a reason that DeregisterFromDiscovery reads later to choose temporary
 * or permanent removal, so the reason only affects deregistrations made after it is set.
 * CleanUpNonExistingDataVaultsInDiscovery unpublishes discovery entries under this controller's
 * host name that no current host serves.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.RawFileServer.Server;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

using JetBrains.Annotations;

using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Represents a <see cref="IDataVaultServerHostsController"/> that
    /// is responsible for public data vaults.
    /// </summary>
    /// <remarks>
    /// This also acts as publisher for obsolete interface
    /// <see cref="IDataVaultServerHostsPublisher"/>,
    /// because that interface is implemented by
    /// technically all classes that implement <see cref="IDataVaultServerHostsController"/>.
    /// </remarks>
    internal sealed class PublicDataVaultServerHostsController : DataVaultServerHostsControllerBase,
        IDataVaultServerHostsController, IDataVaultServerHostsPublisher
    {
        [NotNull]
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(PublicDataVaultServerHostsController)));
        private readonly List<IDataServiceHost> m_Hosts = new List<IDataServiceHost>();
        /// <summary>
        /// Fixed at construction; it drives both the list of host creators and the
        /// RawFileServerHost built in FileServerHost.
        /// </summary>
        private readonly TransportSecurityCertificateVersion m_CertificateVersionsToSurf;
        private IRawFileServerHost  m_FileServerHost;
        /// <summary>
        /// Holds the enum's default value until SetReasonForClosing is first called.
        /// </summary>
        private ReasonForClosing m_ReasonForClosing;

        public PublicDataVaultServerHostsController(TransportSecurityCertificateVersion certificateVersionsToSurf)
        {
            // Writes a trace event with the type name and the flags before the flags are stored.
            WcfBasedCommunicationPathEvents.Write.Construction(GetType().FullName,
                                                               certificateVersionsToSurf.ToString());
            m_CertificateVersionsToSurf = certificateVersionsToSurf;
        }

        private ReasonForClosing ReasonForClosing
        {
            get { return m_ReasonForClosing; }
        }

        private string InstanceId
        {
            get
            {
                // GetInstanceId is implemented explicitly, so it can only be reached through the
                // interface cast. It returns "Public", which means the event is written on every
                // read, including each log line of the cleanup.
                string result = ((IDataVaultServerHostsController)this).GetInstanceId();
                if (!string.IsNullOrEmpty(result))
                {
                    WcfBasedCommunicationPathEvents.Write.GetInstanceId(GetType().FullName, result);
                }
                return result;
            }
        }

        void IDataVaultServerHostsController.StartupRawFileServerHost()
        {
            WcfBasedCommunicationPathEvents.Write.StartupRawFileServerHost(GetType().FullName);
            // Uses StartUp, whereas the non-public controller calls StartUpInternal on its raw
            // file server host.
            FileServerHost.StartUp();
        }

        string IDataVaultServerHostsController.GetInstanceId()
        {
            return "Public";
        }

        bool IDataVaultServerHostsController.IsResponsibleForNonPublicDataVaultsOrLegacyDataSources()
        {
            return false;
        }

        DataSourceUserLevel IDataVaultServerHostsController.GetDataSourceUserLevel()
        {
            return DataSourceUserLevel.Public;
        }

        public bool DeregisterFromDiscovery(IDataServiceHost dataServiceHost)
        {
            // A null host gives false, and so does a host without a publisher, such as
            // LegacyDataSourceServiceHost; in both cases no event is written.
            if (dataServiceHost == null)
            {
                return false;
            }
            var dataServiceHostPublisher = dataServiceHost.GetPublisher();
            if (dataServiceHostPublisher == null)
            {
                return false;
            }

            WcfBasedCommunicationPathEvents.Write.GetOffline(GetType().FullName, dataServiceHost.ToString());
            // Removal is permanent only when the stored reason is ManualShutDownByUser; any other
            // reason, including the initial default if that default differs, asks the publisher
            // for a temporary deregistration.
            bool temporarily = ReasonForClosing != ReasonForClosing.ManualShutDownByUser;
            dataServiceHostPublisher.DeRegister(temporarily);
            return true;
        }

        public bool RegisterInDiscovery(IDataServiceHost host, bool forcePublishFromDatabase)
        {
            if (host == null)
            {
                return false;
            }
            var dataServiceHostPublisher = host.GetPublisher();
            if (dataServiceHostPublisher == null)
            {
                return false;
            }

            WcfBasedCommunicationPathEvents.Write.GetOnline(GetType().FullName, host.ToString(), forcePublishFromDatabase.ToString());
            // The force flag is passed unchanged to the publisher after the event records it as
            // text.
            dataServiceHostPublisher.Register(forcePublishFromDatabase);
            return true;
        }

        string IDataVaultServerHostsController.GetBaseAddress()
        {
            string result = DataServiceAddressBuilder.GetPublicAddress(HostName);
            // The event is written only when both the built address and HostName are non-empty;
            // the address is returned either way.
            if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(HostName))
            {
                WcfBasedCommunicationPathEvents.Write.GetBaseAddress(GetType().FullName, HostName, result);
            }
            return result;
        }

        void IDataVaultServerHostsController.CleanUpNonExistingDataVaultsInDiscovery()
        {
            s_Log.DebugFormat("[{0}] Starting clean up of non existing data vaults", InstanceId);

            // The shared discovery instance is initialized before any services are queried from
            // it.
            var discoveryAccess = DiscoveryAccess.Instance;
            discoveryAccess.Initialize();

            var services = discoveryAccess.GetServices(ServiceType.DataVault);
            s_Log.DebugFormat("[{0}] found {1} data vaults", InstanceId, services.Count);

            // One ServiceConnectionInfo gathers every stale entry, so at most one unpublish
            // request is sent at the end.
            var unpublishConnectionInfo = new ServiceConnectionInfo(ServiceType.DataVault);
            foreach (ServiceInfo service in services)
            {
                try
                {
                    // Names must have the form "host/vault": "LAB01/Vault1" gives host "LAB01" and
                    // vault "Vault1". "LAB01/a/b" splits into three pieces and "/Vault1" has an
                    // empty host, so both are skipped.
                    string[] pieces = service.Name.Split('/');
                    if (pieces.Length != 2 || string.IsNullOrEmpty(pieces[0]) || string.IsNullOrEmpty(pieces[1]))
                    {
                        s_Log.DebugFormat("[{0}] ignoring {1} because name is invalid", InstanceId, service.Name);
                        continue;
                    }

                    string host = pieces[0];
                    string vaultName = pieces[1];

                    // Entries belonging to other host names are left untouched, even if they are
                    // stale.
                    if (!HostName.Equals(host, StringComparison.OrdinalIgnoreCase))
                    {
                        s_Log.DebugFormat("[{0}] ignoring {1} because host is not responsible", InstanceId, service.Name);
                        continue;
                    }

                    // This id appears only in the log lines; the responsibility check below reads
                    // it again from the service.
                    Guid id = DataAccessDiscoveryHelper.Id(service);

                    // An entry is kept if its id is a service control session GUID, or if a host
                    // in Hosts has the same vault name ignoring case; otherwise it is marked for
                    // removal.
                    bool weAreResponsible = 
                        Mivotor.Chromeleon.Data.Server.Locking.LockingService.IsServiceControlSessionGuid(DataAccessDiscoveryHelper.Id(service)) ||
                        System.Linq.Enumerable.Any<IDataServiceHost>(Hosts, delegate (IDataServiceHost h) { 
                        return string.Compare(h.DataItemInfo.Name, vaultName, StringComparison.OrdinalIgnoreCase) == 0; });
                   if (!weAreResponsible)
                    {
                        s_Log.DebugFormat("[{0}] deleting Name=\"{1}\" Id=\"{2}\" Address=\"{3}\" Registered=\"{4}\"", InstanceId, service.Name, id, service.Address, service.Registered);
                        unpublishConnectionInfo.Services.Add(service);
                    }
                    else
                    {
                        s_Log.DebugFormat("[{0}] keeping Name=\"{1}\" Id=\"{2}\" Address=\"{3}\" Registered=\"{4}\"", InstanceId, service.Name, id, service.Address, service.Registered);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while checking one entry is logged, and the loop continues with
                    // the next entry.
                    s_Log.Error("Error while checking " + service.Name, ex);
                }
            }

            // No request is sent when nothing is stale. Otherwise the unpublish runs
            // asynchronously with the silent callback, so this method returns without waiting for
            // it.
            if (unpublishConnectionInfo.Services.Count > 0)
            {
                discoveryAccess.UnpublishAsync(unpublishConnectionInfo, discoveryAccess.SilentAsyncCallback);
            }
        }

        void IDataVaultServerHostsController.OpenHost(IDataServiceHost host)
        {
            // A null host is ignored, with no event and no call.
            if(host != null)
            {
                WcfBasedCommunicationPathEvents.Write.OpenHost(GetType().FullName, host.ToString());
                host.Open();
            }
        }

        void IDataVaultServerHostsController.CloseHost(IDataServiceHost host)
        {
            // Hosts that are already Closed or Faulted are skipped, so Close is only called on
            // hosts in other communication states.
            if (host == null || host.State == CommunicationState.Closed || host.State == CommunicationState.Faulted)
            {
                return;
            }

            WcfBasedCommunicationPathEvents.Write.CloseHost(GetType().FullName, host.ToString());
            host.Close();
        }

        public void SetReasonForClosing(ReasonForClosing reasonForClosing)
        {
            m_ReasonForClosing = reasonForClosing;
        }

        public IDataServiceHostCreator[] GetDataServiceHostCreatorList()
        {
            IList<IDataServiceHostCreator> webServiceCreators = new List<IDataServiceHostCreator>();

            TransportSecurityCertificateVersion publiCertificateVersions = m_CertificateVersionsToSurf; 
            var certVersions = GetStartupTransportSecurityCertificateVersionAsList(publiCertificateVersions);
            // With only one allowed version this is false, and that version's creator always
            // publishes to discovery.
            var manyTransportSecurityLevel = certVersions.Count > 1;

            foreach (var certVersion in certVersions)
            {
                bool doSuppressDiscoveryPublishing = DoSuppressDiscoveryPublishing(manyTransportSecurityLevel,
                                                                                   certVersion);
                // Example: if V1 and V2 are both allowed, two creators are built, and the one
                // whose version IsHighestTransportSecurity rejects gets discovery publishing
                // suppressed.
                webServiceCreators.Add(new WcfDataServiceHostCreator(certVersion, doSuppressDiscoveryPublishing, publiCertificateVersions));
            }
            return System.Linq.Enumerable.ToArray<IDataServiceHostCreator>(webServiceCreators);
        }

        void IDataVaultServerHostsController.InitializeEndpoints(IDataServiceHost dataServiceHost)
        {
            // Expects a non-null host; a null argument throws NullReferenceException.
            dataServiceHost.InitializeEndpoints();
        }

        private static bool DoSuppressDiscoveryPublishing(bool manyTransportSecurityLevel,
                                                          TransportSecurityCertificateVersion supportedVersion)
        {
            // Suppression needs several allowed versions and a version that is not the highest;
            // the && skips the factory check when only one version is allowed.
            bool doSuppressDiscoveryPublishing = manyTransportSecurityLevel &&
                                                 !TransportSecurityStrategyFactory.IsHighestTransportSecurity(
                                                     supportedVersion);
            return doSuppressDiscoveryPublishing;
        }


        private IList<TransportSecurityCertificateVersion> GetStartupTransportSecurityCertificateVersionAsList(
            TransportSecurityCertificateVersion publiCertificateVersions)
        {
            IList<TransportSecurityCertificateVersion> webServiceCreators =
                new List<TransportSecurityCertificateVersion>();

            // Tests each certificate version against the configured flags (the enum's other members
            // are further names for the versions and their union).
            foreach (var allowedCertificateStatus in new[] { TransportSecurityCertificateVersion.V1, TransportSecurityCertificateVersion.V2 })
            {
                var certificateStatus = allowedCertificateStatus;
                if (
                    EnhancedSecurityServerStartupConfiguration.IsAllowedCertificateVersion(publiCertificateVersions,
                                                                                           certificateStatus))

                {
                    webServiceCreators.Add(certificateStatus);
                }
            }

            return webServiceCreators;
        }

        /// <summary>
        /// The same list instance is returned on each read, so changes made through it are seen by
        /// the cleanup's responsibility check.
        /// </summary>
        public override List<IDataServiceHost> Hosts
        {
            get { return m_Hosts; }
        }

        protected override IRawFileServerHost FileServerHost
        {
            get
            {
                // Built on first access from the constructor's certificate flags and reused
                // afterwards; StartupRawFileServerHost starts this instance.
                return m_FileServerHost ?? (m_FileServerHost = new RawFileServerHost(m_CertificateVersionsToSurf));
            }
        }
    }
}
