/*
 * Builds the discovery record for a data vault server and hands publishing to a
 * DataServiceHostInfoProvider. The service data holds the registration flag, the data layer
 * version, the item Guid, the load balancing setting and the number of countable vaults. The
 * record also declares which transport certificate versions the server accepts. The inner provider
 * is created on first use from the same item, addresses, discovery access, type and name, and
 * Publish passes this instance to it.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using static Mivotor.Chromeleon.Discovery.Interfaces.Addressing;
using Mivotor.Common.Utilities;
using Addressing = Mivotor.Chromeleon.Data.Common.Addressing;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class DataVaultServerServiceInfoProvider : IDataServiceHostInfoProvider, IServiceInfoProvider
    {
        /// <summary>
        /// Null leaves the record's certificate versions untouched, while V1 makes building the
        /// record fail.
        /// </summary>
        private readonly TransportSecurityCertificateVersion? m_SecurityCertificateVersions;
        private readonly IDataItemInfo m_DataItemInfo;
        /// <summary>
        /// Created lazily by InternalDataServiceHostInfoProvider and reused for both Publish and
        /// Unpublish.
        /// </summary>
        private DataServiceHostInfoProvider m_DiscoveryHostInfoProvider;

        public DataVaultServerServiceInfoProvider(DataServiceInfoProviderParams dataServiceInfoProviderParams, DataVaultServiceConfiguration configuration, TransportSecurityCertificateVersion? securityCertificateVersions)
        {
            BaseAddress = dataServiceInfoProviderParams.BaseAddress;
            RelativeAddress = dataServiceInfoProviderParams.RelativeAddress;
            DiscoveryAccess = dataServiceInfoProviderParams.DiscoveryAccess;
            PublishedName = dataServiceInfoProviderParams.PublishedName;
            DiscoveryServiceType = dataServiceInfoProviderParams.DiscoveryServiceType;
            m_DataItemInfo = dataServiceInfoProviderParams.DataItemInfo;
            Configuration = configuration;
            m_SecurityCertificateVersions = securityCertificateVersions;
        }

        public string RelativeAddress { get; private set; }

        public string BaseAddress { get; private set; }

        #region Implementation of IDataServiceHostInfoProvider

        /// <summary>
        /// Returns the full address built from the base address and the relative address
        /// </summary>
        public string Address
        {
            get
            {
                return Addressing.CreateFullAddress(BaseAddress, RelativeAddress);
            }
        }

        public IDiscoveryAccess DiscoveryAccess { get; private set; }

        private IDataItemInfo DataItemInfo
        {
            get
            {
                return m_DataItemInfo;
            }
        }

        public string PublishedName { get; private set; }

        public DataVaultServiceConfiguration Configuration { get; private set; }
        public ServiceType DiscoveryServiceType { get; private set; }

        public ServiceInfo CreateDiscoveryServiceInfo(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb)
        {
            // Uses the same rule as the inner provider, so only Online marks the record as
            // registered.
            bool registeredValue = DataServiceHostInfoProvider.IsRegistered(registered);
            XElement serviceInfoData = ServiceInfo.CreateServiceDataNode(registeredValue, String.Empty);
            serviceInfoData.Add(new XElement("DataLayerVersion", Brimerel.Chromeleon.ProductInfo.DataLayerVersion));
            // The Guid element is the one that duplicate checks read back from published services.
            serviceInfoData.Add(new XElement("Guid", DataItemInfo.Id));
            serviceInfoData.Add(new XElement("LoadBalancingEnabled", DataAccessDiscoveryHelper.BooleanToString(Configuration.LoadBalancingEnabled)));
            // Counts only configurations that IsCountable accepts; for example, three
            // configurations, one named "UnitTestVault" and one Chromeleon 7 controller vault,
            // publish a VaultCount of 1.
            serviceInfoData.Add(new XElement("VaultCount", Configuration.DataVaultConfigurations.Where(IsCountable).Count()));

            // The org unit comes from the discovery source, so DiscoveryAccess must be non-null
            // here.
            var result = new ServiceInfo(PublishedName, Address, serviceInfoData)
            {
                Registered = registeredValue,
                OrgUnit = DiscoveryAccess.Source.DefaultOrgUnit
            };
            // Runs last, so an unsupported certificate version throws after the record is built
            // and no record is returned.
            SetSupportedCertifcateVersions(result, m_SecurityCertificateVersions);
            return result;
        }

        /// <summary>
        /// Maps the configured transport security version to the advertised CertificateVersions:
        /// ALL becomes Both and V2 becomes New.
        /// </summary>
        private static void SetSupportedCertifcateVersions(ServiceInfo serviceInfo,
            TransportSecurityCertificateVersion? securityCertificateVersion)
        {
            if (serviceInfo == null)
            {
                throw new ArgumentNullException("serviceInfo");
            }

            // A missing version is accepted and keeps the record's existing value.
            if (!securityCertificateVersion.HasValue)
            {
                return;
            }

            switch (securityCertificateVersion.Value)
            {
                // V1 is rejected outright; the message names the product and its version and
                // states that V2 is the minimum.
                case TransportSecurityCertificateVersion.V1:
                    throw new InvalidOperationException(String.Format(
                        "{0} {1} requires at least transport security level V2.",
                        Brimerel.Chromeleon.ProductInfo.ProductVersionName, Brimerel.Chromeleon.ProductInfo.Version));
                case TransportSecurityCertificateVersion.ALL:
                    serviceInfo.CertificateVersions = CertificateVersions.Both;
                    break;
                case TransportSecurityCertificateVersion.V2:
                    serviceInfo.CertificateVersions = CertificateVersions.New;
                    break;
                // Any other enum value is treated as out of range.
                default:
                    throw new ArgumentOutOfRangeException("securityCertificateVersion");

            }
        }

        /// <summary>
        /// Excludes names starting with "unittest" in any letter case and Chromeleon 7 vaults
        /// flagged as controller vaults; everything else, including other connection parameter
        /// types, is counted.
        /// </summary>
        private static bool IsCountable(DataVaultConfiguration config)
        {
            if (config.Name.StartsWith("unittest", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            Chromeleon7DataVaultConnectionParameters c7Params =
                config.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
            if (c7Params != null && c7Params.IsControllerVault)
            {
                return false;
            }

            return true;
        }

        public void Publish(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous)
        {
            // Passes this instance to the inner provider's four-argument Publish, so the shared
            // publishing path receives this class rather than the inner provider.
            InternalDataServiceHostInfoProvider.Publish(registered, accessDb, synchronous, this);
        }

        /// <summary>
        /// Removes the publication through the same inner provider, creating it first if it does
        /// not exist yet.
        /// </summary>
        public void Unpublish()
        {
            InternalDataServiceHostInfoProvider.Unpublish();
        }

        #endregion

        #region Private/Internal Functionality

        /// <summary>
        /// Built once from the same six values this instance holds, so the inner provider publishes
        /// and unpublishes under the same name and address.
        /// </summary>
        private DataServiceHostInfoProvider InternalDataServiceHostInfoProvider
        {
            get
            {
                return m_DiscoveryHostInfoProvider ?? 
                       (m_DiscoveryHostInfoProvider =
                        new DataServiceHostInfoProvider(new DataServiceInfoProviderParams(DataItemInfo, BaseAddress,
                                                                                    RelativeAddress, DiscoveryAccess,
                                                                                    DiscoveryServiceType,
                                                                                    PublishedName)));
            }
        }
        #endregion
    }
}
