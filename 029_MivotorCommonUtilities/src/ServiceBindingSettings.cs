/*
 * Holds a fixed set of service binding values: certificate version, reader quotas, message and
 * buffer size limits, named-pipe security mode, contract namespace and a net.tcp flag. All fields
 * are readonly and only read back through properties, so an instance never changes after it is
 * built. The constructor is private, so instances are obtained only through CreateDefaultSettings.
 * That method takes its certificate version from GetDefaultStartupCertificateVersion.
 */
using System.ServiceModel;
using System.Xml;

namespace Mivotor.Common.Utilities
{
    /// <summary>Implementation of <see cref="IServiceBindingSettings"/>.</summary>
    public sealed class ServiceBindingSettings : IServiceBindingSettings
    {
        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;
        private readonly XmlDictionaryReaderQuotas m_BindingReaderQuotas;
        private readonly long m_MaxReceivedMessageSize;
        private readonly int m_MaxBufferSize;
        private readonly NetNamedPipeSecurityMode m_NetNamePipeSecurityMode;
        private readonly string m_ContractNamespace;
        private readonly bool m_UsePureNetTcpBinding;

        /// <summary>
        /// Arguments are stored unchanged with no validation, so null quotas or negative sizes pass
        /// straight through to the properties.
        /// </summary>
        private ServiceBindingSettings(
            TransportSecurityCertificateVersion transportSecurityCertificateVersion,
            XmlDictionaryReaderQuotas bindingReaderQuotas,
            long maxReceivedMessageSize,
            int maxBufferSize,
            NetNamedPipeSecurityMode netNamePipeSecurityMode,
            string bindingContractNamespace,
            bool usePureNetTcpBinding)
        {
            m_TransportSecurityCertificateVersion = transportSecurityCertificateVersion;
            m_BindingReaderQuotas = bindingReaderQuotas;
            m_MaxReceivedMessageSize = maxReceivedMessageSize;
            m_MaxBufferSize = maxBufferSize;
            m_NetNamePipeSecurityMode = netNamePipeSecurityMode;
            m_ContractNamespace = bindingContractNamespace;
            m_UsePureNetTcpBinding = usePureNetTcpBinding;
        }

        /// <inheritdoc />
        public TransportSecurityCertificateVersion TransportSecurityCertificateVersion => m_TransportSecurityCertificateVersion;
        
        /// <inheritdoc />
        public XmlDictionaryReaderQuotas BindingReaderQuotas => m_BindingReaderQuotas;
        
        /// <inheritdoc />
        public long MaxReceivedMessageSize => m_MaxReceivedMessageSize;
        
        /// <inheritdoc />
        public int MaxBufferSize => m_MaxBufferSize;

        /// <inheritdoc />
        public NetNamedPipeSecurityMode NetNamePipeSecurityMode => m_NetNamePipeSecurityMode;

        /// <inheritdoc />
        public string ContractNamespace => m_ContractNamespace;

        /// <inheritdoc />
        public bool UsePureNetTcpBinding => m_UsePureNetTcpBinding;

        public static IServiceBindingSettings CreateDefaultSettings()
        {
            var transportSecurityCertificateVersion = GetDefaultStartupCertificateVersion();
            // Defaults: null reader quotas, −1 for both MaxReceivedMessageSize and MaxBufferSize,
            // Transport security for named pipes, a fixed contract namespace and
            // UsePureNetTcpBinding off.
            return new ServiceBindingSettings(transportSecurityCertificateVersion, null, -1, -1, NetNamedPipeSecurityMode.Transport, "http://www.vendor.example/namespaces/chromeleon", false);
        }

        /// <summary>
        /// CreateDefaultSettings takes its certificate version from this method, so changing the
        /// returned value changes the default settings too.
        /// </summary>
        public static TransportSecurityCertificateVersion GetDefaultStartupCertificateVersion()
        {
            return TransportSecurityCertificateVersion.V2;
        }
    }
}
