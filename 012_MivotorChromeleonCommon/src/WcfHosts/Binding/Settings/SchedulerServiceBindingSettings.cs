/*
 * Holds the WCF binding settings for the scheduler service. The caller fixes the certificate
 * version, the named-pipe security mode and the buffer size. The reader quotas, an 8 MiB
 * received-message limit and the contract namespace are constants, and whether a pure net.tcp
 * binding is requested follows from the certificate version.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings
{
    using System.ServiceModel;
    using System.Xml;
    using Mivotor.Common.Utilities;

    sealed class SchedulerServiceBindingSettings : IServiceBindingSettings
    {
        private readonly int m_MaxBufferSize;
        private readonly NetNamedPipeSecurityMode m_NetNamePipeSecurityMode;
        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;

        // Add validation tests at the end of WcfServiceBindingTest.AllSimpleProperties as well if you add any fields here ->

        private readonly XmlDictionaryReaderQuotas m_BindingReaderQuotas = XmlDictionaryReaderQuotas.Max;
        /// <summary>
        /// 8L * 1024 * 1024 = 8,388,608 bytes, half the data processing service's limit.
        /// </summary>
        private readonly long m_MaxReceivedMessageSize = 8L * 1024 * 1024;

        /// <summary>
        /// The parameter named transport is the named-pipe security mode; all three arguments are
        /// stored without checks.
        /// </summary>
        public SchedulerServiceBindingSettings(
            TransportSecurityCertificateVersion transportSecurityCertificate,
            NetNamedPipeSecurityMode transport,
            int maxBufferSize)
        {
            m_TransportSecurityCertificateVersion = transportSecurityCertificate;
            m_NetNamePipeSecurityMode = transport;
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
            get
            {
                return m_NetNamePipeSecurityMode;
            }
        }

        public string ContractNamespace
        {
            get { return "http://www.mivotor.com/namespaces/chromeleon"; }
        }

        public bool UsePureNetTcpBinding
        {
            get
            {
                // True only for TransportSecurityCertificateVersion.Legacy; V2 and any other value
                // give false.
                return m_TransportSecurityCertificateVersion == TransportSecurityCertificateVersion.Legacy;
            }
        }
    }
}
