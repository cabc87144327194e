/*
 * Couples a transport-security certificate version with a WCF binding for one kind of service. The
 * shared base builds a CertificateEndpointUtil from the version and forwards certificate lookup,
 * address adaptation and display naming to it. Each derived class creates its Binding through
 * BindingFactory from the settings ServiceBindingSettingsFactory returns for its service type. The
 * certificate version affects only the forwarded members; GetBinding depends on nothing but the
 * address and the service type's settings.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
    using Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings;
    using Mivotor.Common.Utilities;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel.Channels;
    using System;


    class WcfCertificateAddressBindingBase
    {
        private readonly TransportSecurityCertificateVersion m_CertificateVersion;
        private readonly ICertificateEndpointUtil m_CertificateEndpointUtil;

        /// <summary>
        /// The protected constructor allows instances only through derived classes; the version is
        /// kept both for ToString and inside the helper that all three forwarding methods use.
        /// </summary>
        protected WcfCertificateAddressBindingBase(TransportSecurityCertificateVersion certificateVersion)
        {
            m_CertificateVersion = certificateVersion;
            m_CertificateEndpointUtil = new CertificateEndpointUtil(certificateVersion);
        }

        public X509Certificate2 GetX509Certificate2()
        {
            return m_CertificateEndpointUtil.GetX509Certificate2();
        }

        public string GetAdaptedAddress(string serviceAddress)
        {
            return m_CertificateEndpointUtil.GetAdaptedAddress(serviceAddress);
        }

        public string GetNameInclSecurityVersion(string serviceName)
        {
            return m_CertificateEndpointUtil.GetNameInclSecurityVersion(serviceName);
        }

        public override string ToString()
        {
            // Yields only the enum value's name, e.g. "V2", with no type name in front.
            return String.Format("{0}", m_CertificateVersion);
        }
    }

    class DataProcessingServiceWcfCertAddressBinding : WcfCertificateAddressBindingBase, IWcfCertificateAddressBinding
    {
        public DataProcessingServiceWcfCertAddressBinding(TransportSecurityCertificateVersion certificateVersion) :
            base(certificateVersion)
        {
        }

        public Binding GetBinding(string serviceAddress)
        {
            // Differs from DataServiceWcfCertAddressBinding.GetBinding only in the settings type
            // requested; the address goes to BindingFactory unchanged, without the suffix
            // GetAdaptedAddress would add.
            var serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.DataProcessingService);
            Binding binding = BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);
            return binding;
        }
    }

    class DataServiceWcfCertAddressBinding : WcfCertificateAddressBindingBase, IWcfCertificateAddressBinding
    {
        public DataServiceWcfCertAddressBinding(TransportSecurityCertificateVersion certificateVersion) :
            base(certificateVersion)
        {
        }

        public Binding GetBinding(string serviceAddress)
        {
            IServiceBindingSettings serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.DataService);
            Binding binding = BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);
            return binding;
        }
    }

    class DefaultWcfCertAddressBindingBase : WcfCertificateAddressBindingBase
    {
        protected DefaultWcfCertAddressBindingBase(TransportSecurityCertificateVersion certificateVersion)
            : base(certificateVersion)
        {
        }

        /// <summary>
        /// Virtual so a subclass can swap in other settings; this version uses
        /// ServiceBindingSettings.CreateDefaultSettings instead of a per-service entry. Unlike its
        /// siblings, this class does not declare IWcfCertificateAddressBinding itself.
        /// </summary>
        public virtual Binding GetBinding(string serviceAddress)
        {
            return BindingFactory.CreateBinding(serviceAddress, ServiceBindingSettings.CreateDefaultSettings());
        }
    }
}
