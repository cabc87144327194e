/*
 * Creates the three kinds of data service hosts, passing each the controller, the item info and
 * the certificate version given at construction. The publishing-suppression flag goes to the
 * server host unchanged and is combined with a unit-test configuration check for data vault hosts.
 * For legacy data source hosts it is replaced by true.
 */
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class WcfDataServiceHostCreator : IDataServiceHostCreator
  {
    private readonly bool m_SuppressPublishingIsAlreadyPublished;
    private readonly TransportSecurityCertificateVersion m_ServiceHostTransportSecurityCertificateVersion;
    private readonly TransportSecurityCertificateVersion m_PublicTransportSecurityCertificateVersions;

    public WcfDataServiceHostCreator(TransportSecurityCertificateVersion serviceHostTransportSecurityCertificateVersion,
      bool suppressPublishingIsAlreadyPublished, 
      TransportSecurityCertificateVersion publicTransportSecurityCertificateVersions)
    {
      m_ServiceHostTransportSecurityCertificateVersion = serviceHostTransportSecurityCertificateVersion;
      m_SuppressPublishingIsAlreadyPublished = suppressPublishingIsAlreadyPublished;
      m_PublicTransportSecurityCertificateVersions = publicTransportSecurityCertificateVersions;
    }

    public IDataServiceHost CreateDataServerServiceHost(IDataVaultServerController controller, DataItemInfo serverInfo)
    {
      // Only the server host also receives the public certificate versions.
      return new DataVaultServerServiceHost(controller, serverInfo, m_ServiceHostTransportSecurityCertificateVersion, m_SuppressPublishingIsAlreadyPublished, m_PublicTransportSecurityCertificateVersions);
    }

    public IDataServiceHost CreateDataVaultServiceHost(IDataVaultServerController controller, DataItemInfo info, DataVaultConfiguration configuration)
    {
      // Either condition alone makes publishing not required, so a unit-test data vault
      // configuration skips it even without suppression.
      bool isPublishingNotRequired = m_SuppressPublishingIsAlreadyPublished || ConfigurationFilter.IsUnitTestDataVault(configuration);
      return new DataVaultServiceHost(controller, info, configuration, m_ServiceHostTransportSecurityCertificateVersion, isPublishingNotRequired);
    }

    public IDataServiceHost CreateLegacyDataSourceServiceHost(IDataVaultServerController controller, DataItemInfo info, DataVaultConfiguration configuration)
    {
      // Legacy data source hosts ignore the suppression setting.
      bool isPublishingNotRequired = true;
      return new Chromeleon6DataSourceServiceHost(controller, info, configuration, m_ServiceHostTransportSecurityCertificateVersion, isPublishingNotRequired);
    }
  }
}
