/*
 * Fixed binding limits for the legacy raw file server. A 524288-byte (512 KiB) data size sets the
 * array, string, per-read and buffer limits, and incoming messages are capped at 1 MiB. Only the
 * certificate version and the named-pipe security mode come from the constructor.
 */
using System.Xml;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings
{
    internal sealed class LegacyRawFileServerServiceBindingSettings:IServiceBindingSettings
	{

		#region private attributes
		/// <summary>
		/// <see cref="System.ServiceModel.Description.ServiceDebugBehavior.HttpHelpPageUrl"/>
		/// <see cref="System.ServiceModel.Description.ServiceMetadataBehavior.HttpGetUrl"/>
		/// </summary>
		private readonly string m_ContractNamespace = "http://www.instrumentvendor.example/namespaces/chromeleon";

		/// <summary>
        /// This setting is used for dui data import which was legacy (i.e. file contant) for quite some time
		/// </summary>
		internal const int LEGACY_MAX_DATA_SIZE = 524288;

        /// <summary>
        /// ServiceBindingSettingsFactory passes NetNamedPipeSecurityMode.Transport for this
        /// settings type.
        /// </summary>
        private readonly System.ServiceModel.NetNamedPipeSecurityMode m_NetNamePipeSecurityMode;

        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;


        private readonly bool m_UsePureNetTcpBinding;

        /// <summary>
        /// The string and per-read limits are 524288 + 262144 = 786432, which is 262144 more than
        /// the 524288 array limit.
        /// </summary>
        private readonly XmlDictionaryReaderQuotas m_BindingReaderQuotas = new XmlDictionaryReaderQuotas
        {
            MaxStringContentLength = LEGACY_MAX_DATA_SIZE + 262144,                        
            MaxBytesPerRead = LEGACY_MAX_DATA_SIZE + 262144,                        
            MaxArrayLength = LEGACY_MAX_DATA_SIZE
        };

        /// <summary>
        /// The same 786432 bytes as the string and per-read quotas.
        /// </summary>
        private readonly int m_MaxBufferSize = LEGACY_MAX_DATA_SIZE + 262144;
        /// <summary>
        /// 1 * 1024 * 1024 = 1048576 bytes, which is above the 786432-byte buffer.
        /// </summary>
        private readonly long m_MaxReceivedMessageSize = 1 * 1024 * 1024; 
		#endregion

        public LegacyRawFileServerServiceBindingSettings(TransportSecurityCertificateVersion transportSecurityCertificateVersion, System.ServiceModel.NetNamedPipeSecurityMode netNamePipeSecurityMode)
        {
            m_TransportSecurityCertificateVersion = transportSecurityCertificateVersion;
            m_NetNamePipeSecurityMode = netNamePipeSecurityMode;
        }
 
        public TransportSecurityCertificateVersion TransportSecurityCertificateVersion
        {
            get
            {
                return m_TransportSecurityCertificateVersion;
            }
        }

        public XmlDictionaryReaderQuotas BindingReaderQuotas { get { return m_BindingReaderQuotas; } }
        public long MaxReceivedMessageSize { get { return m_MaxReceivedMessageSize; } }
        public int MaxBufferSize { get { return m_MaxBufferSize; } }
        public System.ServiceModel.NetNamedPipeSecurityMode NetNamePipeSecurityMode { get { return m_NetNamePipeSecurityMode; } }
        public string ContractNamespace { get { return m_ContractNamespace; } }


        public bool UsePureNetTcpBinding { get { return m_UsePureNetTcpBinding; } }
    }
}
