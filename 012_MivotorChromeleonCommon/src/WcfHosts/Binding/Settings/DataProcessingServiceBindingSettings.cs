/*
 * Holds the WCF binding settings for the data processing service. The certificate version and
 * buffer size come from the caller, while the reader quotas, the 16 MiB received-message limit and
 * the contract namespace are set by the field initializers. All values are read-only after
 * construction, and this class never asks for a pure net.tcp binding.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings
{
    using System.ServiceModel;
    using System.Xml;

    using Mivotor.Common.Utilities;

    sealed class DataProcessingServiceBindingSettings : IServiceBindingSettings
    {
        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        private readonly int m_MaxBufferSize;
        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;

        private readonly NetNamedPipeSecurityMode m_NetNamePipeSecurityMode;

        // Add validation tests at the end of WcfServiceBindingTest.AllSimpleProperties as well if you add any fields here ->

        private readonly XmlDictionaryReaderQuotas m_BindingReaderQuotas = XmlDictionaryReaderQuotas.Max;
        /// <summary>
        /// 16L * 1024 * 1024 = 16,777,216 bytes; the L suffix makes the product a long.
        /// </summary>
        private readonly long m_MaxReceivedMessageSize = 16L * 1024 * 1024;
        /// <summary>
        /// Same string as SchedulerServiceBindingSettings returns, so both services use one
        /// contract namespace.
        /// </summary>
        private readonly string m_ContractNamespace = "http://www.mivotor.com/namespaces/chromeleon";

        public DataProcessingServiceBindingSettings(
            TransportSecurityCertificateVersion transportSecurityCertificateVersion,
            int maxBufferSize)
        {
            m_TransportSecurityCertificateVersion = transportSecurityCertificateVersion;
            m_MaxBufferSize = maxBufferSize;
        }

        public TransportSecurityCertificateVersion TransportSecurityCertificateVersion
        {
            get
            {
                return m_TransportSecurityCertificateVersion;
            }
        }

        public XmlDictionaryReaderQuotas BindingReaderQuotas
        {
            get { return m_BindingReaderQuotas; }
        }

        public long MaxReceivedMessageSize
        {
            get { return m_MaxReceivedMessageSize; }
        }

        public int MaxBufferSize
        {
            get
            {
                return m_MaxBufferSize;
            }
        }

        public NetNamedPipeSecurityMode NetNamePipeSecurityMode
        {
            get { return m_NetNamePipeSecurityMode; }
        }

        public string ContractNamespace
        {
            get { return m_ContractNamespace; }
        }

        /// <summary>
        /// Constant false, unlike SchedulerServiceBindingSettings, where it depends on the
        /// certificate version.
        /// </summary>
        public bool UsePureNetTcpBinding
        {
            get { return false; }
        }
    }
}
