/*
 * Binding settings for the data service: reader quotas are raised to their maximum, incoming
 * messages are capped at 10 MiB, and UsePureNetTcpBinding is always false. Only the certificate
 * version and the buffer size come from the constructor, and ServiceBindingSettingsFactory passes
 * -1 as the buffer size.
 */
using System.Xml;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings
{
    internal sealed class DataServiceServiceBindingSettings:IServiceBindingSettings
	{
        
        #region private attributes
        /// <summary>
        /// <see cref="System.ServiceModel.Description.ServiceDebugBehavior.HttpHelpPageUrl"/>
        /// <see cref="System.ServiceModel.Description.ServiceMetadataBehavior.HttpGetUrl"/>
        /// </summary>
        private readonly string m_ContractNamespace = "http://www.instrumentvendor.example/namespaces/chromeleon";

        /// <summary>
        /// Stored as given with no range check, so the -1 from the factory reaches callers
        /// unchanged.
        /// </summary>
        private readonly int m_MaxBufferSize;
        private readonly System.ServiceModel.NetNamedPipeSecurityMode m_NetNamePipeSecurityMode;

        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;

        /// <summary>
        /// Max sets every reader quota to its largest value, so the reader quotas themselves do not
        /// restrict message content here; the size cap below does.
        /// </summary>
        private readonly XmlDictionaryReaderQuotas m_BindingReaderQuotas = XmlDictionaryReaderQuotas.Max;

        /// <summary>
        /// 10 * 1024 * 1024 = 10485760 bytes.
        /// </summary>
        private readonly long m_MaxReceivedMessageSize = 10 * 1024 * 1024;
        #endregion
        public DataServiceServiceBindingSettings(TransportSecurityCertificateVersion transportSecurityCertificateVersion, int maxBufferSize)
        {
            m_TransportSecurityCertificateVersion = transportSecurityCertificateVersion;
            m_MaxBufferSize = maxBufferSize;
        }



        #region member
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
            get { return m_MaxBufferSize; }
        }

        public System.ServiceModel.NetNamedPipeSecurityMode NetNamePipeSecurityMode
        {
            get { return m_NetNamePipeSecurityMode; }
        }

        public string ContractNamespace
        {
            get { return m_ContractNamespace; }
        }     

        /// <summary>
        /// Returns a constant rather than a field, so no constructor argument can change it.
        /// </summary>
        public bool UsePureNetTcpBinding
        {
            get { return false; }
        }
        #endregion
   
    }
}
